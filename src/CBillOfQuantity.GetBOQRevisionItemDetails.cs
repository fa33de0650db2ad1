/*
 * Loads the item rows of one bill-of-quantity revision, with decimal precision applied to the
 * price columns. Request properties supply the revision ID, the optional item IDs, a fetch mode
 * and a parent item ID. The revision header query resolves the bill ID and the internal revision
 * number, and the bill ID drives a view-permission check. A WHERE fragment is then built from
 * filter criteria, fetch mode and item IDs, and passed to the item-details query. A second query
 * for the bill's general decimal precision rounds the rate, tax and amount columns of the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        public DataResponse GetBOQRevisionItemDetails(DataRequest oDataRequest)
        {
            DataResponse oResponse = new DataResponse();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oBizUtility = null;
            List<string> lstDataToSQLReplace = null;
            List<string> lstVariables = null;
            List<int> lstIntVariables = null;
            List<int> lstItemIds = null;
            Dictionary<string, string> oDicSQL = null;
            DataSet oDTSet = null;
            DataSet oDTSetTemp = null;
            DataSet oDTSetExchangeRecord = null;
            string sWhereClause = string.Empty;
            string sSQL = string.Empty;
            int iBOQId = -1;
            int iPID = -1;
            int iBOQRevId = -1;
            int iFetchMode = -1;
            int iBOQItemId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Called);

                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BOQ, 2), type: MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oResponse;
                }
                // Property names are matched case-insensitively through ToUpper. If the same
                // property appears twice, the later value overwrites the earlier one.
                for (int iIndex = 0; iIndex < oDataRequest.objectProperties.Count; iIndex++)
                {
                    if (oDataRequest.objectProperties[iIndex].PROPERTY is string && oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "BOQ_REV_ID")
                    {
                        if (oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long || oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is int)
                        {
                            iBOQRevId = Convert.ToInt32(oDataRequest.objectProperties[iIndex].PROPERTY_VALUE);
                        }
                    }
                    if (oDataRequest.objectProperties[iIndex].PROPERTY is string && oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "BOQ_PROPERTIES")
                    {
                        // BOQ_PROPERTIES accepts a single long, a List<int>, or any other value
                        // that ToObject can turn into a list of numbers. If that conversion
                        // throws, the catch below handles it.
                        if (oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long)// if single id of BoQRevitem assigned as value
                        {
                            lstItemIds = new List<int>();
                            lstItemIds.Add((int)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is List<int>)// if list is assigned as a value
                        {
                            lstItemIds = new List<int>();
                            lstItemIds = (List<int>)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[iIndex].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)//if array of Ids assisgned as a value
                        {
                            lstItemIds = new List<int>();
                            lstItemIds.AddRange(oDataRequest.objectProperties[iIndex].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    if (oDataRequest.objectProperties[iIndex].PROPERTY is string && oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "FETCH_MODE")
                    {
                        if (oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long || oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is int)
                        {
                            iFetchMode = Convert.ToInt32(oDataRequest.objectProperties[iIndex].PROPERTY_VALUE);
                        }
                    }
                    if (oDataRequest.objectProperties[iIndex].PROPERTY is string && oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "BOQ_ITEM_ID")
                    {
                        if (oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long || oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is int)
                        {
                            iBOQItemId = Convert.ToInt32(oDataRequest.objectProperties[iIndex].PROPERTY_VALUE);
                        }
                    }
                }
                // A revision ID that is missing or not an int/long stays -1. The method then
                // returns an empty response with an error message.
                if (iBOQRevId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BILLOFQUANTITY, 2), type: MessageType.Error);
                    return oResponse;
                }
                oDBManager = new CDBManager(ref moBaton);
                lstDataToSQLReplace = new List<string>();
                lstDataToSQLReplace.Add(iBOQRevId.ToString());
                oDTSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.BILLOFQUANTITY, (int)SQLs.BOQ_SELECT_REVISION_HEADINFO, lstDataToSQLReplace));
                // An unknown revision returns an empty response. No message is added and
                // ProcessStatus is not set.
                if (oDTSet == null || oDTSet.Tables.Count == 0 || oDTSet.Tables[0].Rows.Count == 0)
                {
                    return oResponse;
                }
                int.TryParse(oDTSet.Tables[0].Rows[0]["BOQ_ID"].ToString(), out iBOQId);
                // From here on iBOQRevId holds the internal revision number, not the revision ID
                // from the request. All later queries receive that number.
                int.TryParse(oDTSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iBOQRevId);

                //Check User Security
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Without view access the empty response is returned. This method adds no message
                // of its own.
                if (oSecurity.CheckSecurity(Objects.BOQUANTITY, iBOQId, BillOfQuantity.Security.VIEW_DATA, moBaton.msLoginName) != SecurityAccess.VALID)
                {
                    return oResponse;
                }

                oBizUtility = new CUtility(ref moBaton);
                oBizUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                oResponse = new DataResponse();

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sWhereClause = oBizUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sWhereClause.Length > 0)
                    {
                        // Wrapping the filter in parentheses keeps any OR inside it from escaping
                        // the AND clauses added later.
                        sWhereClause = " AND " + "( " + sWhereClause + " )";
                    }
                }
                if (iFetchMode > 0)
                {
                    // Mode 1 keeps only top-level items, meaning those with no parent item.
                    if (iFetchMode == 1) // only to show header items
                    {
                        sWhereClause = sWhereClause + " AND " + "( " + "BIDR." + "BOQ_PARENT_ITEM_ID" + " IS NULL" + ")";
                    }
                    else if (iFetchMode == 2) // Only to show related items to given header items... BOQ_PARENT_ITEM_ID=BOQ_ITEM_ID
                    {
                        // Mode 2 keeps the children of BOQ_ITEM_ID. If that property was not
                        // given, iBOQItemId is -1, so the clause reads "= -1".
                        sWhereClause = sWhereClause + " AND " + "( " + "BIDR." + "BOQ_PARENT_ITEM_ID" + " = " + iBOQItemId.ToString() + ")";
                    }
                    else if (iFetchMode == 3) // only to show items details of given code... Search mode
                    {
                        // Mode 3 is a two-step search. It first finds the items that match the
                        // filter, then asks for their related items.
                        lstDataToSQLReplace = new List<string>();
                        lstDataToSQLReplace.Add(iBOQId.ToString());
                        lstDataToSQLReplace.Add(iBOQRevId.ToString());
                        lstDataToSQLReplace.Add(sWhereClause);
                        sSQL = CSQLManager.GetSQL(Modules.BILLOFQUANTITY, (int)SQLs.BOQ_SELECT_ITEM_DETAILS, lstDataToSQLReplace);
                        oDTSetTemp = oDBManager.GetData(sSQL);
                        // Column 0 of the first query holds the matching item IDs, read as int.
                        lstIntVariables = oDTSetTemp.Tables[0].AsEnumerable().Select(r => r.Field<int>(0)).ToList<int>();
                        if (lstIntVariables != null && lstIntVariables.Count > 0)
                        {
                            lstDataToSQLReplace = new List<string>();
                            // The matched IDs go in as a comma list. For example, matches 5 and 9
                            // give "5,9".
                            lstDataToSQLReplace.Add(string.Join(",", lstIntVariables.ToArray()));
                            lstDataToSQLReplace.Add(iBOQRevId.ToString());
                            sSQL = CSQLManager.GetSQL(Modules.BILLOFQUANTITY, (int)SQLs.BOQ_SELECT_SEARCH_RELATED_ITEMS, lstDataToSQLReplace);
                            oDTSetTemp = oDBManager.GetData(sSQL);
                            if (oDTSetTemp != null && oDTSetTemp.Tables.Count > 0 && oDTSetTemp.Tables[0].Rows.Count > 0)
                            {
                                lstIntVariables = oDTSetTemp.Tables[0].AsEnumerable().Select(r => r.Field<int>(0)).ToList<int>();
                                if (lstIntVariables != null && lstIntVariables.Count > 0)
                                {
                                    // This replaces the whole clause, user filter included, with
                                    // an ID list. For example, if related items 2, 5 and 9 come
                                    // back, the clause is " AND BIDR.BOQ_ITEM_ID IN(2,5,9)". If
                                    // either step finds nothing, the filter clause is left
                                    // unchanged.
                                    sWhereClause = " AND BIDR." + "BOQ_ITEM_ID" + " IN(" + string.Join(",", lstIntVariables.ToArray()) + ")";
                                }
                                else
                                {
                                    sWhereClause = string.Empty;
                                }
                            }
                        }
                    }
                }
                oDicSQL = new Dictionary<string, string>();
                lstDataToSQLReplace = new List<string>();
                lstDataToSQLReplace.Add(iBOQId.ToString());
                lstDataToSQLReplace.Add(iBOQRevId.ToString());
                // An item ID of 0 anywhere in the list means no item restriction. Otherwise the
                // listed IDs are ANDed onto the clause built so far.
                if (lstItemIds != null && lstItemIds.Count > 0 && !lstItemIds.Contains(0))
                    sWhereClause = sWhereClause + " AND BIDR.BOQ_ITEM_ID IN(" + string.Join(",", lstItemIds.ToArray()) + ")";
                lstDataToSQLReplace.Add(sWhereClause);
                // An empty item list queues no query. The method then reports Success and returns
                // an empty response.
                if (lstItemIds == null || lstItemIds.Count > 0)
                    oDicSQL.Add("BOQ_ITEM_DETAILS", CSQLManager.GetSQL(Modules.BILLOFQUANTITY, (int)SQLs.BOQ_SELECT_ITEM_DETAILS, lstDataToSQLReplace));

                oDBManager = new CDBManager(ref moBaton);
                if (oDicSQL != null && oDicSQL.Count > 0)
                {
                    // The response is replaced by the query result, keyed by the dictionary name
                    // "BOQ_ITEM_DETAILS".
                    oResponse = oDBManager.GetData(oDicSQL);
                    if (oResponse != null && oResponse.DataList != null && oResponse.DataList.Count > 0)
                    {
                        oDTSetExchangeRecord = new DataSet();
                        lstDataToSQLReplace = new List<string>();
                        lstDataToSQLReplace.Add(iBOQId.ToString());
                        // Precision is read per bill, from its DECIMAL_PRECISION_GENERAL column.
                        // If the value does not parse, iPID keeps -1.
                        oDTSetExchangeRecord = oDBManager.GetData(CSQLManager.GetSQL(Modules.BILLOFQUANTITY, (int)SQLs.BOQ_SELECT_DECIMAL_PRECISSION, lstDataToSQLReplace));
                        if (oDTSetExchangeRecord != null && oDTSetExchangeRecord.Tables.Count > 0 && oDTSetExchangeRecord.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDTSetExchangeRecord.Tables[0].Rows[0]["DECIMAL_PRECISION_GENERAL"].ToString(), out iPID);
                        }
                        else
                        {
                            // If no precision row exists, the loaded rows are returned with an
                            // error message and without the Success status.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BILLOFQUANTITY, 2), type: MessageType.Error);
                            return oResponse;
                        }
                        // Only the five listed columns of the BOQ_ITEM_DETAILS table are adjusted
                        // to the iPID precision.
                        new CUtility(ref moBaton).ManagePrecission(oResponse, iPID, new Dictionary<string, List<string>>()
                        {
                            {"BOQ_ITEM_DETAILS","RATE,TAX_PERCENTAGE,TAX_AMOUNT,ESTIMATED_RATE,TOTAL_AMOUNT".Split(',').ToList()}
                        });//handles price, rate precission
                    }
                }              
                // Success is set only on paths that reach this point. The early returns above
                // leave ProcessStatus as it was.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text becomes the message variable. The response built so far is
                // still returned, and ProcessStatus is not changed here.
                lstVariables = new List<string>();
                lstVariables.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BILLOFQUANTITY, 1, lstVariables), type: MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);
                oDiagnostics = null;
                oDBManager = null;
                lstDataToSQLReplace = null;
                lstVariables = null;
                oDicSQL = null;
                oBizUtility = null;
            }
            return oResponse;
        }
    }
}
