/*
 * Checks that the calling user holds an accepted invitation to a tender, records the user as a
 * live bid participant when the tender's IS_LIVE status is DBEGAN, then returns up to four result
 * sets for the bid room from one query call. Request properties give the tender id, an origin id
 * and an optional list of which result sets to return. Filter criteria become an extra condition
 * passed into each of those queries. Failures are reported through moBaton.Messages, with
 * ProcessStatus set on most exits, and the caller always gets a DataResponse back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Utilities;
using System.Linq;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using DataRequest = Wrench_DataContract.Utilities.DataRequest;
using DataResponse = Wrench_DataContract.Utilities.DataResponse;
#nullable enable
namespace PelvaNix
{
    public partial class CTender
    {
        #region PRIVATE_MEMBERS
        #endregion
        #region ENTER_BID_ROOM
        /// <summary>
        /// On an early exit the returned DataResponse is the empty one created at the start; it is
        /// replaced only when the final GetData call returns, which is also the only place
        /// ProcessStatus is set to TRUE.
        /// </summary>
        public DataResponse EnterBidRoom(DataRequest oDataRequest)
        {
            CDiagnostics? oDiagnostics = new(ref moBaton);
            CDBManager? oLdbManager = null;
            List<string>? oResults = null;
            List<string>? MessageDetails = null;
            Dictionary<string, string>? oSQLBank = null;
            DataResponse? oDataResponse = new();
            string? sSQL = string.Empty;
            string? sFilterCondition = string.Empty;
            // -1 stands for an id the request did not supply; it is not rejected and is passed as
            // "-1" into the status and detail queries.
            long iTenderId = -1, iItemId = -1;
            List<int>? iDetailToReturn = null;
            CUtility? oUtility = null;
            CTools oTools = new(ref moBaton);
            List<string>? Parms = null;
            DataSet oTenderStatus = null;
            int iStatus = -1;
            DataSet oSliceTender = null;
            int iBidParticipantId = -1;
            DataSet oAddNew = null, oDataSet = null;
            try
            {
                // The diagnosis started here is closed in the finally block with the UNPROCESS
                // trigger, so every return path and the exception path end it.
                oDiagnostics.WrenchDiagnosis();
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDERS, 2, null));
                    moBaton.Messages.ProcessStatus = (int)WrenchCode.FALSE;
                    return (oDataResponse);
                }
                oLdbManager = new CDBManager(ref moBaton);
                // Property names are matched case-insensitively through ToUpper. A repeated
                // ORIGIN_ID or TENDER_ID overwrites the earlier value, while repeated
                // TENDER_PROPERTIES lists are appended. The ids are taken only when the value is
                // boxed as long; any other value type leaves the id at -1.
                foreach (var obj in oDataRequest.objectProperties)
                {
                    if (obj.PROPERTY is string && obj.PROPERTY.ToUpper() == "ORIGIN_ID" && obj.PROPERTY_VALUE is long)
                    {
                        iItemId = (long)obj.PROPERTY_VALUE;
                        continue;
                    }
                    if (obj.PROPERTY is string && obj.PROPERTY.ToUpper() == "TENDER_PROPERTIES")
                    {
                        // The list is created only when TENDER_PROPERTIES appears, so null later
                        // means all four result sets are wanted, while an empty list means none is
                        // queried.
                        iDetailToReturn ??= new List<int>();
                        if (obj.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            iDetailToReturn.AddRange(obj.PROPERTY_VALUE.ToObject<List<int>>());
                        }
                        continue;
                    }
                    if (obj.PROPERTY is string && obj.PROPERTY.ToUpper() == "TENDER_ID")
                    {
                        if (obj.PROPERTY_VALUE is long)
                        {
                            iTenderId = (long)obj.PROPERTY_VALUE;
                        }
                        continue;
                    }
                }
                oUtility = new CUtility(ref moBaton);
                //Create Tender Filter...
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // A non-empty condition is wrapped so it can follow an existing condition, for
                    // example "X = 1" becomes " AND ( X = 1 )"; an empty result leaves
                    // sFilterCondition empty.
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }
                //Check tender status...
                MessageDetails = new List<string>();
                // Template 105 receives tender id, origin id and user id in this order.
                MessageDetails.Add(iTenderId.ToString());
                MessageDetails.Add(iItemId.ToString());
                MessageDetails.Add(moBaton.iUserId.ToString());
                Parms = new List<string>();
                Parms.Add(CSQLManager.GetSQL(Modules.TENDERS, 105, MessageDetails));
                oTenderStatus = new DataSet();
                oTenderStatus = oLdbManager.GetData(Parms);
                //Check User Invitation for BID...
                if (oTenderStatus == null || oTenderStatus.Tables.Count < 1 || oTenderStatus.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDERS, 137, null));
                    moBaton.Messages.ProcessStatus = (int)WrenchCode.FALSE;
                    return (oDataResponse);
                }
                // A blank INVITATION_ACCEPTED_ON, including a database null, which ToString turns
                // into an empty string, stops the method with message 147. Unlike the previous
                // check, this exit leaves ProcessStatus unchanged.
                if (oTenderStatus != null && oTenderStatus.Tables.Count > 0 && oTenderStatus.Tables[0].Rows.Count > 0 && oTenderStatus.Tables[0].Rows[0]["INVITATION_ACCEPTED_ON"].ToString().Trim().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDERS, 147, null));
                    return (oDataResponse);
                }
                //Move User to BID PARTICIPANTS Table if DBEGAN
                MessageDetails = new List<string>();
                MessageDetails.Add(iTenderId.ToString());
                Parms = new List<string>();
                Parms.Add(CSQLManager.GetSQL(Modules.TENDERS, 101, MessageDetails));
                oSliceTender = new DataSet();
                // Participant registration needs a row from query 101 whose IS_LIVE parses to
                // DBEGAN. If the value is not numeric, TryParse sets iStatus to 0.
                oSliceTender = oLdbManager.GetData(Parms);
                if (oSliceTender != null && oSliceTender.Tables.Count > 0 && oSliceTender.Tables[0].Rows.Count > 0)
                {
                    Parms = new List<string>();
                    int.TryParse(oSliceTender.Tables[0].Rows[0]["IS_LIVE"].ToString(), out iStatus);
                    if (iStatus == (int)CTenderEnumerator.LiveStatuses.DBEGAN)
                    {
                        oAddNew = new DataSet();
                        CSQLManager.MakeParm(ref oAddNew, "TENDER_ID", DataTypes.INT, iTenderId.ToString(), DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oAddNew, "USER_ID", DataTypes.INT, moBaton.iUserId.ToString(), DBOperators.EQUAL);
                        // An existing participant row for this tender and user gets a SET
                        // statement for LOGIN_ID and LIVE_ON, passed to template 1024 with the
                        // tender and user ids. Otherwise a full insert with a new id from
                        // GetNextId is built.
                        if (oLdbManager.GetRowCount("TENDER_BID_PARTICIPANTS", "TENDER_ID", oAddNew) > 0)
                        {
                            MessageDetails = new List<string>();
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "LOGIN_ID", DataTypes.INT, moBaton.miLoginId.ToString(), DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDataSet, "LIVE_ON", DataTypes.DTTM, oTools.GetDate(TimeAccuracy.SECONDS), DBOperators.EQUAL);
                            sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            MessageDetails.Add(sSQL);
                            MessageDetails.Add(iTenderId.ToString());
                            MessageDetails.Add(moBaton.iUserId.ToString());
                            Parms.Add(CSQLManager.GetSQL(Modules.TENDERS, 1024, MessageDetails));
                        }
                        else
                        {
                            // Each branch leaves exactly one statement in Parms, so the count
                            // check below is met whenever registration runs.
                            iBidParticipantId = GetNextId(Tender.Identifiers.TENDER_BID_PARTICIPANTS_ID);
                            Parms = new List<string>();
                            oAddNew = new DataSet();
                            CSQLManager.MakeParm(ref oAddNew, "BID_PARTICIPANT_ID", DataTypes.INT, iBidParticipantId.ToString(), DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oAddNew, "TENDER_ID", DataTypes.INT, iTenderId.ToString(), DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oAddNew, "LOGIN_ID", DataTypes.INT, moBaton.miLoginId.ToString(), DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oAddNew, "USER_ID", DataTypes.INT, moBaton.iUserId.ToString(), DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oAddNew, "LIVE_ON", DataTypes.DTTM, oTools.GetDate(TimeAccuracy.SECONDS), DBOperators.EQUAL);
                            Parms.Add(CSQLManager.GetSQL("TENDER_BID_PARTICIPANTS", oAddNew));
                        }
                        // Only DB_OPERATION_FAILED stops the method here. Any other return code
                        // from ExecuteSQL lets it go on to the queries.
                        if (Parms.Count > 0 && (int)oLdbManager.ExecuteSQL(Parms) == (int)WrenchCode.DB_OPERATION_FAILED)
                        {
                            moBaton.Messages.ProcessStatus = (int)WrenchCode.FALSE;
                            return (oDataResponse);
                        }
                    }
                }
                // Each requested result set adds one query to oSQLBank under its own key, and the
                // whole dictionary is handed to GetData in one call.
                oSQLBank = new Dictionary<string, string>();
                Parms = new List<string>();
                //To receive bid item header details...
                if (iDetailToReturn == null || iDetailToReturn.Contains((int)Tender.BidProperties.BID_HEADER_DATA))
                {
                    MessageDetails = new List<string>();
                    MessageDetails.Add(iTenderId.ToString());
                    // An empty string is added when there is no filter, so the values after it
                    // keep their positions in the list.
                    if (sFilterCondition.Length > 0)
                    {
                        MessageDetails.Add(sFilterCondition);
                    }
                    else
                    {
                        MessageDetails.Add("");
                    }
                    MessageDetails.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    MessageDetails.Add(moBaton.iUserId.ToString());
                    MessageDetails.Add(iItemId.ToString());
                    oSQLBank.Add("BID_HEADER_DETAILS", CSQLManager.GetSQL(Modules.TENDERS, 86, MessageDetails));
                }
                //To receive bid item details...
                if (iDetailToReturn == null || iDetailToReturn.Contains((int)Tender.BidProperties.BID_DATA))
                {
                    MessageDetails = new List<string>();
                    MessageDetails.Add(iTenderId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        MessageDetails.Add(sFilterCondition);
                    }
                    else
                    {
                        MessageDetails.Add("");
                    }
                    MessageDetails.Add(moBaton.iUserId.ToString());
                    MessageDetails.Add(iItemId.ToString());
                    oSQLBank.Add("BID_ITEM_DETAILS", CSQLManager.GetSQL(Modules.TENDERS, 87, MessageDetails));
                }
                //To receive bid item history details...
                if (iDetailToReturn == null || iDetailToReturn.Contains((int)Tender.BidProperties.BID_HISTORY_DATA))
                {
                    MessageDetails = new List<string>();
                    MessageDetails.Add(iTenderId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        MessageDetails.Add(sFilterCondition);
                    }
                    else
                    {
                        MessageDetails.Add("");
                    }
                    MessageDetails.Add(moBaton.iUserId.ToString());
                    MessageDetails.Add(iItemId.ToString());
                    oSQLBank.Add("BID_HISTORY", CSQLManager.GetSQL(Modules.TENDERS, 91, MessageDetails));
                }
                //To receive bid item alert details...
                if (iDetailToReturn == null || iDetailToReturn.Contains((int)Tender.BidProperties.BID_ALERTS_DATA))
                {
                    MessageDetails = new List<string>();
                    MessageDetails.Add(iTenderId.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        MessageDetails.Add(sFilterCondition);
                    }
                    else
                    {
                        MessageDetails.Add("");
                    }
                    MessageDetails.Add(moBaton.iUserId.ToString());
                    MessageDetails.Add(iItemId.ToString());
                    oSQLBank.Add("BID_ALERTS", CSQLManager.GetSQL(Modules.TENDERS, 97, MessageDetails));
                }
                // With an empty TENDER_PROPERTIES list, GetData receives an empty dictionary.
                oDataResponse = oLdbManager.GetData(oSQLBank);
                moBaton.Messages.ProcessStatus = (int)WrenchCode.TRUE;
            }
            catch (Exception loEx)
            {
                // The exception text goes into message 1, but ProcessStatus is not changed here.
                // If the failure comes before GetData returns, the response is still the empty
                // initial one.
                oResults = new List<string>();
                oResults.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDERS, 1, oResults));
            }
            finally
            {
                // Clearing the locals after the diagnosis call does not change oDataResponse,
                // which is returned after the finally block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.UNPROCESS);
                oDiagnostics = null;
                oLdbManager = null;
                oResults = null;
                MessageDetails = null;
                oSQLBank = null;
                oUtility = null;
                iDetailToReturn = null;
            }
            return (oDataResponse);
        }
        #endregion
    }
}
