/*
 * Builds one named SQL query for each requested section of a vendor's bid room view and fetches
 * them all in a single data call. The caller's properties give the vendor bid id, the bid room
 * link id and an optional list of layout types, and an optional filter is added to every query. A
 * private helper queues the update statements that reset a bid for revision and runs them in one
 * batch. Both methods report problems through moBaton's messages instead of throwing. Both wrap
 * their work in a diagnostics start and end pair that runs on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Microsoft.SqlServer.Server;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CTender
    {
        #region REFERNCE

        #region Local Variables


        #endregion

        #region Local Functions

        #region To Get Vendor Bid Room General Details

        /// <summary>
        /// Returns a response holding one result per selected section, keyed by names such as
        /// VENDOR_DETAILS. When no TENDER_PROPERTIES entry is sent, every section is queried. For
        /// example, sending TENDER_PROPERTIES [3, 6] yields only VENDOR_DETAILS and
        /// VENDOR_ITEM_DETAILS. Layout types that no section checks, such as 1, 2 or 5, select
        /// nothing.
        /// </summary>
        public DataResponse GetVendorBidRoomDetails(DataRequest oDataRequest)
        {
            CDiagnostics oWD = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParamList = null;
            Dictionary<string, string> oSQLList = null;
            DataResponse oDataResponse = new DataResponse();
            List<string> oMessageParams = null;
            string sFilterCondition = string.Empty;
            // Keeps -1 when ORIGIN_ID is missing or its value is not a long, and that -1 is then
            // passed to every query.
            long lVendorBidId = -1;
            List<int> oLayoutType = null;
            CUtility oUtility = null;
            CTools oTools = new CTools(ref moBaton);
            // Defaults to -1 when TENDER_ID is absent, which also means the ADDONS section cannot
            // match a configured template id that is not -1.
            long lBidRoomLinkId = -1;
            string sTenderTempId = string.Empty;

            try
            {
                oWD.WrenchDiagnosis(DiagnosisTrigger.Start);

                // A missing request or property list sets an error status and returns the empty
                // response before any query is built. The finally block still ends the
                // diagnostics.
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 2, null, 1), GlobalConstants.EmptyString, -1, -1, GlobalConstants.EmptyString, (int)ErrorFlowControl.Continue, null, MessageType.Error, null, ReturnCode.Error, null);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Error;
                    return oDataResponse;
                }

                oDBManager = new CDBManager(ref moBaton);
                // Null here means "all sections". It only becomes a list once a TENDER_PROPERTIES
                // entry is read.
                oLayoutType = null;
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Property names are matched case-insensitively through ToUpper, so
                    // "origin_id" and "ORIGIN_ID" are treated alike.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "ORIGIN_ID")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lVendorBidId = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "TENDER_PROPERTIES")
                        {
                            // The value must convert to a numeric list. Its items are then read as
                            // ints and appended, so several TENDER_PROPERTIES entries add up. An
                            // empty list leaves oLayoutType non-null but empty, which selects no
                            // section.
                            if ((oDataRequest.objectProperties[i].PROPERTY_VALUE).ToObject<List<long>>() is List<long>)
                            {
                                oLayoutType = oLayoutType ?? new List<int>();
                                oLayoutType.AddRange((oDataRequest.objectProperties[i].PROPERTY_VALUE).ToObject<List<int>>());
                            }
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "TENDER_ID")
                        {
                            // Unlike ORIGIN_ID, no type check comes before this assignment.
                            lBidRoomLinkId = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }

                    }
                }

                oUtility = new CUtility(ref moBaton);
                // When there is no filter criteria, sFilterCondition stays empty and each query
                // gets an empty string in its place.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // The condition is wrapped as " AND ( ... )" so it can be appended to an
                        // existing WHERE clause. For example, a built condition of X = 1 becomes "
                        // AND ( X = 1 )".
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                // Each key names one result in the response. Every key is added at most once per
                // call, so Dictionary.Add never meets a duplicate here.
                oSQLList = new Dictionary<string, string>();

                //For Vendor details
                if (oLayoutType == null || oLayoutType.Contains(3))
                {
                    // Parameters are positional: vendor bid id, filter text, bid room link id,
                    // then user id. Their order must match the placeholders of the SQL template
                    // fetched by number. The sections below repeat this order unless noted
                    // otherwise.
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        // An empty string keeps the filter slot filled, so the later parameters
                        // stay in their positions when no filter applies.
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("VENDOR_DETAILS", CSQLManager.GetSQL(Modules.Tender, 2026, oParamList));
                }

                //For Vendor Additional details
                if (oLayoutType == null || oLayoutType.Contains(4))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("VENDOR_ADDITIONAL_DETAILS", CSQLManager.GetSQL(Modules.Tender, 2027, oParamList));
                }

                //For Vendor item details
                if (oLayoutType == null || oLayoutType.Contains(6))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("VENDOR_ITEM_DETAILS", CSQLManager.GetSQL(Modules.Tender, 2036, oParamList));
                }

                //For Vendor term details
                if (oLayoutType == null || oLayoutType.Contains(7))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("VENDOR_TERM_DETAILS", CSQLManager.GetSQL(Modules.Tender, 2029, oParamList));
                }

                //For Additional document
                if (oLayoutType == null || oLayoutType.Contains(8))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("VENDOR_DOCUMENTS", CSQLManager.GetSQL(Modules.Tender, 2034, oParamList));
                }

                //For Vendor Contact
                if (oLayoutType == null || oLayoutType.Contains(9))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    // The contact section passes only three parameters and does not include the
                    // user id, unlike its neighbours.
                    oSQLList.Add("VENDOR_CONTACT", CSQLManager.GetSQL(Modules.Tender, 2033, oParamList));
                }

                // Vendor Offer
                if (oLayoutType == null || oLayoutType.Contains(10))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("VENDOR_OFFER", CSQLManager.GetSQL(Modules.Tender, 2037, oParamList));
                }

                // Litigation_On
                if (oLayoutType == null || oLayoutType.Contains(11))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("LITIGATION_ON", CSQLManager.GetSQL(Modules.Tender, 2111, oParamList));
                }
                // Reverebles
                if (oLayoutType == null || oLayoutType.Contains(12))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("REVERABLE_COST", CSQLManager.GetSQL(Modules.Tender, 2129, oParamList));
                }

                // Bid Invoice_Cost
                if (oLayoutType == null || oLayoutType.Contains(13))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("INVOCE_COST", CSQLManager.GetSQL(Modules.Tender, 2128, oParamList));
                }

                // Allowance
                if (oLayoutType == null || oLayoutType.Contains(14))
                {
                    oParamList = new List<string>();
                    oParamList.Add(lVendorBidId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oParamList.Add(sFilterCondition);
                    }
                    else
                    {
                        oParamList.Add("");
                    }
                    oParamList.Add(lBidRoomLinkId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    oSQLList.Add("ALLOWANCE", CSQLManager.GetSQL(Modules.Tender, 2130, oParamList));
                }

                // ADDONS
                if (oLayoutType == null || oLayoutType.Contains(15))
                {

                    // The ADDONS section depends on an application setting. When the setting is
                    // blank or differs from the requested link id, no ADDONS query is added even
                    // if layout 15 was asked for.
                    sTenderTempId = oTools.GetAppKeyValue("BID_ROOM_TEMPLATE_ID");
                    // Convert.ToInt64 throws on a non-numeric setting. The catch block turns that
                    // into an error message, and no query runs.
                    if (!string.IsNullOrWhiteSpace(sTenderTempId) && lBidRoomLinkId == Convert.ToInt64(sTenderTempId))
                    {
                        oParamList = new List<string>();
                        oParamList.Add(lVendorBidId.ToString());
                        if (sFilterCondition.Length > 0)
                        {
                            oParamList.Add(sFilterCondition);
                        }
                        else
                        {
                            oParamList.Add("");
                        }
                        // The ADDONS query takes three parameters with no link id, so its third
                        // placeholder is the user id, not the link id as in the other sections.
                        oParamList.Add(moBaton.iUserId.ToString());
                        oSQLList.Add("ADDONS", CSQLManager.GetSQL(Modules.Tender, 2131, oParamList));
                    }
                }

                // All selected queries go in one call. If the dictionary is empty because no
                // section matched, GetData still receives it. The empty response created at the
                // start is replaced only if this call returns.
                oDataResponse = oDBManager.GetData(oSQLList, false, null);
                // Success is recorded only after GetData returns without an exception. A failure
                // inside it lands in the catch with the empty response kept.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes a parameter of the module's generic error message.
                // The method then returns whatever response it holds, which is the initial empty
                // one.
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 1, oMessageParams, 1), GlobalConstants.EmptyString, -1, -1, GlobalConstants.EmptyString, (int)ErrorFlowControl.Continue, null, MessageType.Error, null, ReturnCode.Error, null);
            }
            finally
            {
                // Runs after both the early return and the catch, so every start trigger is paired
                // with an end.
                oWD.WrenchDiagnosis(DiagnosisTrigger.End);
                oWD = null;
                oDBManager = null;
                oMessageParams = null;
                oParamList = null;
                oSQLList = null;
                oUtility = null;
                oLayoutType = null;
            }
            return oDataResponse;
        }

        #endregion

        #region To Manage Revise Bid

        /// <summary>
        /// Runs the updates that put a bid back into an editable state in one ExecuteSQL call, and
        /// marks the bid as read when a user is known. Returns Success only when the batch does not
        /// report Error and nothing throws. The guard, an exception or a failed batch each leave it
        /// at Error.
        /// </summary>
        private ReturnCode ManageReviseBidSession(int iBidId)
        {
            // Starting at Error means every early return and the exception path report failure
            // without setting it again.
            ReturnCode oReturnCode = ReturnCode.Error;
            CDiagnostics oWD = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMessageParams = null;
            List<string> oSQLList = null;
            List<string> oSQLParam = null;

            CTools oTools = new CTools(ref moBaton);
            try
            {
                oWD.WrenchDiagnosis(DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                // Bid ids below 1 add an error message and return Error before any statement is
                // built.
                if (iBidId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 2, null, 1), GlobalConstants.EmptyString, -1, -1, GlobalConstants.EmptyString, (int)ErrorFlowControl.Continue, null, MessageType.Error, null, ReturnCode.Error, null);
                    return oReturnCode;
                }
                oSQLList = new List<string>();
                oSQLParam = new List<string>();
                // Each statement gets a fresh parameter list with the bid id as its only
                // placeholder value.
                oSQLParam.Add(iBidId.ToString());
                oSQLList.Add(CSQLManager.GetSQL(Modules.Tender, 4012, oSQLParam));//To Update Bid Header
                oSQLParam = new List<string>();
                oSQLParam.Add(iBidId.ToString());
                oSQLList.Add(CSQLManager.GetSQL(Modules.Tender, 4013, oSQLParam));//To Update Bid Staus

                // A user id of 0 skips the read mark, so the batch then holds two statements
                // instead of three.
                if (moBaton.iUserId != 0)
                {
                    oSQLParam = new List<string>();
                    oSQLParam.Add(iBidId.ToString());
                    oSQLParam.Add(moBaton.iUserId.ToString());
                    oSQLList.Add(CSQLManager.GetSQL(Modules.Tender, 2024, oSQLParam));//To mark Read a Bid
                }

                // The statements are only collected above. They run here together, in the order
                // they were added.
                if ((int)oDBManager.ExecuteSQL(oSQLList) == (int)ReturnCode.Error)
                    return oReturnCode;

                // Reached only after ExecuteSQL returns something other than Error.
                oReturnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 1, oMessageParams, 1), GlobalConstants.EmptyString, -1, -1, GlobalConstants.EmptyString, (int)ErrorFlowControl.Continue, null, MessageType.Error, null, ReturnCode.Error, null);
            }
            finally
            {
                // Closes the diagnostics pair for the early returns as well as the normal path.
                oWD.WrenchDiagnosis(DiagnosisTrigger.End);
                oWD = null;
                oDBManager = null;
                oSQLList = null;
                oMessageParams = null;
                oSQLParam = null;
            }
            return oReturnCode;
        }
        #endregion

        #endregion

        #endregion
    }
}
