/*
 * Implements the approval workflow for a meeting and the checks that guard approval and
 * publishing. ValidateApproveMeeting and ValidatePublishMeeting each run their database checks in
 * turn, add a message to moBaton.Messages for every check that fails, and return Success only when
 * none failed. ApproveMeeting calls ValidateApproveMeeting, opens a transaction, and runs the
 * approval updates as one batch. It then calls PublishMeeting and possibly CloseMeeting, and
 * commits or rolls back in its finally block depending on the outcome. All three methods share
 * moBaton for diagnostics, messages, login name and client time zone, and each creates its own
 * CDBManager from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Policy;
using System.Web.Management;
using PelvaNix;
using Wrench_DataContract.Meeting;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Message;
using static Wrench_Shared.CEnumerator.Meeting;
using MeetingHeader = Wrench_Shared.CEnumerator.Meeting.MeetingHeader;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Checks whether the current user may approve the meeting: the meeting must be in DRAFT,
        /// the user must be listed as its SECRETARY, and all of its minutes must be PUBLISHED.
        /// Every check runs even after one fails, so the caller sees all reasons at once; the
        /// result is Success or GeneralError.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateApproveMeeting(Meeting oApproveMeeting)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as GeneralError and becomes Success only at the end, so any early return or
            // exception reports failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            CDBManager oDBManager = null;
            DataSet odsParm = null;
            List<String> olsParm = null;
            List<String> olSParm = null;
            DataSet odsRecord = null;
            // Cleared by any failed check; messages pile up in moBaton.Messages instead of
            // stopping at the first problem.
            bool bValidationStatus = true;
            int iMeetingStatus = -1;

            try
            {
                // The matching Exit call sits in finally, so it is recorded on the early null
                // return as well.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                if (oApproveMeeting == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.METHOD_ARGUMENT_NULL, null));
                    return eReturnCode;
                }
                odsParm = new DataSet();
                CSQLManager.MakeParm(ref odsParm, Wrench_Shared.CEnumerator.Meeting.MeetingHeader.FLD_MEETING_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                // When the status cannot be read, no status message is added and this check does
                // not fail validation on its own.
                if (oDBManager.GetFieldValue(Wrench_Shared.CEnumerator.Meeting.MeetingHeader.TABLE_NAME, Wrench_Shared.CEnumerator.Meeting.MeetingHeader.FLD_STATUS.ToString(), ref iMeetingStatus, odsParm) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    if (iMeetingStatus != (Int32)Wrench_Shared.CEnumerator.Meeting.MeetingStatus.DRAFT)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.RECORD_IS_NOT_EDITABLE));
                        bValidationStatus = false;
                    }
                }

                odsParm = new DataSet();
                // The three parameters form a filter on meeting id, user type SECRETARY and the
                // current login name; a count below 1 means the user holds no secretary row for
                // this meeting.
                CSQLManager.MakeParm(ref odsParm, Wrench_Shared.CEnumerator.Meeting.MeetingUsers.FLD_MEETING_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                CSQLManager.MakeParm(ref odsParm, Wrench_Shared.CEnumerator.Meeting.MeetingUsers.FLD_USER_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, ((int)Wrench_Shared.CEnumerator.Meeting.MeetingUserTypes.SECRETARY).ToString());
                CSQLManager.MakeParm(ref odsParm, Wrench_Shared.CEnumerator.Meeting.MeetingUsers.FLD_LOGIN_NAME.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName);

                if (oDBManager.GetRowCount(Wrench_Shared.CEnumerator.Meeting.MeetingUsers.TABLE_NAME, Wrench_Shared.CEnumerator.Meeting.MeetingUsers.FLD_LOGIN_NAME.ToString(), odsParm) < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.NOT_AUTHORISED_TO_APPROVE_MEETING));
                    bValidationStatus = false;
                }

                olSParm = new List<String>();
                olsParm = new List<String>();

                olSParm.Add(oApproveMeeting.meetingHeader.MEETING_ID.ToString());

                // Two queries go to the database in one GetData call; the code reads Tables[0] as
                // the minutes with their STATUS and Tables[1] as the second query's rows.
                olsParm.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Select.GET_MINUTES_STATUS, olSParm), "MINUTES_ID,STATUS"));
                olsParm.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Select.GET_MINUTES, olSParm), "MINUTES_ID"));

                odsRecord = new DataSet();
                odsRecord = oDBManager.GetData(olsParm);

                if (odsRecord != null && odsRecord.Tables.Count > 0 && odsRecord.Tables[0].Rows.Count > 0)
                {
                    // DataTable.Select with an expression such as "STATUS<>n" returns the rows
                    // that are not PUBLISHED; if a meeting has three minutes and one is still
                    // unpublished, one row comes back and approval is refused.
                    if (odsRecord.Tables[0].Select("STATUS<>" + ((int)Wrench_Shared.CEnumerator.Meeting.MeetingMinutesStatus.PUBLISHED).ToString()).Length > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.CAN_NOT_APPROVE_MEETING_UNPUBLISHED_MINUTES));
                        bValidationStatus = false;
                    }
                }
                else if (odsRecord == null || odsRecord.Tables.Count < 1 || odsRecord.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.NO_MINUTES_FOR_MEETING));
                    bValidationStatus = false;
                }

                if (bValidationStatus)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes a parameter of the EXCEPTION message, and eReturnCode
                // stays GeneralError.
                olsParm = new List<string>();
                olsParm.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (Int32)Wrench_Shared.CEnumerator.LogManager.Messages.EXCEPTION, olsParm));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                olsParm = null;
                odsRecord = null;
                olSParm = null;
                odsParm = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Approves a meeting. It validates first, then in one transaction sets the header to
        /// APPROVED, runs the sign-off statement and marks the minutes RELEASED. After that it
        /// publishes the meeting, logs the approval, and closes the meeting when the config query
        /// returns no rows. The transaction is committed only if every step reports success.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ApproveMeeting(Meeting oApproveMeeting)
        {
            // Serves as a flag for whether a transaction is open: it is Success after Begin
            // succeeds and is reset to GeneralError before every commit or rollback, so finally
            // never ends the same transaction twice.
            Wrench_Shared.CEnumerator.ReturnCode eCommitStatus = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            List<String> olsParm = null;
            List<String> olSParm = null;
            DataSet odsHODSecretary = null;
            string sCommitMessage = string.Empty;
            string sMeetingRefNo = string.Empty;
            List<String> alSQL = null;
            bool bValidateConfigStatus = true;
            DataSet odsRecordSet = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oApproveMeeting == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.METHOD_ARGUMENT_NULL));
                    return eReturnCode;
                }

                // Only GeneralError stops the approval, and the messages ValidateApproveMeeting
                // added stay in moBaton.Messages for the caller. No transaction has been started
                // yet, so finally has nothing to roll back.
                if (ValidateApproveMeeting(oApproveMeeting) == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                {
                    return eReturnCode;
                }

                // If Begin fails, the method returns before any update is built, and eCommitStatus
                // holds GeneralError, so finally neither commits nor rolls back.
                eCommitStatus = oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Begin);
                if (eCommitStatus == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                }

                DataSet odsParms = new DataSet();
                alSQL = new List<String>();

                odsParms = new DataSet();
                // These three parameters are turned into a SET clause: status APPROVED, the
                // current database-format date and time, and the current login as the editor.
                CSQLManager.MakeParm(ref odsParms,MeetingHeader.FLD_STATUS.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, ((int)Wrench_Shared.CEnumerator.Meeting.MeetingStatus.APPROVED).ToString());
                CSQLManager.MakeParm(ref odsParms,MeetingHeader.FLD_LAST_EDITED_ON.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DateTime, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DATABASE_DATETIME));
                CSQLManager.MakeParm(ref odsParms,MeetingHeader.FLD_LAST_EDITED_BY.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName);
                sCommitMessage = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParms);

                olSParm = new List<String>();
                olSParm.Add(sCommitMessage);
                olSParm.Add(oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                // The APPROVE_MEETING template takes the SET text first and the meeting id second.
                alSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Commit.APPROVE_MEETING, olSParm));

                olSParm = new List<String>();
                olSParm.Add(oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                alSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Commit.SIGNOFF_MEETING, olSParm));

                olSParm = new List<String>();
                olSParm.Add(oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                // The minutes of this meeting are moved to RELEASED inside the same batch as the
                // header update.
                olSParm.Add(((int)Wrench_Shared.CEnumerator.Meeting.MeetingMinutesStatus.RELEASED).ToString());
                alSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Commit.CHANGE_MINUTES_STATUS, olSParm));

                // Three statements were just added, so this check holds on every path that reaches
                // it.
                if (alSQL.Count > 0)
                {
                    // Runs the whole batch; if it does not return Success, the flag is cleared
                    // below and finally rolls the transaction back.
                    if (oDBManager.ExecuteSQL(alSQL) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {

                        if (PublishMeeting(oApproveMeeting) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                        
                        {
                            odsHODSecretary = new DataSet();
                            CSQLManager.MakeParm(ref odsHODSecretary, Wrench_Shared.CEnumerator.Meeting.MeetingHeader.FLD_MEETING_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                            // The return value is not checked, so if the read fails the log text
                            // is built with an empty reference number.
                            oDBManager.GetFieldValue(Wrench_Shared.CEnumerator.Meeting.MeetingHeader.TABLE_NAME, Wrench_Shared.CEnumerator.Meeting.MeetingHeader.FLD_MEETING_REF_NO.ToString(), ref sMeetingRefNo, odsHODSecretary);
                            LogOperation(Wrench_Shared.CEnumerator.Meeting.Operations.APPROVE_MEETING, Convert.ToInt32(oApproveMeeting.meetingHeader.MEETING_ID), "Meeting '" + sMeetingRefNo + "' has been approved.");
                            


                            alSQL = new List<String>();
                            olSParm = new List<string>();

                            olSParm = new List<string>();
                            olSParm.Add(oApproveMeeting.meetingHeader.MEETING_ID.ToString());
                            // Asks for config settings for this meeting; an empty first table is
                            // the only case that leads to CloseMeeting.
                            alSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Select.GET_CONFIG_SETTINGS_COUNT, olSParm));
                            odsRecordSet = new DataSet();
                            odsRecordSet = oDBManager.GetData(alSQL);
                            
                            if (odsRecordSet != null && odsRecordSet.Tables.Count > 0 && odsRecordSet.Tables[0].Rows.Count == 0)
                            {
                                if (CloseMeeting(oApproveMeeting) == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                                {
                                    bValidateConfigStatus = false;
                                    // eCommitStatus is cleared before the rollback so the finally
                                    // block does not roll back a second time.
                                    if (eCommitStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                                    {
                                        eCommitStatus = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                                        if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Rollback) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                                        {
                                            oTools.TransactionErrorLogger("Method Name : ApproveMeeting" + "\t" + " Transaction Rollback Failed", null);
                                            // Returning here still runs finally, but because
                                            // eCommitStatus is already GeneralError, finally does
                                            // no commit or rollback.
                                            return Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // PublishMeeting did not succeed, so the approval updates are rolled
                            // back here rather than committed.
                            bValidateConfigStatus = false;
                            if (eCommitStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                eCommitStatus = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                                if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Rollback) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ApproveMeeting" + "\t" + " Transaction Rollback Failed", null);
                                    return Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Leaves eCommitStatus as Success, so finally performs the rollback for
                        // this path.
                        bValidateConfigStatus = false;
                    }
                }

                // bValidateConfigStatus stays true on paths where nothing failed. If ExecuteSQL
                // does not succeed, it is cleared as well, and the method reports GeneralError.
                if (bValidateConfigStatus)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                olsParm = new List<string>();
                olsParm.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (Int32)Wrench_Shared.CEnumerator.LogManager.Messages.EXCEPTION, olsParm));
            }
            finally
            {
                // Ends the transaction: commit when the method succeeded, rollback otherwise. An
                // exception caught above leaves eReturnCode as GeneralError and lands in the
                // rollback branch.
                if (eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    if (eCommitStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        // Cleared before the commit so the transaction counts as ended whether or
                        // not the commit succeeds.
                        eCommitStatus = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                        if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Commit) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ApproveMeeting" + "\t" + " Transaction Commit Failed", null);
                            // The return statement comes after the try block, so a failed commit
                            // turns the method's result into GeneralError on the normal path.
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                        }
                    }
                }
                else
                {
                    // Covers a failed ExecuteSQL and a caught exception, and any other failure
                    // where the transaction is still open.
                    if (eCommitStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        eCommitStatus = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                        if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Rollback) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ApproveMeeting" + "\t" + " Transaction Rollback Failed", null);
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                        }
                    }
                }

                // Runs after the commit or rollback, so the Exit trace is recorded once the
                // transaction has ended.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                olsParm = null;
                olSParm = null;
                odsHODSecretary = null;
                odsRecordSet = null;
                oTools = null;
                alSQL = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Checks whether the meeting may be published. The meeting must exist, and its attendee
        /// state must fit its status. The current user must hold the chair, minutes-secretary or
        /// secretary role on the meeting, and some minutes must be released. A count of zero
        /// released minutes returns at once; the other checks collect messages before the final
        /// result is set.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidatePublishMeeting(Meeting oPublishMeeting)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            CDBManager oDBManager = null;
            List<String> olsParm = null;
            List<String> olSParm = null;
            DataSet odsRecordSet = null;
            bool bValidationStatus = true;
            int iMeetingStatus=-1;
            DataSet odsParm = null;
            DataSet odsAttendeesRecord = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                if (oPublishMeeting == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.METHOD_ARGUMENT_NULL));
                    return eReturnCode;
                }

                odsParm = new DataSet();
                // The meeting id is passed here typed as STRING, unlike the INTEGER typing used in
                // ValidateApproveMeeting.
                CSQLManager.MakeParm(ref odsParm, Wrench_Shared.CEnumerator.Meeting.MeetingHeader.FLD_MEETING_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oPublishMeeting.meetingHeader.MEETING_ID.ToString());
                // A failed read adds MEETING_DOES_EXIST and fails validation. iMeetingStatus then
                // keeps its initial -1 for the checks below.
                if (oDBManager.GetFieldValue(Wrench_Shared.CEnumerator.Meeting.MeetingHeader.TABLE_NAME, Wrench_Shared.CEnumerator.Meeting.MeetingHeader.FLD_STATUS.ToString(), ref iMeetingStatus, odsParm) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.MEETING_DOES_EXIST));
                    bValidationStatus = false;
                }

                olSParm = new List<String>();
                olsParm = new List<String>();
                olSParm.Add(oPublishMeeting.meetingHeader.MEETING_ID.ToString());
                // The second template parameter selects attendees whose status is INVITED.
                olSParm.Add(((int)Wrench_Shared.CEnumerator.Meeting.AttendeeStatus.INVITED).ToString());

                odsAttendeesRecord = new DataSet();

                odsAttendeesRecord = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Select.GET_MEETING_ATTENDEE_INVITED, olSParm));

                // If invited attendees exist, the meeting must already be APPROVED. For example,
                // two INVITED rows with the status still at DRAFT give ATTENDEE_NOT_ACKNOWLEDGED.
                if (odsAttendeesRecord != null && odsAttendeesRecord.Tables.Count > 0 && odsAttendeesRecord.Tables[0].Rows.Count > 0)
                {
                    if (iMeetingStatus != (Int32)Wrench_Shared.CEnumerator.Meeting.MeetingStatus.APPROVED)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.ATTENDEE_NOT_ACKNOWLEDGED));
                        bValidationStatus = false;
                    }
                }
                else if (iMeetingStatus != (Int32)Wrench_Shared.CEnumerator.Meeting.MeetingStatus.DRAFT)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.NO_ATTENDEES_INVITED));
                    bValidationStatus = false;
                }

                olSParm = new List<String>();
                olSParm.Add(oPublishMeeting.meetingHeader.MEETING_ID.ToString());

                // Batched like the approval checks: Tables[0] holds the meeting users with
                // LOGIN_NAME and USER_TYPE, and Tables[1] holds a CNT row for released minutes.
                olsParm.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Select.GET_MEETING_USERS, olSParm), "LOGIN_NAME, USER_TYPE"));
                olsParm.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Select.GET_RELEASED_MINUTES_COUNT, olSParm));

                odsRecordSet = new DataSet();
                odsRecordSet = oDBManager.GetData(olsParm);
                List<string> m_oMeetingCC;

                if (odsRecordSet != null && odsRecordSet.Tables.Count > 0)
                {
                    // When the meeting has no user rows at all, this block is skipped and no
                    // authorisation message is added.
                    if (odsRecordSet.Tables[0].Rows.Count > 0)
                    {
                        // Matches login names case-insensitively by lowering both sides, and keeps
                        // only rows whose USER_TYPE is one of the three roles allowed to publish.
                        m_oMeetingCC = odsRecordSet.Tables[0].AsEnumerable()
                            .Where(row => row.Field<string>("LOGIN_NAME").ToLower() == moBaton.msLoginName.ToLower()
                                && (row.Field<int>("USER_TYPE") == (int)Wrench_Shared.CEnumerator.Meeting.MeetingUserTypes.MEETING_CHAIRED_BY_1
                                    || row.Field<int>("USER_TYPE") == (int)Wrench_Shared.CEnumerator.Meeting.MeetingUserTypes.MINUTES_SECRETARY
                                    || row.Field<int>("USER_TYPE") == (int)Wrench_Shared.CEnumerator.Meeting.MeetingUserTypes.SECRETARY))
                            .Select(row => row.Field<string>("LOGIN_NAME"))
                            .ToList();

                        if (m_oMeetingCC == null || m_oMeetingCC.Count < 1)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.NOT_AUTHORISED_TO_PUBLISH_MEETING));
                            bValidationStatus = false;
                        }
                    }



                    // CNT is compared as text, so a single row with CNT "0" means no released
                    // minutes. An empty second table skips this check.
                    if (odsRecordSet.Tables[1].Rows.Count > 0 && odsRecordSet.Tables[1].Rows[0]["CNT"].ToString() == "0")
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_Shared.CEnumerator.Meeting.Messages.NO_MINUTES_RELEASED));
                        // Returns GeneralError at once, whatever the earlier checks found;
                        // messages already added stay in moBaton.Messages.
                        return eReturnCode;
                    }


                }

                // Reached only when the released-minutes check did not return early.
                if (bValidationStatus)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                olsParm = new List<string>();
                olsParm.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MEETING, (Int32)Wrench_Shared.CEnumerator.LogManager.Messages.EXCEPTION, olsParm));
            }
            finally
            {
                // Records Exit on every path, including the early returns for a null argument and
                // for no released minutes.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                olsParm = null;
                odsRecordSet = null;
                olSParm = null;
                odsAttendeesRecord = null;
                odsParm = null;
            }
            return eReturnCode;
        }
    }
    
}
