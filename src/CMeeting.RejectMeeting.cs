/*
 * Handles two meeting actions: saving a quick note and rejecting a meeting. Each public action
 * first calls its own validator and then builds SQL from templates through CSQLManager.GetSQL,
 * which CDBManager runs. A validator adds every failing check to moBaton.Messages and returns
 * Failed, and the action then returns Failed without adding messages of its own. moBaton is the
 * shared state and supplies the caller's login, the client time zone and the message list.
 * Rejection runs in a fixed order: the status update first, then a notification and user-removal
 * batch, then a workflow route and finally a log entry. Any exception becomes message 1 carrying
 * the exception text.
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
        #region QUICKNOTES
        /// <summary>
        /// Decides whether the caller may save a quick note. The meeting must be In_Progress and
        /// the caller must be one of its attendees. Both checks run and both can add a message, and
        /// Success comes back only when neither failed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateQuickNotes(Meeting oQuickComments)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // The result starts as Failed, so every path that skips the Success assignment returns
            // Failed, including the null check and the catch block.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Failed;
            CDBManager loDBMan = null;
            List<string> larrErrMsg = null;
            bool lbIsValid = true;
            // Status stays -1 unless the status lookup succeeds, and it is read only inside that
            // success branch.
            int Status = -1;
            DataSet loParm = null;

            try
            {
                // This Start pairs with the Stop in the finally block, which also runs on the
                // early returns.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loDBMan = new CDBManager(ref moBaton);

                if (oQuickComments == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 2), addAsError: true);
                    return lnRetVal;
                }

                loParm = new DataSet();
                CSQLManager.MakeParm(ref loParm, CMeetingEnumerator.paramMeetingId, CEnumerator.DBManager.DataTypes.INTEGER, oQuickComments.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // If the status lookup does not return Success, the in-progress check is skipped
                // and only the attendee check below decides validity.
                if (loDBMan.GetFieldValue(CEnumerator.Tables.MEETING_HEADER.ToString(), CMeetingEnumerator.Field.STATUS.ToString(), ref Status, loParm) == CEnumerator.ReturnCode.Success)
                {
                    // For example, a Paused meeting fails here even though rejection accepts
                    // Paused.
                    if (Status != (int)CEnumerator.Meeting.Statuses.In_Progress)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 173), addAsError: true);
                        lbIsValid = false;
                    }
                }

                // A new DataSet is built so the row count filters on exactly meeting id and login,
                // without parameters left over from the status lookup.
                loParm = new DataSet();
                CSQLManager.MakeParm(ref loParm, CMeetingEnumerator.paramMeetingId, CEnumerator.DBManager.DataTypes.INTEGER, oQuickComments.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The login comes from moBaton, so the check is always about the caller and never
                // about a user named in the request.
                CSQLManager.MakeParm(ref loParm, CEnumerator.CommonEnumerator.Field.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The caller must be listed in MEETING_USERS for this meeting; unlike rejection,
                // any user type qualifies here.
                if (loDBMan.GetRowCount(CEnumerator.Tables.MEETING_USERS.ToString(), CEnumerator.CommonEnumerator.Field.LOGIN_NAME.ToString(), loParm) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 71), addAsError: true);
                    lbIsValid = false;
                }

                // Both checks have run by this point, so a meeting that is not in progress and a
                // caller who is not an attendee produce two messages together.
                if (lbIsValid)
                {
                    lnRetVal = CEnumerator.ReturnCode.Success;
                    return lnRetVal;
                }
            }
            catch (Exception ex)
            {
                larrErrMsg = new List<string>();
                larrErrMsg.Add(ex.Message);
                // The exception text goes in as the message parameter, and the result stays
                // Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, larrErrMsg), addAsError: true);
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loDiag = null;
                loDBMan = null;
                larrErrMsg = null;
                loParm = null;
            }
            return lnRetVal;
        }

        /// <summary>
        /// Saves the caller's quick note for a meeting. It validates first, then builds one update
        /// from the first attendee entry's COMMENTS and runs it. Success means that update ran and
        /// reported success.
        /// </summary>
        public CEnumerator.ReturnCode ManageQuickNotes(Meeting oQuickComments)
        {
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Failed;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBMan = null;
            List<string> larrErrMsg = null, larrExecuteSQLs = null, larrSEPParm = null;
            DataSet loParm = null;
            string SQL = string.Empty;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loDBMan = new CDBManager(ref moBaton);

                // Returning here, before validation runs, means a null request adds message 2 once
                // rather than twice.
                if (oQuickComments == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 2), addAsError: true);
                    return lnRetVal;
                }
                // Validation adds its own messages, so this method only returns on failure.
                if (ValidateQuickNotes(oQuickComments) == CEnumerator.ReturnCode.Failed)
                {
                    return lnRetVal;
                }

                larrExecuteSQLs = new List<string>();

                // Only the first attendee entry's COMMENTS is saved, and it is stored against the
                // caller's login, not against a login taken from that entry.
                if (oQuickComments.meetingUsers != null &&
                   oQuickComments.meetingUsers[0].COMMENTS != null)
                {
                    loParm = new DataSet();

                    // COMMENTS is the only field in the SET clause. GetSetStatement turns it into
                    // SQL using the client's time zone.
                    CSQLManager.MakeParm(ref loParm, CMeetingEnumerator.Field.COMMENTS.ToString(), CEnumerator.DBManager.DataTypes.STRING, oQuickComments.meetingUsers[0].COMMENTS, CEnumerator.DBManager.DBOperators.Equal);

                    SQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParm);

                    // The template's parameters are, in order, the SET clause, the meeting id and
                    // the caller's login. Reordering these entries changes what the statement
                    // targets.
                    larrSEPParm = new List<string>();
                    larrSEPParm.Add(SQL);
                    larrSEPParm.Add(oQuickComments.meetingHeader.MEETING_ID.ToString());
                    larrSEPParm.Add(moBaton.msLoginName);

                    larrExecuteSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CMeetingEnumerator.SEP.Meeting.CMeetingEnumerator.Operations.ManageQuickNotes, larrSEPParm));
                }

                // With no comments to save nothing is executed and the method returns Failed even
                // though validation passed.
                if (larrExecuteSQLs.Count > 0)
                {
                    // A failed ExecuteSQL adds no message here and leaves the result Failed.
                    if (loDBMan.ExecuteSQL(larrExecuteSQLs) == CEnumerator.ReturnCode.Success)
                    {
                        lnRetVal = CEnumerator.ReturnCode.Success;
                    }
                }

            }
            catch (Exception ex)
            {
                larrErrMsg = new List<string>();
                larrErrMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, larrErrMsg), addAsError: true);
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loDiag = null;
                loDBMan = null;
                larrExecuteSQLs = null;
                larrSEPParm = null;
                loParm = null;
                larrErrMsg = null;
            }
            return lnRetVal;
        }
        #endregion

        #region REJECT MEETING
        /// <summary>
        /// Decides whether the caller may reject a meeting. The meeting must exist and be
        /// In_Progress or Paused, the caller must be listed as an Approver, and no minute step may
        /// be open. A missing meeting adds only message 24 and skips the other checks.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRejectMeeting(Meeting oRejectMeeting)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Failed;
            CDBManager loDBMan = null;
            List<string> larrErrMsg = null, larrSEPParams = null;
            DataSet loDs = null, loGetData = null, loParm = null;
            bool lbIsValid = true;
            int Status = -1;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loDBMan = new CDBManager(ref moBaton);

                if (oRejectMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 2), addAsError: true);
                    return lnRetVal;
                }

                larrSEPParams = new List<string>();
                larrSEPParams.Add(oRejectMeeting.meetingHeader.MEETING_ID.ToString());
                // FilterFields limits the structured query to MEETING_ID and STATUS, and only the
                // first returned row is read.
                loDs = loDBMan.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CMeetingEnumerator.SEP.Meeting.CMeetingEnumerator.Operations.MeetingValidateStructured, larrSEPParams), "MEETING_ID,STATUS"), false);
                if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                {
                    // If STATUS does not parse, Status becomes 0 and is then compared against the
                    // allowed statuses like any other value.
                    int.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out Status);
                    // A meeting can be rejected only while it is In_Progress or Paused. Every
                    // check below still runs after a failure, so all applicable messages are added
                    // in one call.
                    if (Status != (int)CEnumerator.Meeting.Statuses.In_Progress && Status != (int)CEnumerator.Meeting.Statuses.Paused)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 37), addAsError: true);
                        lbIsValid = false;
                    }

                    loParm = new DataSet();
                    // The row count filters on meeting id, the Approver user type and the caller's
                    // login together. A caller listed for this meeting only under another user
                    // type, such as Manager, fails this check.
                    CSQLManager.MakeParm(ref loParm, CMeetingEnumerator.paramMeetingId, CEnumerator.DBManager.DataTypes.INTEGER, oRejectMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loParm, CEnumerator.CommonEnumerator.Field.USER_TYPE.ToString(), CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Meeting.UserTypes.Approver).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loParm, CEnumerator.CommonEnumerator.Field.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    if (loDBMan.GetRowCount(CEnumerator.Tables.MEETING_USERS.ToString(), CEnumerator.CommonEnumerator.Field.LOGIN_NAME.ToString(), loParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 48), addAsError: true);
                        lbIsValid = false;
                    }

                    // A fresh parameter list holds the meeting id for the step-detail query,
                    // separate from the one used for the structured query.
                    larrSEPParams = new List<string>();
                    larrSEPParams.Add(oRejectMeeting.meetingHeader.MEETING_ID.ToString());
                    loGetData = loDBMan.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CMeetingEnumerator.SEP.Meeting.CMeetingEnumerator.Operations.MeetingLogGetStepDetail, larrSEPParams), "MEETING_ID,STATUS,MINUTES_ID"), false);
                    // When the meeting has no step rows, this check passes.
                    if (loGetData != null && loGetData.Tables.Count > 0 && loGetData.Tables[0].Rows.Count > 0)
                    {
                        // A step counts as open unless its status is Completed, Skipped or
                        // Not_Played; any open step blocks the rejection. The STATUS column is
                        // read with Field<int>, so a null status throws and is reported through
                        // the catch block as a general error.
                        var openSteps = loGetData.Tables[0].AsEnumerable().
                            Where(row => (row.Field<int>("STATUS") != (int)CEnumerator.Meeting.MinuteStatuses.Completed) &&
                            (row.Field<int>("STATUS") != (int)CEnumerator.Meeting.MinuteStatuses.Skipped) &&
                                          !(row.Field<int>("STATUS") == (int)CEnumerator.Meeting.MinuteStatuses.Not_Played));
                        // openSteps is a deferred LINQ query, so Count() is where the filter runs
                        // and where a null STATUS throws.
                        if (openSteps != null && openSteps.Count() > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 49), addAsError: true);
                            lbIsValid = false;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 24), addAsError: true);
                    lbIsValid = false;
                }
                // lbIsValid gathers all three checks. One failure is enough to return Failed, and
                // the messages for every failed check are already queued.
                if (lbIsValid)
                {
                    lnRetVal = CEnumerator.ReturnCode.Success;
                    return lnRetVal;
                }
            }
            catch (Exception ex)
            {
                larrErrMsg = new List<string>();
                larrErrMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, larrErrMsg), addAsError: true);
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loDiag = null;
                loDBMan = null;
                larrErrMsg = null;
                loDs = null;
                larrSEPParams = null;
                loGetData = null;
                loParm = null;
            }
            return lnRetVal;
        }

        /// <summary>
        /// Rejects a meeting and routes it back through the workflow. After validation it sets the
        /// status to Rejected. When that update succeeds it runs the notification and user-removal
        /// batch, starts a workflow route from the batch's results and writes a log entry. A
        /// meeting already Rejected skips every change and still returns Success.
        /// </summary>
        public CEnumerator.ReturnCode RejectMeeting(Meeting oRejectMeeting)
        {
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Failed;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBMan = null;
            CWorkflow loWorkflow = null;
            List<string> larrErrMsg = null, larrExecuteSQLs = null, larrSEPParams = null;
            DataSet loDsWFInput = null, loDs = null, loParm = null, loDs1 = null;
            DataRow loDr = null;
            // lbSuccess becomes false only when the workflow route fails. Every other path leaves
            // it true.
            bool lbSuccess = true;
            // nStatus stays -1 when the status lookup fails. Then no update is queued and the
            // method returns Failed further down.
            int nStatus = -1, MeetingStage = -1;
            string UpdateSQL = string.Empty;
            string meetingRefNo = string.Empty;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loDBMan = new CDBManager(ref moBaton);
                if (oRejectMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 2), addAsError: true);
                    return lnRetVal;
                }

                // The rejection is validated before any database change is queued.
                if (ValidateRejectMeeting(oRejectMeeting) == CEnumerator.ReturnCode.Failed)
                {
                    return lnRetVal;
                }
                larrExecuteSQLs = new List<string>();

                //Reject - MEETING_HEADER STATUS = STATUS_REJECTED
                loParm = new DataSet();
                CSQLManager.MakeParm(ref loParm, CMeetingEnumerator.paramMeetingId, CEnumerator.DBManager.DataTypes.INTEGER, oRejectMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (loDBMan.GetFieldValue(CEnumerator.Tables.MEETING_HEADER.ToString(), CMeetingEnumerator.Field.STATUS.ToString(), ref nStatus, loParm) == CEnumerator.ReturnCode.Success)
                {
                    // An already Rejected meeting queues no update, which also skips the log entry
                    // further down, so a repeated call logs nothing a second time.
                    if (nStatus != (int)CEnumerator.Meeting.Statuses.Rejected)
                    {
                        // This DataSet holds only STATUS = Rejected, which GetSetStatement turns
                        // into the SET clause for the header update.
                        loDsWFInput = new DataSet();
                        CSQLManager.MakeParm(ref loDsWFInput, CEnumerator.CommonEnumerator.Field.STATUS.ToString(), CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Meeting.Statuses.Rejected).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        UpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsWFInput);

                        larrSEPParams = new List<string>();
                        larrSEPParams.Add(UpdateSQL);
                        larrSEPParams.Add(oRejectMeeting.meetingHeader.MEETING_ID.ToString());
                        // The header update template takes the SET clause first and the meeting id
                        // second.
                        larrExecuteSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CMeetingEnumerator.SEP.Meeting.CMeetingEnumerator.Operations.MeetingHeaderUpdate, larrSEPParams));
                    }
                }

                // The notification, the users delete and the workflow run happen only when the
                // status update was queued and succeeded, so a meeting already Rejected gets none
                // of them.
                if (larrExecuteSQLs.Count > 0 && loDBMan.ExecuteSQL(larrExecuteSQLs) == CEnumerator.ReturnCode.Success)
                {
                    // The list is replaced so the status update already run is not sent again in
                    // the second batch.
                    larrExecuteSQLs = new List<string>();

                    //Meeting Notification for Workflow
                    larrSEPParams = new List<string>();
                    larrSEPParams.Add(oRejectMeeting.meetingHeader.MEETING_ID.ToString());
                    // The notification template takes the meeting id, the Meeting object type code
                    // resolved in the Widget module, and the caller's login, in that order.
                    larrSEPParams.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Meeting, CEnumerator.Modules.Widget));
                    larrSEPParams.Add(moBaton.msLoginName);
                    larrExecuteSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Widget, (int)CWidgetEnumerator.SEP.Widget.CWidgetEnumerator.Operations.InsertMeetingNotification, larrSEPParams));

                    //Delete meeting users, other than meeting manager from MEETING_USERS for given Meeting Id
                    larrSEPParams = new List<string>();
                    larrSEPParams.Add(oRejectMeeting.meetingHeader.MEETING_ID.ToString());
                    // The Manager user type is passed as the delete template's second parameter,
                    // next to the meeting id.
                    larrSEPParams.Add(((int)CEnumerator.Meeting.UserTypes.Manager).ToString());
                    larrExecuteSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CMeetingEnumerator.SEP.Meeting.CMeetingEnumerator.Operations.MeetingUsersDelete, larrSEPParams), "LOGIN_NAME, USER_TYPE"));

                    // Both statements were just added, so this count is always 2 here.
                    if (larrExecuteSQLs.Count > 0)
                    {
                        // The notification insert and the users delete run as one batch through
                        // GetData, and the routing below reads the returned tables: table 0 must
                        // supply STAGE_ID, RUN_ID, ROUTING_ID and ROUTING_SUB_ID, and table 1
                        // supplies the logins to route to.
                        loDs = loDBMan.GetData(larrExecuteSQLs, false);
                        //Routing to Manager - Approve/Reject
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            loParm = new DataSet();
                            CSQLManager.MakeParm(ref loParm, CMeetingEnumerator.paramMeetingId, CEnumerator.DBManager.DataTypes.INTEGER, oRejectMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The reference number is read only on the routing path, so the log
                            // text below holds an empty reference whenever routing was skipped.
                            loDBMan.GetFieldValue(CEnumerator.Tables.MEETING_HEADER.ToString(), CMeetingEnumerator.Field.MEETING_REF_NO.ToString(), ref meetingRefNo, loParm);
                            int.TryParse(loDs.Tables[0].Rows[0]["STAGE_ID"].ToString(), out MeetingStage);

                            loWorkflow = new CWorkflow(ref moBaton);
                            loDs1 = new DataSet();
                            // The rows below index the result by the table names INPUT_MAIN,
                            // INPUT_STAGES and INPUT_RESOURCES, so the schema must supply all
                            // three tables.
                            loWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ROUTE, ref loDs1);
                            loDr = loDs1.Tables["INPUT_MAIN"].NewRow();
                            loDr["PROCESS_ID"] = (int)CEnumerator.Workflow.Processes.Meeting;
                            // RUN_ID, ROUTING_ID and ROUTING_SUB_ID are copied as strings, and
                            // only from the first row of table 0.
                            loDr["RUN_ID"] = loDs.Tables[0].Rows[0]["RUN_ID"].ToString();
                            loDr["ROUTING_ID"] = loDs.Tables[0].Rows[0]["ROUTING_ID"].ToString();
                            loDr["ROUTING_SUB_ID"] = loDs.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString();
                            loDs1.Tables["INPUT_MAIN"].Rows.Add(loDr);
                            loDs1.AcceptChanges();

                            loDr = loDs1.Tables["INPUT_STAGES"].NewRow();
                            loDr["PROCESS_ID"] = (int)CEnumerator.Workflow.Processes.Meeting;
                            // The next stage flips on the current one: a meeting at For_Scheduling
                            // is routed to For_Scheduling_Approval, and a meeting at any other
                            // stage, including one whose STAGE_ID failed to parse and left -1, is
                            // routed to For_Scheduling.
                            loDr["STAGE_ID"] = MeetingStage == (int)CEnumerator.Meeting.Stages.For_Scheduling ? (int)CEnumerator.Meeting.Stages.For_Scheduling_Approval : (int)CEnumerator.Meeting.Stages.For_Scheduling;
                            loDr["APPROVAL_OF_STAGE"] = 0;
                            loDr["STAGE_TYPE"] = (int)CEnumerator.StageTypes.Authorize;
                            // The task text and the routing comment hold the same sentence, built
                            // from the reference number.
                            loDr["TASK_FOR_NEXT_STAGE"] = "The meeting '" + meetingRefNo + "' has been send for approval.";
                            loDr["ROUTING_COMMENTS"] = "The meeting '" + meetingRefNo + "' has been send for approval.";
                            loDs1.Tables["INPUT_STAGES"].Rows.Add(loDr);
                            loDs1.AcceptChanges();

                            // Every login in the second result table becomes a Login resource for
                            // the new stage.
                            for (int i = 0; i < loDs.Tables[1].Rows.Count; i++)
                            {
                                loDr = loDs1.Tables["INPUT_RESOURCES"].NewRow();
                                loDr["PROCESS_ID"] = (int)CEnumerator.Workflow.Processes.Meeting;
                                // Each resource row must carry the same stage as the INPUT_STAGES
                                // row above, so this expression has to stay identical to that one.
                                loDr["STAGE_ID"] = MeetingStage == (int)CEnumerator.Meeting.Stages.For_Scheduling ? (int)CEnumerator.Meeting.Stages.For_Scheduling_Approval : (int)CEnumerator.Meeting.Stages.For_Scheduling;
                                // LOGIN_NAME is copied as the raw cell value, so a null cell
                                // reaches the workflow as DBNull.
                                loDr["LOGIN_NAME"] = loDs.Tables[1].Rows[i]["LOGIN_NAME"];
                                loDr["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceTypes.Login;
                                loDs1.Tables["INPUT_RESOURCES"].Rows.Add(loDr);
                            }
                            loDs1.AcceptChanges();
                            // A workflow failure is not rolled back here: the status change,
                            // notification and user removal already ran.
                            if (loWorkflow.WFOperations(CEnumerator.Workflow.Operations.RUN_ROUTE, ref loDs1) != CEnumerator.ReturnCode.Success)
                            {
                                lbSuccess = false;
                            }
                        }
                    }
                }
                else if (nStatus != (int)CEnumerator.Meeting.Statuses.Rejected)
                {
                    // This is reached when the status lookup failed or the status update did not
                    // succeed. A meeting that is already Rejected never reaches it and falls
                    // through to return Success.
                    return lnRetVal;
                }

                //Log Details
                if (nStatus != (int)CEnumerator.Meeting.Statuses.Rejected)
                {
                    // The log entry is written even when the workflow route failed. In that case
                    // the method still returns Failed after logging.
                    LogOperation(CEnumerator.Meeting.Operations.Approve_Or_Reject_Meeting, System.Convert.ToInt32(oRejectMeeting.meetingHeader.MEETING_ID), "Meeting '" + meetingRefNo + "' has been rejected.");
                }
                //Return Value
                if (lbSuccess)
                {
                    // Success is also returned when table 0 came back empty and routing was
                    // skipped entirely.
                    lnRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                larrErrMsg = new List<string>();
                larrErrMsg.Add(ex.Message);
                // An exception after the batch ran leaves its changes in place, and the method
                // reports Failed through this message.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, larrErrMsg), addAsError: true);
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loDiag = null;
                loDBMan = null;
                larrExecuteSQLs = null;
                larrSEPParams = null;
                larrErrMsg = null;
                loDsWFInput = null;
                loDs = null;
                loDs1 = null;
                loWorkflow = null;
                loDr = null;
                loParm = null;
            }
            return lnRetVal;
        }
        #endregion
    }
}
