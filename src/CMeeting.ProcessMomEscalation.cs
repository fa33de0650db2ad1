/*
 * Checks whether a meeting can be processed, decides whether an incoming meeting object carries
 * anything beyond its identifiers, builds a role table of placeholder tokens for participant
 * mails, runs the minutes escalation mailing, and tests the fractional part of a number. Each
 * method opens a CDiagnostics task on the shared moBaton and resets it in finally. Problems are
 * recorded as messages in moBaton.Messages. Data comes from CSQLManager queries run through
 * CDBManager, and results are read by fixed table positions and column names. ProcessMomEscalation
 * chains GetRoleBasedMeetingMail, CTools.GetSingleProcessInputData and CMail.MailOperations, then
 * batches status updates per meeting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Wrench_DataContract.Meeting;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Mail;
using static Wrench_Shared.CEnumerator.MessageHandlers;
using static Wrench_Shared.CEnumerator.Modules;
using DataSet = System.Data.DataSet;
using HttpRequest = System.Web.HttpRequest;
using MethodInfo = Wrench_Shared.SubObject;

namespace PelvaNix
{
    public partial class CMeeting
    {
        #region ValidateProcessMeeting
        /// <summary>
        /// Returns Success only when every check passes; any failure leaves Unassigned. A missing
        /// meeting, empty query results, missing minutes or a zero critical attendee count return
        /// at once. The status, role, approver and agenda checks only clear bvalid, so one call can
        /// collect all of their messages. A null meetingHeader throws on the first MEETING_ID read
        /// and is reported through the catch block.
        /// </summary>
        public CEnumerator.ReturnCode ValidateProcessMeeting(Wrench_DataContract.Meeting.Meeting oProcessMeeting)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var objReturnCode = CEnumerator.ReturnCode.Unassigned;
            CDBManager objcmanager = null;
            List<string> slQueries = null;
            List<string> slParameters = null;
            List<string> slSubsetData = null;
            DataSet ds = null;
            DataSet dsData = null;
            bool bvalid = true;
            // -1 means not yet read, but a failed TryParse below overwrites it with 0.
            int iMeeting_Status = -1, iIsApprovalMandetory = -1;
            try
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Task);
                #endregion Diagnostic

                objcmanager = new CDBManager(ref moBaton);

                if (oProcessMeeting == null)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(
                        CEnumerator.Modules.Meeting,
                        (int)CEnumerator.MessageHandlers.InvalidParameter_InvalidParameterActivity));
                    return objReturnCode;
                }

                slParameters = new List<string>();
                slParameters.Add(oProcessMeeting.meetingHeader.MEETING_ID.ToString());

                ds = new DataSet();
                ds = objcmanager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting,
               (int)CEnumerator.MethodID.ValidateProcessMeetingStatus, slParameters));

                // No row means no meeting matched this id, so nothing else can be checked.
                if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(
                        CEnumerator.Modules.Meeting,
                        (int)CEnumerator.MessageHandlers.ProcessMeeting_InvalidMeeting));
                    return objReturnCode;
                }

                // TryParse sets the output to 0 when the column text is not an integer, so an
                // unparsable flag means approval is not mandatory and an unparsable status is
                // compared as 0.
                Int32.TryParse(ds.Tables[0].Rows[0]["APPROVAL_MANDATORY_FOR_MEETING"].ToString(), out iIsApprovalMandetory);
                Int32.TryParse(ds.Tables[0].Rows[0]["STATUS"].ToString(), out iMeeting_Status);

                // A wrong status is recorded but does not stop the remaining checks.
                if (iMeeting_Status != (int)CEnumerator.AgendaMeetingStatus.Approved)
                {
                    moBaton.Messages.Add(
                         CMsgManager.GetMessage(
                             CEnumerator.Modules.Meeting,
                             (int)CEnumerator.MessageHandlers.ProcessMeeting_Validation_StatusIsNotApproved));

                    bvalid = false;
                }

                // The parameter list is rebuilt with the same MEETING_ID for the batched queries.
                slSubsetData = new List<string>();
                slQueries = new List<string>();
                slParameters = new List<string>();
                slParameters.Add(oProcessMeeting.meetingHeader.MEETING_ID.ToString());

                // The order of these four queries fixes the table positions read below: 0 holds
                // users with LOGIN_NAME and USER_TYPE, 1 holds agenda comment STATUS values, 2
                // holds minutes, and 3 holds the critical attendee count in column CNT.
                // FilterFields gets the column names the later lookups read.
                slQueries.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting,
                    (int)CEnumerator.MethodID.ValdateUserRoleForProcessMeeting, slParameters), "LOGIN_NAME, USER_TYPE"));
                slQueries.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting,
                   (int)CEnumerator.MethodID.GetAgendaCommentsCountByStatus, slParameters), "STATUS, MINUTES_ID"));
                slQueries.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting,
                    (int)CEnumerator.MethodID.GetAllMinutesStatus, slParameters), "MINUTES_ID"));
                slQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting,
                     (int)CEnumerator.MethodID.GetProcessMeetingValidationCriticalAttendeesCount, slParameters));

                dsData = objcmanager.GetData(slQueries);

                if (dsData == null || dsData.Tables.Count == 0)
                {
                    moBaton.Messages.Add(
                           CMsgManager.GetMessage(
                               CEnumerator.Modules.Meeting,
                               (int)CEnumerator.MessageHandlers.ProcessMeeting_InvalidMeeting));
                    return objReturnCode;
                }

                // Without any minutes row the validation ends here, before roles or agenda states
                // are judged.
                if (dsData.Tables[2].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                          CMsgManager.GetMessage(
                              CEnumerator.Modules.Meeting,
                              (int)CEnumerator.MessageHandlers.ProcessMeeting_MinuteForthisMeetingNotFound));
                    return objReturnCode;
                }

                //Validation to check logged in usre is whether chairperson or organizer

                if (dsData.Tables[0].Rows.Count > 0)
                {
                    //Validation to check is logged user is organizer or chairperson of the meetinng
                    List<string> organizer = dsData.Tables[0].AsEnumerable().Where(row => row.Field<string>("LOGIN_NAME").ToLower() == moBaton.msLoginName.ToLower() && (row.Field<int>("USER_TYPE") == (int)CEnumerator.MeetingUserTypes.Organizer || row.Field<int>("USER_TYPE") == (int)CEnumerator.MeetingUserTypes.Chairperson)).Select(row => row.Field<string>("LOGIN_NAME")).ToList();

                    // The login is compared case-insensitively through ToLower on both sides, and
                    // the same row must carry USER_TYPE Organizer or Chairperson. When table 0 has
                    // no rows, both this role check and the approver check are skipped.
                    if (organizer == null || organizer.Count < 1)
                    {
                        moBaton.Messages.Add(
                          CMsgManager.GetMessage(
                              CEnumerator.Modules.Meeting,
                              (int)CEnumerator.MessageHandlers.ProcessMeeting_Validation_OnlyChairpersonCanProcess));

                        bvalid = false;
                    }

                    //Validation to check at least one approver is assigned when approval is mandatory
                    if (iIsApprovalMandetory == 1)
                    {
                        // Any row with USER_TYPE Approver satisfies this, whoever is logged in.
                        // The check only runs when the flag read above is exactly 1.
                        List<string> apprvers = dsData.Tables[0].AsEnumerable().Where(row => row.Field<int>("USER_TYPE") == (int)CEnumerator.MeetingUserTypes.Approver)
                                          .Select(row => row.Field<string>("LOGIN_NAME")).ToList();

                        if (apprvers == null || apprvers.Count < 1)
                        {
                            moBaton.Messages.Add(
                              CMsgManager.GetMessage(
                                  CEnumerator.Modules.Meeting,
                                  (int)CEnumerator.MessageHandlers.ProcessMeeting_Validation_OnlyApproversCanProcess));

                            bvalid = false;
                        }
                    }
                }

                // Only the exact text "0" in CNT fails this check. With no row in table 3 the
                // check is skipped.
                if (dsData.Tables[3].Rows.Count > 0 && dsData.Tables[3].Rows[0]["CNT"].ToString() == "0")
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.Meeting,
                            (int)CEnumerator.MessageHandlers.CompleteCriticalAttendees_ValidationError_MeetingProcess));
                    return objReturnCode;
                }

                //Validation to check all agenda items are cancelled, closed, reverted or complete when process meeting is triggered
                if (dsData.Tables.Count > 1 && dsData.Tables[1].Rows.Count > 0 && iMeeting_Status == (int)CEnumerator.AgendaMeetingStatus.Approved)
                {
                    // The filter counts rows in any of the four end statuses. If that count
                    // differs from the total, at least one item is still open. Example: 5 rows
                    // with 4 Closed and 1 in another status gives 4 != 5, so bvalid turns false.
                    // The check only runs when the status read earlier was Approved.
                    if (dsData.Tables[1].Select("STATUS=" + ((int)CEnumerator.ActionItemStatus.Cancelled) + " OR STATUS =" +
                        ((int)CEnumerator.ActionItemStatus.Closed) + " OR STATUS=" +
                       ((int)CEnumerator.ActionItemStatus.Reverted) + "  OR STATUS=" +
                       ((int)CEnumerator.ActionItemStatus.Complete) + "").Length != dsData.Tables[1].Rows.Count)
                    {
                        moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.Meeting,
                                    (int)CEnumerator.MessageHandlers.ProcessMeeting_Validation_AgendaInCompletedState));
                        bvalid = false;
                    }
                }

                if (bvalid)
                {
                    objReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into the message's data list. objReturnCode stays
                // Unassigned.
                slSubsetData = new List<string>();
                slSubsetData.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.Meeting,
                        (int)CEnumerator.MessageHandlers.Meeting_FailedValidation, slSubsetData));
            }
            finally
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Reset);
                #endregion Diagnostic

                oDiagnostics = null;
                objcmanager = null;
                slSubsetData = null;
                ds = null;
                slParameters = null;
                slQueries = null;
                dsData = null;
            }
            return objReturnCode;
        }
        #endregion ValidateProcessMeeting
        #region CreateParticipantsHTMLTable
        /// <summary>
        /// Returns false only when every MeetingHeader property other than OPERATION_ID, MEETING_ID
        /// and SKIP_VALIDATION is null and all five child lists are null or empty. Anything else
        /// returns true, including a null meeting or header and an exception. GetValue boxes
        /// values, so a non-nullable value-type property is never null and always yields true.
        /// </summary>
        public bool MainObjectUpdationRequried(Wrench_DataContract.Meeting.Meeting oMeeting)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            bool breturn = true;
            List<string> slParameters = null;
            try
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Task);
                #endregion Diagnostic
                if (oMeeting == null || oMeeting.meetingHeader == null)
                {
                    return breturn;
                }
                // GetProperties returns the public properties of MeetingHeader, so a property
                // added to that class is included here without further changes.
                PropertyInfo[] properties = typeof(MeetingHeader).GetProperties();
                foreach (PropertyInfo prop in properties)
                {
                    // These three names are excluded, so a header that sets only them counts as
                    // empty.
                    if (prop.Name != "OPERATION_ID" && prop.Name != "MEETING_ID" && prop.Name != "SKIP_VALIDATION")
                    {
                        var value = prop.GetValue(oMeeting.meetingHeader, null);
                        if (value != null)
                        {
                            return breturn;
                        }
                    }
                }
                // All header fields were null, but any non-empty child collection still means
                // there is something to update.
                if (oMeeting.meetingUsers != null && oMeeting.meetingUsers.Count > 0)
                {
                    return breturn;
                }
                if (oMeeting.meetingAttachments != null && oMeeting.meetingAttachments.Count > 0)
                {
                    return breturn;
                }
                if (oMeeting.meetingDeliverables != null && oMeeting.meetingDeliverables.Count > 0)
                {
                    return breturn;
                }
                if (oMeeting.meetingExternalUsers != null && oMeeting.meetingExternalUsers.Count > 0)
                {
                    return breturn;
                }
                if (oMeeting.meetingAgendas != null && oMeeting.meetingAgendas.Count > 0)
                {
                    return breturn;
                }

                breturn = false;
            }
            catch (Exception e)
            {
                // breturn is still true at this point, so an exception makes the method return
                // true.
                slParameters = new List<string>();
                slParameters.Add(e.Message);

                this.moBaton.Messages.Add(
                       CMsgManager.GetMessage(
                               CEnumerator.Modules.Meeting, (int)CEnumerator.MessageHandlers.Error_For_Process_Meeting, slParameters));
            }
            finally
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Reset);
                oDiagnostics = null;
                #endregion
            }
            return breturn;
        }
        /// <summary>
        /// Creates the participants HTML table.
        /// </summary>
        /// <param name="oMeetingUser">The o meeting users.</param>
        /// <returns></returns>
        public string CreateParticipantsHTMLTable(List<MeetingUser> oMeetingUser)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            string strTable = string.Empty;
            List<string> slParameters = null;
            var oTools = new CTools(ref moBaton);
            Dictionary<string, string> dicRoleVsName = null;
            try
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Task);
                #endregion Diagnostic
                // Null or empty input gives an empty string and no table.
                if (oMeetingUser == null || (oMeetingUser != null && oMeetingUser.Count == 0))
                {
                    return strTable;
                }
                // Keys are row labels and values are placeholder tokens. A role row is added only
                // if at least one user has that USER_TYPE. Example: a list holding only Organizer
                // users gives two entries, Organizer(s) and Invitee(s). Each key is added at most
                // once, so Add cannot hit a duplicate.
                dicRoleVsName = new Dictionary<string, string>();

                if (oMeetingUser.Where(x => x.USER_TYPE == (int)CEnumerator.MeetingUserTypes.Chairperson).FirstOrDefault() != null)
                {
                    dicRoleVsName.Add("Chairperson", "<<Meeting Chairperson>>");
                }
                if (oMeetingUser.Where(x => x.USER_TYPE == (int)CEnumerator.MeetingUserTypes.Organizer).FirstOrDefault() != null)
                {
                    dicRoleVsName.Add("Organizer(s)", "<<Meeting Organisers>>");
                }
                if (oMeetingUser.Where(x => x.USER_TYPE == (int)CEnumerator.MeetingUserTypes.Approver).FirstOrDefault() != null)
                {
                    dicRoleVsName.Add("Approver(s)", "<<Meeting Approvers>>");
                }
                // The Invitee(s) row is added whatever user types are present.
                dicRoleVsName.Add("Invitee(s)", "<<Meeting Invitees>>");

                // An exception here leaves strTable empty, and that empty string is returned after
                // the message is logged.
                strTable = oTools.CreateHTMLTableVertical(dicRoleVsName, "-");
            }
            catch (Exception e)
            {
                slParameters = new List<string>();
                slParameters.Add(e.Message);

                this.moBaton.Messages.Add(
                       CMsgManager.GetMessage(
                               CEnumerator.Modules.Meeting, (int)CEnumerator.MessageHandlers.Error_For_Process_Meeting, slParameters));
            }
            finally
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Reset);
                oDiagnostics = null;
                oTools = null;
                dicRoleVsName = null;
                #endregion
            }
            return strTable;
        }
        #endregion CreateParticipantsHTMLTable
        /// <summary>
        /// Sends minutes escalation mails meeting by meeting and sets MINUTES_ESCALATION_STATUS to
        /// 1 for the matched recipients. Returns Success when nothing failed, including when the
        /// query has no rows. Returns SuccessWithWarning when any meeting's role lookup, mail or
        /// update failed. Returns Unassigned when no data set comes back or an exception is thrown.
        /// </summary>
        public CEnumerator.ReturnCode ProcessMomEscalation(int? iUser_id)
        {
            CDBManager objcmanager;
            CTools oTools;
            CMail oMail;

            var objReturnCode = CEnumerator.ReturnCode.Unassigned;
            CEnumerator.ReturnCode objreturn = CEnumerator.ReturnCode.Unassigned;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility objUtility = new CUtility(ref moBaton);

            List<string> slParameters = null;
            List<string> slQuery;
            DataSet dsResult = null;
            DataSet dsInputData = null;
            List<int> iMomUsers;
            DataRow[] drMomData = null;
            DataSet dsFilteredProcessData = null;
            bool bEscalationFailed = false;
            DataSet dsInput = null;
            DataSet dsData = null;
            try
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Task);
                #endregion Diagnostic

                slParameters = new List<string>();
                slQuery = new List<string>();
                objcmanager = new CDBManager(ref moBaton);
                CWorkflow oWorkflow = new CWorkflow(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);

                // The two parameters form a comparison operator and its value for
                // GetMeetingMomReportedToby: "=" with the user id, or "<>" with a single space
                // when no id is given.
                if (iUser_id.HasValue)
                {
                    slParameters.Add("=");
                    slParameters.Add(iUser_id.ToString());
                }
                else
                {
                    slParameters.Add("<>");
                    slParameters.Add(" ");
                }
                dsResult = new DataSet();
                slQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.MethodID.GetMeetingMomReportedToby, slParameters));
                dsResult = objcmanager.GetData(slQuery);

                // An empty data set is reported as NoRecordExists. A table with zero rows is not
                // an error and skips straight to Success.
                if (dsResult == null || dsResult.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                         CEnumerator.Modules.MeetingMOM, (int)CEnumerator.MessageHandlers.NoRecordExists));
                    return objReturnCode;
                }
                #region sending mail
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    iMomUsers = new List<int>();
                    // iMomUsers holds the distinct MEETING_ID values, and each one gets one loop
                    // pass.
                    iMomUsers = dsResult.Tables[0].AsEnumerable().Select(row => row.Field<int>("MEETING_ID")).Distinct().ToList();
                    // One mail object serves all meetings. Its header MEETING_ID and its user list
                    // are overwritten at the start of each pass.
                    var mail = new MeetingMail();
                    mail.meetingMailHeader = new MeetingMailHeader();
                    mail.meetingMailHeader.OPERATION_ID = (int)CEnumerator.Action.Process;
                    dsFilteredProcessData = new DataSet();
                    slQuery = new List<string>();

                    for (int i = 0; i < iMomUsers.Count(); i++)
                    {

                        dsInput = new DataSet();
                        // slQuery restarts per meeting, so the update batch executed below covers
                        // only this meeting's recipients.
                        slQuery = new List<string>();

                        dsInputData = new DataSet();

                        mail.meetingMailHeader.MEETING_ID = iMomUsers[i];
                        // The single mail user is the current login, with the Process operation.
                        mail.meetingMailUsers = new List<MeetingUser>() { new MeetingUser {
                        OPERATION_ID = ((int)CEnumerator.Action.Process)            ,
                       LOGIN_NAME = moBaton.msLoginName} };
                        // The meeting id is used as an unquoted numeric filter value.
                        drMomData = dsResult.Tables[0].Select("MEETING_ID=" + iMomUsers[i]);

                        if (drMomData != null && drMomData.Length != 0)
                        {
                            // Clone copies the schema without rows. The filtered set therefore
                            // holds only this meeting's rows, imported one by one.
                            dsFilteredProcessData = dsResult.Clone();

                            for (int k = 0; k < drMomData.Length; k++)
                            {
                                dsFilteredProcessData.Tables[0].ImportRow(drMomData[k]);
                            }

                            // dsInput is a fresh DataSet for each meeting and is passed by ref, so
                            // GetRoleBasedMeetingMail can fill it with the process rows read
                            // below.
                            objreturn = GetRoleBasedMeetingMail(mail, dsFilteredProcessData, ref dsInput);

                            // A failed role lookup marks the run as partly failed, and this meeting's
                            // mails and status updates are skipped. GetRoleBasedMeetingMail fails with
                            // RETURN_CODE_ERROR_GENERIC, never Unassigned: compared as GetMeetingMail (CMeeting.GetMeetingMail) does
                            if (objreturn == CEnumerator.ReturnCode.FAILURE)
                            {
                                bEscalationFailed = true;
                            }
                            else
                            {
                                int processID = -1;

                                // Each row of dsInput's first table is one process. Its PROCESS_ID
                                // picks that process's slice of dsInput for a separate mail call.
                                // An unparsable PROCESS_ID becomes 0 through TryParse.
                                for (int k = 0; k < dsInput.Tables[0].Rows.Count; k++)
                                {
                                    dsInputData = new DataSet();
                                    int.TryParse(dsInput.Tables[0].Rows[k]["PROCESS_ID"].ToString(), out processID);

                                    dsInputData = oTools.GetSingleProcessInputData<DataSet>(processID, dsInput, true);

                                    objreturn = oMail.MailOperations(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref dsInputData, true);

                                    // Both Success and Failure from MailOperations go on to mark
                                    // recipients. Any other code flags the run and skips marking
                                    // for that process.
                                    if (objreturn != CEnumerator.ReturnCode.Success && objreturn != CEnumerator.ReturnCode.Failure)
                                    {
                                        bEscalationFailed = true;
                                    }
                                    else
                                    {
                                        // Each internal recipient is matched back to this
                                        // meeting's rows by OBJECT_ID and LOGIN_NAME. Single
                                        // quotes in the login are doubled so the DataTable filter
                                        // literal stays intact; for example, a'b becomes 'a''b'.
                                        for (int j = 0; j < dsInputData.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Count; j++)
                                        {

                                            DataRow[] capableUsers = dsFilteredProcessData.Tables[0].Select("MEETING_ID =" +
                                                dsInputData.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString() +
                                                " AND  LOGIN_NAME= '" + dsInputData.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows[j]["LOGIN_NAME"].ToString().Replace("'", "''") + "'");

                                            // No matching row means the recipient is not in this
                                            // meeting's escalation data, so no update is queued
                                            // for it.
                                            if (capableUsers != null && capableUsers.Length != 0)
                                            {
                                                for (int l = 0; l < capableUsers.Length; l++)
                                                {
                                                    // Each matched row queues one update. Its parameters
                                                    // are, in order, the set statement built with
                                                    // clientTimeZone, the OBJECT_ID and the row's
                                                    // USER_ID.
                                                    slParameters = new List<string>();
                                                    dsData = new DataSet();
                                                    //Parameterized the set statement 
                                                    CSQLManager.MakeParm(ref dsData, "MINUTES_ESCALATION_STATUS",
                                                        CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                                                    slParameters.Add(CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, dsData));

                                                    slParameters.Add(dsInputData.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString());
                                                    slParameters.Add(capableUsers[l]["USER_ID"].ToString());

                                                    slQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting,
                                                        (int)CEnumerator.MethodID.TriggerMeetingMomMailToEscalationPreference, slParameters));
                                                }
                                            }
                                        }
                                    }
                                }
                                // All of a meeting's updates run in one ExecuteSQL call after
                                // every process has been mailed. If that call fails, the mails
                                // have already gone, and only a NoRecordExists message and the
                                // warning flag record the failure.
                                if (slQuery.Count > 0)
                                {
                                    if (objcmanager.ExecuteSQL(slQuery) != CEnumerator.ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                         CEnumerator.Modules.MeetingMOM, (int)CEnumerator.MessageHandlers.NoRecordExists));
                                        bEscalationFailed = true;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion sending mail
                // A failure in one meeting does not stop the others; it only downgrades the
                // overall result.
                if (!bEscalationFailed)
                {
                    objReturnCode = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    objReturnCode = CEnumerator.ReturnCode.SuccessWithWarning;
                }
            }


            catch (Exception e)
            {
                // Only the exception text is added, and objReturnCode stays Unassigned.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Reset);
                #endregion Diagnostic
                objcmanager = null;
                oTools = null;
                oMail = null;
                oDiagnostics = null;
                slParameters = null;
                slQuery = null;
                dsResult = null;
                dsInputData = null;
                iMomUsers = null;
                drMomData = null;
                dsFilteredProcessData = null;
                dsInput = null;
                dsData = null;
            }
            return objReturnCode;
        }

        /// <summary>
        /// Returns false when the digits after the decimal point, read as a fraction, exceed 0.6,
        /// and true otherwise, including for whole numbers. Examples: 2.75 gives 0.75 / 0.6 = 1.25,
        /// so false. 2.5 gives about 0.83, so true. 2.6 gives exactly 1, which is not greater than
        /// 1, so true.
        /// </summary>
        public bool DecimalFraction(double dvalue)
        {
            bool bIsReached = true;

            // double.ToString() formats with the current culture. The split finds a fraction only
            // where '.' is the decimal separator; otherwise the array has one element and the
            // result is true.
            string[] avalue = dvalue.ToString().Split('.');

            var oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Task);
                #endregion Diagnostic
                // The sign plays no part: -2.75 splits into "-2" and "75" and is judged like 2.75.
                if (avalue.Length > 1 && avalue[1] != null && Convert.ToDouble("0." + avalue[1]) / 0.6 > 1)
                {
                    bIsReached = false;
                }
            }
            catch (Exception e)
            {
                // Only the exception text is logged. bIsReached keeps its value, which is true
                // unless the comparison had already run.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                #region Diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Reset);
                oDiagnostics = null;
                #endregion
            }
            return bIsReached;
        }

    }
}
