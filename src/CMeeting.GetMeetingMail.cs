/*
 * Turns a meeting operation into queued mail request rows and merges them into the caller's
 * dataset. GetMeetingMail checks the meeting and operation ids and loads six tables in one batch:
 * header, deliverables, members, minutes, external users and agenda. It then HTML-encodes the
 * minutes and agenda text. Invitation, postponement, cancellation, resend and minutes-email
 * operations refresh the header's user lists where needed and hand off to GetRoleBasedMeetingMail.
 * Other operations pick recipients, fill a configured subject and body template, and add
 * INPUT_MAIN and recipient rows keyed by a PROCESS_ID that continues after the caller's largest
 * one; each failure adds a message to moBaton.Messages and returns FAILURE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using UE = Wrench_Shared.CEnumerator;
using UT = Wrench_Utilities;
using UD = Wrench_DataContract;
using Wrench_DataContract.Meeting;
namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Returns SUCCESS only when the whole path completes; validation failures, missing data, a
        /// failed hand-off or any exception leave FAILURE. oDsMeetingMailDetails is both input and
        /// output: its existing INPUT_MAIN rows set the starting PROCESS_ID, and the new mail rows
        /// are merged into it. oMeetingMail is also changed, since its user lists are replaced for
        /// some operations.
        /// </summary>
        public UE.ReturnCode GetMeetingMail(MeetingMail oMeetingMail, ref DataSet oDsMeetingMailDetails)
        {
            // Default mail operation id stamped on each queued mail when no mapping below replaces
            // it.
            UE.Mail.MailOperationList olMailOpList = UE.Mail.MailOperationList.MEETING_MINUTES_ADDED;
            // Stays NONE if Enum.TryParse cannot read the operation id.
            UE.Meeting.Operations oloperation = UE.Meeting.Operations.NONE;
            // Starts at FAILURE so every early return reports failure; only the last step of the
            // try block sets SUCCESS.
            UE.ReturnCode loRet = UE.ReturnCode.FAILURE;
            UT.CDiagnostics loDiag = new UT.CDiagnostics(ref moBaton);
            UT.CDBManager loDBManager = null;
            CUtility loUtilityManager = null;
            UT.CTools loTools = null;
            CMail loMail = null;
            // Replaced before any row is written: either one past the caller's largest PROCESS_ID
            // or 1.
            int liBatonProcessID = -1;
            int liMeetingId = -1; 
            // Stays -1 for operations that carry no minute id; later checks treat any value above
            // zero as a selected minute.
            int liMinuteId = -1;

            string lsSubject = string.Empty;
            string lsMessage = string.Empty;
            // Index 0 holds the subject and index 1 the body; MessageInterpreter rewrites both
            // through the ref array.
            string[] laInterpreterParams = new string[2];
            List<string> loResult;
            List<string> loSql = new List<string>();
            List<string> loWhere = new List<string>();
            DataSet loDataSet = new DataSet();
            DataSet loLocalDataset = new DataSet();
            DataSet loInputSchema = new DataSet();
            DataRow[] loUsers = null;
            var loDataRow = default(DataRow);

            Wrench_DataContract.Meeting.MeetingUser goMeetingMailUser;
            Wrench_DataContract.Meeting.MeetingExternalUser goMeetingMailExternalUser = null;
            DataSet loInterpreterDet = null;
            // Receives the current user's USER_NAME for the signature; it stays empty unless the
            // lookup fills it.
            var loData = string.Empty;
            // Set only for ADD_MEETING_MINUTES when external users exist; each row becomes a
            // separate external mail.
            DataRow[] loExtUsers = null;
            try
            {
                // Entry trace; the finally block writes the matching exit trace on every return
                // path, including the early validation returns.
                loDiag.WrenchDiagnosis((UE.DiagnosisTrigger)UE.DiagnosisTrigger.ENTRY);
                loDBManager = new UT.CDBManager(ref this.moBaton);
                loTools = new UT.CTools(ref this.moBaton);
                loMail = new CMail(ref this.moBaton);
                // A missing or non-positive meeting id stops at once with MEETING_ID_IS_INVALID.
                if (oMeetingMail.meetingMailHeader.MEETING_ID == null || oMeetingMail.meetingMailHeader.MEETING_ID < 1)
                {
                    this.moBaton.Messages.Add(
                     Wrench_MessageBank.CMsgManager.GetMessage(
                         UE.Modules.MEETING
                       , (int)UE.Meeting.Message.MEETING_ID_IS_INVALID));
                    return loRet;
                }

                // On a failed parse TryParse leaves 0, but the check above already guarantees a
                // positive value.
                int.TryParse(oMeetingMail.meetingMailHeader.MEETING_ID.Value.ToString(), out liMeetingId);

                // Unlike the meeting id, zero is accepted here; only a missing or negative
                // operation id is rejected.
                if (oMeetingMail.meetingMailHeader.OPERATION_ID == null || oMeetingMail.meetingMailHeader.OPERATION_ID < 0)
                {
                    this.moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                        UE.Modules.MEETING
                      , (int)UE.Meeting.Message.OPERATION_ID_IS_INVALID));
                    return loRet;
                }

                // Enum.TryParse accepts numeric text, so an id with no named member still yields
                // that numeric value and then matches none of the operation comparisons below.
                System.Enum.TryParse(oMeetingMail.meetingMailHeader.OPERATION_ID.Value.ToString(), out oloperation);

                // Operations tied to a minute need at least one entry in MINUTE_ID, and only the
                // first entry becomes liMinuteId, e.g. [7, 9] gives 7. Other operations skip this
                // check and keep -1.
                switch (oloperation)
                {
                    case UE.Meeting.Operations.POSTPONE_MEETING:
                    case UE.Meeting.Operations.CANCEL_MEETING:
                    case UE.Meeting.Operations.EDIT_MEETING_MINUTES:
                    case UE.Meeting.Operations.ADD_MEETING_MINUTES:
                        {
                            if(oMeetingMail.meetingMailHeader.MINUTE_ID == null || oMeetingMail.meetingMailHeader.MINUTE_ID.Count < 1)
                            {
                                this.moBaton.Messages.Add(
                                   Wrench_MessageBank.CMsgManager.GetMessage(
                                       UE.Modules.MEETING
                                     , (int)UE.Meeting.Message.MINUTE_ID_IS_INVALID));
                                return loRet;
                            }

                            int.TryParse(oMeetingMail.meetingMailHeader.MINUTE_ID[0].ToString(), out liMinuteId);
                        }
                        break;
                }

                    loSql = new List<string>();
                  loWhere = new List<string>();

                  // The meeting id is the first parameter of every query in this batch;
                  // GET_MEETING and GET_MEETING_DELIVERABLES receive only this one.
                  loWhere.Add(liMeetingId.ToString());

                loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING, loWhere));
                loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING_DELIVERABLES, loWhere));

                // The second parameter is a comparison fragment that completes the minute filter
                // in the SQL template: " = 7" for minute 7, or " <> -1", which keeps every minute
                // when none is chosen.
                if (liMinuteId > 0)
                {
                    loWhere.Add(String.Concat(" = ", oMeetingMail.meetingMailHeader.MINUTE_ID[0].ToString()));
                }
                else
                {
                    loWhere.Add(String.Concat(" <> ", -1));
                }
                // Members and minutes receive two parameters, e.g. ["42", " = 7"].
                loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING_MEMBERS, loWhere));
                loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING_MINUTES, loWhere));
                
                // A second copy of the same fragment is appended, so the external user and agenda
                // queries receive three parameters, e.g. ["42", " = 7", " = 7"].
                if (liMinuteId > 0)
                {
                    loWhere.Add(String.Concat(" = ", oMeetingMail.meetingMailHeader.MINUTE_ID[0].ToString()));
                }
                else
                {
                    loWhere.Add(String.Concat(" <> ", -1));
                }
                loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING_EXT_USERS, loWhere));
                // The agenda query goes through FilterFields with ROW_NUMBER and DESCRIPTION, the
                // two columns renamed after loading.
                loSql.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_AGENDA_BY_MEETING_ID, loWhere), "ROW_NUMBER ,DESCRIPTION "));

                loDataSet = new DataSet();
                // Result tables come back in the order the statements were added to loSql, and the
                // table naming below relies on that order.
                loDataSet = loDBManager.GetData(loSql);
                // Fails with NO_DATA_FOUND_FOR_THE_GIVEN_ID when nothing came back, fewer than six
                // tables arrived, or the meeting header table is empty.
                if (loDataSet == null || (loDataSet != null && loDataSet.Tables.Count < 6) || (loDataSet != null && loDataSet.Tables.Count > 1 && loDataSet.Tables[0].Rows.Count < 1))
                {
                    this.moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            UE.Modules.MEETING
                          , (int)UE.Meeting.Message.NO_DATA_FOUND_FOR_THE_GIVEN_ID));
                    return loRet;
                }

                // Tables are named by position, so adding, removing or reordering a statement in
                // loSql shifts every name below. The rest of the method reads tables only by these
                // names.
                loDataSet.Tables[0].TableName = "MEETING_HEADER";
                loDataSet.Tables[1].TableName = "MEETING_DELIVERABLES";
                loDataSet.Tables[2].TableName = "MEETING_USERS";
                loDataSet.Tables[3].TableName = "MEETING_MINUTES";
                loDataSet.Tables[4].TableName = "MEETING_EXT_USERS";
                loDataSet.Tables[5].TableName = "MEETING_AGENDA";
                // The agenda loop below reads the renamed Agenda column, so these renames must
                // happen first.
                loDataSet.Tables[5].Columns["ROW_NUMBER"].ColumnName = "SL.No";
                loDataSet.Tables[5].Columns["DESCRIPTION"].ColumnName = "Agenda";






                // Minutes text is HTML-encoded before line breaks become <br>, so user markup is
                // escaped while the inserted tags survive. CRLF is replaced before a lone LF; in
                // the other order "a\r\nb" would keep a stray CR before the tag. Example:
                // "x<y\r\nz\nw" becomes "x&lt;y<br>z<br>w".
                if (loDataSet.Tables["MEETING_MINUTES"].Rows.Count > 0)
                {
                    for (int i = 0; i < loDataSet.Tables["MEETING_MINUTES"].Rows.Count; i++)
                    {
                        string lsMinutes = String.Empty;
                        lsMinutes = WebUtility.HtmlEncode(loDataSet.Tables["MEETING_MINUTES"].Rows[i]["MINUTES"].ToString());
                        lsMinutes = lsMinutes.Replace("\r\n", "<br>");
                        loDataSet.Tables["MEETING_MINUTES"].Rows[i]["MINUTES"] = lsMinutes;
                        lsMinutes = String.Empty;
                        lsMinutes = loDataSet.Tables["MEETING_MINUTES"].Rows[i]["MINUTES"].ToString();
                        lsMinutes = lsMinutes.Replace("\n", "<br>");
                        loDataSet.Tables["MEETING_MINUTES"].Rows[i]["MINUTES"] = lsMinutes;

                    }

                }
                // Same encoding and line-break conversion as for the minutes, applied to the
                // Agenda column.
                if (loDataSet.Tables["MEETING_AGENDA"].Rows.Count > 0)
                {
                    for (int i = 0; i < loDataSet.Tables["MEETING_AGENDA"].Rows.Count; i++)
                    {
                        string lsMinutes = String.Empty;
                        lsMinutes = WebUtility.HtmlEncode(loDataSet.Tables["MEETING_AGENDA"].Rows[i]["Agenda"].ToString());
                        lsMinutes = lsMinutes.Replace("\r\n", "<br>");
                        loDataSet.Tables["MEETING_AGENDA"].Rows[i]["Agenda"] = lsMinutes;
                        lsMinutes = String.Empty;
                        lsMinutes = loDataSet.Tables["MEETING_AGENDA"].Rows[i]["Agenda"].ToString();
                        lsMinutes = lsMinutes.Replace("\n", "<br>");
                        loDataSet.Tables["MEETING_AGENDA"].Rows[i]["Agenda"] = lsMinutes;

                    }

                }


                // The next PROCESS_ID continues after the caller's largest one, e.g. existing ids
                // 1, 2 and 3 make this call start at 4. A null dataset, or one without INPUT_MAIN
                // rows, starts at 1.
                if (oDsMeetingMailDetails != null && oDsMeetingMailDetails.Tables.Count > 0 && oDsMeetingMailDetails.Tables.Contains("INPUT_MAIN") && oDsMeetingMailDetails.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    // The filter uses the DataTable aggregate MAX, so the first matching row holds
                    // the highest id; an unreadable id parses to 0 and the increment then gives 1.
                    int.TryParse(oDsMeetingMailDetails.Tables["INPUT_MAIN"].Select("PROCESS_ID = MAX(PROCESS_ID)")[0]["PROCESS_ID"].ToString(), out liBatonProcessID);
                    liBatonProcessID++;
                }
                else
                {
                    liBatonProcessID = 1;
                }
                // These operations are built by GetRoleBasedMeetingMail; every other operation
                // falls to the else branch, which builds the mails here.
                if (
                    oloperation == UE.Meeting.Operations.SEND_MINUTES_EMAIL ||
                    oloperation == UE.Meeting.Operations.SEND_SAVE_MINUTES_EMAIL ||
                    oloperation == UE.Meeting.Operations.SCHEDULE_MEETING ||
                    oloperation == UE.Meeting.Operations.POSTPONE_MEETING ||
                    oloperation == UE.Meeting.Operations.CANCEL_MEETING ||
                    oloperation == UE.Meeting.Operations.RESEND_MEETING_INVITATION ||
                    oloperation == UE.Meeting.Operations.RESEND_MEETING_CANCEL_POSTPONE_INVITATION

                  )
                {
                    // Invitation, postponement, cancellation and resend operations replace the
                    // header's user lists with the members loaded above, each stamped with the
                    // current operation id. The two minutes-email operations keep whatever lists
                    // the caller supplied.
                    if (
                       oloperation == UE.Meeting.Operations.SCHEDULE_MEETING ||
                       oloperation == UE.Meeting.Operations.POSTPONE_MEETING ||
                       oloperation == UE.Meeting.Operations.CANCEL_MEETING ||
                       oloperation == UE.Meeting.Operations.RESEND_MEETING_INVITATION ||
                       oloperation == UE.Meeting.Operations.RESEND_MEETING_CANCEL_POSTPONE_INVITATION)
                    {
                        // The internal list is always replaced, and it ends empty when the meeting
                        // has no members.
                        oMeetingMail.meetingMailUsers = new List<MeetingUser>();
                        if (loDataSet.Tables["MEETING_USERS"].Rows.Count > 0)
                        {
                            for (int i = 0; i < loDataSet.Tables["MEETING_USERS"].Rows.Count; i++)
                            {
                                goMeetingMailUser = new MeetingUser();
                                goMeetingMailUser.OPERATION_ID = (int)oloperation;
                                goMeetingMailUser.LOGIN_NAME = loDataSet.Tables["MEETING_USERS"].Rows[i]["LOGIN_NAME"].ToString();
                                // A USER_TYPE text that is not numeric makes Convert.ToInt32
                                // throw, which ends in the catch block with FAILURE.
                                goMeetingMailUser.USER_TYPE = Convert.ToInt32(loDataSet.Tables["MEETING_USERS"].Rows[i]["USER_TYPE"].ToString());
                                oMeetingMail.meetingMailUsers.Add(goMeetingMailUser);
                                }
                        }

                        // The external list is replaced only when external users were loaded;
                        // otherwise the caller's list is kept as is.
                        if (loDataSet.Tables["MEETING_EXT_USERS"].Rows.Count > 0)
                        {
                            oMeetingMail.meetingMailExternalUsers = new List<MeetingExternalUser>();
                            for (int i = 0; i < loDataSet.Tables["MEETING_EXT_USERS"].Rows.Count; i++)
                            {
                                goMeetingMailExternalUser = new MeetingExternalUser();
                                goMeetingMailExternalUser.OPERATION_ID = (int)oloperation;
                                goMeetingMailExternalUser.EXTERNAL_EMAIL_ID = loDataSet.Tables["MEETING_EXT_USERS"].Rows[i]["EXTERNAL_EMAIL_ID"].ToString();
                                goMeetingMailExternalUser.USER_TYPE = Convert.ToInt32(loDataSet.Tables["MEETING_EXT_USERS"].Rows[i]["USER_TYPE"].ToString());
                                oMeetingMail.meetingMailExternalUsers.Add(goMeetingMailExternalUser);
                            }
                        }
                    }
                    // Receives the loaded tables and the caller's dataset by reference.
                    // loInputSchema stays empty on this path, so the merge at the end adds nothing
                    // here.
                    if (GetRoleBasedMeetingMail(oMeetingMail, loDataSet, ref oDsMeetingMailDetails) == UE.ReturnCode.FAILURE)
                    {
                        return loRet;
                    }
                }
                else
                {
                    // Maps the meeting operation to the mail operation id stored on each queued
                    // mail; an operation not named here keeps the MEETING_MINUTES_ADDED default.
                    if (oloperation == UE.Meeting.Operations.SCHEDULE_MEETING)
                    {
                        olMailOpList = UE.Mail.MailOperationList.MEETING_PARTICIPANT_NOTIFICATION;
                    }
                    else if (oloperation == UE.Meeting.Operations.ADD_MEETING_MINUTES)
                    {
                        olMailOpList = UE.Mail.MailOperationList.MEETING_MINUTES_ADDED;
                    } 
                    else if (oloperation == UE.Meeting.Operations.CANCEL_MEETING)
                    {                           
                        olMailOpList = UE.Mail.MailOperationList.MEETING_CANCELLED;
                    }
                    else if (oloperation == UE.Meeting.Operations.POSTPONE_MEETING)
                    {
                        olMailOpList = UE.Mail.MailOperationList.MEETING_POSTPONED;
                    }
                    else if (oloperation == UE.Meeting.Operations.SEND_MINUTES_EMAIL)
                    {
                        olMailOpList = UE.Mail.MailOperationList.MEETING_MINUTES_SAVED;
                    }
                    else if (oloperation == UE.Meeting.Operations.SEND_SAVE_MINUTES_EMAIL)
                    {
                        olMailOpList = UE.Mail.MailOperationList.MEETING_MINUTES_SEND_SAVE;
                    }

                    //get users
                    if (oloperation == UE.Meeting.Operations.SCHEDULE_MEETING)
                    {
                        loUsers = loDataSet.Tables["MEETING_USERS"].DefaultView.ToTable(true, "LOGIN_NAME").Select();
                    }
                    else if (oloperation == UE.Meeting.Operations.ADD_MEETING_MINUTES)
                    {
                        // For added minutes, members and external addresses are narrowed to the
                        // current minute and made distinct, so a login or address listed twice for
                        // that minute gets one entry.
                        loUsers = loDataSet.Tables["MEETING_USERS"].DefaultView.ToTable(true, "MINUTES_ID", "LOGIN_NAME").Select(String.Concat("MINUTES_ID = ", liMinuteId));
                        if (loDataSet.Tables["MEETING_EXT_USERS"].Rows.Count > 0)
                        {
                            loExtUsers = loDataSet.Tables["MEETING_EXT_USERS"].DefaultView.ToTable(true, "MINUTES_ID", "EXTERNAL_EMAIL_ID").Select(string.Concat("MINUTES_ID = ", liMinuteId));
                        }
                    }
                    else if (oloperation == UE.Meeting.Operations.POSTPONE_MEETING)
                    {
                        // Only members of type START_UP_OR_OWNER are selected, with no distinct
                        // step, so a login on several such rows appears more than once.
                        loUsers = loDataSet.Tables["MEETING_USERS"].Select(String.Concat("USER_TYPE = ", (short)UE.Meeting.UserType.START_UP_OR_OWNER));
                        
                    }
                    else if (oloperation == UE.Meeting.Operations.CANCEL_MEETING)
                    {
                        // Single quotes in the login are doubled for DataTable filter syntax, e.g.
                        // o'brien becomes 'o''brien', so the current user is excluded without
                        // breaking the expression.
                        loUsers= loDataSet.Tables["MEETING_USERS"].Select(string.Concat("USER_TYPE IN (", (short)UE.Meeting.UserType.START_UP_OR_OWNER, ",", (short)UE.Meeting.UserType.OWNER, ") AND LOGIN_NAME <> '", this.moBaton.msLoginName.Replace("'", "''"), "'"));
                        // CopyToDataTable throws on an empty row set, so the distinct step runs
                        // only when at least one row matched. It then keeps one row per login,
                        // e.g. a login listed under both owner types is mailed once.
                        if(loUsers.Length != 0)
                        {
                            loUsers = loUsers.CopyToDataTable().DefaultView.ToTable(true, "LOGIN_NAME").Select();
                        }
                        
                    }
                    else if(oloperation == UE.Meeting.Operations.SEND_MINUTES_EMAIL || oloperation == UE.Meeting.Operations.SEND_SAVE_MINUTES_EMAIL)
                    {
                        // Minutes emails go to START_UP_OR_OWNER members, other than the current
                        // user, whose invitation is ACCEPTED.
                        loUsers = loDataSet.Tables["MEETING_USERS"].Select(string.Concat("USER_TYPE = ",(short)UE.Meeting.UserType.START_UP_OR_OWNER, " AND LOGIN_NAME <> '",this.moBaton.msLoginName.Replace("'", "''"),"' AND INVITATION_ACCEPTED = ",(short)UE.Meeting.InvitationStatus.ACCEPTED));
                    }

                    //send mail
                    if (loUsers != null && loUsers.Length != 0)
                    {
                        loSql = new List<string>();
                        loWhere = new List<string>();
                        // The mail template is looked up by the numeric meeting operation id;
                        // without a template row no internal mail is built.
                        loWhere.Add(((int)oloperation).ToString());
                        loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.APPLICATION_CONFIGURATION, UE.ApplicationConfiguration.SQLs.GET_OPERATION_DETAILS_FOR_MEETING_INVITATION, loWhere));
                        loLocalDataset = new DataSet();
                        loLocalDataset = loDBManager.GetData(loSql);
                        if (loLocalDataset != null && loLocalDataset.Tables.Count > 0 && loLocalDataset.Tables[0].Rows.Count > 0)
                        {
                            loInterpreterDet = new DataSet();
                            // Builds a LOGIN_NAME equality parameter for the current user, which
                            // GetFieldValue uses to read USER_NAME from USER_MSTR into loData.
                            Wrench_SQLBank.CSQLManager.MakeParm(
                              ref loInterpreterDet,
                              "LOGIN_NAME",
                              UE.DBManager.DataTypes.STRING,
                              this.moBaton.msLoginName,
                              UE.DBManager.DBOperators.EQ);

                            loDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref loData, loInterpreterDet);

                            //build mail
                            lsSubject = loLocalDataset.Tables[0].Rows[0]["SUBJECT"].ToString();
                            lsMessage = loLocalDataset.Tables[0].Rows[0]["MESSAGE"].ToString();               
                            //set deliverable
                            if (loDataSet.Tables["MEETING_DELIVERABLES"].Rows.Count > 0)
                            {
                                // Table placeholders are swapped for internal tokens before
                                // MessageInterpreter runs and replaced with rendered HTML tables
                                // after it, so the table HTML is inserted only after
                                // interpretation. Without deliverable rows the original
                                // placeholder text is left in the template.
                                lsMessage = lsMessage.Replace("<<Insert Deliverable Table>>", "_#WRENCH_INSERT_DELIVERABLE_TABLE#_");
                            }
                            //set minutes
                            if (loDataSet.Tables["MEETING_MINUTES"].Rows.Count > 0)
                            {
                                lsMessage = lsMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");
                            }
                            //interpret
                            laInterpreterParams[0] = lsSubject;
                            laInterpreterParams[1] = lsMessage;
                            loUtilityManager = new CUtility (ref this.moBaton);
                            // On any result other than SUCCESS, the uninterpreted subject and body
                            // are kept.
                            if (loUtilityManager.MessageInterpreter(ref laInterpreterParams, (short)UE.Objects.MEETING, liMeetingId) == UE.ReturnCode.SUCCESS)
                            {
                                lsSubject = laInterpreterParams[0];
                                lsMessage = laInterpreterParams[1];
                            }

                            //additional deliverables if any
                            if (loDataSet.Tables["MEETING_DELIVERABLES"].Rows.Count > 0)
                            {
                                // Fills the deliverable token with the deliverables table rendered
                                // by CreateHTMLTable.
                                lsMessage = lsMessage.Replace("_#WRENCH_INSERT_DELIVERABLE_TABLE#_", loTools.CreateHTMLTable(loDataSet.Tables["MEETING_DELIVERABLES"], true));
                            }
                            // additional minutes if any - add

                            if (oloperation == UE.Meeting.Operations.POSTPONE_MEETING)
                            {                                 
                                // For POSTPONE_MEETING the minutes come from a fresh query
                                // filtered by the meeting id and all header minute ids joined with
                                // commas, e.g. [3, 8] gives "3,8". An empty result ends with
                                // FAILURE, and loDataSet now holds this query's result.
                                loWhere = new List<string>();
                                loWhere.Add(liMeetingId.ToString());
                                loWhere.Add(string.Join(",", oMeetingMail.meetingMailHeader.MINUTE_ID));
                                loDataSet = new DataSet();
                                loDataSet = loDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING_MINUTES_BY_MEETING_ID_MINUTE_ID, loWhere));
                                if (loDataSet == null || (loDataSet != null && loDataSet.Tables.Count < 1) || (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count < 1))
                                {
                                    this.moBaton.Messages.Add(
                                         Wrench_MessageBank.CMsgManager.GetMessage(
                                             UE.Modules.MEETING
                                           , (int)UE.Meeting.Message.NO_DATA_FOUND_FOR_THE_GIVEN_ID));
                                    return loRet;
                                }
                                if (loDataSet.Tables[0].Rows.Count > 0)
                                {
                                    // Same encoding and line-break conversion as above, since the
                                    // reloaded minutes arrive raw.
                                    for (int i = 0; i < loDataSet.Tables[0].Rows.Count; i++)
                                    {
                                        string lsMinutes = string.Empty;

                                        lsMinutes = WebUtility.HtmlEncode(loDataSet.Tables[0].Rows[i]["MINUTES"].ToString());
                                        lsMinutes = lsMinutes.Replace("\r\n", "<br>");
                                        loDataSet.Tables[0].Rows[i]["MINUTES"] = lsMinutes;
                                        lsMinutes = string.Empty;
                                        lsMinutes = loDataSet.Tables[0].Rows[i]["MINUTES"].ToString();
                                        lsMinutes = lsMinutes.Replace("\n", "<br>");
                                        loDataSet.Tables[0].Rows[i]["MINUTES"] = lsMinutes;

                                    }

                                }
                                    lsMessage = lsMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", loTools.CreateHTMLTable(loDataSet.Tables[0], true));
                            }
                            else if(loDataSet.Tables["MEETING_MINUTES"].Rows.Count > 0)
                            {
                                // Other operations render the minutes loaded in the first batch.
                                lsMessage = lsMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", loTools.CreateHTMLTable(loDataSet.Tables["MEETING_MINUTES"], true));
                            }

                            //signature
                            if (loData.Length > 0)
                            {
                                // Appended only when a user name was found; the name is
                                // HTML-encoded like the other inserted text.
                                lsMessage = lsMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + WebUtility.HtmlEncode(loData) + "</div>";
                            }

                            // Loads the empty request tables; INPUT_MAIN,
                            // INPUT_MAIL_RECIPIENTS_INTERNAL and INPUT_MAIL_RECIPIENTS_EXTERNAL
                            // are the ones filled here.
                            loMail.GetInputSchema(UE.Mail.Operations.INSERT_MAIL_INTERNAL, ref loInputSchema);

                            // One INPUT_MAIN row describes a single mail, and its recipient rows
                            // share its PROCESS_ID, which ties them together.
                            loDataRow = loInputSchema.Tables["INPUT_MAIN"].NewRow();
                            loDataRow["PROCESS_ID"] = liBatonProcessID;
                            loDataRow["SUBJECT"] = lsSubject;
                            loDataRow["MESSAGE"] = lsMessage;
                            loDataRow["OPERATION_ID"] = (int)olMailOpList;
                            loDataRow["PRIORITY"] = (int)UE.Mail.MailPriority.NORMAL;

                            loDataRow["OBJECT_ID"] = liMeetingId;
                            loDataRow["OBJECT_TYPE"] = (int)UE.Objects.MEETING;
                            loDataRow["EXT_MAIL_TYPE"] = (int)UE.Mail.ExternalMailType.PLAIN_MAIL;

                            loInputSchema.Tables["INPUT_MAIN"].Rows.Add(loDataRow);

                            // Every selected login becomes a TO recipient of the same mail.
                            for (int i = 0; i < loUsers.Length; i++)
                            {
                                loDataRow = loInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                loDataRow["PROCESS_ID"] = liBatonProcessID;
                                loDataRow["LOGIN_NAME"] = loUsers[i]["LOGIN_NAME"];
                                loDataRow["MAIL_MODE"] = (int)UE.Mail.MailMode.TO;
                                loInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(loDataRow);
                            }
                            // Advances the id so the external mails below get their own, e.g. an
                            // internal mail at 4 leaves 5 for the first external one.
                            liBatonProcessID++;
                        }
                    }
                    if (loExtUsers != null && loExtUsers.Length > 0)
                    {
                        // Each external address gets its own mail and its own PROCESS_ID; the
                        // reply template and sender name are fetched again on every pass.
                        for (int i = 0; i < loExtUsers.Length; i++)
                        {
                            loSql = new List<string>();
                            loWhere = new List<string>();
                            loWhere.Add(((int)oloperation).ToString());
                            // The reply template is keyed by the operation id and REPLY_MINUTES.
                            loWhere.Add(((short)UE.Meeting.ConfigOperations.REPLY_MINUTES).ToString());
                            loSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(UE.Modules.MEETING, UE.Meeting.SQLs.GET_MEETING_MINUTES_REPLY_TEMPLATE, loWhere));
                            loLocalDataset = new DataSet();
                            loLocalDataset = loDBManager.GetData(loSql);
                            if (loLocalDataset != null && loLocalDataset.Tables.Count > 0 && loLocalDataset.Tables[0].Rows.Count > 0)
                            {
                                loInterpreterDet = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(
                                  ref loInterpreterDet,
                                  "LOGIN_NAME",
                                  UE.DBManager.DataTypes.STRING,
                                  this.moBaton.msLoginName,
                                  UE.DBManager.DBOperators.EQ);

                                loDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref loData, loInterpreterDet);

                                //build mail
                                lsSubject = loLocalDataset.Tables[0].Rows[0]["SUBJECT"].ToString();
                                lsMessage = loLocalDataset.Tables[0].Rows[0]["MESSAGE"].ToString();

                                // Only the minutes placeholder is handled for external mails; no
                                // deliverable table is inserted.
                                if (loDataSet.Tables["MEETING_MINUTES"].Rows.Count > 0)
                                {
                                    lsMessage = lsMessage.Replace("<<Insert Minutes Table>>", "_#WRENCH_INSERT_MINUTES_TABLE#_");
                                }
                                //interpret
                                laInterpreterParams[0] = lsSubject;
                                laInterpreterParams[1] = lsMessage;
                                loUtilityManager = new CUtility(ref this.moBaton);
                                if (loUtilityManager.MessageInterpreter(ref laInterpreterParams, (short)UE.Objects.MEETING, liMeetingId) == UE.ReturnCode.SUCCESS)
                                {
                                    lsSubject = laInterpreterParams[0];
                                    lsMessage = laInterpreterParams[1];
                                }

                                //additional minutes if any - edit
                                if (loDataSet.Tables["MEETING_MINUTES"].Rows.Count > 0)
                                {
                                    lsMessage = lsMessage.Replace("_#WRENCH_INSERT_MINUTES_TABLE#_", loTools.CreateHTMLTable(loDataSet.Tables["MEETING_MINUTES"], true));
                                }

                                //signature
                                if (loData.Length > 0)
                                {
                                    lsMessage = lsMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + WebUtility.HtmlEncode(loData) + "</div>";
                                }

                                // GenerateWebLink takes the meeting id and returns link rows in
                                // oTable. The first row's EXTERNAL_EMAIL_URL replaces the
                                // placeholder only when both a row and the placeholder exist.
                                int[] laLinkParams = new int[1] { liMeetingId};

                                DataTable oTable = new DataTable();
                                loUtilityManager.GenerateWebLink(laLinkParams, UE.Objects.MEETING, ref oTable);
                                if (oTable != null && oTable.Rows.Count > 0 && lsMessage.Contains("<<External Email URL>>"))
                                {
                                    lsMessage = lsMessage.Replace("<<External Email URL>>", oTable.Rows[0]["EXTERNAL_EMAIL_URL"].ToString());
                                }

                                //Build insert mail meeting
                                if (loInputSchema.Tables.Count < 1)
                                {
                                    loMail.GetInputSchema(UE.Mail.Operations.INSERT_MAIL_INTERNAL, ref loInputSchema);
                                }
                                loDataRow = loInputSchema.Tables["INPUT_MAIN"].NewRow();
                                loDataRow["PROCESS_ID"] = liBatonProcessID;
                                loDataRow["SUBJECT"] = lsSubject;
                                loDataRow["MESSAGE"] = lsMessage;
                                loDataRow["OPERATION_ID"] = (int)olMailOpList;
                                loDataRow["PRIORITY"] = (int)UE.Mail.MailPriority.NORMAL;
                                loDataRow["OBJECT_ID"] = liMeetingId;
                                loDataRow["OBJECT_TYPE"] = (int)UE.Objects.MEETING;
                                loDataRow["EXT_MAIL_TYPE"] = (int)UE.Mail.ExternalMailType.PLAIN_MAIL;
                                loInputSchema.Tables["INPUT_MAIN"].Rows.Add(loDataRow);

                                // The external recipient column is EXTERNAL_MAIL_ID, while the
                                // source column is EXTERNAL_EMAIL_ID.
                                loDataRow = loInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                loDataRow["PROCESS_ID"] = liBatonProcessID;
                                loDataRow["EXTERNAL_MAIL_ID"] = loExtUsers[i]["EXTERNAL_EMAIL_ID"];
                                loDataRow["MAIL_MODE"] = (int)UE.Mail.MailMode.TO;
                                loInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(loDataRow);

                                // The next external address gets the next id.
                                liBatonProcessID++;

                            }
                        }
                    }
                }

                //merge
                if (loInputSchema != null && loInputSchema.Tables.Count > 0)
                {
                    // New rows are merged only when the schema was loaded, which happens only when
                    // at least one mail was built in this method.
                    oDsMeetingMailDetails.Merge(loInputSchema);
                }
                // Reached only after every step above has succeeded.
                loRet = UE.ReturnCode.SUCCESS;
            }
            catch (Exception oException)
            {
                // The exception message is passed as the parameter of EXCEPTION_OCCURED, and loRet
                // stays FAILURE.
                loResult = new List<string>();
                loResult.Add(oException.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(
                            UE.Modules.MEETING
                          , (int)UE.Meeting.Message.EXCEPTION_OCCURED
                          , loResult));
            }
            finally
            {
                // Runs on every exit, including the early returns; references are cleared after
                // the exit trace.
                loDiag.WrenchDiagnosis((UE.DiagnosisTrigger)UE.DiagnosisTrigger.EXIT);
                loDiag = null;
                loResult = null;
                loInterpreterDet = null;
                loDBManager = null;
                loUtilityManager = null;
                loTools = null;
                loMail = null;
                laInterpreterParams = null;
                loDataSet = null;
                loSql = null;
                loWhere = null;
                loLocalDataset = null;
                loInputSchema = null;
                loUsers = null;
                goMeetingMailUser = null;
                goMeetingMailExternalUser= null;


            }
            return loRet;

        }
    }
}
