/*
 * Collects bill-of-quantity item lists for one or more bills and merges them into one response.
 * Bill IDs come from the request, or from an order lookup filtered by order ID and specialisation
 * IDs. Each bill is permission-checked for read access. Each permitted bill is then passed to
 * GetBOQList through a new request that carries the item filter, the fetch mode and the original
 * filter criteria. Result tables with the same key are concatenated across bills.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
public partial class CBillOfQuantity
{
        public global::Wrench_DataContract.Utilities.DataResponse GetOrderBOQItemList(global::Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            global::Wrench_Utilities.CDiagnostics oDiagnostics = new global::Wrench_Utilities.CDiagnostics(ref moBaton);
            global::Wrench_Utilities.CDBManager oDBManager = null;
            global::Wrench_DataContract.Utilities.DataResponse oDataResponse = new global::Wrench_DataContract.Utilities.DataResponse();
            List<string> larrErrors = null;
            string lstrSQL = string.Empty;
            string lstrWhereClause = string.Empty;
            string lstrTemp = string.Empty;
            string lstrKey = string.Empty;
            List<string> larrParam = null;
            List<int> larrBoqId = null;
            List<int> larrfilter = null;
            List<int> larrOrderSpecId = null;

            int iBoqId = -1;
            int iFetchMode = -1;
            int iOrderId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                // The database manager is created before the null check, because the order lookup
                // below uses it.
                oDBManager = new global::Wrench_Utilities.CDBManager(ref moBaton);
                // A null request sets Failure and returns an empty response.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, 2));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnType.FAILURE;
                    return oDataResponse;
                }

                for (int llItem = 0; llItem < oDataRequest.objectProperties.Count; llItem++)
                {
                    // Property names are compared in upper case, so "boq_id" and "BOQ_ID" are
                    // treated the same.
                    lstrTemp = oDataRequest.objectProperties[llItem].PROPERTY.ToUpper();
                    if (lstrTemp == "ORDER_SPECIALISATION_ID")
                    {
                        // ORDER_SPECIALISATION_ID, BOQ_ID and BOQ_PROPERTIES accept a single
                        // number, a List<int>, or any value that ToObject can convert to a list of
                        // numbers.
                        if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int32)
                        {
                            larrOrderSpecId = new List<int>();
                            larrOrderSpecId.Add((int)oDataRequest.objectProperties[llItem].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is List<int>)
                        {
                            larrOrderSpecId = new List<int>();
                            larrOrderSpecId = (List<int>)oDataRequest.objectProperties[llItem].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            larrOrderSpecId = new List<int>();
                            larrOrderSpecId.AddRange(oDataRequest.objectProperties[llItem].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }

                    if (lstrTemp == "BOQ_ID")
                    {
                        if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int32)
                        {
                            larrBoqId = new List<int>();
                            larrBoqId.Add((int)oDataRequest.objectProperties[llItem].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is List<int>)
                        {
                            larrBoqId = new List<int>();
                            larrBoqId = (List<int>)oDataRequest.objectProperties[llItem].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            larrBoqId = new List<int>();
                            larrBoqId.AddRange(oDataRequest.objectProperties[llItem].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }

                    if (lstrTemp == "ORDER_ID")
                    {
                        if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int32)
                        {
                            iOrderId = Convert.ToInt32(oDataRequest.objectProperties[llItem].PROPERTY_VALUE);
                        }
                    }

                    if (oDataRequest.objectProperties[llItem].PROPERTY is string && oDataRequest.objectProperties[llItem].PROPERTY.ToUpper() == "BOQ_PROPERTIES")
                    {

                        if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[llItem].PROPERTY_VALUE is Int32)
                        {
                            larrfilter = new List<int>();
                            larrfilter.Add((int)oDataRequest.objectProperties[llItem].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE is List<int>)
                        {
                            larrfilter = new List<int>();
                            larrfilter = (List<int>)oDataRequest.objectProperties[llItem].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[llItem].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            larrfilter = new List<int>();
                            larrfilter.AddRange(oDataRequest.objectProperties[llItem].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    // FETCH_MODE is read only when its text form is non-empty. Non-numeric text
                    // makes Convert.ToInt32 throw, which ends in the catch with Failure.
                    if (lstrTemp == "FETCH_MODE" && Convert.ToString(oDataRequest.objectProperties[llItem].PROPERTY_VALUE).Length > 0)
                    {
                        iFetchMode = Convert.ToInt32(oDataRequest.objectProperties[llItem].PROPERTY_VALUE);
                    }
                }

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);


                    // This clause filters the bill lookup below when no BOQ_ID is given. The same
                    // criteria also go unchanged to GetBOQList for each bill.
                    lstrWhereClause = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lstrWhereClause.Length > 0)
                    {
                        lstrWhereClause = " AND " + "( " + lstrWhereClause + " )";
                    }


                }

                // When no BOQ_ID is given, bills are looked up from the order instead.
                if (larrBoqId == null)
                {
                    if (iOrderId > 0)
                    {
                        // The order and specialisation conditions are appended after any filter
                        // clause. For example, order 7 with specialisations 3 and 4 gives " AND
                        // BH.ORDER_ID = 7 AND BH.ORDER_SPECIALISATION_ID IN(3,4)".
                        lstrWhereClause = lstrWhereClause + " AND BH.ORDER_ID = " + iOrderId;
                    }
                    if (larrOrderSpecId != null && larrOrderSpecId.Count > 0)
                    {
                        lstrWhereClause = lstrWhereClause + " AND BH.ORDER_SPECIALISATION_ID IN(" + string.Join(",", larrOrderSpecId.ToArray()) + ")";
                    }


                    larrParam = new List<string>();
                    larrParam.Add(lstrWhereClause);

                    lstrSQL = CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, (int)CEnumerator.BillOfItemQuantity.GetBOQIdFromOrder, larrParam);
                    // Column 0 of the lookup result is read as the int bill ID. A lookup that
                    // returns no rows gives an empty list, so no bills are fetched.
                    larrBoqId = oDBManager.GetData(lstrSQL).Tables[0].AsEnumerable().Select(r => r.Field<int>(0)).ToList();
                }
                // Each bill is checked and fetched on its own, so a denied bill does not stop the
                // others.
                for (int i = 0; i < larrBoqId.Count; i++)
                {
                    iBoqId = larrBoqId[i];
                    
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // A bill that fails the READ check is skipped. Only the result ALLOWED lets
                    // its items be fetched.
                    if (oSecurity.CheckSecurity<CEnumerator.BillOfQuantity.Security>(CEnumerator.Objects.BILLOFQUANTITY, iBoqId, CEnumerator.BillOfQuantity.Security.READ, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOWED)
                    {
                        // Every message still carrying ObjectId -1 is tagged with this bill's ID
                        // and type. ToList forces the Select lambda to run, because Select alone
                        // is deferred.
                        moBaton.Messages.MessageDetails.Where(x => x.ObjectId == -1)
                            .Select(x =>
                            {
                                x.ObjectId = iBoqId;
                                x.ObjectType = CEnumerator.Objects.BILLOFQUANTITY;
                                return x;
                            }).ToList();

                    }
                    else
                    {
                        // A fresh request is built per bill. BOQ_ID always carries this single
                        // bill's ID, whatever list the caller supplied.
                        var new_data = new DataRequest();
                        var new_response = new DataResponse();
                        new_data.objectProperties.Add(new ObjectProperty { PROPERTY = "BOQ_ID", PROPERTY_VALUE = iBoqId});
                        // The item filter is passed as a list, and the fetch mode only if one was
                        // given.
                        if (larrfilter != null)
                        {
                            new_data.objectProperties.Add(new ObjectProperty { PROPERTY = "BOQ_PROPERTIES", PROPERTY_VALUE =larrfilter });
                        }
                        if (iFetchMode != -1) {
                            new_data.objectProperties.Add(new ObjectProperty { PROPERTY = "FETCH_MODE", PROPERTY_VALUE = iFetchMode });
                        }
                        new_data.filterCriteria = oDataRequest.filterCriteria;
                        // GetBOQList runs its own permission checks and messages for this bill.
                        new_response = GetBOQList(new_data);


                        if (new_response != null && new_response.DataList != null && new_response.DataList.Count > 0)
                        {
                            foreach (var item in new_response.DataList)
                            {
                                // Rows for an existing key are appended. A new key stores the
                                // returned list itself, so later bills' rows are appended into
                                // that same list object.
                                if (oDataResponse.DataList.ContainsKey(item.Key))
                                {

                                    oDataResponse.DataList[item.Key].AddRange(item.Value);
                                }
                                else
                                {
                                    oDataResponse.DataList.Add(item.Key, item.Value);
                                }
                            }

                        }


                       

                    }
                }


                // Success is reported even when some or all bills were skipped for lack of
                // permission.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnType.SUCCESS;
            }
            catch (Exception e)
            {
                larrErrors = new List<string>();
                larrErrors.Add(e.Message);
                // The exception text becomes the message variable. Rows merged before the failure
                // are still returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, 1, larrErrors));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnType.FAILURE;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;
                larrErrors = null;
                larrParam = null;
            }
            
            return oDataResponse;

        }

}
}
