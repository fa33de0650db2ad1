/*
 * Applies a batch of add, edit and remove requests to the event log entries of one task, after
 * validating the batch and the caller's access. ManageTaskEventLog reads a DataSet that holds an
 * INPUT_MAIN row with the task id and revision, plus three row tables. It calls
 * ValidateManageTaskEventLog, checks the requested revision against the task's stored revision,
 * and then handles the remove, update and add tables in that order, making one database call per
 * row and recording each applied change through LogOperation. ValidateManageTaskEventLog collects
 * every row error into moBaton.Messages before giving a single verdict, so a caller sees all
 * problems at once. Both methods share the moBaton context for the current user, messages and time
 * zone, and the add path writes newly drawn event log ids back into the caller's input table.
 */
#region USING
using System;
using System.Linq;
using System.Collections.Generic;
using Wrench_Utilities;
using System.Data;
#endregion

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        /// <summary>
        /// Returns Success when at least one row statement executed successfully. Returns Failure
        /// when the input or validation is rejected, when every table is empty, or when no row
        /// statement succeeded. The catch path returns iReturnValue unchanged, so an exception
        /// raised after some rows succeeded still yields Success, with the error message added
        /// alongside.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageTaskEventLog(DataSet oDsInputData)
        {

            // Paired with the Exit call in the finally block, so entry and exit are both reported
            // even when an early return or an exception leaves the method.
            Wrench_Utilities.CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default(CDBManager);

            CTools oTools = new CTools(ref moBaton);

            // Starts as Failure and changes to Success only when a row's statement executes
            // successfully, so an input with all three tables empty returns Failure.
            Wrench_Shared.CEnumerator.ReturnCode iReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            List<string> asMessageParams = default(List<string>);
            List<string> asColNames = default(List<string>);
            List<string> asColValues = default(List<string>);
            string sLogDetails = string.Empty;
            int iEventLogID = -1;
            int iTaskID = -1;
            int iTaskRevNo = -1;
            int iLatestRevno = -1;
            DataSet oDs = default(DataSet);
            DataSet oDsParms = default(DataSet);
            int iEventLogVersionNo = -1;

            try
            {
                oDiagnostic.WrenchDiagnosis();
                oDBManager = new CDBManager(ref moBaton);

                // Guards the INPUT_MAIN row reads below; message 2 is added to moBaton before
                // returning.
                if (oDsInputData == null || oDsInputData.Tables.Count < 1 || oDsInputData.Tables.Contains("INPUT_MAIN") == false || oDsInputData.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 2, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                // A rejected validation returns at once, and no further message is added here.
                if (ValidateManageTaskEventLog(oDsInputData) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                // TryParse leaves 0 when the text is empty or not a number, so an empty
                // TASK_REV_NO becomes 0 and passes the revision check below. Later branches test
                // the raw text, not this 0, to choose between the input revision and the stored
                // one.
                int.TryParse(oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                int.TryParse(oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_REV_NO"].ToString(), out iTaskRevNo);

                oDsParms = null;
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iTaskID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                // Reads the task's stored revision from WBS_DETAILS by TASK_ID; any result other
                // than Success ends with message 565.
                if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref iLatestRevno, oDsParms) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 565, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                // A revision newer than the stored one is refused without adding a message. For
                // example, with a stored revision of 3, an input of 3 or lower passes and an input
                // of 4 returns Failure.
                if (iTaskRevNo > iLatestRevno)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                asColNames = new List<string>();

                // These three tables are read without a Contains check, so INPUT_EVENT_LOG_REMOVE,
                // INPUT_EVENT_LOG_UPDATE and INPUT_EVENT_LOG_ADD must each be present, even if
                // empty. A missing one makes the indexer return null, and the resulting exception
                // ends in the catch block as message 1.
                if (oDsInputData.Tables["INPUT_EVENT_LOG_REMOVE"].Rows.Count > 0)
                {
                    // Reset once before the loop rather than per row, so a failed version lookup
                    // leaves the previous row's value in place for LogOperation.
                    iEventLogVersionNo = -1;
                    for (int i = 0; i < oDsInputData.Tables["INPUT_EVENT_LOG_REMOVE"].Rows.Count; i++)
                    {
                        asColNames = new List<string>();
                        oDs = new DataSet();
                        // Removal sets STATUS to the DELETED lifecycle value. The parameter is
                        // rendered as a SET clause using the client time zone and combined with
                        // the row's EVENT_LOG_ID in template 1188.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, ((int)Wrench_Shared.CEnumerator.EntityLifecycle.DELETED).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        sLogDetails = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        asColValues = new List<string>();
                        asColValues.Add(sLogDetails);
                        asColValues.Add(oDsInputData.Tables["INPUT_EVENT_LOG_REMOVE"].Rows[i]["EVENT_LOG_ID"].ToString());
                        asColNames.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS, 1188, asColValues));

                        if (asColNames.Count > 0)
                        {
                            // Each row is sent in its own ExecuteSQL call, so rows already applied
                            // stay applied if a later row fails. A failed row is skipped with no
                            // log entry and does not change the return value.
                            if (oDBManager.ExecuteSQL(asColNames) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                oDsParms = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInputData.Tables["INPUT_EVENT_LOG_REMOVE"].Rows[i]["EVENT_LOG_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                                // The version is read after the status change, so the log records
                                // the version as stored after removal. The return code of this
                                // lookup is not checked.
                                oDBManager.GetFieldValue<int>("WBS_TASK_EVENT_LOG", "VERSION_NO", ref iEventLogVersionNo, oDsParms);

                                // The log entry is filed under the task at its stored revision,
                                // with the event log id and version as the affected child object.
                                LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_REMOVED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iLatestRevno, "Event Log deleted.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, Convert.ToInt32(oDsInputData.Tables["INPUT_EVENT_LOG_REMOVE"].Rows[i]["EVENT_LOG_ID"]), iEventLogVersionNo);
                                iReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                            }

                        }
                    }
                }

                if (oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows.Count > 0)
                {
                    iEventLogVersionNo = -1;
                    for (int i = 0; i < oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows.Count; i++)
                    {
                        asColNames = new List<string>();
                        // Each updated row draws one fresh identifier from the
                        // TASK_EVENT_LOG_HISTORY sequence and passes it, with the row's
                        // EVENT_LOG_ID, into template 3028. That statement goes in the same
                        // ExecuteSQL batch, ahead of the template 1189 statement.
                        iEventLogID = GetNextId(Wrench_Shared.CEnumerator.WorkBreakdownStructure.Identifiers.TASK_EVENT_LOG_HISTORY, 1);

                        asColValues = new List<string>();
                        asColValues.Add(iEventLogID.ToString());
                        asColValues.Add(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["EVENT_LOG_ID"].ToString());
                        asColNames.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS, 3028, asColValues));

                        // The values for template 1189 are positional: created-on, HTML remarks,
                        // plain remarks, current user id, current time, EVENT_LOG_ID and task
                        // revision. Any change to this order must match the template.
                        asColValues = new List<string>();

                        // An empty CREATED_ON falls back to the current time, so an edit without a
                        // date stamps the entry with the moment of the edit.
                        if (oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["CREATED_ON"].ToString().Length > 0)
                        {
                            asColValues.Add(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["CREATED_ON"].ToString());
                        }
                        else
                        {
                            asColValues.Add(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, true, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DateTimeFormat_Default));
                        }

                        asColValues.Add(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["REMARKS_HTML"].ToString());
                        asColValues.Add(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["REMARKS_TEXT"].ToString());
                        asColValues.Add(moBaton.iUserId.ToString());
                        asColValues.Add(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, true, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DateTimeFormat_Default));
                        asColValues.Add(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["EVENT_LOG_ID"].ToString());
                        // Tests the raw TASK_REV_NO text rather than the parsed number. A supplied
                        // revision such as 2 is written as 2, while an empty one writes the stored
                        // revision instead of the 0 that TryParse produced.
                        if (oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_REV_NO"].ToString().Length > 0)
                        {
                            asColValues.Add(iTaskRevNo.ToString());
                        }
                        else
                        {
                            asColValues.Add(iLatestRevno.ToString());
                        }

                        asColNames.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS, 1189, asColValues));

                        if (asColNames.Count > 0)
                        {
                            if (oDBManager.ExecuteSQL(asColNames) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                oDsParms = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["EVENT_LOG_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                                // Read after the update so the log carries the version now stored.
                                // The same revision rule as above decides which revision the log
                                // entry is filed under.
                                oDBManager.GetFieldValue<int>("WBS_TASK_EVENT_LOG", "VERSION_NO", ref iEventLogVersionNo, oDsParms);

                                if (oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_REV_NO"].ToString().Length > 0)
                                {
                                    LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_EDITED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iTaskRevNo, "Event Log edited.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, Convert.ToInt32(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["EVENT_LOG_ID"]), iEventLogVersionNo);
                                }
                                else
                                {
                                    LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_EDITED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iLatestRevno, "Event Log edited.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, Convert.ToInt32(oDsInputData.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["EVENT_LOG_ID"]), iEventLogVersionNo);
                                }
                                iReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                            }
                        }
                    }
                }

                // Each new entry takes its id from the TASK_EVENT_LOG sequence and starts at
                // VERSION_NO 1 with status CREATED. The version variable is reset per row here, so
                // it stays -1 when there is no source entry or its lookup fails.
                if (oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows.Count > 0)
                {
                    for (int j = 0; j < oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows.Count; j++)
                    {
                        asColNames = new List<string>();
                        iEventLogVersionNo = -1;
                        iEventLogID = GetNextId(Wrench_Shared.CEnumerator.WorkBreakdownStructure.Identifiers.TASK_EVENT_LOG, 1);


                        // oDs collects the column and value pairs that GetSQL later turns into one
                        // statement for WBS_TASK_EVENT_LOG.
                        oDs = new DataSet();

                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iEventLogID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iTaskID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);

                        if (oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["CREATED_ON"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["CREATED_ON"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        }
                        else
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, true, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DateTimeFormat_Default), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        }

                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "VERSION_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REMARKS_HTML", Wrench_Shared.CEnumerator.DBManager.DataTypes.NTEXT, oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["REMARKS_HTML"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REMARKS_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.NTEXT, oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["REMARKS_TEXT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        // When the row names a source entry, the new entry records both the source
                        // id and the source's current VERSION_NO, tying the copy to the version it
                        // was taken from.
                        if (oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["SOURCE_EVENT_LOG_ID"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "SOURCE_EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["SOURCE_EVENT_LOG_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);

                            oDsParms = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["SOURCE_EVENT_LOG_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                            oDBManager.GetFieldValue<int>("WBS_TASK_EVENT_LOG", "VERSION_NO", ref iEventLogVersionNo, oDsParms);

                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "SOURCE_EVENT_LOG_VERSION_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iEventLogVersionNo.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        }

                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        // Passes false as the second GetDate argument, while the CREATED_ON
                        // fallback above passes true.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DateTimeFormat_Default), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, ((int)Wrench_Shared.CEnumerator.EntityLifecycle.CREATED).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        // Same revision rule as the update path: supplied TASK_REV_NO text is used
                        // as given, and an empty one takes the stored revision.
                        if (oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_REV_NO"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iTaskRevNo.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        }
                        else
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iLatestRevno.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        }

                        // Builds the statement for WBS_TASK_EVENT_LOG from the table name and
                        // every pair collected in oDs.
                        asColNames.Add(Wrench_SQLBank.CSQLManager.GetSQL("WBS_TASK_EVENT_LOG", oDs));

                        if (asColNames.Count > 0)
                        {
                            if (oDBManager.ExecuteSQL(asColNames) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                // The new id is written back into the caller's input row, adding
                                // an integer EVENT_LOG_ID column on first use. After the call, the
                                // caller can read which id each added row received; rows whose
                                // insert failed are left untouched.
                                if (oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Columns.Contains("EVENT_LOG_ID") == false)
                                {
                                    oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Columns.Add("EVENT_LOG_ID", typeof(int));
                                }

                                oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["EVENT_LOG_ID"] = iEventLogID;

                                // Only the log text differs between copied and new entries. The
                                // version logged is always 1, matching the VERSION_NO inserted
                                // above.
                                if (oDsInputData.Tables["INPUT_EVENT_LOG_ADD"].Rows[j]["SOURCE_EVENT_LOG_ID"].ToString().Length > 0)
                                {
                                    if (oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_REV_NO"].ToString().Length > 0)
                                    {
                                        LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_CREATED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iTaskRevNo, "Event Log created from another Event Log.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, iEventLogID, 1);
                                    }
                                    else
                                    {
                                        LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_CREATED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iLatestRevno, "Event Log created from another Event Log.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, iEventLogID, 1);
                                    }
                                }
                                else
                                {
                                    if (oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_REV_NO"].ToString().Length > 0)
                                    {
                                        LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_CREATED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iTaskRevNo, "Event Log created.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, iEventLogID, 1);
                                    }
                                    else
                                    {
                                        LogOperation(Wrench_Shared.CEnumerator.LogOperations.TASK_EVENT_LOG_CREATED, Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, iLatestRevno, "Event Log created.", (int)Wrench_Shared.CEnumerator.Objects.TASK_EVENT_LOG, iEventLogID, 1);
                                    }
                                }
                                iReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                            }
                        }
                    }

                }

                return iReturnValue;
            }
            catch (Exception objException)
            {
                // Any exception, such as a missing input table or a non-numeric EVENT_LOG_ID in
                // Convert.ToInt32, is reported as message 1 carrying the exception text. The
                // method then returns whatever iReturnValue held.
                asMessageParams = new List<string>();
                asMessageParams.Add(objException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 1, asMessageParams, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the try block.
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oTools = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Returns Success only when every check passes. The row tables are guarded with Contains
        /// here, so a missing table counts as empty. A failed row check sets isinputValidated to
        /// false and the loops keep going, so one call can add several messages.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateManageTaskEventLog(DataSet oDsInput)
        {

            Wrench_Utilities.CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default(CDBManager);
            CTools oTools = new CTools(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode iReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            CWorkflow oWorkflow = default(CWorkflow);
            List<string> asMessageParams = default(List<string>);
            DataSet oDsParms = default(DataSet);
            int iUserId = -1;
            bool isinputValidated = true;
            DataSet oDsProject = default(DataSet);
            List<string> asColValues = default(List<string>);
            string sSql = string.Empty;
            DataSet oDsProjectDetails = default(DataSet);
            DateTime dtPlannedStartDate = new DateTime();

            try
            {
                oDiagnostic.WrenchDiagnosis();
                oDBManager = new CDBManager(ref moBaton);
                oWorkflow = new CWorkflow(ref moBaton);

                // Reads INPUT_MAIN without a Contains check, relying on callers such as
                // ManageTaskEventLog that check for it first.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 2, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                // A rejected result returns at once, and no message is added here.
                if (ValidateDataManageTaskEventLog(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out int iTaskID);

                oDsProject = new DataSet();
                // Access is refused only when the user is neither an active workflow user on the
                // task nor holds Manager_View access through CSecurity; either one is enough.
                // Because && short-circuits, the security check runs only when IsActiveUser
                // returns false, and no message is added on refusal.
                if (oWorkflow.IsActiveUser(iTaskID, Wrench_Shared.CEnumerator.Objects.TASK, moBaton.msLoginName, ref oDsProject, false) == false  && new CSecurity(ref moBaton).CheckSecurity<Wrench_Shared.CEnumerator.Task.Security>(Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, Wrench_Shared.CEnumerator.Task.Security.Manager_View, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Accessible)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                asColValues = new List<string>();
                asColValues.Add(iTaskID.ToString());

                // Template 5 with the task id is narrowed to ORDER_ID and START_DATE; only
                // START_DATE of the first row is used below.
                sSql = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS, 5, asColValues), "ORDER_ID,START_DATE");
                oDsProjectDetails = oDBManager.GetData(sSql,false);

                // A null result, or one without tables, ends with message 26 of the
                // PROJECT_PORTFOLIO module; an empty table is allowed.
                if (oDsProjectDetails == null || oDsProjectDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_PORTFOLIO, 26, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                // dtPlannedStartDate keeps DateTime.MinValue when there is no row, the date is
                // empty or it does not parse. In that case no CREATED_ON can fall before it, so
                // the before-start checks never fire.
                if (oDsProjectDetails.Tables[0].Rows.Count > 0)
                {
                    if (oDsProjectDetails.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                    {
                        DateTime.TryParse(oDsProjectDetails.Tables[0].Rows[0]["START_DATE"].ToString(), out dtPlannedStartDate);
                    }
                }

                if (oDsInput != null && oDsInput.Tables.Contains("INPUT_EVENT_LOG_REMOVE") && oDsInput.Tables["INPUT_EVENT_LOG_REMOVE"].Rows.Count > 0)
                {   
                    for (int i = 0; i < oDsInput.Tables["INPUT_EVENT_LOG_REMOVE"].Rows.Count; i++)
                    {
                        iUserId = -1;
                        oDsParms = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_EVENT_LOG_REMOVE"].Rows[i]["EVENT_LOG_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
                        oDBManager.GetFieldValue<int>("WBS_TASK_EVENT_LOG", "USER_ID", ref iUserId, oDsParms);

                        // Only the author may remove an entry: the stored USER_ID must equal the
                        // current user. iUserId is reset to -1 per row, so a lookup that leaves it
                        // unchanged also fails this test with message 460.
                        if (moBaton.iUserId != iUserId)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 460, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                            isinputValidated = false;
                        }
                    }
                }

                if (oDsInput != null && oDsInput.Tables.Contains("INPUT_EVENT_LOG_UPDATE") && oDsInput.Tables["INPUT_EVENT_LOG_UPDATE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_EVENT_LOG_UPDATE"].Rows.Count; i++)
                    {
                        // An empty CREATED_ON skips both date checks, matching the caller's
                        // fallback to the current time. A non-empty value that Convert.ToDateTime
                        // cannot parse throws and ends in the catch block.
                        if (oDsInput.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["CREATED_ON"].ToString().Length > 0)
                        {
                            // CREATED_ON may not lie after the current time (message 461) nor
                            // before the project's planned start (message 608). The two tests run
                            // independently, so one row can add both messages.
                            if (Convert.ToDateTime(oDsInput.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["CREATED_ON"].ToString()) > Convert.ToDateTime(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DateTimeFormat_Default)))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 461, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                                isinputValidated = false;
                            }

                            if (Convert.ToDateTime(oDsInput.Tables["INPUT_EVENT_LOG_UPDATE"].Rows[i]["CREATED_ON"].ToString()) < dtPlannedStartDate)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 608, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                                isinputValidated = false;
                            }
                        }
                    }
                }

                // Added rows get the same two date checks as updated rows, plus a check that a
                // named source entry exists.
                if (oDsInput != null && oDsInput.Tables.Contains("INPUT_EVENT_LOG_ADD") && oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows.Count; i++)
                    {
                        if (oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows[i]["CREATED_ON"].ToString().Length > 0)
                        {
                            if (Convert.ToDateTime(oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows[i]["CREATED_ON"].ToString()) > Convert.ToDateTime(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Second, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DateTimeFormat_Default)))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 461, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                                isinputValidated = false;
                            }

                            if (Convert.ToDateTime(oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows[i]["CREATED_ON"].ToString()) < dtPlannedStartDate)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 608, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                                isinputValidated = false;
                            }
                        }

                        // A whitespace-only SOURCE_EVENT_LOG_ID is treated as absent here.
                        if (oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows[i]["SOURCE_EVENT_LOG_ID"].ToString().Trim().Length > 0)
                        {
                            oDsParms = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParms, "EVENT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_EVENT_LOG_ADD"].Rows[i]["SOURCE_EVENT_LOG_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);

                            // The source id must match at least one WBS_TASK_EVENT_LOG row by
                            // EVENT_LOG_ID; a count of zero or less adds message 462.
                            if (oDBManager.GetRowCount("WBS_TASK_EVENT_LOG", "EVENT_LOG_ID", oDsParms) <= 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 462, (List<string>)null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                                isinputValidated = false;
                            }
                        }
                    }

                }

                // iReturnValue becomes Success only here, so an exception anywhere above leaves it
                // as Failure once the catch block has added message 1.
                if (isinputValidated)
                {
                    iReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
                
                return iReturnValue;
            }
            catch (Exception objException)
            {
                asMessageParams = new List<string>();
                asMessageParams.Add(objException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS, 1, asMessageParams, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                asMessageParams = null;
            }
            return iReturnValue;
        }
    }
}
