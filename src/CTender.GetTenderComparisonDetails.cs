/*
 * Loads the data for comparing vendor bids on a tender and then records that the tender's bids
 * were opened. GetTenderComparisonDetails reads tender, origin, section and field options from the
 * request's property list, checks that a tender or origin was given and that the user may view the
 * bill of quantities, and builds up to three named SQL texts from the shared query bank. All the
 * queries run in one GetData call, and then a separate update sets the tender status, opener and
 * opening time. Outcome and errors are reported through moBaton's message list and ProcessStatus
 * rather than by throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
#region
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using PelvaNix;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Data;
#endregion////
using Microsoft.CSharp.RuntimeBinder;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator.User;

namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// The request holds a list of PROPERTY and PROPERTY_VALUE pairs whose values are read
        /// dynamically, plus optional filterCriteria. It returns the GetData result keyed by
        /// section name, or an empty response when validation or permission fails.
        /// </summary>
        public DataResponse GetTenderComparisonDetails(DataRequest oGetTenderComparisonRequest)
        {
            // Started here and ended in the finally block, so the END trigger fires on every exit,
            // the early returns included.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            List<String> sMessageList = null;
            List<String> lstLocalInfo = null;
            Dictionary<String, String> sSQLList = null;
            DataResponse oDataResponse = null;
            string sFilterCondition = string.Empty;
            // A value of -1 means no usable TENDER_ID was supplied, and the mandatory check below
            // relies on it.
            long iTenderId = -1;
            CUtility oUtility = null;
            // Left null when COMPARISON_PROPERTIES is absent, which makes all three sections load.
            // A list limits the load to the section numbers it contains.
            List<int> oDisplaySectionsResponse = null;
            List<String> lstBoqItems = null;
            CTools oCTools = new CTools(ref moBaton);
            List<int> lstOriginIds = null;
            string sOriginIds = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                lstOriginIds = new List<Int32>();

                oDataResponse = new DataResponse();

                // Both the request and its property list must be present, or no property can be
                // read at all.
                if (oGetTenderComparisonRequest == null || oGetTenderComparisonRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, CEnumerator.TTAMessages.MANDATORY_PARAMETERS_MISSING), string.Empty, -1, -1, string.Empty, (int)CEnumerator.ErrorLevel.ERROR, null, CEnumerator.MessageType.USERLOG, null, CEnumerator.ReturnCode.GENERIC_ERR, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.GENERIC_ERR;
                    return oDataResponse;
                }

                string bidConditions = string.Empty;

                // Property names are upper-cased before matching, so "tender_id" also matches.
                // When a name appears more than once, the later TENDER_ID, FIELD_LIST or
                // COMPARISON_PROPERTIES value replaces the earlier one.
                for (int i = 0; i < oGetTenderComparisonRequest.objectProperties.Count; i++)
                {
                    if ((oGetTenderComparisonRequest.objectProperties[i].PROPERTY is string && oGetTenderComparisonRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_ID"))
                    {
                        // A TENDER_ID that is not a long or int is ignored, and iTenderId stays at
                        // -1.
                        if (oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is long || oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            iTenderId = oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if ((oGetTenderComparisonRequest.objectProperties[i].PROPERTY is string && oGetTenderComparisonRequest.objectProperties[i].PROPERTY.ToUpper() == "ORIGIN_ID"))
                    {

                        if (oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is long || oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            // A scalar ORIGIN_ID is appended, so repeated ORIGIN_ID entries
                            // accumulate, for example 4 and then 7 give [4, 7].
                            lstOriginIds.Add((int)oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is List<Int32>)
                        {
                            // A value that is already a List<int> replaces any origin ids gathered
                            // so far instead of adding to them.
                            lstOriginIds = oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else
                        {
                            // Any other value shape, such as a parsed array, goes through its
                            // ToObject method. The ids are added only when that conversion yields
                            // a list.
                            var sectionValue = oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>();

                            if (sectionValue is List<long>)
                            {
                                lstOriginIds.AddRange(oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                    else if ((oGetTenderComparisonRequest.objectProperties[i].PROPERTY is string && oGetTenderComparisonRequest.objectProperties[i].PROPERTY.ToUpper() == "COMPARISON_PROPERTIES"))
                    {
                        // A single number selects one section, for example 2 loads only
                        // BID_DETAILS. Each COMPARISON_PROPERTIES entry builds a new list, so only
                        // the last one counts.
                        if (oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is long || oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            oDisplaySectionsResponse = new List<Int32>();
                            oDisplaySectionsResponse.Add((int)oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is List<Int32>)
                        {
                            oDisplaySectionsResponse = new List<Int32>();
                            oDisplaySectionsResponse = oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else
                        {
                            var sectionValue = oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>();

                            if (sectionValue is List<long>)
                            {
                                oDisplaySectionsResponse = new List<Int32>();
                                oDisplaySectionsResponse.AddRange(oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                    else if ((oGetTenderComparisonRequest.objectProperties[i].PROPERTY is string && oGetTenderComparisonRequest.objectProperties[i].PROPERTY.ToUpper() == "FIELD_LIST"))
                    {
                        // FIELD_LIST is a comma-separated column list for the bid-details select.
                        // Values that are not strings are ignored and leave the default column set
                        // in place.
                        if (oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE is string)
                            bidConditions = oGetTenderComparisonRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                if (lstOriginIds != null)
                {
                    if (lstOriginIds != null && lstOriginIds.Count > 0)
                    {
                        // The ids are joined without spaces, for example [4, 7] becomes "4,7".
                        // This text is passed as a positional parameter to every query.
                        sOriginIds = string.Join(",", lstOriginIds);
                    }

                }

                oUtility = new CUtility(ref moBaton);

                if (oGetTenderComparisonRequest.filterCriteria != null && oGetTenderComparisonRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oGetTenderComparisonRequest.filterCriteria);

                    if (sFilterCondition.Length > 0)
                    {
                        // The filter is wrapped so it can be added to an existing WHERE clause,
                        // for example "A=1" becomes " AND ( A=1 )".
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                // The call continues when either a positive tender id or at least one origin id
                // was given, and it is rejected only when both are missing.
                if (iTenderId <= 0 && string.IsNullOrEmpty(sOriginIds))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, CEnumerator.TTAMessages.MANDATORY_PARAMETERS_MISSING), string.Empty, -1, -1, string.Empty, (int)CEnumerator.ErrorLevel.ERROR, null, CEnumerator.MessageType.USERLOG, null, CEnumerator.ReturnCode.GENERIC_ERR, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.GENERIC_ERR;
                    return oDataResponse;
                }

                // Permission is checked against VIEW_BOQ for the tender. On GENERIC_ERR only the
                // status is set here, and the empty response is returned.
                var iRolePermission = CanUserDoThisOperation(System.Convert.ToInt32(iTenderId), CEnumerator.Tender.TeamOperationsPermission.VIEW_BOQ);

                if (iRolePermission == CEnumerator.ReturnCode.GENERIC_ERR) { moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.GENERIC_ERR; return oDataResponse; }

                // Every comma-separated field must be a plain identifier with at most one dotted
                // qualifier and optional surrounding spaces. "TBD.RATE, TBD.MAKE" passes, but
                // "TBD.RATE+1" does not. A single bad field discards the whole list, and the
                // default columns are used instead.
                if (!string.IsNullOrEmpty(bidConditions) && !bidConditions.Split(',').All(sField => Regex.IsMatch(sField, @"^\s*[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?\s*$")))
                {
                    bidConditions = string.Empty;
                }

                lstBoqItems = new List<String>();

                if (bidConditions != null && bidConditions.Length > 0)
                {
                    // The X, Y, Z and MV checks further down compare these split entries by exact
                    // text, so names must match in case and without padding to switch those
                    // subqueries on.
                    lstBoqItems = bidConditions.Split(',').ToList();
                }
                else
                {
                    // None of the default columns include the X., Y., Z. or MV. names, so with the
                    // default list the four optional subquery slots are filled with empty strings.
                    bidConditions = "TV.TENDER_ID,TV.ORIGIN_ID,ORIGIN.ORIGIN_CODE,ORIGIN.ORIGIN_NAME,TBD.BOQ_ITEM_ID,\r\n                                          TBD.RATE,TBD.MAKE,TBD.MODEL,TBD.VENDOR_RATE,TBD.VENDOR_AMOUNT,TBD.BID_ID";
                    lstBoqItems = bidConditions.Split(',').ToList();
                }

                sSQLList = new Dictionary<string, string>();
                CDBManager oCDBManager = new CDBManager(ref moBaton);

                // Section 1, TENDER_BOQ, takes four positional parameters: tender id, origin ids,
                // filter text and the language-specific description column.
                if (oDisplaySectionsResponse == null || oDisplaySectionsResponse.Contains(1))
                {
                    lstLocalInfo = new List<String>();
                    lstLocalInfo.Add(iTenderId.ToString());
                    lstLocalInfo.Add(sOriginIds.ToString());

                    // An empty string is still added when there is no filter, so each later
                    // parameter keeps its position.
                    if (sFilterCondition.Length > 0)
                    {
                        lstLocalInfo.Add(sFilterCondition);
                    }
                    else
                    {
                        lstLocalInfo.Add(string.Empty);
                    }

                    lstLocalInfo.Add(oCTools.GetLanguageSpecificField("DESCRIPTION"));
                    sSQLList.Add("TENDER_BOQ", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_TENDER_COMPARISION_DETAILS, lstLocalInfo));

                }

                // Section 2, BID_DETAILS, takes eight positional parameters in this order: tender
                // id, origin ids, filter, rate subquery, tax-percentage subquery, tax-rate
                // subquery, minimum-vendor subquery and the column list.
                if (oDisplaySectionsResponse == null || oDisplaySectionsResponse.Contains(2))
                {
                    lstLocalInfo = new List<String>();
                    lstLocalInfo.Add(iTenderId.ToString());
                    lstLocalInfo.Add(sOriginIds.ToString());

                    if (sFilterCondition.Length > 0)
                    {
                        lstLocalInfo.Add(sFilterCondition);
                    }
                    else
                    {
                        lstLocalInfo.Add(string.Empty);
                    }

                    if (lstBoqItems != null && lstBoqItems.Count > 0)
                    {
                        // The rate subquery is included only when at least one X.* rate or amount
                        // column is requested, and the query receives an empty string otherwise.
                        if (lstBoqItems.Contains("X.MATERIAL_RATE") || lstBoqItems.Contains("X.LABOUR_RATE") || lstBoqItems.Contains("X.SUPPLY_RATE") || lstBoqItems.Contains("X.INSTALLATION_RATE") || lstBoqItems.Contains("X.OTHER_AMOUNT"))
                        {
                            lstLocalInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_VENDOR_BOQ_BID_RATE_RATE));
                        }
                        else
                        {
                            lstLocalInfo.Add(string.Empty);
                        }

                        // The Y.* tax-percentage columns each need the tax-percentage subquery, so
                        // any one of them pulls it in.
                        if (lstBoqItems.Contains("Y.MATERIAL_TAX_PERCENTAGE") || lstBoqItems.Contains("Y.LABOUR_TAX_PERCENTAGE") || lstBoqItems.Contains("Y.SUPPLY_TAX_PERCENTAGE") || lstBoqItems.Contains("Y.INSTALLATION_TAX_PERCENTAGE") || lstBoqItems.Contains("Y.OTHER_TAX_PERCENTAGE"))
                        {
                            lstLocalInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_VENDOR_BOQ_BID_TAX_PERCENTAGE_RATE));
                        }
                        else
                        {
                            lstLocalInfo.Add(string.Empty);
                        }

                        // Z.* tax-amount columns are handled the same way with their own subquery.
                        if (lstBoqItems.Contains("Z.MATERIAL_TAX_RATE") || lstBoqItems.Contains("Z.LABOUR_TAX_RATE") || lstBoqItems.Contains("Z.SUPPLY_TAX_RATE") || lstBoqItems.Contains("Z.INSTALLATION_TAX_RATE") || lstBoqItems.Contains("Z.OTHER_TAX_RATE"))
                        {
                            lstLocalInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_VENDOR_BOQ_BID_TAX_RATE));
                        }
                        else
                        {
                            lstLocalInfo.Add(string.Empty);
                        }

                        if (lstBoqItems.Contains("MV.MIN_VENDOR_RATE") || lstBoqItems.Contains("MV.MIN_VENDOR_AMOUNT"))
                        {
                            // The minimum-vendor subquery is parameterised only by the joined
                            // origin ids.
                            List<string> lstBoqId = new List<string>();
                            lstBoqId.Add(sOriginIds);
                            lstLocalInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_MIN_VENDOR_BID_RATE_AMOUNT, lstBoqId));
                        }
                        else
                        {
                            lstLocalInfo.Add(string.Empty);
                        }
                    }
                    else
                    {
                        // These four placeholders keep the column list at the same parameter
                        // position when no subquery slot is filled.
                        lstLocalInfo.Add(string.Empty);
                        lstLocalInfo.Add(string.Empty);
                        lstLocalInfo.Add(string.Empty);
                        lstLocalInfo.Add(string.Empty);
                    }

                    // The validated or default column list is added last and becomes the SELECT
                    // list of the bid-details query.
                    lstLocalInfo.Add(bidConditions);

                    sSQLList.Add("BID_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_TENDER_COMPARISION_BID_DETAILS, lstLocalInfo));
                }

                // Section 3, BID_SUMMARY, takes only tender id, origin ids and filter text.
                if (oDisplaySectionsResponse == null || oDisplaySectionsResponse.Contains(3))
                {
                    lstLocalInfo = new List<String>();
                    lstLocalInfo.Add(iTenderId.ToString());
                    lstLocalInfo.Add(sOriginIds.ToString());

                    if (sFilterCondition.Length > 0)
                    {
                        lstLocalInfo.Add(sFilterCondition);
                    }
                    else
                    {
                        lstLocalInfo.Add(string.Empty);
                    }
                    sSQLList.Add("BID_SUMMARY", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.GET_TENDER_COMPARISION_BID_SUMMARY, lstLocalInfo));
                }

                // All selected queries run in one call and come back keyed by TENDER_BOQ,
                // BID_DETAILS and BID_SUMMARY. If the section list matched none of them, the
                // dictionary passed is empty.
                oDataResponse = oCDBManager.GetData(sSQLList);

                var dsWhere = new DataSet();
                List<string> sSQLListUpdate = new List<string>();

                // The three parameters become the SET clause of the tender update: status
                // BidOpened, the current user as opener, and the current time to the second as the
                // opening time.
                CSQLManager.MakeParm(ref dsWhere, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Tender.TEStatus.BidOpened).ToString(), CEnumerator.DBManager.DBOperators.EQ);
                CSQLManager.MakeParm(ref dsWhere, "BID_OPENED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                CSQLManager.MakeParm(ref dsWhere, "BID_OPENED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.EQ);

                // The client's time zone is passed in along with the parameter set when the SET
                // text is built.
                string sUpdatedFields = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsWhere);

                var sLocalInfo = new List<string>();
                sLocalInfo.Add(sUpdatedFields);
                sLocalInfo.Add(iTenderId.ToString());
                // UPDATE_TENDER receives the SET text first and the tender id second.
                sSQLListUpdate.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, CEnumerator.Tender.TenderQueries.UPDATE_TENDER, sLocalInfo));

                // The update runs after the read, and the result of the read does not gate it. Any
                // failure here skips the SUCCESS status below.
                oCDBManager.ExecuteSQL(sSQLListUpdate);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }

            catch (Exception oException)
            {
                // The exception text is logged as a runtime-exception message. ProcessStatus is
                // not changed here, and the method returns whatever oDataResponse held when the
                // failure happened.
                sMessageList = new List<String>();
                sMessageList.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, CEnumerator.TTAMessages.RUN_TIME_EXCEPTION, sMessageList), string.Empty, -1, -1, string.Empty, (int)CEnumerator.ErrorLevel.ERROR, null, CEnumerator.MessageType.USERLOG, null, CEnumerator.ReturnCode.GENERIC_ERR, null);
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnosis = null;
                sMessageList = null;
                lstLocalInfo = null;
                sSQLList = null;

                oUtility = null;
            }

            return oDataResponse;
        }
    }
}
