/*
 * Turns one meeting event into queued mail rows. It maps the event's operation to a mail
 * operation, then works out from the users' operation IDs and user types which role audiences
 * (sub-operations) should be mailed. It loads the stored subject and message templates for those
 * audiences, and each operation branch then builds subject and body text. Each finished mail
 * becomes one INPUT_MAIN row plus internal or external recipient rows that share its PROCESS_ID.
 * Numbering continues after the rows already in the caller's dataset, and all new rows are merged
 * into that dataset at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Meeting;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMeeting
    {
        #region Helper Methods (Private)

        /// <summary>
        /// Fills oDsMeetingMailDetails with new mail rows for the event described by oMeetingMail.
        /// oDsMeetingDetails supplies the deliverable and agenda tables, and, for minute reminders,
        /// the per-login minutes rows. It returns DATA_NOT_AVAILABLE when the header operation has
        /// no mail mapping or when neither user list has entries. It returns RETURN_CODE_SUCCESS
        /// after the merge. If any step throws, an error message is added to moBaton.Messages and
        /// the initial generic error code is returned.
        /// </summary>
        private CEnumerator.ReturnCode GetRoleBasedMeetingMail(MeetingMail oMeetingMail, DataSet oDsMeetingDetails, ref DataSet oDsMeetingMailDetails)
        {
            // Starts as the close mail operation but is overwritten by the mapping below. Every
            // INPUT_MAIN row built later stores this value in its OPERATION_ID column, so it must
            // be settled before any row is created.
            CEnumerator.Mail.MailOperationList meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Mark_Close;
            // Holds the parsed header operation. It selects the branch that builds the mails and
            // is part of every template and config query. The MEETING_START handling below can
            // switch it to MEETING_USER_TYPE.
            CEnumerator.Meeting.Operations eMeetingOperation = CEnumerator.Meeting.Operations.NONE;

            // The method returns this value if the try block throws before reaching the success
            // assignment, so the caller sees a generic error rather than success.
            var eMethodReturn = CEnumerator.ReturnCode.RETURN_CODE_ERROR_GENERIC;

            // lsMessageParameters feeds the error message. lsQuery and lsQueryParameters are
            // rebuilt before each database call, because GetSQL takes the whole parameter list
            // positionally.
            List<string> lsMessageParameters = new List<string>();
            List<string> lsQuery = new List<string>();
            List<string> lsQueryParameters = new List<string>();

            // Diagnostics are opened here and closed in the finally block, so start and end are
            // recorded even on early returns and exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CUtility oUtility = null;
            CTools oTools = null;
            CMail oMailBL = null;

            // dsData receives the stored subject and message templates for all chosen
            // sub-operations. dsInputSchema receives the new mail rows and is merged into the
            // caller's dataset at the end.
            DataSet dsData = new DataSet();
            DataSet dsInputSchema = new DataSet();
            DataRow[] drOperationLogs = null;
            DataRow drInputMain = null;

            // iPCounter is the next free PROCESS_ID, and iProcessId is the ID of the mail being
            // built. Every recipient row copies the PROCESS_ID of its INPUT_MAIN row, which is how
            // the rows are tied together.
            int iPCounter = -1;
            int iProcessId = -1;
            int iApplicationId = -1;
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            // Two-slot array passed by ref to MessageInterpreter. Slot 0 carries the subject and
            // slot 1 the message, and both are read back only when the interpreter reports
            // success.
            string[] arrstrSubjectMessage = new string[2];
            string sTableContent = string.Empty;
            string sDeliverableTableContent = string.Empty;
            // Set when the participant branch handles an internal chairman, admin or scribe
            // sub-operation. That branch uses the configured template only while this is true. It
            // is not cleared between sub-operations, so once set it stays true for the rest of the
            // call.
            bool bInternalUserEvent = false;
            // Makes the user-type branch build its all-users generic mail at most once per call,
            // whichever sub-operation first reaches that path.
            bool bIsMissingUserGenericMailSent = false;

            List<MeetingUser> liMeetingUsers = null;
            List<CEnumerator.Meeting.SubOperations> liSubOps = null;
            List<CEnumerator.Meeting.UserType> lstMeetingUserTypes = null;
            // Users grouped by login name, or external users grouped by e-mail address. Each group
            // key becomes one recipient row, so a person listed several times is mailed once per
            // mail.
            List<IGrouping<string, MeetingUser>> liMultiple = null;
            // Integer values of the chosen sub-operations. They are joined with commas to form the
            // template query's sub-operation list.
            List<int> liMultipleHardCoded = null;

            List<IGrouping<string, MeetingExternalUser>> liMultipleExt = null; 
            string sDataTableHtml = string.Empty;
            DataSet dsConfigMailData = null;
            string sBadgeName = string.Empty;
            List<string> liMeetingIds = null;
            DataSet dsToMailConfig = null;
            // Template ID read from the operation mail config. Only a value above zero routes a
            // branch to GetConfiguredMail. Otherwise the stored template in dsData is used.
            int iTemplateID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // All helper objects take the same moBaton by reference, so they share the
                // caller's login, user name and message list.
                oCDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMailBL = new CMail(ref moBaton);

                liSubOps = new List<CEnumerator.Meeting.SubOperations>();
                lstMeetingUserTypes = new List<CEnumerator.Meeting.UserType>();
                liMultiple = new List<IGrouping<string, MeetingUser>>();
                liMultipleHardCoded = new List<int>();

                // OPERATION_ID.Value throws if the header value is null, and that exception is
                // handled by the catch block. A numeric string parses even when it matches no
                // named operation, and such a value then falls to the DATA_NOT_AVAILABLE return
                // below.
                Enum.TryParse(oMeetingMail.meetingMailHeader.OPERATION_ID.Value.ToString(), out eMeetingOperation);

                // The meeting ID is used as OBJECT_ID on every mail row and as the first parameter
                // of most queries. If it does not parse, it becomes 0.
                int.TryParse(oMeetingMail.meetingMailHeader.MEETING_ID.Value.ToString(), out iApplicationId);
                
                // Both the meeting and minute variants of close map to the same close mail
                // operation, and the cancel pair below does the same. The later branch code still
                // tells the meeting and minute variants apart through eMeetingOperation.
                if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MARK_CLOSE || eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTE_MARK_CLOSE)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Mark_Close;
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MARK_CANCEL || eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTE_MARK_CANCEL)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Mark_Cancel;
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_PARTICIPANT)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Participant;
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_USER_TYPE)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_User_Type;
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_START)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Start;
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTES_APPROVE)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Minutes_Approve;
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTE_REMINDER)
                {
                    meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_Minute_Reminder;
                }
                else
                {
                    // Operations with no mail mapping leave before any query runs. The finally
                    // block still runs, and nothing is merged into the caller's dataset.
                    return CEnumerator.ReturnCode.DATA_NOT_AVAILABLE;
                }

                DataSet ds = new DataSet();
                // Looks up USER_NAME in USER_MSTR for the current login. The result is appended as
                // a signature under most messages. When nothing is found it stays empty and no
                // signature is added.
                CSQLManager.MakeParm(ref ds, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DBSTRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO); // All Required
                oCDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sBadgeName, ds);

                // Continues numbering after the rows the caller already holds, so new PROCESS_IDs
                // do not collide with them. For example, if the existing highest PROCESS_ID is 4,
                // the first new mail gets 5.
                if (oDsMeetingMailDetails != null && oDsMeetingMailDetails.Tables.Count > 0 && oDsMeetingMailDetails.Tables.Contains("INPUT_MAIN") && oDsMeetingMailDetails.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    // The filter expression returns the row or rows holding the maximum
                    // PROCESS_ID, and the first of them is read. A value that does not parse
                    // leaves iPCounter at 0, so numbering then starts at 1.
                    int.TryParse(oDsMeetingMailDetails.Tables["INPUT_MAIN"].Select("PROCESS_ID = MAX(PROCESS_ID)")[0]["PROCESS_ID"].ToString(), out iPCounter);
                    iPCounter = iPCounter + 1;
                }
                else
                {
                    iPCounter = 1;
                }

                // At least one internal or external user is required. Without any, the method
                // returns DATA_NOT_AVAILABLE before loading templates.
                if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Count > 0) ||
                    (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Count > 0))
                {
                    // If any user carries the MEETING_START operation, the start handling takes
                    // precedence over every other operation found on the users.
                    if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_START)) ||
                        (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_START)))
                    {
                        // With an internal admin present, the start mail goes to admins, and the
                        // operation stays MEETING_START with the ADMIN and GENERIC sub-operations.
                        if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.ADMIN))
                        {
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.ADMIN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.GENERIC);
                        }
                        else
                        {
                            // Without an admin, the start event is handled as a user-type mail.
                            // Both the operation used for template lookup and the mail operation
                            // written into the rows change, and the MEETING_USER_TYPE branch below
                            // runs instead of the start branch.
                            eMeetingOperation = CEnumerator.Meeting.Operations.MEETING_USER_TYPE;
                            meMailOperation = CEnumerator.Mail.MailOperationList.Mail_Meeting_User_Type;

                            // GENERIC is always added here, so the user-type branch's one-off
                            // generic mail is reached even when no role-specific sub-operation is
                            // found.
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.GENERIC);

                            // One sub-operation is added per role present among the users. Only
                            // chairman and observer also look at external users. Chairman maps to
                            // the same CHAIRMAN sub-operation for both lists, while external
                            // observers get OBSERVER_EXTERNAL.
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.CHAIRMAN) ||
                                (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.CHAIRMAN)))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.CHAIRMAN);
                            }
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.CO_CHAIRMAN))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.CO_CHAIRMAN);
                            }
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.SCRIBE))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.SCRIBE);
                            }
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.OBSERVER))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.OBSERVER);
                            }
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.PARTICIPANT))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.PARTICIPANT);
                            }
                            if (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.OBSERVER))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.OBSERVER_EXTERNAL);
                            }
                        }
                    }
                    else
                    {
                        // The first matching operation wins, checked in this order: minutes
                        // approve, the header's reminder operation, minute cancel, minute close,
                        // meeting close, meeting cancel, user type, participant. A user list that
                        // mixes operations is therefore handled only as the earliest one in this
                        // chain.
                        if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MINUTES_APPROVE))
                        {
                            // Minutes approval mails only observers, participants and external
                            // observers. Each sub-operation is added only when such users exist,
                            // which the approve branch relies on when it reads the user lists
                            // without null checks.
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.OBSERVER))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.OBSERVER);
                            }
                            if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.PARTICIPANT))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.PARTICIPANT);
                            }
                            if (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.USER_TYPE.Value == (int)CEnumerator.Meeting.UserType.OBSERVER))
                            {
                                liSubOps.Add(CEnumerator.Meeting.SubOperations.OBSERVER_EXTERNAL);
                            }
                        }
                        else if (oMeetingMail.meetingMailHeader != null && oMeetingMail.meetingMailHeader.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MINUTE_REMINDER)
                        {
                            // The reminder is detected from the header, not from the users. Its
                            // branch loops over both of these sub-operations and picks a template
                            // for each.
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.MEETING_MINUTE_REMINDER);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.GENERIC);
                        }
                        else if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MINUTE_MARK_CANCEL))
                        {
                            // The close and cancel cases each add a single sub-operation. Their
                            // branches use that constant for template lookup and group recipients
                            // by user type themselves.
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.MEETING_MINUTE_MARK_CANCEL);
                        }
                        else if (oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MINUTE_MARK_CLOSE))
                        {
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.MEETING_MINUTE_MARK_CLOSE);
                        }
                        else if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MARK_CLOSE)) ||
                            (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MARK_CLOSE)))
                        {
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.MEETING_MARK_CLOSE);
                        }
                        else if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MARK_CANCEL)) ||
                            (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_MARK_CANCEL)))
                        {
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.MEETING_MARK_CANCEL);
                        }
                        else if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_USER_TYPE)) ||
                            (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_USER_TYPE)))
                        {
                            // A user-type event lists every role plus GENERIC and
                            // OBSERVER_EXTERNAL. The user-type branch acts on observer,
                            // participant and external observer, and sends the generic mail once
                            // for whichever other sub-operation comes first.
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.CHAIRMAN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.CO_CHAIRMAN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.ADMIN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.SCRIBE);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.OBSERVER);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.PARTICIPANT);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.GENERIC);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.OBSERVER_EXTERNAL);
                        }
                        else if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_PARTICIPANT)) ||
                            (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Exists(x => x.OPERATION_ID.Value == (int)CEnumerator.Meeting.Operations.MEETING_PARTICIPANT)))
                        {
                            // A participant event lists only the four organising roles. The
                            // participant branch skips any other sub-operation with continue.
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.CHAIRMAN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.CO_CHAIRMAN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.ADMIN);
                            liSubOps.Add(CEnumerator.Meeting.SubOperations.SCRIBE);
                        }
                    }

                    // If no sub-operation was chosen, no templates are loaded and dsData keeps no
                    // tables. Branches that then read dsData.Tables[0] raise an exception, which
                    // the catch block turns into an error message.
                    if (liSubOps.Count > 0)
                    {
                        liMultipleHardCoded = new List<int>();

                        for (int iOuter = 0; iOuter < liSubOps.Count; iOuter++)
                        {
                            liMultipleHardCoded.Add((int)liSubOps[iOuter]);
                        }

                        lsQuery = new List<string>();
                        lsQueryParameters = new List<string>();
                        // The template query takes the operation ID and a comma-separated
                        // sub-operation list. For sub-operations whose values are 3 and 7, the
                        // second parameter is "3,7".
                        lsQueryParameters.Add(((int)eMeetingOperation).ToString());
                        lsQueryParameters.Add(String.Join(",", liMultipleHardCoded.ToArray()));
                        lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONFIG, (int)CEnumerator.Config.Enquiries.GetMessageByOperationAndSubOperation, lsQueryParameters));
                        // The result is expected to carry OPERATION_ID, SUB_OPERATION_ID, SUBJECT
                        // and MESSAGE columns, which every branch filters with DataTable.Select.
                        dsData = oCDBManager.GetData(lsQuery, false);
                    }
                }
                else
                {
                    return CEnumerator.ReturnCode.DATA_NOT_AVAILABLE;
                }

                // The deliverable and agenda tables are rendered to HTML once and reused by the
                // participant and start branches. When a table is missing or empty, its string
                // stays empty.
                if (oDsMeetingDetails.Tables.Contains("MEETING_DELIVERABLES") && oDsMeetingDetails.Tables["MEETING_DELIVERABLES"].Rows.Count > 0)
                {
                    sDeliverableTableContent = oTools.CreateHTMLTable(oDsMeetingDetails.Tables["MEETING_DELIVERABLES"], true);
                }

                if (oDsMeetingDetails.Tables.Contains("MEETING_AGENDA") && oDsMeetingDetails.Tables["MEETING_AGENDA"].Rows.Count > 0)
                {
                    sDataTableHtml = oTools.CreateHTMLTable(oDsMeetingDetails.Tables["MEETING_AGENDA"], true);
                }

                // Gets the empty mail-insert schema. The code below fills its INPUT_MAIN,
                // INPUT_MAIL_RECIPIENTS_INTERNAL and INPUT_MAIL_RECIPIENTS_EXTERNAL tables.
                oMailBL.GetInputSchema(CEnumerator.Mail.Operations.INSERT, ref dsInputSchema);

                // Participant event: one mail per organising role, addressed to every user of that
                // role, with subject and message reset for each role.
                if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_PARTICIPANT)
                {
                    for (int iOuter = 0; iOuter < liSubOps.Count; iOuter++)
                    {
                        // A fresh role filter and diMore dictionary for each sub-operation, so
                        // keys from an earlier role are not passed to GetConfiguredMail.
                        lstMeetingUserTypes = new List<CEnumerator.Meeting.UserType>();
                        Dictionary<string, List<string>> diMore = new Dictionary<string, List<string>>();
                        sSubject = string.Empty;
                        sMessage = string.Empty;

                        // External role variants map to the same user type. Only the internal
                        // variant sets the internal flag and adds the Role key. Co-chairman adds
                        // Role in both cases and never sets the flag.
                        if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.CHAIRMAN || liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.CHAIRMAN_EXTERNAL)
                        {
                            lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.CHAIRMAN);

                            if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.CHAIRMAN)
                            {
                                bInternalUserEvent = true;
                                diMore.Add("Role", new List<string>() { CEnumerator.Meeting.UserType.CHAIRMAN.ToString() });
                            }
                        }
                        else if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.CO_CHAIRMAN || liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.CO_CHAIRMAN_EXTERNAL)
                        {
                            lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.CO_CHAIRMAN);

                            diMore.Add("Role", new List<string>() { CEnumerator.Meeting.UserType.CO_CHAIRMAN.ToString() });
                        }
                        else if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.ADMIN || liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.ADMIN_EXTERNAL)
                        {
                            lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.ADMIN);

                            if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.ADMIN)
                            {
                                bInternalUserEvent = true;
                                diMore.Add("Role", new List<string>() { CEnumerator.Meeting.UserType.ADMIN.ToString() });
                            }
                        }
                        else if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.SCRIBE || liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.SCRIBE_EXTERNAL)
                        {
                            lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.SCRIBE);

                            if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.SCRIBE)
                            {
                                bInternalUserEvent = true;
                                diMore.Add("Role", new List<string>() { CEnumerator.Meeting.UserType.SCRIBE.ToString() });
                            }
                        }
                        else
                        {
                            // Any other sub-operation, such as GENERIC or PARTICIPANT, sends no
                            // participant mail.
                            continue;
                        }

                        // GetConfiguredMail receives the Role and Operation keys as extra values
                        // alongside the meeting ID.
                        diMore.Add("Operation", new List<string>() { ((int)CEnumerator.Meeting.Operations.MEETING_PARTICIPANT).ToString() });

                        liMultiple = new List<IGrouping<string, MeetingUser>>();

                        if (oMeetingMail.meetingMailUsers != null)
                        {
                            // Internal recipients for this role carry the event operation, and the
                            // current login is excluded so the sender is not mailed. GroupBy
                            // already yields one group per login, so each key appears once.
                            liMultiple = oMeetingMail.meetingMailUsers
                           .Where(x => x.OPERATION_ID == (int)eMeetingOperation && lstMeetingUserTypes.Contains((CEnumerator.Meeting.UserType)x.USER_TYPE.Value) && x.LOGIN_NAME != moBaton.msLoginName)
                           .GroupBy(x => x.LOGIN_NAME)
                           .Distinct()
                           .ToList();
                        }

                        liMultipleExt = new List<IGrouping<string, MeetingExternalUser>>();

                        if (oMeetingMail.meetingMailExternalUsers != null)
                        {
                            // External recipients are matched by operation and role only. The
                            // current login is not excluded here, and grouping by e-mail address
                            // removes duplicates.
                            liMultipleExt = oMeetingMail.meetingMailExternalUsers
                                .Where(x=> x.OPERATION_ID == (int)eMeetingOperation && lstMeetingUserTypes.Contains((CEnumerator.Meeting.UserType)x.USER_TYPE.Value))
                                .GroupBy(x => x.EXTERNAL_EMAIL_ID)
                                .Distinct()
                                .ToList();
                        }
                        
                        // Pre Config mail
                        if ((liMultiple != null && liMultiple.Count > 0) || (liMultipleExt != null && liMultipleExt.Count > 0))
                        {
                            lsQuery = new List<string>();
                            lsQueryParameters = new List<string>();

                            lsQueryParameters.Add(iApplicationId.ToString());
                            lsQueryParameters.Add(((int)eMeetingOperation).ToString());
                            // Reads the operation mail config for this meeting and operation. Its
                            // first row's MAIL_TEMPLATE_ID decides whether a configured template
                            // replaces the stored one.
                            lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_OPERATION_MAIL_CONFIG, lsQueryParameters));

                            dsToMailConfig = new DataSet();
                            dsToMailConfig = oCDBManager.GetData(lsQuery, false);

                            if (dsToMailConfig != null && dsToMailConfig.Tables.Count > 0 && dsToMailConfig.Tables[0].Rows.Count > 0)
                            {
                                // A missing or non-numeric MAIL_TEMPLATE_ID becomes 0 through
                                // TryParse, which sends the code down the stored-template path.
                                // When the config returns no rows, the earlier value of
                                // iTemplateID is kept.
                                int.TryParse(dsToMailConfig.Tables[0].Rows[0]["MAIL_TEMPLATE_ID"].ToString(), out iTemplateID);
                            }

                            // The configured template is used only when a template ID exists and
                            // an internal chairman, admin or scribe role has been handled in this
                            // call. Otherwise the stored template for this exact operation and
                            // sub-operation is used.
                            if (iTemplateID > 0 && bInternalUserEvent)
                            {
                                oMailBL.GetConfiguredMail(iTemplateID, CEnumerator.Objects.MEETING, iApplicationId, new List<int>() { iApplicationId }, ref sSubject, ref sMessage, diMore);
                            }
                            else
                            {
                                // The filter is built from integer casts, for example
                                // "OPERATION_ID = 5 AND SUB_OPERATION_ID = 2", and only the first
                                // matching row is used.
                                drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)liSubOps[iOuter]));

                                if (drOperationLogs != null && drOperationLogs.Length > 0)
                                {
                                    sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                    sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                    // The deliverable table goes in before interpretation. The
                                    // agenda placeholder is swapped for a marker here and replaced
                                    // only after MessageInterpreter has run, so the agenda HTML
                                    // itself never passes through the interpreter.
                                    sMessage = sMessage.Replace("<<Insert Deliverable Table>>", sDeliverableTableContent);
                                    sMessage = sMessage.Replace("<<Insert Agenda Table>>", "_#WRENCH_INSERT_AGENDA_TABLE#_");

                                    arrstrSubjectMessage[0] = sSubject;
                                    arrstrSubjectMessage[1] = sMessage;

                                    // If interpretation does not succeed, the uninterpreted
                                    // subject and message are kept.
                                    if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                    {
                                        sSubject = arrstrSubjectMessage[0];
                                        sMessage = arrstrSubjectMessage[1];
                                    }
                                    // With an agenda, the marker becomes a labelled table row
                                    // holding the agenda HTML. Without one, it is removed and
                                    // leaves nothing behind.
                                    sMessage = sMessage.Replace("_#WRENCH_INSERT_AGENDA_TABLE#_", sDataTableHtml.Length > 0 ? "<tr><td style='padding:2px 10px;'>Meeting Agenda</td><td>:</td><td style='padding:2px 10px;'>" + sDataTableHtml + "</td></tr>" : "");
                                }
                            }

                            // A mail row is created only when the subject or message has text. A
                            // role whose template row is missing therefore produces no mail.
                            if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                            {
                                if (sBadgeName.Length > 0)
                                {
                                    sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                }

                                // This mail takes the current counter value. The counter is bumped
                                // only after the mail's rows are written, so all of its recipients
                                // share one ID.
                                iProcessId = iPCounter;

                                // The main mail row always gets low priority, the meeting as its
                                // object and the External mail type, whatever mix of recipients
                                // follows.
                                drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                drInputMain["PROCESS_ID"] = iProcessId;
                                drInputMain["SUBJECT"] = sSubject;
                                drInputMain["MESSAGE"] = sMessage;
                                drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                drInputMain["OBJECT_ID"] = iApplicationId;
                                drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                // Internal and external recipients of the same role are attached
                                // to this one mail with TO mode. A mail can therefore have only
                                // external recipients.
                                for (int i = 0; i < liMultiple.Count; i++)
                                {
                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["LOGIN_NAME"] = liMultiple[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                }

                                for (int i = 0; i < liMultipleExt.Count; i++)
                                {
                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["EXTERNAL_MAIL_ID"] = liMultipleExt[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }
                                iPCounter++;
                            }
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTES_APPROVE)
                {
                    // Minutes approval: one mail per internal observer or participant, and one per
                    // external observer, each with the minutes table.
                    for (int iOuter = 0; iOuter < liSubOps.Count; iOuter++)
                    {
                        if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER || liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.PARTICIPANT)
                        {
                            liMeetingUsers = new List<MeetingUser>();

                            if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER)
                            {
                                // No null check is needed here, because OBSERVER and PARTICIPANT
                                // were added only after finding such users in meetingMailUsers.
                                // Only users who carry this operation are taken.
                                liMeetingUsers = oMeetingMail.meetingMailUsers.Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.OBSERVER).ToList();
                            }
                            else if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.PARTICIPANT)
                            {
                                liMeetingUsers = oMeetingMail.meetingMailUsers.Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.PARTICIPANT).ToList();
                            }

                            // The body query uses the meeting ID, the first MINUTE_ID and the user
                            // type, but not the login. Every user of one type gets the same table,
                            // yet each still gets a separate mail.
                            for (int i = 0; i < liMeetingUsers.Count; i++)
                            {
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();
                                lsQueryParameters.Add(iApplicationId.ToString());

                                if (liMeetingUsers[i].USER_TYPE == (int)CEnumerator.Meeting.UserType.OBSERVER)
                                {
                                    // Observers get the observer-specific inner query. Its SQL
                                    // text is built first and passed as a parameter of the outer
                                    // body query.
                                    lsQueryParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_USER_TYPE_BODY_CHECK_OBSERVERS, new List<string>() { oMeetingMail.meetingMailHeader.MINUTE_ID[0].ToString() }));
                                }
                                else
                                {
                                    lsQueryParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_USER_TYPE_BODY, new List<string>() { oMeetingMail.meetingMailHeader.MINUTE_ID[0].ToString() }));
                                }

                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_MEETING_USER_TYPE_BODY, lsQueryParameters));
                                dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                                // CREATED_ON is dropped so it is not rendered as a column of the
                                // HTML table.
                                if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Columns.Contains("CREATED_ON"))
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("CREATED_ON");
                                }

                                // The AGENDA column must exist in the result. It is removed when
                                // every row has it null or empty, so the table shows no blank
                                // agenda column.
                                if (dsConfigMailData.Tables[0].Rows.Cast<DataRow>().Where(row => !string.IsNullOrEmpty(row.Field<string>("AGENDA"))).Select(row => row.Field<string>("AGENDA")).ToArray().Length == 0)
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("AGENDA");
                                }

                                // CRLF is replaced before lone LF. Replacing LF first would turn
                                // "\r\n" into "\r<br>" and leave a stray carriage return. For
                                // example, "a\r\nb\nc" becomes "a<br>b<br>c".
                                for (int j = 0; j < dsConfigMailData.Tables[0].Rows.Count; j++)
                                {
                                    string s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\r\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;

                                    s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;
                                }
                                sTableContent = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);

                                // Only the stored template is used in this branch, with no mail
                                // config lookup, keyed by the approve operation and the current
                                // sub-operation.
                                drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)liSubOps[iOuter]));

                                if (drOperationLogs != null && drOperationLogs.Length > 0)
                                {
                                    sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                    sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                    // As with the agenda, the minutes table is inserted through a
                                    // marker after interpretation, so its HTML is not interpreted.
                                    sMessage = sMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");

                                    arrstrSubjectMessage[0] = sSubject;
                                    arrstrSubjectMessage[1] = sMessage;

                                    if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                    {
                                        sSubject = arrstrSubjectMessage[0];
                                        sMessage = arrstrSubjectMessage[1];
                                    }
                                    sMessage = sMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", sTableContent);

                                    if (sBadgeName.Length > 0)
                                    {
                                        sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                    }

                                    // Each approval mail gets its own PROCESS_ID and exactly one
                                    // internal recipient, the user this table was built for.
                                    iProcessId = iPCounter;

                                    drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    drInputMain["PROCESS_ID"] = iProcessId;
                                    drInputMain["SUBJECT"] = sSubject;
                                    drInputMain["MESSAGE"] = sMessage;
                                    drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                    drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                    drInputMain["OBJECT_ID"] = iApplicationId;
                                    drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                    drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                    dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["LOGIN_NAME"] = liMeetingUsers[i].LOGIN_NAME;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                    iPCounter++;
                                }
                            }
                        }

                        // External observers are grouped by e-mail address without an operation
                        // filter. The list is not null here, because OBSERVER_EXTERNAL was added
                        // only after external observers were found.
                        if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER_EXTERNAL)
                        {
                            liMultipleExt = new List<IGrouping<string, MeetingExternalUser>>();

                            liMultipleExt = oMeetingMail.meetingMailExternalUsers
                                .Where(x => x.USER_TYPE == (int)CEnumerator.Meeting.UserType.OBSERVER)
                                .GroupBy(x => x.EXTERNAL_EMAIL_ID)
                                .Distinct()
                                .ToList();

                            for (int i = 0; i < liMultipleExt.Count; i++)
                            {
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();
                                lsQueryParameters.Add(iApplicationId.ToString());
                                // External observers always get the observer inner query for the
                                // first minute.
                                lsQueryParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_USER_TYPE_BODY_CHECK_OBSERVERS, new List<string>() { oMeetingMail.meetingMailHeader.MINUTE_ID[0].ToString() }));

                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_MEETING_USER_TYPE_BODY, lsQueryParameters));
                                dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                                if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Columns.Contains("CREATED_ON"))
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("CREATED_ON");
                                }

                                if (dsConfigMailData.Tables[0].Rows.Cast<DataRow>().Where(row => !string.IsNullOrEmpty(row.Field<string>("AGENDA"))).Select(row => row.Field<string>("AGENDA")).ToArray().Length == 0)
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("AGENDA");
                                }

                                for (int j = 0; j < dsConfigMailData.Tables[0].Rows.Count; j++)
                                {
                                    string s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\r\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;

                                    s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;
                                }
                                sTableContent = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);

                                drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)liSubOps[iOuter]));

                                if (drOperationLogs != null && drOperationLogs.Length > 0)
                                {
                                    sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                    sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                    sMessage = sMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");

                                    arrstrSubjectMessage[0] = sSubject;
                                    arrstrSubjectMessage[1] = sMessage;

                                    if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                    {
                                        sSubject = arrstrSubjectMessage[0];
                                        sMessage = arrstrSubjectMessage[1];
                                    }
                                    sMessage = sMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", sTableContent);

                                    // Link data for this meeting is generated only to fill the
                                    // external URL placeholder. The replacement happens only when
                                    // links come back and the message contains that placeholder.
                                    int[] arrintObjectIds = new int[]{ iApplicationId };
                                    DataTable dtGenericLinks = new DataTable();
                                    oUtility.GenerateWebLink(arrintObjectIds, CEnumerator.Objects.MEETING, ref dtGenericLinks);

                                    if (dtGenericLinks != null && dtGenericLinks.Rows.Count > 0 && sMessage.Contains("<<External Email URL>>"))
                                    {
                                        sMessage = sMessage.Replace("<<External Email URL>>", dtGenericLinks.Rows[0]["EXTERNAL_EMAIL_URL"].ToString());
                                    }

                                    if (sBadgeName.Length > 0)
                                    {
                                        sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                    }

                                    iProcessId = iPCounter;

                                    drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    drInputMain["PROCESS_ID"] = iProcessId;
                                    drInputMain["SUBJECT"] = sSubject;
                                    drInputMain["MESSAGE"] = sMessage;
                                    drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                    drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                    drInputMain["OBJECT_ID"] = iApplicationId;
                                    drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                    drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                    dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                    // Each external observer gets a separate mail with a single
                                    // external recipient row.
                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["EXTERNAL_MAIL_ID"] = liMultipleExt[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                    iPCounter++;
                                }
                            }
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_START)
                {
                    // Meeting start with an admin present: a single mail for all admins of the
                    // meeting. The Admin role and start operation are passed as extra values.
                    Dictionary<string, List<string>> diMore = new Dictionary<string, List<string>>();
                    diMore.Add("Role", new List<string>() { CEnumerator.Meeting.UserType.ADMIN.ToString() });
                    diMore.Add("Operation", new List<string>() { ((int)CEnumerator.Meeting.Operations.MEETING_START).ToString() });

                    lsQuery = new List<string>();
                    lsQueryParameters = new List<string>();
                    lsQueryParameters.Add(iApplicationId.ToString());
                    lsQueryParameters.Add(((int)CEnumerator.Meeting.Operations.MEETING_START).ToString());
                    lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_OPERATION_MAIL_CONFIG, lsQueryParameters));
                    dsToMailConfig = new DataSet();
                    dsToMailConfig = oCDBManager.GetData(lsQuery, false);

                    if (dsToMailConfig != null && dsToMailConfig.Tables.Count > 0 && dsToMailConfig.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsToMailConfig.Tables[0].Rows[0]["MAIL_TEMPLATE_ID"].ToString(), out iTemplateID);
                    }

                    // Unlike the participant branch, any template ID above zero is enough to use
                    // the configured mail here.
                    if (iTemplateID > 0)
                    {
                        oMailBL.GetConfiguredMail(iTemplateID, CEnumerator.Objects.MEETING, iApplicationId, new List<int>() { iApplicationId }, ref sSubject, ref sMessage, diMore);
                    }
                    else
                    {
                        // The fallback filters on the operation alone and takes the first row,
                        // whichever of the ADMIN or GENERIC sub-operation templates that turns out
                        // to be.
                        drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation);

                        if (drOperationLogs != null && drOperationLogs.Length > 0)
                        {
                            sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                            sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                            sMessage = sMessage.Replace("<<Insert Deliverable Table>>", sDeliverableTableContent);

                            arrstrSubjectMessage[0] = sSubject;
                            arrstrSubjectMessage[1] = sMessage;

                            if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                            {
                                sSubject = arrstrSubjectMessage[0];
                                sMessage = arrstrSubjectMessage[1];
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                    {
                        if (sBadgeName.Length > 0)
                        {
                            sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                        }

                        iProcessId = iPCounter;

                        drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                        drInputMain["PROCESS_ID"] = iProcessId;
                        drInputMain["SUBJECT"] = sSubject;
                        drInputMain["MESSAGE"] = sMessage;
                        drInputMain["OPERATION_ID"] = (int)meMailOperation;
                        drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                        drInputMain["OBJECT_ID"] = iApplicationId;
                        drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                        drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                        dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                        liMultiple = new List<IGrouping<string, MeetingUser>>();
                        // Recipients are admins who carry the start operation. The current login
                        // is not excluded in this branch.
                        liMultiple = oMeetingMail.meetingMailUsers
                            .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.ADMIN)
                            .GroupBy(x => x.LOGIN_NAME)
                            .Distinct()
                            .ToList();

                        for (int i = 0; i < liMultiple.Count; i++)
                        {
                            var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            dr["PROCESS_ID"] = iProcessId;
                            dr["LOGIN_NAME"] = liMultiple[i].Key;
                            dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                            dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                        }
                        // The counter is bumped once, because all admins share the single start
                        // mail.
                        iPCounter++;
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_USER_TYPE)
                {
                    // User-type event: one mail per internal observer or participant, one per
                    // external observer, and a single generic mail for the other roles.
                    for (int iOuter = 0; iOuter < liSubOps.Count; iOuter++)
                    {
                        Dictionary<string, List<string>> diMore = new Dictionary<string, List<string>>();
                        liMultiple = new List<IGrouping<string, MeetingUser>>();
                        sSubject = string.Empty;
                        sMessage = string.Empty;

                        // Observers and participants are selected by type only, with no operation
                        // filter and no exclusion of the current login.
                        if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER || liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.PARTICIPANT)
                        {
                            if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER)
                            {
                                liMultiple = oMeetingMail.meetingMailUsers
                                   .Where(x => x.USER_TYPE == (int)CEnumerator.Meeting.UserType.OBSERVER)
                                   .GroupBy(x => x.LOGIN_NAME)
                                   .Distinct()
                                   .ToList();
                            }
                            else if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.PARTICIPANT)
                            {
                                liMultiple = oMeetingMail.meetingMailUsers
                                   .Where(x => x.USER_TYPE == (int)CEnumerator.Meeting.UserType.PARTICIPANT)
                                   .GroupBy(x => x.LOGIN_NAME)
                                   .Distinct()
                                   .ToList();
                            }

                            for (int i = 0; i < liMultiple.Count; i++)
                            {
                                // A fresh dictionary per user carries User, Operation,
                                // SubOperations and Role. Role is "Action On" for observers and
                                // "Notify" for participants, for use by GetConfiguredMail.
                                diMore = new Dictionary<string, List<string>>();
                                diMore.Add("User", new List<string>() { liMultiple[i].Key });
                                diMore.Add("Operation", new List<string>() { ((int)CEnumerator.Meeting.Operations.MEETING_USER_TYPE).ToString() });
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();

                                lsQueryParameters.Add(iApplicationId.ToString());

                                if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER)
                                {
                                    // The inner query is keyed by this user's login. Its single
                                    // quotes are replaced by a marker token before it is handed to
                                    // the outer query as a parameter, so the embedded SQL text
                                    // contains no single quote.
                                    lsQueryParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MARK_CANCEL_BODY, new List<string>() { liMultiple[i].Key }).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    diMore.Add("SubOperations", new List<string>() { ((int)CEnumerator.Meeting.SubOperations.OBSERVER).ToString() });
                                    diMore.Add("Role", new List<string>() { "Action On" });
                                }
                                else
                                {
                                    lsQueryParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MARK_CANCEL_NOTIFY_BODY, new List<string>() { liMultiple[i].Key }).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    diMore.Add("SubOperations", new List<string>() { ((int)CEnumerator.Meeting.SubOperations.PARTICIPANT).ToString() });
                                    diMore.Add("Role", new List<string>() { "Notify" });
                                }

                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_MEETING_USER_TYPE_BODY, lsQueryParameters));
                                dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                                if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Columns.Contains("CREATED_ON"))
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("CREATED_ON");
                                }

                                if (dsConfigMailData.Tables[0].Rows.Cast<DataRow>().Where(row => !string.IsNullOrEmpty(row.Field<string>("AGENDA"))).Select(row => row.Field<string>("AGENDA")).ToArray().Length == 0)
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("AGENDA");
                                }

                                for (int j = 0; j < dsConfigMailData.Tables[0].Rows.Count; j++)
                                {
                                    string s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\r\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;

                                    s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;
                                }
                                sTableContent = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);
                                // The operation mail config is fetched again for each user, with
                                // the same meeting and operation each time.
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();
                                lsQueryParameters.Add(iApplicationId.ToString());
                                lsQueryParameters.Add(((int)CEnumerator.Meeting.Operations.MEETING_USER_TYPE).ToString());
                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_OPERATION_MAIL_CONFIG, lsQueryParameters));
                                dsToMailConfig = new DataSet();
                                dsToMailConfig = oCDBManager.GetData(lsQuery, false);

                                if (dsToMailConfig != null && dsToMailConfig.Tables.Count > 0 && dsToMailConfig.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(dsToMailConfig.Tables[0].Rows[0]["MAIL_TEMPLATE_ID"].ToString(), out iTemplateID);
                                }

                                // With a configured template, the minutes table built above is not
                                // inserted here. It is used only in the stored-template path
                                // below.
                                if (iTemplateID > 0)
                                {
                                    oMailBL.GetConfiguredMail(iTemplateID, CEnumerator.Objects.MEETING, iApplicationId, new List<int>() { iApplicationId }, ref sSubject, ref sMessage, diMore);
                                }
                                else
                                {
                                    drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)liSubOps[iOuter]));

                                    if (drOperationLogs != null && drOperationLogs.Length > 0)
                                    {
                                        sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                        sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                        sMessage = sMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");

                                        arrstrSubjectMessage[0] = sSubject;
                                        arrstrSubjectMessage[1] = sMessage;

                                        if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                        {
                                            sSubject = arrstrSubjectMessage[0];
                                            sMessage = arrstrSubjectMessage[1];
                                        }
                                        sMessage = sMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", sTableContent);
                                    }
                                }

                                if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                                {
                                    if (sBadgeName.Length > 0)
                                    {
                                        sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                    }

                                    iProcessId = iPCounter;

                                    drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    drInputMain["PROCESS_ID"] = iProcessId;
                                    drInputMain["SUBJECT"] = sSubject;
                                    drInputMain["MESSAGE"] = sMessage;
                                    drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                    drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                    drInputMain["OBJECT_ID"] = iApplicationId;
                                    drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                    drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                    dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["LOGIN_NAME"] = liMultiple[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                    iPCounter++;
                                }
                            }
                        }

                        // External observers of a user-type event each get one mail, keyed by
                        // e-mail address in the inner query.
                        if (liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER_EXTERNAL)
                        {
                            liMultipleExt = new List<IGrouping<string, MeetingExternalUser>>();

                            if (oMeetingMail.meetingMailExternalUsers != null && liSubOps[iOuter] == CEnumerator.Meeting.SubOperations.OBSERVER_EXTERNAL)
                            {
                                liMultipleExt = oMeetingMail.meetingMailExternalUsers
                                    .Where(x => x.USER_TYPE == (int)CEnumerator.Meeting.UserType.OBSERVER)
                                    .GroupBy(x => x.EXTERNAL_EMAIL_ID)
                                    .Distinct()
                                    .ToList();
                            }

                            for (int i = 0; i < liMultipleExt.Count; i++)
                            {
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();
                                lsQueryParameters.Add(iApplicationId.ToString());
                                // The external address replaces the login as the inner query's
                                // key, with the same single-quote replacement as for internal
                                // users.
                                lsQueryParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MARK_CANCEL_BODY, new List<string>() { liMultipleExt[i].Key }).Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_MEETING_USER_TYPE_BODY, lsQueryParameters));
                                dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                                if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Columns.Contains("CREATED_ON"))
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("CREATED_ON");
                                }

                                if (dsConfigMailData.Tables[0].Rows.Cast<DataRow>().Where(row => !string.IsNullOrEmpty(row.Field<string>("AGENDA"))).Select(row => row.Field<string>("AGENDA")).ToArray().Length == 0)
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("AGENDA");
                                }

                                for (int j = 0; j < dsConfigMailData.Tables[0].Rows.Count; j++)
                                {
                                    string s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\r\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;

                                    s = string.Empty;
                                    s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                    s = s.Replace("\n", "<br>");
                                    dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;
                                }
                                sTableContent = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);

                                drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)liSubOps[iOuter]));

                                if (drOperationLogs != null && drOperationLogs.Length > 0)
                                {
                                    sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                    sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                    sMessage = sMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");

                                    arrstrSubjectMessage[0] = sSubject;
                                    arrstrSubjectMessage[1] = sMessage;

                                    if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                    {
                                        sSubject = arrstrSubjectMessage[0];
                                        sMessage = arrstrSubjectMessage[1];
                                    }
                                    sMessage = sMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", sTableContent);

                                    // The external URL placeholder is filled from the generated
                                    // meeting links when present, as in the approval branch.
                                    int[] arrintObjectIds = new int[]{ iApplicationId };
                                    DataTable dtGenericLinks = new DataTable();
                                    oUtility.GenerateWebLink(arrintObjectIds, CEnumerator.Objects.MEETING, ref dtGenericLinks);

                                    if (dtGenericLinks != null && dtGenericLinks.Rows.Count > 0 && sMessage.Contains("<<External Email URL>>"))
                                    {
                                        sMessage = sMessage.Replace("<<External Email URL>>", dtGenericLinks.Rows[0]["EXTERNAL_EMAIL_URL"].ToString());
                                    }
                                }

                                if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                                {
                                    if (sBadgeName.Length > 0)
                                    {
                                        sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                    }

                                    iProcessId = iPCounter;

                                    drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    drInputMain["PROCESS_ID"] = iProcessId;
                                    drInputMain["SUBJECT"] = sSubject;
                                    drInputMain["MESSAGE"] = sMessage;
                                    drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                    drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                    drInputMain["OBJECT_ID"] = iApplicationId;
                                    drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                    drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                    dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                    // Each external observer's mail carries only that address as a
                                    // recipient.
                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["EXTERNAL_MAIL_ID"] = liMultipleExt[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                    iPCounter++;
                                }
                            }
                        }
                        else if (!bIsMissingUserGenericMailSent)
                        {
                            // Reached for the first sub-operation that is not OBSERVER_EXTERNAL,
                            // including OBSERVER or PARTICIPANT right after their own mails. It
                            // builds one generic mail, and the flag below stops it being built
                            // again.
                            lsQuery = new List<string>();
                            lsQueryParameters = new List<string>();
                            lsQueryParameters.Add(iApplicationId.ToString());
                            // An empty inner query parameter asks the body query for the meeting's
                            // data without a per-user filter.
                            lsQueryParameters.Add("");
                            lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_MEETING_USER_TYPE_BODY, lsQueryParameters));
                            dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                            if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Columns.Contains("CREATED_ON"))
                            {
                                dsConfigMailData.Tables[0].Columns.Remove("CREATED_ON");
                            }

                            if (dsConfigMailData.Tables[0].Rows.Cast<DataRow>().Where(row => !string.IsNullOrEmpty(row.Field<string>("AGENDA"))).Select(row => row.Field<string>("AGENDA")).ToArray().Length == 0)
                            {
                                dsConfigMailData.Tables[0].Columns.Remove("AGENDA");
                            }

                            for (int j = 0; j < dsConfigMailData.Tables[0].Rows.Count; j++)
                            {
                                string s = string.Empty;
                                s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                s = s.Replace("\r\n", "<br>");
                                dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;

                                s = string.Empty;
                                s = dsConfigMailData.Tables[0].Rows[j]["MINUTES"].ToString();
                                s = s.Replace("\n", "<br>");
                                dsConfigMailData.Tables[0].Rows[j]["MINUTES"] = s;
                            }
                            sTableContent = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);

                            // The generic mail uses the template stored with SUB_OPERATION_ID -1
                            // for this operation, not any listed sub-operation.
                            drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = -1");

                            if (drOperationLogs != null && drOperationLogs.Length > 0)
                            {
                                sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                sMessage = sMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");
                                // The participants placeholder is filled from all internal meeting
                                // users before interpretation, while the minutes table goes in
                                // afterwards through its marker.
                                sMessage = sMessage.Replace("<<Insert Participants Table>>", CreateParticipantsHTMLTable(oMeetingMail.meetingMailUsers));

                                arrstrSubjectMessage[0] = sSubject;
                                arrstrSubjectMessage[1] = sMessage;

                                if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                {
                                    sSubject = arrstrSubjectMessage[0];
                                    sMessage = arrstrSubjectMessage[1];
                                }
                                sMessage = sMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", sTableContent);

                                if (sBadgeName.Length > 0)
                                {
                                    sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                }

                                iProcessId = iPCounter;                                

                                drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                drInputMain["PROCESS_ID"] = iProcessId;
                                drInputMain["SUBJECT"] = sSubject;
                                drInputMain["MESSAGE"] = sMessage;
                                drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                drInputMain["OBJECT_ID"] = iApplicationId;
                                drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                // Generic mail recipients are internal users whose type is neither
                                // observer nor participant, regardless of operation, so the
                                // current login can be included.
                                lstMeetingUserTypes = new List<CEnumerator.Meeting.UserType>();
                                lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.OBSERVER);
                                lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.PARTICIPANT);

                                liMultiple = new List<IGrouping<string, MeetingUser>>();

                                if (oMeetingMail.meetingMailUsers != null)
                                {
                                    liMultiple = oMeetingMail.meetingMailUsers
                                   .Where(x => !lstMeetingUserTypes.Contains((CEnumerator.Meeting.UserType)x.USER_TYPE.Value))
                                   .GroupBy(x => x.LOGIN_NAME)
                                   .Distinct()
                                   .ToList();
                                }

                                for (int i = 0; i < liMultiple.Count; i++)
                                {
                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["LOGIN_NAME"] = liMultiple[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                }

                                // External recipients are added only when CHAIRMAN or
                                // CHAIRMAN_EXTERNAL was chosen, and only external chairmen
                                // qualify. Otherwise the type list stays empty and no external
                                // rows are made.
                                lstMeetingUserTypes = new List<CEnumerator.Meeting.UserType>();

                                if (liSubOps.Contains(CEnumerator.Meeting.SubOperations.CHAIRMAN) || liSubOps.Contains(CEnumerator.Meeting.SubOperations.CHAIRMAN_EXTERNAL))
                                {
                                    lstMeetingUserTypes.Add(CEnumerator.Meeting.UserType.CHAIRMAN);
                                }

                                liMultipleExt = new List<IGrouping<string, MeetingExternalUser>>();

                                if (oMeetingMail.meetingMailExternalUsers != null)
                                {
                                    liMultipleExt = oMeetingMail.meetingMailExternalUsers
                                        .Where(x => lstMeetingUserTypes.Contains((CEnumerator.Meeting.UserType)x.USER_TYPE.Value))
                                        .GroupBy(x => x.EXTERNAL_EMAIL_ID)
                                        .Distinct()
                                        .ToList();
                                }

                                for (int i = 0; i < liMultipleExt.Count; i++)
                                {
                                    var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = iProcessId;
                                    dr["EXTERNAL_MAIL_ID"] = liMultipleExt[i].Key;
                                    dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                    dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }
                                iPCounter++;
                            }
                            // Set even when no -1 template row exists, so later sub-operations do
                            // not query again.
                            bIsMissingUserGenericMailSent = true;
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTE_REMINDER)
                {
                    // Minute reminder: for each sub-operation with a stored template, one mail per
                    // login listed in the meeting details, each with that login's minutes.
                    for (int iOuter = 0; iOuter < liSubOps.Count; iOuter++)
                    {
                        liMeetingIds = new List<string>();
                        // Logins come from the first table of oDsMeetingDetails, which must have
                        // LOGIN_NAME and MINUTES_ID columns.
                        liMeetingIds = oDsMeetingDetails.Tables[0].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToList();

                        for (int i = 0; i < liMeetingIds.Count; i++)
                        {
                            // The match ignores case, and the login's minute IDs are joined with
                            // commas. For example, rows for minutes 12 and 15 give "12,15".
                            string sMeetingIds = string.Join(",", oDsMeetingDetails.Tables[0].AsEnumerable().Where(row => row.Field<string>("LOGIN_NAME").ToLower() == liMeetingIds[i].ToLower()).Select(row => row.Field<int>("MINUTES_ID")).ToArray()).TrimStart(',');

                            lsQuery = new List<string>();
                            lsQueryParameters = new List<string>();
                            dsConfigMailData = new DataSet();

                            lsQueryParameters.Add(iApplicationId.ToString());
                            lsQueryParameters.Add(sMeetingIds);
                            lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_MINUTES_BODY, lsQueryParameters));

                            dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                            // The minutes body for this login is rendered directly, without the
                            // column cleanup done in other branches.
                            sTableContent = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);

                            drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)liSubOps[iOuter]));

                            if (drOperationLogs != null && drOperationLogs.Length > 0)
                            {
                                sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                // This template uses a different minutes placeholder, which is
                                // mapped to the same marker so the table goes in after
                                // interpretation.
                                sMessage = sMessage.Replace("<<Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");

                                arrstrSubjectMessage[0] = sSubject;
                                arrstrSubjectMessage[1] = sMessage;

                                if (oUtility.MessageInterpreter(ref arrstrSubjectMessage, (int)CEnumerator.Objects.MEETING, iApplicationId) == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS)
                                {
                                    sSubject = arrstrSubjectMessage[0];
                                    sMessage = arrstrSubjectMessage[1];
                                }
                                sMessage = sMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", sTableContent);

                                if (sBadgeName.Length > 0)
                                {
                                    // The signature here has no leading blank lines, unlike the
                                    // other branches.
                                    sMessage = sMessage + "<div style='margin:2px 10px;'>Regards,<br/>" + sBadgeName + "</div>";
                                }

                                iProcessId = iPCounter;

                                drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                drInputMain["PROCESS_ID"] = iProcessId;
                                drInputMain["SUBJECT"] = sSubject;
                                drInputMain["MESSAGE"] = sMessage;
                                drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                drInputMain["OBJECT_ID"] = iApplicationId;
                                drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                // The recipient is the login from the meeting details, not a user
                                // from oMeetingMail.
                                var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                dr["PROCESS_ID"] = iProcessId;
                                dr["LOGIN_NAME"] = liMeetingIds[i];
                                dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                iPCounter++;
                            }
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MARK_CLOSE)
                {
                    // Meeting close: one mail per user type present, addressed to all users of
                    // that type.
                    if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Count > 0) ||
                        (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Count > 0))
                    {
                        List<int> liUserTypes = new List<int>();

                        if (oMeetingMail.meetingMailUsers != null)
                        {
                            // Distinct internal user types carrying the close operation decide how
                            // many mails are built.
                            liUserTypes = oMeetingMail.meetingMailUsers
                                .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE.HasValue)
                                .Select(x => x.USER_TYPE.Value)
                                .Distinct()
                                .ToList();
                        }

                        // When external users exist and no internal chairman was found, the
                        // chairman type is added so external chairmen still get a mail. External
                        // users of other types missing from this list get none.
                        if (oMeetingMail.meetingMailExternalUsers != null && !liUserTypes.Exists(x => x == (int)CEnumerator.Meeting.UserType.CHAIRMAN))
                        {
                            liUserTypes.Add((int)CEnumerator.Meeting.UserType.CHAIRMAN);
                        }

                        for (int k = 0; k < liUserTypes.Count; k++)
                        {
                            liMultiple = new List<IGrouping<string, MeetingUser>>();

                            if (oMeetingMail.meetingMailUsers != null)
                            {
                                // Internal recipients of this type exclude the current login.
                                // External ones are grouped by address.
                                liMultiple = oMeetingMail.meetingMailUsers
                                    .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == liUserTypes[k] && x.LOGIN_NAME != moBaton.msLoginName)
                                    .GroupBy(x => x.LOGIN_NAME)
                                    .Distinct()
                                    .ToList();
                            }

                            liMultipleExt = new List<IGrouping<string, MeetingExternalUser>>();

                            if (oMeetingMail.meetingMailExternalUsers != null)
                            {
                                liMultipleExt = oMeetingMail.meetingMailExternalUsers
                                    .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == liUserTypes[k])
                                    .GroupBy(x => x.EXTERNAL_EMAIL_ID)
                                    .Distinct()
                                    .ToList();
                            }

                            if ((liMultiple != null && liMultiple.Count > 0) || (liMultipleExt != null && liMultipleExt.Count > 0))
                            {
                                sDataTableHtml = string.Empty;
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();

                                lsQueryParameters.Add(iApplicationId.ToString());
                                // The user type is passed by enum name, for example "CHAIRMAN",
                                // followed by an organizers list and two empty parameters.
                                lsQueryParameters.Add(((CEnumerator.Meeting.UserType)liUserTypes[k]).ToString());

                                // Organizers come from the header's AdditionalInformation under
                                // the key Organizers, joined with commas. An absent or empty entry
                                // becomes an empty string.
                                if (oMeetingMail.meetingMailHeader != null && oMeetingMail.meetingMailHeader.AdditionalInformation != null && oMeetingMail.meetingMailHeader.AdditionalInformation.Count > 0 && oMeetingMail.meetingMailHeader.AdditionalInformation.Keys.Contains("Organizers"))
                                {
                                    List<string> liOrganizers = oMeetingMail.meetingMailHeader.AdditionalInformation["Organizers"];

                                    if (liOrganizers != null && liOrganizers.Count > 0)
                                    {
                                        lsQueryParameters.Add(string.Join(",", liOrganizers));
                                    }
                                    else
                                    {
                                        lsQueryParameters.Add("");
                                    }
                                }
                                else
                                {
                                    lsQueryParameters.Add("");
                                }

                                lsQueryParameters.Add("");
                                lsQueryParameters.Add("");
                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MARK_CLOSE, lsQueryParameters));

                                dsConfigMailData = new DataSet();
                                dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                                if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Rows.Count > 0)
                                {
                                    // Link columns are filled only when the query returns them.
                                    // Links are generated for each distinct OBJECT_ID, and only
                                    // the first row with that OBJECT_ID receives them here.
                                    if (dsConfigMailData.Tables[0].Columns.Contains("Internal Web Link") || dsConfigMailData.Tables[0].Columns.Contains("External Web Link"))
                                    {
                                        int[] arrintApplicationIds = dsConfigMailData.Tables[0].AsEnumerable().Select(row => row.Field<int>("OBJECT_ID")).Distinct().ToArray();

                                        DataTable dtGenericLinks = new DataTable();
                                        oUtility.GenerateWebLink(arrintApplicationIds, CEnumerator.Objects.MEETING, ref dtGenericLinks);

                                        if (dtGenericLinks != null && dtGenericLinks.Rows.Count > 0)
                                        {
                                            for (int p = 0; p < dtGenericLinks.Rows.Count; p++)
                                            {
                                                DataRow[] drsGenericOperations = dsConfigMailData.Tables[0].Select("OBJECT_ID = " + Convert.ToInt32(dtGenericLinks.Rows[p]["OBJECT_ID"]));

                                                if (drsGenericOperations != null && drsGenericOperations.Length > 0)
                                                {
                                                    if (dsConfigMailData.Tables[0].Columns.Contains("Internal Web Link"))
                                                    {
                                                        drsGenericOperations[0]["Internal Web Link"] = dtGenericLinks.Rows[p]["INTERNAL_ATOM_URL"].ToString();
                                                    }

                                                    if (dsConfigMailData.Tables[0].Columns.Contains("External Web Link"))
                                                    {
                                                        drsGenericOperations[0]["External Web Link"] = dtGenericLinks.Rows[p]["EXTERNAL_ATOM_URL"].ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // OBJECT_ID is needed for the link lookup above and is removed
                                    // only afterwards, so it is not rendered in the table.
                                    if (dsConfigMailData.Tables[0].Columns.Contains("OBJECT_ID"))
                                    {
                                        dsConfigMailData.Tables[0].Columns.Remove("OBJECT_ID");
                                    }
                                    sDataTableHtml = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);
                                }

                                // The template is keyed by the MEETING_MARK_CLOSE sub-operation,
                                // whichever user type is being mailed.
                                drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)CEnumerator.Meeting.SubOperations.MEETING_MARK_CLOSE));

                                if (drOperationLogs != null && drOperationLogs.Length > 0)
                                {
                                    sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                    sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                    // The username placeholder gets moBaton.sUserName, not the
                                    // looked-up badge name. Close and cancel messages skip
                                    // MessageInterpreter and get no signature.
                                    sMessage = sMessage.Replace("<<username>>", moBaton.sUserName);
                                    sMessage = sMessage.Replace("<<Insert Table>>", sDataTableHtml);
                                }

                                if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                                {
                                    iProcessId = iPCounter;

                                    drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    drInputMain["PROCESS_ID"] = iProcessId;
                                    drInputMain["SUBJECT"] = sSubject;
                                    drInputMain["MESSAGE"] = sMessage;
                                    drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                    drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                    drInputMain["OBJECT_ID"] = iApplicationId;
                                    drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                    drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                    dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                    // Internal and external recipients of this type share the
                                    // single mail and its PROCESS_ID.
                                    for (int j = 0; j < liMultiple.Count; j++)
                                    {
                                        var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                        dr["PROCESS_ID"] = iProcessId;
                                        dr["LOGIN_NAME"] = liMultiple[j].Key;
                                        dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                        dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                    }

                                    for (int j = 0; j < liMultipleExt.Count; j++)
                                    {
                                        var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        dr["PROCESS_ID"] = iProcessId;
                                        dr["EXTERNAL_MAIL_ID"] = liMultipleExt[j].Key;
                                        dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                        dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                    }
                                    iPCounter++;
                                }
                            }
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MARK_CANCEL)
                {
                    // Meeting cancel follows the close flow, without organizers or web links.
                    if ((oMeetingMail.meetingMailUsers != null && oMeetingMail.meetingMailUsers.Count > 0) ||
                        (oMeetingMail.meetingMailExternalUsers != null && oMeetingMail.meetingMailExternalUsers.Count > 0))
                    {
                        List<int> liUserTypes = new List<int>();

                        if (oMeetingMail.meetingMailUsers != null)
                        {
                            liUserTypes = oMeetingMail.meetingMailUsers
                                .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE.HasValue)
                                .Select(x => x.USER_TYPE.Value)
                                .Distinct()
                                .ToList();
                        }

                        if (oMeetingMail.meetingMailExternalUsers != null && !liUserTypes.Exists(x => x == (int)CEnumerator.Meeting.UserType.CHAIRMAN))
                        {
                            liUserTypes.Add((int)CEnumerator.Meeting.UserType.CHAIRMAN);
                        }

                        for (int k = 0; k < liUserTypes.Count; k++)
                        {
                            liMultiple = new List<IGrouping<string, MeetingUser>>();

                            if (oMeetingMail.meetingMailUsers != null)
                            {
                                liMultiple = oMeetingMail.meetingMailUsers
                                    .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == liUserTypes[k] && x.LOGIN_NAME != moBaton.msLoginName)
                                    .GroupBy(x => x.LOGIN_NAME)
                                    .Distinct()
                                    .ToList();
                            }

                            liMultipleExt = new List<IGrouping<string, MeetingExternalUser>>();

                            if (oMeetingMail.meetingMailExternalUsers != null)
                            {
                                liMultipleExt = oMeetingMail.meetingMailExternalUsers
                                    .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.USER_TYPE == liUserTypes[k])
                                    .GroupBy(x => x.EXTERNAL_EMAIL_ID)
                                    .Distinct()
                                    .ToList();
                            }

                            if ((liMultiple != null && liMultiple.Count > 0) || (liMultipleExt != null && liMultipleExt.Count > 0))
                            {
                                sDataTableHtml = string.Empty;
                                lsQuery = new List<string>();
                                lsQueryParameters = new List<string>();

                                lsQueryParameters.Add(iApplicationId.ToString());
                                lsQueryParameters.Add(((CEnumerator.Meeting.UserType)liUserTypes[k]).ToString());
                                // Cancel data is fetched with only the meeting ID and the user
                                // type name.
                                lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MARK_CANCEL, lsQueryParameters));

                                dsConfigMailData = new DataSet();
                                dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                                if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Rows.Count > 0)
                                {
                                    sDataTableHtml = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);
                                }

                                drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)CEnumerator.Meeting.SubOperations.MEETING_MARK_CANCEL));

                                if (drOperationLogs != null && drOperationLogs.Length > 0)
                                {
                                    sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                    sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                    // The table is inserted before the username replacement, so a
                                    // username placeholder inside the table HTML is also replaced.
                                    // The close branch does these steps in the opposite order.
                                    sMessage = sMessage.Replace("<<Insert Table>>", sDataTableHtml);
                                    sMessage = sMessage.Replace("<<username>>", moBaton.sUserName);
                                }

                                if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                                {
                                    iProcessId = iPCounter;

                                    drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    drInputMain["PROCESS_ID"] = iProcessId;
                                    drInputMain["SUBJECT"] = sSubject;
                                    drInputMain["MESSAGE"] = sMessage;
                                    drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                    drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                    drInputMain["OBJECT_ID"] = iApplicationId;
                                    drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                    drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                    dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                    for (int j = 0; j < liMultiple.Count; j++)
                                    {
                                        var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                        dr["PROCESS_ID"] = iProcessId;
                                        dr["LOGIN_NAME"] = liMultiple[j].Key;
                                        dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                        dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                    }

                                    for (int j = 0; j < liMultipleExt.Count; j++)
                                    {
                                        var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        dr["PROCESS_ID"] = iProcessId;
                                        dr["EXTERNAL_MAIL_ID"] = liMultipleExt[j].Key;
                                        dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                        dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                    }
                                    iPCounter++;
                                }
                            }
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTE_MARK_CANCEL)
                {
                    // Minute cancel: one mail per internal user carrying this operation, excluding
                    // the current login. The user list is read without a null check.
                    liMultiple = new List<IGrouping<string, MeetingUser>>();
                    liMultiple = oMeetingMail.meetingMailUsers
                        .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.LOGIN_NAME != moBaton.msLoginName)
                        .GroupBy(x => x.LOGIN_NAME)
                        .Distinct()
                        .ToList();

                    if (liMultiple != null && liMultiple.Count > 0)
                    {
                        for (int i = 0; i < liMultiple.Count; i++)
                        {
                            sDataTableHtml = string.Empty;
                            lsQuery = new List<string>();
                            lsQueryParameters = new List<string>();

                            // The query takes all header minute IDs joined with commas and the
                            // recipient's login.
                            lsQueryParameters.Add(string.Join(",", oMeetingMail.meetingMailHeader.MINUTE_ID));
                            lsQueryParameters.Add(liMultiple[i].Key);
                            lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MINUTE_MARK_CANCEL, lsQueryParameters));

                            dsConfigMailData = new DataSet();
                            dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                            if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Rows.Count > 0)
                            {
                                // AdditionalInformation is read as minute ID keys, each with a
                                // user type number as its first value. That number sets the Role
                                // column to "Action On" for observers or "Notify" for
                                // participants. Keys must be numeric text for the filter and the
                                // conversion to work.
                                if (oMeetingMail.meetingMailHeader != null && oMeetingMail.meetingMailHeader.AdditionalInformation != null && oMeetingMail.meetingMailHeader.AdditionalInformation.Count > 0)
                                {
                                    foreach (KeyValuePair<string, List<string>> kvMinute in oMeetingMail.meetingMailHeader.AdditionalInformation)
                                    {
                                        DataRow[] drsMinutes = dsConfigMailData.Tables[0].Select("MINUTES_ID = " + kvMinute.Key);

                                        if (drsMinutes != null && drsMinutes.Length > 0)
                                        {
                                            for (int p = 0; p < drsMinutes.Length; p++)
                                            {
                                                if (dsConfigMailData.Tables[0].Columns.Contains("Role"))
                                                {
                                                    if (Convert.ToInt32(kvMinute.Value[0]) == (int)CEnumerator.Meeting.UserType.OBSERVER)
                                                    {
                                                        drsMinutes[p]["Role"] = "Action On";
                                                    }
                                                    else if (Convert.ToInt32(kvMinute.Value[0]) == (int)CEnumerator.Meeting.UserType.PARTICIPANT)
                                                    {
                                                        drsMinutes[p]["Role"] = "Notify";
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // MINUTES_ID is removed only after the role mapping, and only
                                    // when AdditionalInformation has entries.
                                    if (dsConfigMailData.Tables[0].Columns.Contains("MINUTES_ID"))
                                    {
                                        dsConfigMailData.Tables[0].Columns.Remove("MINUTES_ID");
                                    }
                                }
                                sDataTableHtml = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);
                            }

                            // The template is keyed by the minute cancel sub-operation. If no
                            // template is found, a subject or message left over from an earlier
                            // mail can still be reused.
                            drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)CEnumerator.Meeting.SubOperations.MEETING_MINUTE_MARK_CANCEL));

                            if (drOperationLogs != null && drOperationLogs.Length > 0)
                            {
                                sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                sMessage = sMessage.Replace("<<Insert Table>>", sDataTableHtml);
                                sMessage = sMessage.Replace("<<username>>", moBaton.sUserName);
                            }

                            if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                            {
                                iProcessId = iPCounter;

                                drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                drInputMain["PROCESS_ID"] = iProcessId;
                                drInputMain["SUBJECT"] = sSubject;
                                drInputMain["MESSAGE"] = sMessage;
                                drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                drInputMain["OBJECT_ID"] = iApplicationId;
                                drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                // Each minute cancel mail has exactly one internal recipient.
                                var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                dr["PROCESS_ID"] = iProcessId;
                                dr["LOGIN_NAME"] = liMultiple[i].Key;
                                dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                iPCounter++;
                            }
                        }
                    }
                }
                else if (eMeetingOperation == CEnumerator.Meeting.Operations.MEETING_MINUTE_MARK_CLOSE)
                {
                    // Minute close: one mail per internal user carrying this operation, excluding
                    // the current login.
                    liMultiple = new List<IGrouping<string, MeetingUser>>();
                    liMultiple = oMeetingMail.meetingMailUsers
                        .Where(x => x.OPERATION_ID == (int)eMeetingOperation && x.LOGIN_NAME != moBaton.msLoginName)
                        .GroupBy(x => x.LOGIN_NAME)
                        .Distinct()
                        .ToList();

                    if (liMultiple != null && liMultiple.Count > 0)
                    {
                        for (int i = 0; i < liMultiple.Count; i++)
                        {
                            sDataTableHtml = string.Empty;
                            lsQuery = new List<string>();
                            lsQueryParameters = new List<string>();

                            // Minute IDs and the login are followed by two empty parameters
                            // required by the close query.
                            lsQueryParameters.Add(string.Join(",", oMeetingMail.meetingMailHeader.MINUTE_ID));
                            lsQueryParameters.Add(liMultiple[i].Key);
                            lsQueryParameters.Add("");
                            lsQueryParameters.Add("");
                            lsQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Queries.GET_DATA_FOR_MEETING_MINUTE_MARK_CLOSE, lsQueryParameters));

                            dsConfigMailData = new DataSet();
                            dsConfigMailData = oCDBManager.GetData(lsQuery, false);

                            if (dsConfigMailData != null && dsConfigMailData.Tables.Count > 0 && dsConfigMailData.Tables[0].Rows.Count > 0)
                            {
                                // Unlike meeting close, every row sharing an OBJECT_ID gets the
                                // generated links.
                                if (dsConfigMailData.Tables[0].Columns.Contains("Internal Web Link") || dsConfigMailData.Tables[0].Columns.Contains("External Web Link"))
                                {
                                    int[] arrintApplicationIds = dsConfigMailData.Tables[0].AsEnumerable().Select(row => row.Field<int>("OBJECT_ID")).Distinct().ToArray();

                                    DataTable dtGenericLinks = new DataTable();
                                    oUtility.GenerateWebLink(arrintApplicationIds, CEnumerator.Objects.MEETING, ref dtGenericLinks);

                                    if (dtGenericLinks != null && dtGenericLinks.Rows.Count > 0)
                                    {
                                        for (int k = 0; k < dtGenericLinks.Rows.Count; k++)
                                        {
                                            DataRow[] drsGenericOperations = dsConfigMailData.Tables[0].Select("OBJECT_ID = " + Convert.ToInt32(dtGenericLinks.Rows[k]["OBJECT_ID"]));

                                            if (drsGenericOperations != null && drsGenericOperations.Length > 0)
                                            {
                                                for (int p = 0; p < drsGenericOperations.Length; p++)
                                                {
                                                    if (dsConfigMailData.Tables[0].Columns.Contains("Internal Web Link"))
                                                    {
                                                        drsGenericOperations[p]["Internal Web Link"] = dtGenericLinks.Rows[k]["INTERNAL_ATOM_URL"].ToString();
                                                    }

                                                    if (dsConfigMailData.Tables[0].Columns.Contains("External Web Link"))
                                                    {
                                                        drsGenericOperations[p]["External Web Link"] = dtGenericLinks.Rows[k]["EXTERNAL_ATOM_URL"].ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // OBJECT_ID is removed after the link fill so it is not rendered.
                                if (dsConfigMailData.Tables[0].Columns.Contains("OBJECT_ID"))
                                {
                                    dsConfigMailData.Tables[0].Columns.Remove("OBJECT_ID");
                                }
                                sDataTableHtml = oTools.CreateHTMLTable(dsConfigMailData.Tables[0], true);
                            }

                            drOperationLogs = dsData.Tables[0].Select("OPERATION_ID = " + (int)eMeetingOperation + " AND SUB_OPERATION_ID = " + ((int)CEnumerator.Meeting.SubOperations.MEETING_MINUTE_MARK_CLOSE));

                            if (drOperationLogs != null && drOperationLogs.Length > 0)
                            {
                                sSubject = drOperationLogs[0]["SUBJECT"].ToString();
                                sMessage = drOperationLogs[0]["MESSAGE"].ToString();
                                sMessage = sMessage.Replace("<<Insert Table>>", sDataTableHtml);
                                sMessage = sMessage.Replace("<<username>>", moBaton.sUserName);
                            }

                            if (!string.IsNullOrEmpty(sSubject) || !string.IsNullOrEmpty(sMessage))
                            {
                                iProcessId = iPCounter;

                                drInputMain = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                drInputMain["PROCESS_ID"] = iProcessId;
                                drInputMain["SUBJECT"] = sSubject;
                                drInputMain["MESSAGE"] = sMessage;
                                drInputMain["OPERATION_ID"] = (int)meMailOperation;
                                drInputMain["PRIORITY"] = (int)CEnumerator.Mail.Priority.CODE_LOW;
                                drInputMain["OBJECT_ID"] = iApplicationId;
                                drInputMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.MEETING;
                                drInputMain["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType.External;
                                dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(drInputMain);

                                // The single recipient is the login this minutes table was built
                                // for.
                                var dr = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                dr["PROCESS_ID"] = iProcessId;
                                dr["LOGIN_NAME"] = liMultiple[i].Key;
                                dr["MAIL_MODE"] = (int)CEnumerator.Mail.MailModes.TO;
                                dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                iPCounter++;
                            }
                        }
                    }
                }
                
                // The new rows are merged into the caller's same-named tables, which is how the
                // caller receives the mails built here.
                if (dsInputSchema != null && dsInputSchema.Tables.Count > 0)
                {
                    oDsMeetingMailDetails.Merge(dsInputSchema);
                }
                // Success is set only after every branch and the merge complete without an
                // exception.
                eMethodReturn = CEnumerator.ReturnCode.RETURN_CODE_SUCCESS;
            }
            catch (Exception exc)
            {
                // The exception text becomes a message parameter. The error is added to
                // moBaton.Messages, and the method returns the initial generic error code.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.BizLogic.Messages.M_ERROR_GET_MESSAGE, lsMessageParameters, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // Closes the diagnostics opened at the start. This runs on success, on early
                // returns and after caught exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oTools = null;
                lsMessageParameters = null;
                liMultipleExt = null;
                dsConfigMailData = null;
                oUtility = null;
                oTools = null;
                oMailBL = null;
                lsQueryParameters = null;
                lsQuery = null;
                dsData = null;
                dsInputSchema = null;
                drOperationLogs = null;
                arrstrSubjectMessage = null;

                liMeetingUsers = null;
                liSubOps = null;
                lstMeetingUserTypes = null;
                liMultiple = null;
                liMultipleHardCoded = null;
            }
            // Returns DATA_NOT_AVAILABLE from the early exits, success after the merge, or the
            // generic error after an exception.
            return eMethodReturn;
        }

        #endregion Helper Methods (Private)
    }
}
