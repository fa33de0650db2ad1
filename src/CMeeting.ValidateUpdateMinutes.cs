/*
 * Checks a request to update a meeting minute before anything is written, and adds a message to
 * moBaton.Messages for each rule it breaks. It loads the minute's meeting row and then checks, in
 * turn, the description, the meeting and minute statuses, the caller's right to edit, the due
 * date, the agenda and the completion type. For actionees, non-invitees and escalations it copies
 * the stored rows, applies the requested delete, add and edit operations to that copy, and checks
 * the result for duplicates and unknown users. Most checks clear bValid and carry on, so one call
 * can report several problems. Only a null request and one status rule stop validation early; an
 * exception is turned into a message and the result stays Fail. ToUnicodeSqlLiteral quotes login
 * names before they are joined into lookup parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_FileManager;
using System.Web.Services;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System.DirectoryServices.ActiveDirectory;
using static Wrench_Shared.CEnumerator.CompanyProject;
using static Wrench_Shared.CEnumerator.Meeting;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Connection;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Returns Success only when every check below passes. Otherwise it returns Fail, and the
        /// reasons are in moBaton.Messages, which the caller shares through the class field.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateMinutes(Wrench_DataContract.Meeting.Minute oUpdateMinute)
        {
            // The diagnostics object is built on the shared baton. Start is logged inside the try
            // and End in the finally, so End is logged on every exit, including the early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The result starts as Fail and becomes Success in one place only: after all checks
            // have run with bValid still true.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Fail;
            CDBManager oDBMgr = null;
            DataSet oDS = null;
            DataSet oValidMeeting = null;
            DataSet oInvitees = null;
            DataSet oOldRecord = null;
            DataSet oOldAction = null;
            DataSet oAllOldAction = null;
            DataRow oNewActionee = null;
            DataRow[] oDR = null;
            List<string> sParm = null;
            List<string> sOutputParm = null;
            List<string> sSQLs = null;
            List<string> sMessages = null;
            string sActioneeUserIds = string.Empty;
            string sNonInviteeUserIds = string.Empty;
            // The checks clear this flag instead of returning, so that a single call collects
            // every message the request earns.
            Boolean bValid = true;

            int iMeetingStatus = -1;
            int iMinStatus = -1;
            string sMeetName = "";
            // MaxValue is the sentinel for "no due date". It survives only when neither the stored
            // meeting row nor the request supplies one, and the actionee rule further down tests
            // for it.
            DateTime dtDueDate = DateTime.MaxValue;
            // Receives the MINUTES_ID of a minute in the same meeting that already has the
            // requested description.
            int iMinTaskAdded = -1;
            int iMinAddAction = -1;
            DataRow[] drOldActons = null;
            int iCheckActionTask = -1;
            int iActionStatus = -1;
            bool isAddEditDeleteAction = false;
            int iCompletionType = -1;
            int iPriority = -1;
            // A scratch value that is reused: first it holds an actionee's stored STATUS, and
            // later the row counts of each lookup.
            int iTotalCount = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBMgr = new CDBManager(ref moBaton);

                // A null request is rejected before any query runs. A null MinuteHeader is not
                // tested here; it would surface through the catch block below.
                if (oUpdateMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.invalid);
                    return eRC;
                }

                sSQLs = new List<string>();
                sParm = new List<string>();
                // The minute id is the only parameter of query 23. When that query returns no row,
                // the method goes to the final else branch and reports message 26.
                sParm.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                oValidMeeting = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 23, sParm));//validMeeting
                // Every later read of meeting data uses the first row of this result: name,
                // completion type, statuses, dates, id and access type.
                if (oValidMeeting != null && oValidMeeting.Tables.Count > 0 && oValidMeeting.Tables[0].Rows.Count > 0)
                {
                    sMeetName = oValidMeeting.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    int.TryParse(oValidMeeting.Tables[0].Rows[0]["COMPLETION_TYPE"].ToString(), out iCompletionType);

                    // The description must be unique within the meeting. Example: while updating
                    // minute 12, if minute 15 of the same meeting already has this description,
                    // the lookup yields 15, which is not 12, so message 121 is added. A match on
                    // minute 12 itself passes.
                    if (!string.IsNullOrEmpty(oUpdateMinute.MinuteHeader.DESCRIPTION))
                    {
                        oOldRecord = new DataSet();
                        CSQLManager.MakeParm(ref oOldRecord, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, oValidMeeting.Tables[0].Rows[0]["MEETING_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oOldRecord, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oUpdateMinute.MinuteHeader.DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        oDBMgr.GetFieldValue<int>("MEETING_MINUTES", "MINUTES_ID", ref iMinTaskAdded, oOldRecord);
                        if (iMinTaskAdded > 0 && iMinTaskAdded != Convert.ToInt32(oUpdateMinute.MinuteHeader.MINUTES_ID))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 121), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }
                    }
                    // Completed, Cancelled and Draft meetings reject the update with message 27.
                    // Any other status falls through to the checks below.
                    int.TryParse(oValidMeeting.Tables[0].Rows[0]["STATUS"].ToString(), out iMeetingStatus);
                    switch (iMeetingStatus)
                    {
                        case (int)CEnumerator.Meeting.Status.Completed:
                        case (int)CEnumerator.Meeting.Status.Cancelled:
                        case (int)CEnumerator.Meeting.Status.Draft:
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 27), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                            break;
                    }
                    int.TryParse(oValidMeeting.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out iMinStatus);

                    #region Assigned/Draft Status Validations

                    // In a Scheduled or Rescheduled meeting whose minute is in Draft or Assigned
                    // status, any change to actionees or non-invitees ends validation at once with
                    // message 190. This is the only rule, apart from a null request, that returns
                    // without running the remaining checks.
                    if (iMeetingStatus == (int)CEnumerator.Meeting.Status.Scheduled || iMeetingStatus == (int)CEnumerator.Meeting.Status.Rescheduled)
                    {
                        if (iMinStatus == (int)CEnumerator.ActionItem.Status.Draft || iMinStatus == (int)CEnumerator.ActionItem.Status.Assigned)
                        {
                            if (((oUpdateMinute.MinuteActionee != null && oUpdateMinute.MinuteActionee.Count > 0) || (oUpdateMinute.MinuteNonInvitee != null && oUpdateMinute.MinuteNonInvitee.Count > 0)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 190), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                return eRC;
                            }
                        }
                    }
                    #endregion

                    // A minute in Assigned or Draft status gets message 97 and skips the privilege
                    // check. Otherwise the privilege check runs, except for the ADMIN login
                    // (compared after upper-casing) or when the request sets SKIP_VALIDATION.
                    if (iMinStatus == (int)CEnumerator.ActionItem.Status.Assigned || iMinStatus == (int)CEnumerator.ActionItem.Status.Draft)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 97), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                        bValid = false;
                    }
                    else if (!(moBaton.msLoginName.ToUpper().Equals("ADMIN")) && oUpdateMinute.MinuteHeader.SKIP_VALIDATION == null)
                    {
                        #region Check User Has Update Privilege or Not through Meeting Access
                        bool bActionee = false;
                        bool bNonInvitee = false;
                        oInvitees = new DataSet();
                        sParm = new List<string>();
                        sParm.Add(oValidMeeting.Tables[0].Rows[0]["MEETING_ID"].ToString());
                        sParm.Add(moBaton.msLoginName);
                        sSQLs = new List<string>();
                        // Looks up the caller's role rows in this meeting by meeting id and login
                        // name. The caller can have more than one USER_TYPE row.
                        sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, (int)CEnumerator.Meeting.SQLs.GetUserType, sParm));
                        oInvitees = oDBMgr.GetData(sSQLs);//userType
                        // This filter is used only when the caller has no role rows. Such a caller
                        // may still edit, but only if they are listed as an actionee of this very
                        // minute.
                        oOldRecord = new DataSet();
                        CSQLManager.MakeParm(ref oOldRecord, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oUpdateMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oOldRecord, "ACTIONEE", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                        if (oInvitees == null || oInvitees.Tables.Count < 1 || oInvitees.Tables[0].Rows.Count < 1)
                        {
                            if (oDBMgr.GetFieldValue<int>("MEETING_MINUTES_ACTIONEE", "MINUTES_ID", ref iCheckActionTask, oOldRecord) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 28), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                bValid = false;
                            }
                        }
                        else
                        {
                            bActionee = false;
                            bNonInvitee = false;

                            // The Select filters are built from enum values cast to int. They only
                            // set flags; which checks apply depends on the branch below.
                            if (oInvitees.Tables[0].Select("USER_TYPE=" + (int)CEnumerator.Meeting.MeetingAttendeeType.Actionee).Length > 0) { bActionee = true; } //Actionee
                            if (oInvitees.Tables[0].Select("USER_TYPE=" + (int)CEnumerator.Meeting.NonInviteeType.Minute + " OR USER_TYPE=" + (int)CEnumerator.Meeting.NonInviteeType.MinuteAdmin).Length > 0) { bNonInvitee = true; } //Admin-NonInvitee

                            if (iMinStatus == (int)CEnumerator.Meeting.Status.Completed || iMinStatus == (int)CEnumerator.Meeting.Status.NACompleted)
                            {
                                // Only an actionee can update a meeting minute marked as "Completed" or "Not Available (Completed)", unless escalations are given.
                                if (!(bActionee) && (oUpdateMinute.MinuteEscalations == null || oUpdateMinute.MinuteEscalations.Count <= 0))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 99), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                    bValid = false;
                                }
                            }
                            else if (!(bNonInvitee))
                            {
                                // A caller who is not a Minute or MinuteAdmin non-invitee must be
                                // an actionee, unless the minute status equals the Draft value of
                                // the meeting status enum. Otherwise message 98 is added.
                                if (!(bActionee) && iMinStatus != (int)CEnumerator.Meeting.Status.Draft)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 98), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                    bValid = false;
                                }
                                else
                                {
                                    // Reached when the caller is an actionee or the status is that
                                    // Draft value. A caller who is not an actionee is also
                                    // rejected when the first role row's USER_STATUS is not
                                    // Active. Only that first row is read, and "updating" fills
                                    // the placeholder of message 140.
                                    if (!(bActionee) && oInvitees.Tables[0].Rows.Count > 0 && int.TryParse(oInvitees.Tables[0].Rows[0]["USER_STATUS"].ToString(), out iActionStatus) && iActionStatus != (int)CEnumerator.UserStatus.Active)
                                    {
                                        sOutputParm = new List<string>();
                                        sOutputParm.Add("updating");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 140, sOutputParm), "", -1, -1, "", 1, null, CEnumerator.MessageType.invalid);
                                        bValid = false;
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                    // The stored due date applies first, and a due date in the request replaces
                    // it. When neither exists, the MaxValue sentinel remains.
                    if (oValidMeeting.Tables[0].Rows[0]["DUE_DATE"].ToString().Length > 0)
                    {
                        dtDueDate = Convert.ToDateTime(oValidMeeting.Tables[0].Rows[0]["DUE_DATE"]);
                    }

                    if (oUpdateMinute.MinuteHeader.DUE_DATE.HasValue)
                        dtDueDate = Convert.ToDateTime(oUpdateMinute.MinuteHeader.DUE_DATE);

                    // The due date may not fall before the meeting's START_TIME. Example: start at
                    // 10:00 and due at 09:00 on the same day gives message 141. MinValue skips
                    // this test, and the MaxValue sentinel can never be earlier than the start.
                    if ((dtDueDate != DateTime.MinValue) && dtDueDate < DateTime.Parse(oValidMeeting.Tables[0].Rows[0]["START_TIME"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 141), "", -1, -1, "", 1, null, CEnumerator.MessageType.invalid);
                        bValid = false;
                    }

                    // int.MinValue is treated the same as null, meaning no agenda. Any other value
                    // must be an agenda of the meeting the minute belongs to.
                    if (oUpdateMinute.MinuteHeader.AGENDA_ID != null)
                    {
                        if (oUpdateMinute.MinuteHeader.AGENDA_ID != int.MinValue)
                        {
                            // The agenda must be a MEETING_AGENDA row matching both this meeting's
                            // id and the given AGENDA_ID. A count below 1 gives message 138.
                            oOldRecord = new DataSet();
                            CSQLManager.MakeParm(ref oOldRecord, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, oValidMeeting.Tables[0].Rows[0]["MEETING_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oOldRecord, "AGENDA_ID", CEnumerator.DBManager.DataTypes.Number, oUpdateMinute.MinuteHeader.AGENDA_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBMgr.GetRowCount("MEETING_AGENDA", "MEETING_ID", oOldRecord) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 138), "", -1, -1, "", 1, null, CEnumerator.MessageType.invalid);
                                bValid = false;
                            }
                        }
                    }

                    if (oUpdateMinute.MinuteHeader.COMPLETION_TYPE != null)
                    {
                        // The requested type replaces the stored one before its range is checked,
                        // so even an undefined value is what the Item test in the actionee loop
                        // sees.
                        iCompletionType = (int)oUpdateMinute.MinuteHeader.COMPLETION_TYPE;
                        if (!Enum.IsDefined(typeof(CEnumerator.Meeting.MinuteCompletionType), oUpdateMinute.MinuteHeader.COMPLETION_TYPE))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 154), "", -1, -1, "", 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }
                    }

                    sParm = new List<string>();
                    sParm.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                    // Loads the minute's stored actionees, keeping only the ACTIONEE and
                    // ACTIONEE_TYPE columns, through query 9. oAllOldAction is overwritten later
                    // for escalations.
                    oAllOldAction = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 9, sParm), "ACTIONEE,ACTIONEE_TYPE"));//minuteActionee

                    oOldAction = new DataSet();
                    // Deletions and additions are applied to this copy, which becomes the
                    // projected final actionee list used by the due-date, duplicate and membership
                    // checks.
                    oOldAction = oAllOldAction.Copy();
                    if (oUpdateMinute.MinuteActionee != null && oUpdateMinute.MinuteActionee.Count > 0)
                    {
                        // Despite its name, oAddedActionees holds the entries whose operation is
                        // DELETE, and oNewAddedActionees holds the ADD entries.
                        List<Wrench_DataContract.Meeting.MinuteActionee> oAddedActionees = oUpdateMinute.MinuteActionee.Where(c => c.OPERATION_ID == (int)CEnumerator.Meeting.SPDMLOPERATION.DELETE).ToList<Wrench_DataContract.Meeting.MinuteActionee>();
                        List<Wrench_DataContract.Meeting.MinuteActionee> oNewAddedActionees = oUpdateMinute.MinuteActionee.Where(c => c.OPERATION_ID == (int)CEnumerator.Meeting.SPDMLOPERATION.ADD).ToList<Wrench_DataContract.Meeting.MinuteActionee>();
                        if (oOldAction != null && oOldAction.Tables.Count > 0 && oOldAction.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < oAddedActionees.Count(); i++)
                            {
                                // With Item completion, removing an actionee whose stored STATUS
                                // is Approved is refused with message 191. isAddEditDeleteAction
                                // ensures the message is added only once, however many approved
                                // actionees are removed.
                                if (iCompletionType == (int)CEnumerator.Meeting.MinuteCompletionType.Item)
                                {
                                    oOldRecord = new DataSet();
                                    CSQLManager.MakeParm(ref oOldRecord, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oUpdateMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oOldRecord, "ACTIONEE", CEnumerator.DBManager.DataTypes.String, oAddedActionees[i].ACTIONEE, CEnumerator.DBManager.DBOperators.Equal);
                                    oDBMgr.GetFieldValue<int>("MEETING_MINUTES_ACTIONEE", "STATUS", ref iTotalCount, oOldRecord);
                                    if (iTotalCount == (int)CEnumerator.Meeting.MinuteActioneeStatus.Approved && !(isAddEditDeleteAction))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 191), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                        bValid = false;
                                        isAddEditDeleteAction = true;
                                    }
                                }
                                // Removal matches both login and type. The login is upper-cased
                                // and each quote doubled to fit the DataTable expression syntax,
                                // so o'neil becomes 'O''NEIL' inside the filter.
                                drOldActons = oOldAction.Tables[0].Select("ACTIONEE='" + oAddedActionees[i].ACTIONEE.ToUpper().Replace("'", "''") + "' AND ACTIONEE_TYPE = " + oAddedActionees[i].ACTIONEE_TYPE);
                                if (drOldActons != null)
                                {
                                    for (int j = 0; j < drOldActons.Length; j++)
                                    {
                                        oOldAction.Tables[0].Rows.Remove(drOldActons[j]);
                                    }
                                    oOldAction.Tables[0].AcceptChanges();
                                }
                            }
                        }
                        // Added actionees are appended without checking whether they already
                        // exist, so re-adding a stored actionee leaves two rows, which the
                        // duplicate check further down reports.
                        for (int i = 0; i < oNewAddedActionees.Count(); i++)
                        {
                            oNewActionee = oOldAction.Tables[0].NewRow();
                            oNewActionee["ACTIONEE"] = oNewAddedActionees[i].ACTIONEE;
                            oNewActionee["ACTIONEE_TYPE"] = oNewAddedActionees[i].ACTIONEE_TYPE;
                            oOldAction.Tables[0].Rows.Add(oNewActionee);
                            oOldAction.Tables[0].AcceptChanges();
                        }
                        // Duplicates within the added batch are compared without regard to case.
                        // Example: "ann" and "ANN" give 1 distinct name against 2 entries, so
                        // message 108 is added.
                        if (oNewAddedActionees.Select(x => x.ACTIONEE.ToUpper()).Distinct().Count() != oNewAddedActionees.Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 108), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }
                        // Only entries with ACTIONEE_TYPE 1 are looked up here, each quoted by
                        // ToUnicodeSqlLiteral and joined with commas for query 87.
                        sActioneeUserIds = string.Join(",", oNewAddedActionees.Where(x => x.ACTIONEE_TYPE == 1).Select(x => ToUnicodeSqlLiteral(x.ACTIONEE)).Distinct());
                        if (sActioneeUserIds.Length > 0)
                        {
                            sParm = new List<string>();
                            sParm.Add(sActioneeUserIds);
                            oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Admin, 87, sParm));//UserIds
                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                            {
                                iTotalCount = oDS.Tables[0].Rows.Count;
                                // The number of rows found must equal the case-insensitive count
                                // of distinct added type-1 logins. An empty result gives message
                                // 53 instead.
                                if (!iTotalCount.Equals(oNewAddedActionees.Where(x => x.ACTIONEE_TYPE == 1).Select(x => x.ACTIONEE.ToUpper()).Distinct().Count()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 109), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                    bValid = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 53), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);//inValidActionee
                                bValid = false;
                            }
                        }
                    }
                    // A projected list that is not empty needs a due date. Both the MaxValue
                    // sentinel and MinValue produce message 93.
                    if (dtDueDate == DateTime.MaxValue && oOldAction.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 93), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                        bValid = false;
                    }
                    else if (dtDueDate == DateTime.MinValue && oOldAction.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 93), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                        bValid = false;
                    }
                    else if (dtDueDate != DateTime.MaxValue && oOldAction.Tables[0].Rows.Count < 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 94), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                        bValid = false;
                    }

                    // Duplicates are counted by login alone, across both types. Example: "ANN" as
                    // an actionee plus "ANN" as an invitee gives 1 distinct login against 2 rows,
                    // so message 29 is added.
                    iMinAddAction = oOldAction.Tables[0].AsEnumerable().Select(r => r.Field<string>("ACTIONEE")).Distinct().Count();
                    if (!iMinAddAction.Equals(oOldAction.Tables[0].Rows.Count))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 29), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                        bValid = false;
                    }

                    // iPriority holds the meeting's access type. Only Invitation and RSVP meetings
                    // limit who may appear on the minute.
                    int.TryParse(oValidMeeting.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString(), out iPriority);

                    if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Invitation || iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                    {
                        if (oUpdateMinute.MinuteActionee != null && oUpdateMinute.MinuteActionee.Count > 0)
                        {
                            // The check runs only when the request contains an entry of this type,
                            // but it then covers every projected row of the type, stored ones
                            // included.
                            if (oUpdateMinute.MinuteActionee.Exists(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.MeetingAttendeeType.Actionee))//Validating Actionee
                            {
                                sActioneeUserIds = string.Join(",", oOldAction.Tables[0].AsEnumerable().Where(row => row.Field<int>("ACTIONEE_TYPE") == (int)CEnumerator.Meeting.MeetingAttendeeType.Actionee).Select(row => ToUnicodeSqlLiteral(row.Field<string>("ACTIONEE"))).Distinct());
                                if (sActioneeUserIds.Length > 0)
                                {
                                    sParm = new List<string>();
                                    sParm.Add(oValidMeeting.Tables[0].Rows[0]["MEETING_ID"].ToString());
                                    sParm.Add(sActioneeUserIds);
                                    if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                                    {
                                        // For RSVP, query 75 is built from the two parameters
                                        // already in the list, and its quotes are swapped for the
                                        // token before it becomes the third parameter. Invitation
                                        // meetings pass a single space in its place.
                                        sParm.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizMeeting, 75, sParm).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                    }
                                    else
                                    {
                                        sParm.Add(" ");
                                    }
                                    oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 44, sParm));//inviteeUserIds
                                    if (oDS != null && oDS.Tables.Count > 0)
                                    {
                                        iTotalCount = oDS.Tables[0].Rows.Count;
                                        // The lookup must return one row per distinct projected
                                        // actionee. A shortfall gives message 95 for Invitation
                                        // meetings or message 147 for RSVP.
                                        if (!iTotalCount.Equals(oOldAction.Tables[0].AsEnumerable().Where(row => row.Field<int>("ACTIONEE_TYPE") == (int)CEnumerator.Meeting.MeetingAttendeeType.Actionee).Select(row => row.Field<string>("ACTIONEE")).Distinct().Count()))
                                        {
                                            if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Invitation)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 95), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                            }
                                            else if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 147), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                            }
                                            bValid = false;
                                        }
                                    }
                                }
                            }
                            if (oUpdateMinute.MinuteActionee.Exists(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.MeetingAttendeeType.Invitee))//Validating Invitee
                            {
                                // This is the same membership test for invitee-type rows, using
                                // queries 96 and 95 in place of 75 and 44. It reports the same
                                // messages on mismatch.
                                sActioneeUserIds = string.Join(",", oOldAction.Tables[0].AsEnumerable().Where(row => row.Field<int>("ACTIONEE_TYPE") == (int)CEnumerator.Meeting.MeetingAttendeeType.Invitee).Select(row => ToUnicodeSqlLiteral(row.Field<string>("ACTIONEE"))).Distinct());
                                if (sActioneeUserIds.Length > 0)
                                {
                                    sParm = new List<string>();
                                    sParm.Add(oValidMeeting.Tables[0].Rows[0]["MEETING_ID"].ToString());
                                    sParm.Add(sActioneeUserIds);
                                    if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                                    {
                                        sParm.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizMeeting, 96, sParm).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                    }
                                    else
                                    {
                                        sParm.Add(" ");
                                    }
                                    oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 95, sParm));//inviteeUserIds

                                    if (oDS != null && oDS.Tables.Count > 0)
                                    {
                                        iTotalCount = oDS.Tables[0].Rows.Count;
                                        if (!iTotalCount.Equals(oOldAction.Tables[0].AsEnumerable().Where(row => row.Field<int>("ACTIONEE_TYPE") == (int)CEnumerator.Meeting.MeetingAttendeeType.Invitee).Select(row => row.Field<string>("ACTIONEE")).Distinct().Count()))
                                        {
                                            if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Invitation)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 95), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                            }
                                            else if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 147), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                            }
                                            bValid = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    #region NonInvitee
                    if (oUpdateMinute.MinuteNonInvitee != null && oUpdateMinute.MinuteNonInvitee.Count > 0)
                    {
                        List<Wrench_DataContract.Meeting.MinuteNonInvitee> oRemovedNonInvitees = oUpdateMinute.MinuteNonInvitee.Where(c => c.OPERATION_ID == (int)CEnumerator.Meeting.SPDMLOPERATION.DELETE).ToList<Wrench_DataContract.Meeting.MinuteNonInvitee>();
                        List<Wrench_DataContract.Meeting.MinuteNonInvitee> oNewNonInvitees = oUpdateMinute.MinuteNonInvitee.Where(c => c.OPERATION_ID == (int)CEnumerator.Meeting.SPDMLOPERATION.ADD).ToList<Wrench_DataContract.Meeting.MinuteNonInvitee>();
                        sParm = new List<string>();
                        sParm.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                        // Loads the stored non-invitee logins through query 37. oInvitees is
                        // reused here as the working copy, replacing the role rows read earlier.
                        oOldRecord = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 37, sParm), "LOGIN_NAME"));//minuteNonInvitee
                        oInvitees = new DataSet();
                        oInvitees = oOldRecord.Copy();
                        if (oInvitees != null && oInvitees.Tables.Count > 0 && oInvitees.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < oRemovedNonInvitees.Count(); i++)
                            {
                                // Removed logins are matched after upper-casing and quote
                                // doubling, the same way as the actionee removals.
                                oDR = oInvitees.Tables[0].Select("LOGIN_NAME='" + oRemovedNonInvitees[i].LOGIN_NAME.ToUpper().Replace("'", "''") + "'");
                                if (oDR != null)
                                {
                                    for (int j = 0; j < oDR.Length; j++)
                                    {
                                        oInvitees.Tables[0].Rows.Remove(oDR[j]);
                                    }
                                    oInvitees.Tables[0].AcceptChanges();
                                }
                            }
                        }
                        // Added logins are appended without checking whether they already exist,
                        // so a stored login added again shows up as a duplicate further down.
                        for (int i = 0; i < oNewNonInvitees.Count(); i++)
                        {
                            oNewActionee = oInvitees.Tables[0].NewRow();
                            oNewActionee["LOGIN_NAME"] = oNewNonInvitees[i].LOGIN_NAME;
                            oInvitees.Tables[0].Rows.Add(oNewActionee);
                            oInvitees.Tables[0].AcceptChanges();
                        }
                        // Duplicates among the added logins are compared without regard to case
                        // and give message 110.
                        if (oNewNonInvitees.Select(x => x.LOGIN_NAME.ToUpper()).Distinct().Count() != oNewNonInvitees.Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 110), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }
                        // All added non-invitees are looked up, whatever their type, through the
                        // same query 87 used for actionees. A count mismatch gives message 111,
                        // and no rows gives message 53.
                        sNonInviteeUserIds = string.Join(",", oNewNonInvitees.Select(x => ToUnicodeSqlLiteral(x.LOGIN_NAME)).Distinct());
                        if (sNonInviteeUserIds.Length > 0)
                        {
                            sParm = new List<string>();
                            sParm.Add(sNonInviteeUserIds);
                            oDS = new DataSet();
                            oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Admin, 87, sParm));//UserIds
                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                            {
                                iTotalCount = oDS.Tables[0].Rows.Count;
                                if (!iTotalCount.Equals(oNewNonInvitees.Select(x => x.LOGIN_NAME.ToUpper()).Distinct().Count()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 111), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                    bValid = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 53), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);//inValidActionee
                                bValid = false;
                            }
                        }

                        // A login appearing twice in the projected non-invitee list gives message
                        // 29, the same message used for actionee duplicates.
                        iTotalCount = oInvitees.Tables[0].AsEnumerable().Select(r => r.Field<string>("LOGIN_NAME")).Distinct().Count();
                        if (!iTotalCount.Equals(oInvitees.Tables[0].Rows.Count))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 29), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }


                        // Re-reads the same access type from the meeting row. Only the newly added
                        // logins go through the Invitation/RSVP membership lookup here.
                        int.TryParse(oValidMeeting.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString(), out iPriority);
                        if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Invitation || iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                        {
                            if (sNonInviteeUserIds.Length > 0)
                            {
                                sParm = new List<string>();
                                sParm.Add(oValidMeeting.Tables[0].Rows[0]["MEETING_ID"].ToString());
                                sParm.Add(sNonInviteeUserIds);
                                if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                                {
                                    sParm.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BizMeeting, 75, sParm).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                }
                                else
                                {
                                    sParm.Add(" ");
                                }
                                oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 44, sParm));
                                if (oDS != null && oDS.Tables.Count > 0)
                                {
                                    iTotalCount = oDS.Tables[0].Rows.Count;
                                    // This compares the result with the distinct count of the
                                    // newly added logins, which are the ones given to the lookup.
                                    if (!iTotalCount.Equals(oNewNonInvitees.Select(x => x.LOGIN_NAME).Distinct().Count()))
                                    {
                                        if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Invitation)
                                        {
                                            // The non-invitee membership messages differ from the
                                            // actionee ones: 183 for Invitation meetings and 176
                                            // for RSVP.
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 183), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                        }
                                        else if (iPriority == (int)CEnumerator.Meeting.MeetingAccessType.Type_Rsvp)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 176), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                        }
                                        bValid = false;
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Escalation
                    if (oUpdateMinute.MinuteEscalations != null && oUpdateMinute.MinuteEscalations.Count > 0)
                    {
                        // UpdateMinute removes escalations at 34 and adds them at 33 (its actionees at SPDMLOPERATION's 9 and 8).
                        List<Wrench_DataContract.Meeting.MinuteEscalation> oRemovedEscalations = oUpdateMinute.MinuteEscalations.Where(c => c.OPERATION_ID == 34).ToList<Wrench_DataContract.Meeting.MinuteEscalation>();
                        List<Wrench_DataContract.Meeting.MinuteEscalation> oNewEscalations = oUpdateMinute.MinuteEscalations.Where(c => c.OPERATION_ID == 33).ToList<Wrench_DataContract.Meeting.MinuteEscalation>();
                        // EDIT entries are validated and applied in place; they neither add nor
                        // remove rows.
                        List<Wrench_DataContract.Meeting.MinuteEscalation> oEditedEscalations = oUpdateMinute.MinuteEscalations.Where(c => c.OPERATION_ID == (int)CEnumerator.Meeting.SPDMLOPERATION.EDIT).ToList<Wrench_DataContract.Meeting.MinuteEscalation>();
                        sParm = new List<string>();
                        sParm.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                        oAllOldAction = new DataSet();
                        // Loads the stored escalations with USER_ID and MINUTES_ESCALATION_ID,
                        // replacing the actionee data that was held in oAllOldAction.
                        oAllOldAction = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizMeeting, 61, sParm), "USER_ID,MINUTES_ESCALATION_ID"));//minuteEscalation

                        if (oAllOldAction != null && oAllOldAction.Tables.Count > 0 && oAllOldAction.Tables[0].Rows.Count > 0)
                        {
                            // When every escalation is being deleted, the stored rows are cleared
                            // first. Later removals and edits then match nothing, and only the new
                            // escalations remain.
                            if (oUpdateMinute.MinuteHeader.IS_DELETE_ALL_ESCALATIONS)
                            {
                                oAllOldAction.Tables[0].Rows.Clear();
                            }
                            for (int i = 0; i < oRemovedEscalations.Count(); i++)
                            {
                                // Escalations are removed by MINUTES_ESCALATION_ID, not by user.
                                oDR = oAllOldAction.Tables[0].Select("MINUTES_ESCALATION_ID=" + oRemovedEscalations[i].MINUTES_ESCALATION_ID);
                                if (oDR != null)
                                {
                                    for (int j = 0; j < oDR.Length; j++)
                                    {
                                        oAllOldAction.Tables[0].Rows.Remove(oDR[j]);
                                    }
                                    oAllOldAction.Tables[0].AcceptChanges();
                                }
                            }

                            for (int i = 0; i < oEditedEscalations.Count(); i++)
                            {
                                // Each edited escalation's DURATION must pass DecimalFraction; a
                                // failure gives message 146. Reading .Value on a missing duration
                                // throws, and the catch block handles it.
                                if (!DecimalFraction(oEditedEscalations[i].DURATION.Value))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 146), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                    bValid = false;
                                }
                                oDR = oAllOldAction.Tables[0].Select("MINUTES_ESCALATION_ID=" + oEditedEscalations[i].MINUTES_ESCALATION_ID);
                                if (oDR != null)
                                {
                                    for (int j = 0; j < oDR.Length; j++)
                                    {
                                        // The edited USER_ID is written into the projection, so
                                        // the duplicate check further down sees the user after the
                                        // edit.
                                        oDR[j]["USER_ID"] = oEditedEscalations[i].USER_ID;
                                    }
                                    oAllOldAction.Tables[0].AcceptChanges();
                                }
                            }
                        }
                        for (int i = 0; i < oNewEscalations.Count(); i++)
                        {
                            // New escalations are appended with only USER_ID set; their
                            // MINUTES_ESCALATION_ID stays empty.
                            oNewActionee = oAllOldAction.Tables[0].NewRow();
                            oNewActionee["USER_ID"] = oNewEscalations[i].USER_ID;
                            oAllOldAction.Tables[0].Rows.Add(oNewActionee);
                            oAllOldAction.Tables[0].AcceptChanges();
                            if (!DecimalFraction(oNewEscalations[i].DURATION.Value))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 146), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                bValid = false;
                            }
                        }
                        // Repeated user ids among the new escalations give message 108.
                        if (oNewEscalations.Select(x => x.USER_ID).Distinct().Count() != oNewEscalations.Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 108), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }
                        // Each user may hold only one escalation in the projected list. Example:
                        // stored user 7 plus new user 7 gives 1 distinct id against 2 rows, so
                        // message 145 is added.
                        iTotalCount = oAllOldAction.Tables[0].AsEnumerable().Select(r => r.Field<int>("USER_ID")).Distinct().Count();
                        if (!iTotalCount.Equals(oAllOldAction.Tables[0].Rows.Count))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 145), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                            bValid = false;
                        }
                        // The ids are joined without quoting. Example: new users 5 and 9 give
                        // "5,9" for query 105.
                        sActioneeUserIds = string.Join(",", oNewEscalations.Select(c => c.USER_ID).ToArray());
                        if (sActioneeUserIds.Length > 0)
                        {
                            sParm = new List<string>();
                            sParm.Add(sActioneeUserIds);
                            oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Admin, 105, sParm));//escalationUserIds
                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                            {
                                iTotalCount = oDS.Tables[0].Rows.Count;
                                // The number of rows found is compared with the number of new
                                // escalations, not a distinct count. A mismatch gives message 144,
                                // and no rows gives message 53.
                                if (!iTotalCount.Equals(oNewEscalations.Count))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 144), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);
                                    bValid = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 53), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, sMeetName, 1, null, CEnumerator.MessageType.invalid);//inValidActionee
                                bValid = false;
                            }
                        }
                    }
                    #endregion

                }
                else
                {
                    // No meeting row was found for this minute id, so message 26 is added with an
                    // empty meeting name.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 26), "", 43, (int)oUpdateMinute.MinuteHeader.MINUTES_ID, "", 1, null, CEnumerator.MessageType.invalid);
                    bValid = false;
                }
                if (bValid)
                    eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 carrying the exception text. Messages added
                // before the failure remain, and the result stays Fail.
                sMessages = new List<string>();
                sMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizMeeting, 1, sMessages), "", -1, -1, "", 1, null, CEnumerator.MessageType.invalid);
            }
            finally
            {
                // This runs on every exit, including the early returns inside the try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBMgr = null;
                sMessages = null;
                sParm = null;
                oValidMeeting = null;
                oInvitees = null;
                oOldAction = null;
                oNewActionee = null;
                oDR = null;
                oAllOldAction = null;
                oOldRecord = null;
                oDS = null;
            }
            return eRC;
        }

        /// <summary>
        /// Quotes a login name as a Unicode string literal. The token stands for a single quote,
        /// the same substitution the RSVP subqueries above receive.
        /// </summary>
        private static string ToUnicodeSqlLiteral(string sValue)
        {
            const string sQuoteToken = "*_ZENDAVO_SINGLE_QUOTES_*";
            // Each quote first becomes the token, then every token is doubled. Example: O'Neil
            // becomes N, token, O, token, token, Neil, token, which reads as N'O''Neil' when each
            // token is a quote. A null value yields an empty literal.
            string sEscaped = (sValue ?? string.Empty).Replace("'", sQuoteToken).Replace(sQuoteToken, sQuoteToken + sQuoteToken);
            return "N" + sQuoteToken + sEscaped + sQuoteToken;
        }
    }
}
