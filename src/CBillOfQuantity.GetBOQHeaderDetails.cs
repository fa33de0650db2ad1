/*
 * Looks up bill of quantity header details from the request's properties and filter criteria.
 * BOQ_ID, ORDER_SPECIALISATION_ID and BOQ_ITEM_ID are read from objectProperties and turned into
 * extra AND clauses, which are added after any clause built from filterCriteria. The whole suffix
 * is passed as the only parameter to a SQL template from the SQL bank. The query runs through
 * CDBManager, and its response is returned. A null request or a thrown exception adds a message to
 * moBaton.Messages instead of setting ProcessStatus to 1.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        public DataResponse GetBOQHeaderDetails(DataRequest oDataRequest)
        {
            Wrench_Utilities.CDiagnostics Diagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility oUtility = null;
            DataResponse oDataResponse = null;
            List<string> asParam = null;
            string filterData = string.Empty;
            Dictionary<string, string> liExceptionExcel = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<int> orderSpecialisationids = null;
            // The -1 values act as "not supplied", because only values above zero add a clause
            // later.
            int orderSpecialisationid = -1;
            int boqid = -1;
            try
            {
                // The start trigger is paired with EndDataProcessing in the finally block, so the
                // end trigger fires even on the early return for a null request.
                Diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DataProcessing);
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NO_MODULE, 2, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.NONE, null, Wrench_Shared.CEnumerator.ReturnCode.ERROR, null);
                    moBaton.Messages.ProcessStatus = -1;
                    // oDataResponse is still null here, so callers get null together with
                    // ProcessStatus -1.
                    return oDataResponse;
                }
                // Property names are matched case-insensitively through ToUpper. If a name appears
                // more than once, the last matching entry overwrites the earlier ones.
                for (int ir_obj = 0; ir_obj < oDataRequest.objectProperties.Count; ir_obj++)
                {
                    if (oDataRequest.objectProperties[ir_obj].PROPERTY is string && "BOQ_ID" == oDataRequest.objectProperties[ir_obj].PROPERTY.ToUpper())
                    {
                        if (oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is long || oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is int)
                        {
                            boqid = Convert.ToInt32(oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE);
                        }
                    }
                    if (oDataRequest.objectProperties[ir_obj].PROPERTY is string && "ORDER_SPECIALISATION_ID" == oDataRequest.objectProperties[ir_obj].PROPERTY.ToUpper())
                    {
                        if (oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is long || oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is int)
                        {
                            orderSpecialisationid = Convert.ToInt32(oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE);
                        }
                    }
                    // The branches are tried in order: a single int or long, then a ready
                    // List<int>, then a conversion through ToObject. Whichever branch matches
                    // replaces any list built from an earlier entry.
                    if (oDataRequest.objectProperties[ir_obj].PROPERTY is string && "BOQ_ITEM_ID" == oDataRequest.objectProperties[ir_obj].PROPERTY.ToUpper())
                    {
                        if (oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is long || oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is int)
                        {
                            orderSpecialisationids = new List<int>();
                            orderSpecialisationids.Add((int)oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE is List<int>)
                        {
                            orderSpecialisationids = new List<int>();
                            // The empty list created on the line above is discarded, and the
                            // request's own List<int> is used.
                            orderSpecialisationids = oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            orderSpecialisationids = new List<int>();
                            orderSpecialisationids.AddRange(oDataRequest.objectProperties[ir_obj].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                oUtility = new CUtility(ref moBaton);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oDataResponse = new DataResponse();
                // With criteria giving "X", ids [3,7], specialisation 5 and BOQ 12, the suffix
                // becomes " AND ( X ) AND BID.BOQ_ITEM_ID IN(3,7) AND BH.ORDER_SPECIALISATION_ID =
                // 5 AND BH.BOQ_ID = 12".
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    filterData = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // An empty condition from MakeFilterCondition is not wrapped, so no bare " AND
                    // (  )" is produced.
                    if (filterData.Length > 0)
                    {
                        filterData = " AND " + "( " + filterData + " )";
                    }
                }
                if (orderSpecialisationids != null && orderSpecialisationids.Count > 0)
                {
                    var ids = string.Join(",", orderSpecialisationids.ToArray());
                    filterData += " AND BID.BOQ_ITEM_ID IN(" + ids + ")";
                }
                if (orderSpecialisationid > 0)
                {
                    filterData += " AND BH.ORDER_SPECIALISATION_ID = " + orderSpecialisationid;
                }
                if (boqid > 0)
                {
                    filterData += " AND BH.BOQ_ID = " + boqid;
                }

                liExceptionExcel = new Dictionary<string, string>();
                asParam = new List<string>();
                asParam.Add(filterData);
                // The dictionary key names the result set, and the value is template 9 of the
                // ORDER_BOQ module with the filter suffix filled in.
                liExceptionExcel.Add("BOQ_HEADER_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ORDER_BOQ, 9, asParam));
                oDataResponse = oDBManager.GetData(liExceptionExcel, bDistinct: false, multipleResult: null);

                // Success is only recorded when every earlier step completes without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. oDataResponse stays null if
                // the failure came before it was created, and otherwise stays the empty response
                // or whatever was last assigned.
                asParam = new List<string>();
                asParam.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ORDER_BOQ, 1, asParam, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.NONE, null, Wrench_Shared.CEnumerator.ReturnCode.ERROR, null);
            }
            finally
            {
                // This runs on every path, including the early return and the catch path.
                Diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndDataProcessing);
                Diagnostics = null;
                asParam = null;
                liExceptionExcel = null;
                oUtility = null;
            }
            return oDataResponse;
        }
    }
}
