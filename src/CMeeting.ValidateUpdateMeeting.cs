/*
 * Checks a meeting update request against the stored meeting before it is applied, and reports
 * every rule it breaks instead of stopping at the first one. The stored header is read first; its
 * status, the caller's access, the reference number, order, times, access type and meeting type
 * are checked against it. Deliverables, internal users, external users and agendas are then each
 * checked on their own. For each list, the stored rows are loaded into a DataTable, the request's
 * removals and additions are applied in memory, and the result is checked for duplicates. Each
 * failure adds an error message to the shared baton and clears a local flag; any exception becomes
 * one generic error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.DirectoryServices;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Meeting;
using Wrench_SQLBank;

using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using Wrench_Radar;
using System.Web.Services;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_FileManager;
using Wrench_DataContract;

using System.Net.Mail;
using Wrench_MessageBank;

namespace PelvaNix
{
    /// <summary>
    /// Class for Meeting module
    /// </summary>
    public partial class CMeeting
    {
        /// <summary>
        /// Returns the API return code. Every failed check adds an error message to
        /// moBaton.Messages and passes nApiReturnCode by ref, so the message call can change the
        /// code. The method keeps going after a failure, so one call can report several problems.
        /// When every check passes, the code is set to OK at the end. The request's meetingHeader
        /// and its MEETING_ID are read throughout without a null check, so the caller must always
        /// supply them.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateMeeting(Meeting oUpdateMeeting)
        {
            // Diagnostics are bound to the shared baton and bracket the call. The entry trigger
            // fires at the start of the try block and the exit trigger fires in finally, so both
            // fire even when a check throws.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nApiReturnCode = CEnumerator.ReturnCode.OK;
            CDBManager oCDBManager = null;
            DataSet oDataSetMain = null;
            DataRow[] oDataRows = null;
            DataSet oMeetingHeaderDs = null;
            DataSet oAccessDs = null;
            DataSet oAccessDs1 = null;
            DataSet oMeetingInternalUsersCheck = null;
            DataSet oParmsds = null;
            List<MeetingDeliverable> oMeetingDeliverableDelete = null;
            List<MeetingUser> oMeetingUsersDelete = null;
            List<string> oParms = null;
            DateTime? nStartTime = null;
            DateTime? nEndTime = null;
            // Becomes false as soon as any check fails, and it is never set back to true. Only a
            // value of true at the end leads to the explicit OK.
            bool bValidate = true;
            // bValidate1 and bValidate2 record whether a usable start and end time were found. The
            // start/end comparison later runs only when both are still true.
            bool bValidate1 = true;
            bool bValidate2 = true;
            string strUserIds = string.Empty;
            // Holds the MEETING_ID that owns the requested reference number. Further down, the
            // deliverable checks reuse it to hold a task's PROCESS_ID.
            int nMeetingRefNo = -1;
            int nMeetingStatus = -1;
            List<MeetingExternalUser> oMeetingExternalUsersDelete = null;
            CMail Cm = null;
            List<MeetingAgenda> oMeetingAgendasAdd = null;
            List<MeetingAgenda> oMeetingAgendasUpdate = null;
            List<MeetingAgenda> oMeetingAgendasDelete = null;
            DataRow[] oMeetingAgendasDataRows = null;
            string strUserId = string.Empty;
            // Holds the configured MEETING_TYPE_IS_MANDATORY flag; only a value of 1 switches on
            // the meeting type checks. nDelCheck receives the stored MEETING_TYPE_ID when the
            // request gives none.
            int nAccesCheck = -1;
            int nDelCheck = -1;
            DataSet oMeetingWBSCheckDs = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnAPIEntry);

                oCDBManager = new CDBManager(ref moBaton);

                // A null request is rejected at once with message 2. Nothing below it could run
                // without a request.
                if (oUpdateMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 2, null, 1)
                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                    return nApiReturnCode;
                }

                oParms = new List<string>();
                oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id

                // Reads the stored header of the meeting being updated, cut down to the listed
                // columns. Every header check below sits inside the non-empty checks on this
                // result, so a meeting id with no stored row skips all of them.
                oMeetingHeaderDs = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 2, oParms), "MEETING_REF_NO,STATUS,VENUE,START_TIME,END_TIME"));
                if (oMeetingHeaderDs != null)
                {
                    if (oMeetingHeaderDs.Tables.Count > 0)
                    {
                        if (oMeetingHeaderDs.Tables[0].Rows.Count > 0)
                        {
                            // If STATUS does not parse, nMeetingStatus keeps its starting value of
                            // -1. That value matches neither Saved nor Scheduled, so the meeting
                            // is then handled like a locked one.
                            int.TryParse(oMeetingHeaderDs.Tables[0].Rows[0]["STATUS"].ToString(), out nMeetingStatus);
                            // Only Saved or Scheduled meetings may be edited in general. For any
                            // other status, the error depends on whether the request carries user
                            // changes.
                            if (nMeetingStatus != (int)CEnumerator.MeetingStatus.Saved && nMeetingStatus != (int)CEnumerator.MeetingStatus.Scheduled)
                            {
                                if (oUpdateMeeting.meetingUsers != null && oUpdateMeeting.meetingUsers.Count > 0)
                                {
                                    // A request that changes users on a Completed or Cancelled
                                    // meeting gets message 190. Any other locked status with user
                                    // changes gets message 163.
                                    if (nMeetingStatus == (int)CEnumerator.MeetingStatus.Completed || nMeetingStatus == (int)CEnumerator.MeetingStatus.Cancelled)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 190, null, 1)
                                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 163, null, 1)
                                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }
                                }
                                else
                                {
                                    // A locked meeting with no user changes in the request gets
                                    // message 24.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 24, null, 1)
                                  , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                }
                            }
                            else
                            {
                            
                                // The login name is upper-cased before the comparison, so any
                                // casing of "ADMIN" skips the per-user access query.
                                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                                {
                                    oParms = new List<string>();
                                    oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                                    oParms.Add(moBaton.msLoginName); // Login name
                                    oAccessDs = new DataSet();
                                    // Query 39 takes the meeting id and the login name. An empty
                                    // or missing result means this user has no edit access to the
                                    // meeting.
                                    oAccessDs = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 39, oParms));
                                    if (oAccessDs == null || oAccessDs.Tables.Count < 1 || oAccessDs.Tables[0].Rows.Count < 1)
                                    {
                                        // The access error differs by status: message 139 for a
                                        // Saved meeting and message 72 for a Scheduled one.
                                        if (nMeetingStatus == (int)CEnumerator.MeetingStatus.Saved)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 139, null, 1)
                                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                            bValidate = false;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 72, null, 1)
                                     , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                            bValidate = false;
                                        }
                                    }
                                }
                            }

                            // The reference number check runs whatever the status branch above
                            // decided. It runs only when the request supplies a non-empty
                            // MEETING_REF_NO.
                            if (!string.IsNullOrEmpty(oUpdateMeeting.meetingHeader.MEETING_REF_NO))
                            {
                                oParmsds = new DataSet();
                                CSQLManager.MakeParm(ref oParmsds, "MEETING_REF_NO", CEnumerator.DBManager.DataTypes.STRING,
                                oUpdateMeeting.meetingHeader.MEETING_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                                // Looks up which meeting already holds this reference number. A
                                // positive id that differs from this meeting's id means another
                                // meeting owns it, for example id 41 found while updating meeting
                                // 57, which gives message 13. Finding the meeting's own id is
                                // allowed.
                                oCDBManager.GetFieldValue("MEETING_HEADER", "MEETING_ID", ref nMeetingRefNo, oParmsds);
                                if (nMeetingRefNo > 0 && nMeetingRefNo != Convert.ToInt32(oUpdateMeeting.meetingHeader.MEETING_ID))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 13, null, 1)
                            , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                }
                            }

                            // An ORDER_ID that is null or int.MinValue counts as "not supplied"
                            // and is not checked. A supplied id must match at least one
                            // ORDER_MASTER row, or message 11 is added.
                            if (oUpdateMeeting.meetingHeader.ORDER_ID != null && oUpdateMeeting.meetingHeader.ORDER_ID != int.MinValue)
                            {
                                oParmsds = new DataSet();
                                CSQLManager.MakeParm(ref oParmsds, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT,
                                oUpdateMeeting.meetingHeader.ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                if (oCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oParmsds) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 11, null, 1)
                                           , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                }
                            }

                            // When the request gives a start time, it is used. When it gives none
                            // (null or DateTime.MinValue), the stored START_TIME is parsed
                            // instead. Either way, the comparison below always sees a full
                            // start/end pair.
                            if (oUpdateMeeting.meetingHeader.START_TIME != null && oUpdateMeeting.meetingHeader.START_TIME != DateTime.MinValue)
                            {
                                if (oUpdateMeeting.meetingHeader.START_TIME != null && oUpdateMeeting.meetingHeader.START_TIME != DateTime.MinValue)
                                {
                                    // The inner test repeats the outer one, so in practice this
                                    // assignment is the branch that runs.
                                    nStartTime = oUpdateMeeting.meetingHeader.START_TIME;
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 69, null, 1)
                                            , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                    bValidate1 = false;
                                }
                            }
                            else
                            {
                                // Convert.ToDateTime on the stored value's string form throws if
                                // that value is empty or not a date. The catch block then reports
                                // it as the generic error.
                                nStartTime = Convert.ToDateTime(oMeetingHeaderDs.Tables[0].Rows[0]["START_TIME"].ToString());
                            }
                            // The end time follows the same rule as the start time: the request
                            // value if given, otherwise the stored END_TIME.
                            if (oUpdateMeeting.meetingHeader.END_TIME != null && oUpdateMeeting.meetingHeader.END_TIME != DateTime.MinValue)
                            {
                                if (oUpdateMeeting.meetingHeader.END_TIME != null && oUpdateMeeting.meetingHeader.END_TIME != DateTime.MinValue)
                                {
                                    nEndTime = oUpdateMeeting.meetingHeader.END_TIME;
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 70, null, 1)
                                            , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                    bValidate2 = false;
                                }
                            }
                            else
                            {
                                nEndTime = Convert.ToDateTime(oMeetingHeaderDs.Tables[0].Rows[0]["END_TIME"].ToString());
                            }

                            if (bValidate2)
                            {
                                // DateTime.Compare returns 1 only when the start is strictly later
                                // than the end. For example, 10:00 to 09:30 gives message 12,
                                // while equal start and end times pass.
                                if (bValidate1 && DateTime.Compare((DateTime)nStartTime, (DateTime)nEndTime) == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 12, null, 1)
                                    , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                }
                            }

                            // Access types 2 and 3 each run two extra queries on the meeting id. A
                            // row returned by either query blocks the change.
                            if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 2 || oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 3)
                            {
                                oParms = new List<string>();
                                oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                                oAccessDs1 = new DataSet();
                                if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 2)
                                {
                                    // First check: query 77 for type 2 and query 65 for type 3. A
                                    // non-empty result gives message 95 or 147 respectively.
                                    oAccessDs1 = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 77, oParms));
                                }
                                else if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 3)
                                {
                                    oAccessDs1 = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 65, oParms));
                                }
                                if (oAccessDs1 != null && oAccessDs1.Tables.Count > 0 && oAccessDs1.Tables[0].Rows.Count > 0)
                                {
                                    if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 95, null, 1)
                                     , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    }
                                    else if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 3)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 147, null, 1)
                                     , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    }

                                    bValidate = false;
                                }

                                // Second check, run even if the first one failed: query 78 for
                                // type 2 and query 76 for type 3. A non-empty result gives message
                                // 183 or 176 respectively.
                                oParms = new List<string>();
                                oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                                oAccessDs1 = new DataSet();
                                if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 2)
                                {
                                    oAccessDs1 = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 78, oParms));
                                }
                                else if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 3)
                                {
                                    oAccessDs1 = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 76, oParms));
                                }
                                if (oAccessDs1 != null && oAccessDs1.Tables.Count > 0 && oAccessDs1.Tables[0].Rows.Count > 0)
                                {
                                    if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 183, null, 1)
                                      , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    }
                                    else if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE == 3)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 176, null, 1)
                                      , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    }

                                    bValidate = false;
                                }
                            }
                            // Reads the MEETING_TYPE_IS_MANDATORY setting from CONFIG_MOM with no
                            // filter. The meeting type checks run only when it equals 1.
                            oCDBManager.GetFieldValue("CONFIG_MOM", "MEETING_TYPE_IS_MANDATORY", ref nAccesCheck);
                            if (nAccesCheck == 1)
                            {
                                // A supplied MEETING_TYPE_ID (not null and not int.MinValue) must
                                // exist in MEETING_TYPE_MASTER, or message 189 is added.
                                if (oUpdateMeeting.meetingHeader.MEETING_TYPE_ID != null && oUpdateMeeting.meetingHeader.MEETING_TYPE_ID != int.MinValue)
                                {

                                    oParmsds = new DataSet();
                                    CSQLManager.MakeParm(ref oParmsds, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.INT,
                                    ((int)oUpdateMeeting.meetingHeader.MEETING_TYPE_ID).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                    if (oCDBManager.GetRowCount("MEETING_TYPE_MASTER", "MEETING_TYPE_ID", oParmsds) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 189, null, 1)
                                      , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }

                                }
                                else
                                {
                                    // With no type in the request, the meeting's stored
                                    // MEETING_TYPE_ID is read instead. A lookup that returns -1
                                    // gives message 188, and a stored value below 1 gives message
                                    // 188 again. One request can therefore carry this message
                                    // twice.
                                    oParmsds = new DataSet();
                                    CSQLManager.MakeParm(ref oParmsds, "MEETING_ID", CEnumerator.DBManager.DataTypes.INT,
                                   ((int)oUpdateMeeting.meetingHeader.MEETING_ID).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                    if ((int)oCDBManager.GetFieldValue("MEETING_HEADER", "MEETING_TYPE_ID", ref nDelCheck, oParmsds) == -1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 188, null, 1)
                                      , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }
                                    if (nDelCheck < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 188, null, 1)
                                      , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }
                                }
                            }
                        }
                    }
                }

                // The deliverable checks run only when the request carries deliverables. Query 17
                // loads the stored OBJECT_ID/OBJECT_TYPE pairs for the meeting.
                if (oUpdateMeeting.meetingDeliverables != null && oUpdateMeeting.meetingDeliverables.Count > 0)
                {
                    oParms = new List<string>();
                    oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                    oDataSetMain = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 17, oParms), "OBJECT_ID,OBJECT_TYPE"));
                    if (oDataSetMain != null)
                    {
                        if (oDataSetMain.Tables.Count > 0)
                        {
                            if (oDataSetMain.Tables[0].Rows.Count > 0)
                            {
                                // Entries marked Action.DELETE are taken out of the in-memory copy
                                // of the stored rows. Every row matching both OBJECT_ID and
                                // OBJECT_TYPE is removed. The database itself is not touched.
                                List<MeetingDeliverable> oMeetingDeliverableUpdate = oUpdateMeeting.meetingDeliverables.Where(y => y.OPERATION_ID == (int)CEnumerator.Action.DELETE).ToList();
                                if (oMeetingDeliverableUpdate != null)
                                {
                                    for (int j = 0; j < oMeetingDeliverableUpdate.Count(); j++)
                                    {
                                        // The filter is built from the request's numbers by string
                                        // concatenation, so a null OBJECT_ID or OBJECT_TYPE gives
                                        // an invalid expression. Select then throws into the catch
                                        // block.
                                        oDataRows = oDataSetMain.Tables[0].Select("OBJECT_ID=" + oMeetingDeliverableUpdate[j].OBJECT_ID + " AND OBJECT_TYPE=" + oMeetingDeliverableUpdate[j].OBJECT_TYPE);
                                        if (oDataRows != null)
                                        {
                                            for (int k = 0; k < oDataRows.Length; k++)
                                            {
                                                oDataSetMain.Tables[0].Rows.Remove(oDataRows[k]);
                                            }
                                            // AcceptChanges after removing the rows leaves the
                                            // table holding only its current rows. Because of
                                            // this, the count below measures exactly the remaining
                                            // set.
                                            oDataSetMain.Tables[0].AcceptChanges();
                                        }
                                    }
                                }

                                oMeetingDeliverableDelete = new List<MeetingDeliverable>();
                                // Despite its name, oMeetingDeliverableDelete holds the entries
                                // marked Action.ADD. They are added as new rows, so the table now
                                // shows what the meeting's deliverables would become.
                                oMeetingDeliverableDelete = oUpdateMeeting.meetingDeliverables.Where(y => y.OPERATION_ID == (int)CEnumerator.Action.ADD).ToList();
                                if (oMeetingDeliverableDelete != null)
                                {
                                    for (int j = 0; j < oMeetingDeliverableDelete.Count; j++)
                                    {
                                        DataRow oDRNewRow = oDataSetMain.Tables[0].NewRow();
                                        oDRNewRow["OBJECT_ID"] = oMeetingDeliverableDelete[j].OBJECT_ID.ToString();
                                        oDRNewRow["OBJECT_TYPE"] = oMeetingDeliverableDelete[j].OBJECT_TYPE.ToString();
                                        oDataSetMain.Tables[0].Rows.Add(oDRNewRow);
                                    }
                                }
                                oDataSetMain.AcceptChanges();

                                // Counts the distinct (OBJECT_ID, OBJECT_TYPE) pairs; anonymous
                                // types compare by value. Example: stored (5,0) and (7,1), DELETE
                                // (7,1), ADD (5,0) leaves (5,0) twice. That is 1 distinct pair
                                // against 2 rows, which gives message 65.
                                int nCount1 = oDataSetMain.Tables[0].AsEnumerable().Select(row => new
                                {
                                    OBJECT_ID = row.Field<int>("OBJECT_ID"),
                                    OBJECT_TYPE = row.Field<int>("OBJECT_TYPE"),
                                }).Distinct().ToArray().Length;

                                if (!nCount1.Equals(oDataSetMain.Tables[0].Rows.Count))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 65, null, 1)
                                    , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;
                                }
                            }

                            // The list is filled only inside the branch above, which needs at
                            // least one stored deliverable. For a meeting with no stored
                            // deliverables, these existence checks do not run. OBJECT_TYPE 0 is
                            // looked up in DOC_INFO and type 1 in WBS_DETAILS; other types are not
                            // checked.
                            if (oMeetingDeliverableDelete != null && oMeetingDeliverableDelete.Count > 0)
                            {
                                for (int l = 0; l < oMeetingDeliverableDelete.Count; l++)
                                {
                                    if (oMeetingDeliverableDelete[l].OBJECT_TYPE != null)
                                    {
                                        if (oMeetingDeliverableDelete[l].OBJECT_TYPE == 0)
                                        {
                                            oParmsds = new DataSet();
                                            CSQLManager.MakeParm(ref oParmsds, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oMeetingDeliverableDelete[l].OBJECT_ID), CEnumerator.DBManager.DBOperators.Equalto);
                                            // An added document (type 0) must match a DOC_INFO row
                                            // by IDOC_ID, or message 15 is added.
                                            if (oCDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oParmsds) < 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 15, null, 1)
                                             , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                                bValidate = false;
                                            }
                                        }
                                        else if (oMeetingDeliverableDelete[l].OBJECT_TYPE == 1)
                                        {
                                            oParmsds = new DataSet();
                                            CSQLManager.MakeParm(ref oParmsds, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oMeetingDeliverableDelete[l].OBJECT_ID), CEnumerator.DBManager.DBOperators.Equalto);
                                            // An added task (type 1) must match a WBS_DETAILS row
                                            // by TASK_ID, or message 15 is added.
                                            if (oCDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oParmsds) < 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 15, null, 1)
                                             , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                                bValidate = false;
                                            }

                                            oParmsds = new DataSet();
                                            oParms = new List<string>();
                                            oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                                            DataSet oDsLoginName = new DataSet();
                                            CSQLManager.MakeParm(ref oDsLoginName, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oMeetingDeliverableDelete[l].OBJECT_ID), CEnumerator.DBManager.DBOperators.Equalto);
                                            // Reads the task's PROCESS_ID into nMeetingRefNo. It
                                            // then builds a filter on that PROCESS_ID and this
                                            // MEETING_ID, and passes it to query 84 as its second
                                            // parameter after the meeting id.
                                            oCDBManager.GetFieldValue("WBS_DETAILS", "PROCESS_ID", ref nMeetingRefNo, oDsLoginName);
                                            CSQLManager.MakeParm(ref oParmsds, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(nMeetingRefNo), CEnumerator.DBManager.DBOperators.Equalto);
                                            CSQLManager.MakeParm(ref oParmsds, "MEETING_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oUpdateMeeting.meetingHeader.MEETING_ID), CEnumerator.DBManager.DBOperators.Equalto);
                                            oParms.Add(CSQLManager.GetFilter(oParmsds));
                                            oMeetingWBSCheckDs = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 84, oParms));
                                            // Message 193 is added only when query 84 returns a
                                            // table with no rows. A null result or a result with
                                            // no table is not reported.
                                            if (oMeetingWBSCheckDs!=null && oMeetingWBSCheckDs.Tables.Count > 0 && oMeetingWBSCheckDs.Tables[0].Rows.Count == 0)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 193, null, 1)
                                             , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                                bValidate = false;
                                            }
   
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The internal user checks run only when the request carries users. Entries marked
                // OperationType.Update are the ones that get removed from the stored set below.
                if (oUpdateMeeting.meetingUsers != null && oUpdateMeeting.meetingUsers.Count > 0)
                {
                    List<MeetingUser> oMeetingUsersUpdate = oUpdateMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.OperationType.Update).ToList();
                    if (oMeetingUsersUpdate != null && oMeetingUsersUpdate.Count > 0)
                    {
                        // Builds a comma-separated list of the Update entries' login names. Single
                        // quotes are doubled, and each name is wrapped in the same marker text on
                        // both sides. A null LOGIN_NAME becomes an empty name, not an exception.
                        strUserIds = string.Join(",", oMeetingUsersUpdate.Select(c => "N*_NCS_SINGLE_QUOTES_*" + (c.LOGIN_NAME ?? string.Empty).Replace("'", "''") + "*_NCS_SINGLE_QUOTES_*")
                                                    .ToArray());
                    }
                    oParms = new List<string>();
                    oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id

                    oDataSetMain = new DataSet();
                    oParmsds = new DataSet();

                    List<string> oSQLs = new List<string>();

                    // Query 3 loads the stored users of the meeting. It becomes the first table of
                    // the combined result.
                    oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 3, oParms), "LOGIN_NAME,USER_TYPE,CREATED_BY,STATUS"));

                    // Query 72 takes the meeting id and the login-name list, and is added only
                    // when that list is non-empty. Its result is the second table. Later code
                    // reads Tables[1] only under the same strUserIds test.
                    if (strUserIds.Length > 1)
                    {
                        oParms.Add(strUserIds);

                        oSQLs.Add(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 72, oParms));
                    }
                    DataSet oDataSetMain1 = oCDBManager.GetData(oSQLs);

                    oDataSetMain = new DataSet();
                    // The combined result is copied, so the in-memory edits below work on their
                    // own DataSet.
                    oDataSetMain = oDataSetMain1.Copy();

                    if (oDataSetMain != null && oDataSetMain.Tables.Count > 0)
                    {
                        if (oDataSetMain.Tables[0].Rows.Count > 0)
                        {
                            if (oMeetingUsersUpdate != null)
                            {
                                for (int q = 0; q < oMeetingUsersUpdate.Count(); q++)
                                {
                                    // Removes every stored row that matches an Update entry on
                                    // both LOGIN_NAME (quotes doubled for the filter) and
                                    // USER_TYPE.
                                    oDataRows = oDataSetMain.Tables[0].Select("LOGIN_NAME='" + (oMeetingUsersUpdate[q].LOGIN_NAME ?? string.Empty).Replace("'", "''") + "'" + " AND USER_TYPE=" + oMeetingUsersUpdate[q].USER_TYPE);
                                    if (oDataRows != null)
                                    {
                                        for (int k = 0; k < oDataRows.Length; k++)
                                        {
                                            oDataSetMain.Tables[0].Rows.Remove(oDataRows[k]);
                                        }
                                        oDataSetMain.Tables[0].AcceptChanges();
                                    }
                                }
                            }

                            oMeetingUsersDelete = new List<MeetingUser>();
                            // Entries marked OperationType.Delete are then added as new rows with
                            // their LOGIN_NAME and USER_TYPE. A Delete entry with a null
                            // LOGIN_NAME throws here, and the catch block reports it.
                            oMeetingUsersDelete = oUpdateMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.OperationType.Delete).ToList();
                            if (oMeetingUsersDelete != null)
                            {
                                for (int j = 0; j < oMeetingUsersDelete.Count; j++)
                                {
                                    DataRow oDRNewRow = oDataSetMain.Tables[0].NewRow();
                                    oDRNewRow["LOGIN_NAME"] = oMeetingUsersDelete[j].LOGIN_NAME.ToString();
                                    oDRNewRow["USER_TYPE"] = oMeetingUsersDelete[j].USER_TYPE.ToString();
                                    oDataSetMain.Tables[0].Rows.Add(oDRNewRow);
                                }
                                oDataSetMain.AcceptChanges();
                            }

                            // Counts distinct (LOGIN_NAME, USER_TYPE) pairs. If this is lower than
                            // the row count, the same user appears twice with the same role, which
                            // gives message 16. The same login with two different types counts
                            // twice and passes.
                            int nCount1 = oDataSetMain.Tables[0].AsEnumerable().Select(row => new
                            {
                                LOGIN_NAME = row.Field<string>("LOGIN_NAME"),
                                USER_TYPE = row.Field<int>("USER_TYPE"),
                            }).Distinct().ToArray().Length;

                            if (!nCount1.Equals(oDataSetMain.Tables[0].Rows.Count))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 16, null, 1)
                            , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                bValidate = false;
                            }

                            // convert the select result(a enumerablerow) into a list object
                            var selectResults = (from b in oDataSetMain.Tables[0].AsEnumerable()
                                                 where b.Field<int>("USER_TYPE") == 3
                                                 select b.Field<int>("USER_TYPE")).Take(2).ToList();

                            if (selectResults.Count() > 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 77, null, 1)
                            , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                bValidate = false;
                            }

                            // A SKIP_VALIDATION of null turns this check on. At least one row must
                            // have USER_TYPE 0 and STATUS 1; a null STATUS never matches. With
                            // none found, message 123 is added.
                            if (oUpdateMeeting.meetingHeader.SKIP_VALIDATION == null)
                            {
                                var selectResults1 = (from b in oDataSetMain.Tables[0].AsEnumerable()
                                                      where b.Field<int>("USER_TYPE") == 0 && b.Field<int?>("STATUS") == 1
                                                      select b.Field<int>("USER_TYPE")).ToList();

                                if (selectResults1.Count() < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 123, null, 1)
                                , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                    bValidate = false;

                                }
                            }

                            // Also only when SKIP_VALIDATION is null: if no row has USER_TYPE 2,
                            // query 14 is read for STATUS values. Any Completed, Cancelled or
                            // Closed status there gives message 107.
                            if (oUpdateMeeting.meetingHeader.SKIP_VALIDATION == null)
                            {
                                var selectResults1 = (from b in oDataSetMain.Tables[0].AsEnumerable()
                                                      where b.Field<int>("USER_TYPE") == 2
                                                      select b.Field<int>("USER_TYPE")).ToList();

                                if (selectResults1.Count() < 1)
                                {
                                    oParms = new List<string>();
                                    oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                                    oMeetingInternalUsersCheck = new DataSet();
                                    oMeetingInternalUsersCheck = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 14, oParms), "STATUS"));
                                    if (oMeetingInternalUsersCheck != null && oMeetingInternalUsersCheck.Tables.Count > 0 && oMeetingInternalUsersCheck.Tables[0].Rows.Count > 0)
                                    {
                                        if (oMeetingInternalUsersCheck.Tables[0].Select("STATUS=" + (int)CEnumerator.MeetingStatus.Completed + " OR STATUS=" + (int)CEnumerator.MeetingStatus.Cancelled + " OR STATUS=" +
                                            (int)CEnumerator.MeetingStatus.Closed).Length > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 107, null, 1)
                                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                            bValidate = false;
                                        }

                                    }
                                }
                            }

                            // The strUserIds test comes first, and && stops evaluation when it
                            // fails. That keeps Tables[1], which exists only when query 72 ran,
                            // from being read otherwise. Any row in that table gives message 160.
                            if (strUserIds.Length > 1 && oDataSetMain != null && oDataSetMain.Tables.Count > 0 && oDataSetMain.Tables[1].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 160, null, 1)
                                             , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                bValidate = false;
                            }

                            // The Delete entries are read again, and strUserIds is rebuilt from
                            // their names in the same marked, quote-doubled form for query 8.
                            oMeetingUsersDelete = oUpdateMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.OperationType.Delete).ToList();
                            if (oMeetingUsersDelete != null && oMeetingUsersDelete.Count > 0)
                            {
                                strUserIds = string.Join(",", oMeetingUsersDelete.Select(c => "N*_NCS_SINGLE_QUOTES_*" + (c.LOGIN_NAME ?? string.Empty).Replace("'", "''") + "*_NCS_SINGLE_QUOTES_*")
                                                             .ToArray());

                                oParms = new List<string>();
                                oParms.Add(strUserIds);

                                oDataSetMain = new DataSet();
                                // The result of query 8 replaces oDataSetMain; the user table
                                // worked on above is not needed after this point.
                                oDataSetMain = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 8, oParms));

                                string sqlRecordCount;
                                int intRows;
                                if (oDataSetMain != null && oDataSetMain.Tables.Count > 0 && oDataSetMain.Tables[0].Rows.Count > 0)
                                {
                                    sqlRecordCount = oDataSetMain.Tables[0].Rows[0]["COUNT"].ToString();
                                    // Grouping by LOGIN_NAME yields one group per distinct name,
                                    // so intRows is the number of distinct names. Both sides are
                                    // compared as strings. Example: names a, a, b give 2, and a
                                    // COUNT of "2" passes while "1" gives message 13.
                                    intRows = oMeetingUsersDelete.GroupBy(x => x.LOGIN_NAME).Distinct().ToList().Count;
                                    if (!sqlRecordCount.Equals(intRows.ToString()))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 13, null, 1)
                                    , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }
                                }

                                for (int j = 0; j < oMeetingUsersDelete.Count; j++)
                                {
                                    // A Delete entry whose USER_TYPE is not CONDUCTED_BY,
                                    // CHAIRED_BY, CREATED_BY or EXTERNAL gives message 18. The
                                    // message is filled with that login's USER_NAME from
                                    // USER_MSTR, one message per such entry.
                                    if (oMeetingUsersDelete[j].USER_TYPE != (int)CEnumerator.MeetingUserType.CONDUCTED_BY
                                        && oMeetingUsersDelete[j].USER_TYPE != (int)CEnumerator.MeetingUserType.CHAIRED_BY
                                        && oMeetingUsersDelete[j].USER_TYPE != (int)CEnumerator.MeetingUserType.CREATED_BY
                                        && oMeetingUsersDelete[j].USER_TYPE != (int)CEnumerator.MeetingUserType.EXTERNAL)
                                    {
                                        oParmsds = new DataSet();
                                        CSQLManager.MakeParm(ref oParmsds, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING,
                                        oMeetingUsersDelete[j].LOGIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                                        // strUserId is not reset between entries, so a login with
                                        // no USER_MSTR row may show the previous name, or the
                                        // starting empty string.
                                        oCDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref strUserId, oParmsds);
                                        oParms = new List<string>();
                                        oParms.Add(strUserId);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 18, oParms, 1)
                                    , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                        bValidate = false;
                                    }
                                }

                            }

                        }
                    }
                }
                // The external user checks run only when the request carries external users. Query
                // 55 loads the meeting's stored external entries.
                if (oUpdateMeeting.meetingExternalUsers != null && oUpdateMeeting.meetingExternalUsers.Count > 0)
                {
                    oParms = new List<string>();
                    oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                    oDataSetMain = new DataSet();
                    oDataSetMain = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 55, oParms));
                    if (oDataSetMain != null && oDataSetMain.Tables.Count > 0 && oDataSetMain.Tables[0].Rows.Count > 0)
                    {
                        // Entries marked Operation.DELETE are removed from the loaded rows when
                        // they match both the email (quotes doubled) and the EXTERNAL user type.
                        List<MeetingExternalUser> oMeetingExternalUsersUpdate = oUpdateMeeting.meetingExternalUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.Operation.DELETE).ToList();
                        if (oMeetingExternalUsersUpdate != null)
                        {
                            for (int q = 0; q < oMeetingExternalUsersUpdate.Count(); q++)
                            {
                                oDataRows = oDataSetMain.Tables[0].Select("EXTERNAL_EMAIL_ID='" + (oMeetingExternalUsersUpdate[q].EXTERNAL_EMAIL_ID ?? string.Empty).Replace("'", "''") + "'" + " AND USER_TYPE=" + (int)CEnumerator.MeetingUserType.EXTERNAL);
                                if (oDataRows != null)
                                {
                                    for (int k = 0; k < oDataRows.Length; k++)
                                    {
                                        oDataSetMain.Tables[0].Rows.Remove(oDataRows[k]);
                                    }
                                    oDataSetMain.Tables[0].AcceptChanges();
                                }
                            }
                        }
                    }
                    oMeetingExternalUsersDelete = new List<MeetingExternalUser>();
                    // Entries marked Operation.ADD are added as rows holding only
                    // EXTERNAL_EMAIL_ID. The rows are used both for the duplicate count and for
                    // the email format check below.
                    oMeetingExternalUsersDelete = oUpdateMeeting.meetingExternalUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.Operation.ADD).ToList();
                    if (oMeetingExternalUsersDelete != null)
                    {
                        for (int j = 0; j < oMeetingExternalUsersDelete.Count; j++)
                        {
                            // Adding rows needs the table loaded above. If query 55 returned no
                            // table, Tables[0] throws and the catch block reports the exception.
                            DataRow oDRNewRow = oDataSetMain.Tables[0].NewRow();
                            oDRNewRow["EXTERNAL_EMAIL_ID"] = oMeetingExternalUsersDelete[j].EXTERNAL_EMAIL_ID.ToString();
                            oDataSetMain.Tables[0].Rows.Add(oDRNewRow);
                        }
                        oDataSetMain.AcceptChanges();
                    }
                    int nCount2 = oDataSetMain.Tables[0].AsEnumerable().Select(row => row.Field<string>("EXTERNAL_EMAIL_ID")).Distinct().ToArray().Length;

                    if (!nCount2.Equals(oDataSetMain.Tables[0].Rows.Count))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 130, null, 1)
                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                        bValidate = false;
                    }

                    if (oMeetingExternalUsersDelete != null && oMeetingExternalUsersDelete.Count > 0)
                    {
                        Cm = new CMail(ref moBaton);
                        for (int j = 0; j < oMeetingExternalUsersDelete.Count; j++)
                        {
                            // Each added email is passed to CMail.ValidateEmailID, and any result
                            // other than 1 counts as invalid. The loop stops at the first bad
                            // address, so message 129 appears at most once.
                            if (Cm.ValidateEmailID(oMeetingExternalUsersDelete[j].EXTERNAL_EMAIL_ID) != 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 129, null, 1)
                                , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                                bValidate = false;
                                break;
                            }
                        }
                    }
                }
                // The agenda checks run only when the request carries agendas. The
                // WorkFlowMandatoryOptions values choose the action: Save adds a row, Approve
                // updates one and Reject removes one.
                if (oUpdateMeeting.meetingAgendas != null && oUpdateMeeting.meetingAgendas.Count > 0)
                {
                    oParms = new List<string>();
                    oParms.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString()); // Meeting Id
                    DataSet oDataTableMeetingAgenda = oCDBManager.GetData(CSQLManager.GetSQL(((int)CEnumerator.Modules.Meeting).ToString(), 58, oParms));
                    oDataSetMain = new DataSet();
                    // Query 58's result is copied. Its first table must have SL_NO, DESCRIPTION
                    // and AGENDA_ID columns for the edits below.
                    oDataSetMain = oDataTableMeetingAgenda.Copy();
                    oMeetingAgendasAdd = new List<MeetingAgenda>();
                    oMeetingAgendasAdd = oUpdateMeeting.meetingAgendas.Where(y => y.OPERATION_ID == (int)CEnumerator.WorkFlowMandatoryOptions.Save).ToList();
                    if (oMeetingAgendasAdd != null)
                    {
                        for (int q = 0; q < oMeetingAgendasAdd.Count; q++)
                        {
                            DataRow oNewMeetingDataRow = oDataSetMain.Tables[0].NewRow();
                            oNewMeetingDataRow["SL_NO"] = oMeetingAgendasAdd[q].SL_NO.ToString();
                            // New agenda rows take SL_NO and DESCRIPTION from the request. A Save
                            // entry with a null DESCRIPTION throws into the catch block.
                            oNewMeetingDataRow["DESCRIPTION"] = oMeetingAgendasAdd[q].DESCRIPTION.ToString();
                            oDataSetMain.Tables[0].Rows.Add(oNewMeetingDataRow);
                        }
                        oDataSetMain.AcceptChanges();
                    }

                    oMeetingAgendasUpdate = new List<MeetingAgenda>();
                    oMeetingAgendasUpdate = oUpdateMeeting.meetingAgendas.Where(y => y.OPERATION_ID == (int)CEnumerator.WorkFlowMandatoryOptions.Approve).ToList();
                    if (oMeetingAgendasUpdate != null)
                    {
                        for (int q = 0; q < oMeetingAgendasUpdate.Count; q++)
                        {
                            oMeetingAgendasDataRows = null;
                            // An Approve entry changes the first row with its AGENDA_ID. A null
                            // SL_NO keeps the stored value, and so does a null or empty
                            // DESCRIPTION. An id with no matching row is ignored.
                            oMeetingAgendasDataRows = oDataSetMain.Tables[0].Select("AGENDA_ID = " + oMeetingAgendasUpdate[q].AGENDA_ID);
                            if (oMeetingAgendasDataRows != null && oMeetingAgendasDataRows.Length > 0)
                            {
                                if (oMeetingAgendasUpdate[q].SL_NO != null)
                                {
                                    oMeetingAgendasDataRows[0]["SL_NO"] = oMeetingAgendasUpdate[q].SL_NO.ToString();
                                }
                                if (!string.IsNullOrEmpty(oMeetingAgendasUpdate[q].DESCRIPTION))
                                {
                                    oMeetingAgendasDataRows[0]["DESCRIPTION"] = oMeetingAgendasUpdate[q].DESCRIPTION.ToString();
                                }

                            }

                        }
                        oDataSetMain.AcceptChanges();
                    }

                    oMeetingAgendasDelete = new List<MeetingAgenda>();
                    oMeetingAgendasDelete = oUpdateMeeting.meetingAgendas.Where(y => y.OPERATION_ID == (int)CEnumerator.WorkFlowMandatoryOptions.Reject).ToList();
                    if (oMeetingAgendasDelete != null)
                    {
                        for (int q = 0; q < oMeetingAgendasDelete.Count; q++)
                        {
                            oMeetingAgendasDataRows = null;
                            // A Reject entry removes only the first row with its AGENDA_ID. An
                            // unknown id is ignored.
                            oMeetingAgendasDataRows = oDataSetMain.Tables[0].Select("AGENDA_ID = " + oMeetingAgendasDelete[q].AGENDA_ID);
                            if (oMeetingAgendasDataRows != null && oMeetingAgendasDataRows.Length > 0)
                            {

                                oDataSetMain.Tables[0].Rows.Remove(oMeetingAgendasDataRows[0]);
                                oDataSetMain.AcceptChanges();

                            }

                        }

                    }
                    // Descriptions are trimmed and upper-cased before the distinct count. Example:
                    // "Budget " and "budget" count as one, so two rows with one distinct value
                    // give message 136. A row with a null DESCRIPTION throws here.
                    int nCount3 = oDataSetMain.Tables[0].AsEnumerable().Select(row => row.Field<string>("DESCRIPTION").Trim().ToUpper()).Distinct().ToArray().Length;


                    if (!nCount3.Equals(oDataSetMain.Tables[0].Rows.Count))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 136, null, 1)
                        , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);
                        bValidate = false;

                    }
                }

                // OK is assigned only when no check failed. After any failure, the code stays as
                // the message calls left it.
                if (bValidate == true)
                {
                    nApiReturnCode = CEnumerator.ReturnCode.OK;
                }
            }
            catch (Exception oException)
            {
                // Any exception is turned into message 1 with the exception text as its parameter.
                // The method then returns normally, so callers see a return code, not a thrown
                // exception.
                oParms = new List<string>();
                oParms.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(((int)CEnumerator.Modules.Meeting).ToString(), 1, oParms, 1)
                , "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ref nApiReturnCode);

            }
            finally
            {
                // The exit diagnosis is logged before the locals are cleared, on every path
                // including the early return for a null request.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnAPIExit);
                oDiagnostics = null;
                oCDBManager = null;
                oParms = null;
                oParmsds = null;
                oDataSetMain = null;
                oMeetingHeaderDs = null;
                oMeetingInternalUsersCheck = null;
                oMeetingExternalUsersDelete = null;
                oMeetingDeliverableDelete = null;
                oMeetingUsersDelete = null;
                oMeetingAgendasAdd = null;
                oMeetingAgendasUpdate = null;
                oMeetingAgendasDelete = null;
                oAccessDs = null;
                oAccessDs1 = null;
            }
            return nApiReturnCode;
        }
    }
}
