/*
 * Marks a meeting's minutes as completed, reopened or rejected. Each method builds SET clauses
 * with MakeParm and GetSetStatement, fills numbered SQL templates from CSQLManager with them, and
 * runs the statements as one list through a CDBManager built on the shared moBaton. After a
 * successful run it calls ManageMinutesComments and writes an operation log entry that carries the
 * minute's DESCRIPTION. Errors and thrown exceptions are reported through moBaton.Messages and the
 * method returns GenericError; the diagnostics Entry and Exit calls bracket every path, early
 * returns included.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Completes a minute: it may set the next-action STATUS to Completed, sets the workflow
        /// STATUS to List, optionally saves attachments first, then runs the statements. It returns
        /// Successful only when ExecuteSQL succeeds; every other path leaves the initial
        /// GenericError.
        /// </summary>
        public CEnumerator.ReturnCode CompleteMinute(Wrench_DataContract.Meeting.Minute oCompleteMinute)
        {
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GenericError;

            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            List<string> oSQLCollection = null;
            List<string> oParmCollection = null;
            List<string> oSQLs = null;
            DataSet oParmValues = null;
            DataSet oClosingMinuteValues = null;
            string sSQL = string.Empty;
            string sMinuteTitle = string.Empty;
            DataSet oData = null;
            bool bIsActionRequired = false;
            bool DbIsActionRequired = false;
            Wrench_Utilities.CTools oTool = null;
            Wrench_DataContract.Meeting.Minute oMinute = new Wrench_DataContract.Meeting.Minute();
            try
            {

                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);
                // A null argument adds the Meeting message 2 as Critical and returns GenericError.
                // The finally block still runs, so the Exit diagnosis is still logged.
                if (oCompleteMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.GenericError);
                    return nReturnCode;
                }

                // The method stops only when validation returns GenericError; any other code from
                // ValidateCompleteMinutes lets it continue.
                if (ValidateCompleteMinutes(oCompleteMinute) == CEnumerator.ReturnCode.GenericError)
                    return nReturnCode;

                // Both lookup templates get the same two arguments: the minute id, then the acting
                // user. That user is the guest authentication id for guest logins and the login
                // name otherwise, and the same choice is made again at 74 and 98.
                oSQLCollection = new List<string>();
                oSQLCollection.Add(oCompleteMinute.MinuteHeader.MINUTES_ID.ToString());
                oSQLCollection.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName);
                oData = new DataSet();
                oSQLs = new List<string>();
                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 70, oSQLCollection));
                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 71, oSQLCollection));

                // Both lookup statements go to GetData in one call, and the checks below read
                // Tables[0] and Tables[1] of the returned DataSet.
                oData = oDBMgr.GetData(oSQLs, false);
                // The Completed update is needed when the first table has no rows, or when the
                // first table has rows and the second has at least one. For example, 0 rows in
                // Tables[0] selects it; 3 and 1 rows select it; 3 and 0 rows do not. A null
                // DataSet, or one with no tables, selects neither branch, so the update is
                // skipped.
                if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count < 1)
                {
                    bIsActionRequired = true;
                    // This copy of the flag is read only after execution, to decide whether a
                    // completion entry is logged.
                    DbIsActionRequired = true;
                }
                else if (oData != null && oData.Tables.Count > 0 && oData.Tables[1].Rows.Count > 0)
                {
                    bIsActionRequired = true;
                    DbIsActionRequired = true;
                }

                oParmValues = new DataSet();
                oSQLs = new List<string>();

                // When chosen, this STATUS/COMPLETED_ON/COMPLETED_BY update is added first, so it
                // runs ahead of the workflow update in the same ExecuteSQL call.
                if (bIsActionRequired)
                {
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Meeting.NextAction.Completed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // COMPLETED_ON is typed CurrentTimeStamp and is given a minute-accuracy date
                    // string in MSAccess format from CTools.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.CurrentTimeStamp, oTool.GetDate(CEnumerator.TimeAccuracy.Minutes, false, CEnumerator.Utilities.CustomDateFormat.MSAccess), CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);

                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmValues);

                    oSQLCollection = new List<string>();
                    oSQLCollection.Add(sSQL);
                    oSQLCollection.Add(oCompleteMinute.MinuteHeader.MINUTES_ID.ToString());

                    oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 1004, oSQLCollection));
                }

                // A new parameter set is needed here, because the one above was already turned
                // into a SET clause and must not carry over into the workflow update.
                oParmValues = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Meeting.MinutesWorkflowStatus.List).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "ACTION_TAKEN_ON", CEnumerator.DBManager.DataTypes.CurrentTimeStamp, oTool.GetDate(CEnumerator.TimeAccuracy.Minutes, false, CEnumerator.Utilities.CustomDateFormat.MSAccess), CEnumerator.DBManager.DBOperators.Equal);
                // ACTION_TAKEN is set only when the caller sent a non-empty comment. With a null
                // or empty comment the column is left out of the SET clause, so its stored value
                // stays as it was.
                if (!String.IsNullOrEmpty(oCompleteMinute.MinuteHeader.COMMENTS))
                {
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "ACTION_TAKEN", CEnumerator.DBManager.DataTypes.String, oCompleteMinute.MinuteHeader.COMMENTS.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmValues);

                oSQLCollection = new List<string>();
                oSQLCollection.Add(sSQL);
                oSQLCollection.Add(oCompleteMinute.MinuteHeader.MINUTES_ID.ToString());
                oSQLCollection.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName);

                // Template 1021 is added on every path, so the list sent to ExecuteSQL holds one
                // or two statements: 1004 then 1021, or 1021 alone.
                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 1021, oSQLCollection));

                oClosingMinuteValues = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oClosingMinuteValues, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oCompleteMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The DESCRIPTION of the MEETING_MINUTES row matching MINUTES_ID is read before
                // the updates run and is only used for the log text.
                oDBMgr.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref sMinuteTitle, oClosingMinuteValues);

                if (oSQLs.Count > 0)
                {
                    // Attachments are handed to ManageMinutesAttachment before any status
                    // statement executes. A GenericError from it returns at once, so none of the
                    // queued updates run.
                    if (oCompleteMinute.MinuteAttachment != null && oCompleteMinute.MinuteAttachment.Count > 0)
                    {
                        oMinute.MinuteHeader = new Wrench_DataContract.Meeting.MinuteHeader();
                        oMinute.MinuteHeader.MINUTES_ID = oCompleteMinute.MinuteHeader.MINUTES_ID;
                        oMinute.MinuteHeader.MEETING_ID = oCompleteMinute.MinuteHeader.MEETING_ID;
                        // OPERATION_ID is set to 28 and passed as is. Only the ids and the
                        // attachment list are copied into the new Minute.
                        oMinute.MinuteHeader.OPERATION_ID = 28;
                        oMinute.MinuteAttachment = oCompleteMinute.MinuteAttachment;
                        if (ManageMinutesAttachment(oMinute) == CEnumerator.ReturnCode.GenericError)
                            return nReturnCode;
                    }

                    // The queued statements are passed to ExecuteSQL as one list.
                    if (oDBMgr.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Successful)
                    {
                        // The result is set to Successful before the comments and log calls. An
                        // exception thrown by them is still reported in the catch block, but the
                        // method still returns Successful.
                        nReturnCode = CEnumerator.ReturnCode.Successful;
                        // Comments are handled only after the status updates succeed, and the
                        // return value of ManageMinutesComments does not change the result.
                        ManageMinutesComments(oCompleteMinute);

                        if (DbIsActionRequired)
                        {
                            // MEETING_ID is converted with Convert.ToInt32, so a value that does
                            // not convert throws and is reported through the catch block.
                            LogOperation(CEnumerator.Meeting.Operations.CompleteMinutes, Convert.ToInt32(oCompleteMinute.MinuteHeader.MEETING_ID), "Minutes '" + sMinuteTitle + "' has been completed.");
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the single parameter of the Meeting message 1, which
                // is added as Critical.
                oParmCollection = new List<string>();
                oParmCollection.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 1, oParmCollection, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.GenericError);
            }
            finally
            {
                // This runs on every exit, including the early returns inside try, so each Entry
                // diagnosis gets a matching Exit.
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oWrenchDiag = null;
                oDBMgr = null;
                oSQLs = null;
                oClosingMinuteValues = null;
                oTool = null;
                oSQLCollection = null;
                oParmCollection = null;
                oParmValues = null;
                oData = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Reopens a minute by queuing two updates: template 1004 sets the next-action STATUS to
        /// Reopen, then template 1005 sets the workflow STATUS to Active and resets ACTION_TAKEN_ON
        /// and ACTION_TAKEN. The method returns Successful only when ExecuteSQL succeeds, and then
        /// always logs an OpenMinutes entry.
        /// </summary>
        public CEnumerator.ReturnCode ReOpenMinute(Wrench_DataContract.Meeting.Minute oReopenMinute)
        {
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GenericError;

            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            List<string> oSQLs = null;
            List<string> oParmCollection = null;
            List<string> oSQLCollection = null;
            DataSet oReopenMinuteValues = null;
            DataSet oParmValues = null;
            string sSQL = string.Empty;
            string sMinuteTitle = string.Empty;
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new CDBManager(ref moBaton);
                if (oReopenMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.GenericError);
                    return nReturnCode;
                }

                // The method stops only when validation returns NotSet; any other code from
                // ValidateReopenMinutes lets it continue.
                if (ValidateReopenMinutes(oReopenMinute) == CEnumerator.ReturnCode.NotSet)
                    return nReturnCode;

                oSQLs = new List<string>();
                oParmValues = new DataSet();
                // The same template 1004 used by CompleteMinute and RejectMinute is filled here
                // with a SET clause holding only STATUS, so no completion columns are written.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Meeting.NextAction.Reopen).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmValues);

                oSQLCollection = new List<string>();
                oSQLCollection.Add(sSQL);
                oSQLCollection.Add(oReopenMinute.MinuteHeader.MINUTES_ID.ToString());

                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 1004, oSQLCollection));

                oParmValues = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Meeting.MinutesWorkflowStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // ACTION_TAKEN_ON is passed with a null value under the CurrentTimeStamp type, and
                // ACTION_TAKEN is passed as an empty string. Both go into the SET clause built for
                // template 1005.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "ACTION_TAKEN_ON", CEnumerator.DBManager.DataTypes.CurrentTimeStamp, null, CEnumerator.DBManager.DBOperators.Equal);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "ACTION_TAKEN", CEnumerator.DBManager.DataTypes.String, string.Empty, CEnumerator.DBManager.DBOperators.Equal);
                sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmValues);

                oSQLCollection = new List<string>();
                oSQLCollection.Add(sSQL);
                oSQLCollection.Add(oReopenMinute.MinuteHeader.MINUTES_ID.ToString());

                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 1005, oSQLCollection));

                oReopenMinuteValues = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oReopenMinuteValues, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oReopenMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The title is read before the updates run, so the log text uses the DESCRIPTION
                // as it stood before reopening.
                oDBMgr.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref sMinuteTitle, oReopenMinuteValues);

                if (oSQLs.Count > 0)
                {
                    if (oDBMgr.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Successful)
                    {
                        nReturnCode = CEnumerator.ReturnCode.Successful;
                        ManageMinutesComments(oReopenMinute);
                        // Unlike completion, reopening is logged on every successful run, with no
                        // extra condition.
                        LogOperation(CEnumerator.Meeting.Operations.OpenMinutes, Convert.ToInt32(oReopenMinute.MinuteHeader.MEETING_ID), "Minutes '" + sMinuteTitle + "' has been reopened.");
                    }
                }
            }
            catch (Exception oEx)
            {
                oParmCollection = new List<string>();
                oParmCollection.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 1, oParmCollection, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.GenericError);
            }
            finally
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oWrenchDiag = null;
                oDBMgr = null;
                oSQLs = null;
                oSQLCollection = null;
                oParmCollection = null;
                oParmValues = null;
                oReopenMinuteValues = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Rejects a minute with a single update: template 1004 with STATUS set to Reject. The
        /// workflow status, action columns and attachments are not touched. On success the method
        /// handles comments and logs a RejectMinutes entry.
        /// </summary>
        public CEnumerator.ReturnCode RejectMinute(Wrench_DataContract.Meeting.Minute oRejectMinute)
        {
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GenericError;
            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;

            List<string> oSQLCollection = null;
            List<string> oSQLs = null;
            List<string> oParmCollection = null;
            DataSet oRejectMinuteValues = null;
            DataSet oParmValues = null;
            string sSQL = string.Empty;
            string sMinuteTitle = string.Empty;
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new CDBManager(ref moBaton);
                if (oRejectMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.GenericError);
                    return nReturnCode;
                }

                // As in ReOpenMinute, only a NotSet result from ValidateRejectMinutes stops the
                // method.
                if (ValidateRejectMinutes(oRejectMinute) == CEnumerator.ReturnCode.NotSet)
                    return nReturnCode;

                oSQLs = new List<string>();
                oParmValues = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParmValues, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Meeting.NextAction.Reject).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmValues);

                oSQLCollection = new List<string>();
                oSQLCollection.Add(sSQL);
                oSQLCollection.Add(oRejectMinute.MinuteHeader.MINUTES_ID.ToString());

                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Meeting, 1004, oSQLCollection));

                // The list holds just the one 1004 statement at this point, so this branch is
                // reached whenever validation passes.
                if (oSQLs.Count > 0)
                {
                    if (oDBMgr.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Successful)
                    {
                        nReturnCode = CEnumerator.ReturnCode.Successful;
                        ManageMinutesComments(oRejectMinute);
                        // The title is looked up only after a successful update, and only to build
                        // the RejectMinutes log text.
                        oRejectMinuteValues = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oRejectMinuteValues, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oRejectMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        oDBMgr.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref sMinuteTitle, oRejectMinuteValues);

                        LogOperation(CEnumerator.Meeting.Operations.RejectMinutes, Convert.ToInt32(oRejectMinute.MinuteHeader.MEETING_ID), "Minutes '" + sMinuteTitle + "' has been Rejected.");
                    }
                }
            }
            catch (Exception oEx)
            {
                oParmCollection = new List<string>();
                oParmCollection.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 1, oParmCollection, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.GenericError);
            }
            finally
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oWrenchDiag = null;
                oDBMgr = null;
                oSQLs = null;
                oSQLCollection = null;
                oParmCollection = null;
                oRejectMinuteValues = null;
                oParmValues = null;
            }
            return nReturnCode;
        }
    }
}
