/*
 * Deletes a time log after checking its input, the caller's rights and the log's state, and also
 * reads deleted logs, logs awaiting approval and a user's time sheet rows. DeleteTimeSheet calls
 * ValidateDeleteTimeSheet, which first calls ValidateDataDeleteTimeSheet and then checks approver
 * rights, ownership and status. Only after those checks does it queue the delete SQL, run it in
 * one transaction and, for an approved log, update the linked task's actual duration through
 * ManageTask. The query methods build SQL from templates plus values read from configuration, add
 * caller filter text and sort newest first. All of them report problems by adding messages to the
 * shared moBaton, which also carries the login name and user id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region "Validations"

        /// <summary>
        /// Checks the shape of the delete input and returns Success only when INPUT_MAIN passes the
        /// table validation; any other outcome, including an exception, leaves the default Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDeleteTimeSheet(DataSet oDsInput)
        {
            // Diagnostics are started at the top of the try and ended in the finally, so every
            // exit path closes the trace, including early returns and exceptions.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            //default the return value to failure
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Failure;

            //Local variables
            string ssFieldList = string.Empty;
            string ssColumnList = string.Empty;
            string ssMandatoryList = string.Empty;
            List<CMessage> oMessageList = null;
            List<string> osStringArray = null;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Checking if the respective data tables and data columns are belonging to the given dataset
                if ((oDsInput != null) && (oDsInput.Tables.Count == 1))
                {
                    // Reached only when the dataset holds exactly one table; with no table or with
                    // two or more, the method returns Failure without adding a message of its own.
                    oMessageList = new List<CMessage>();
                    CTools oTools = new CTools(ref moBaton);

                    //For delete time sheet the INPUT_MAIN primary keys collection and Data type settings
                    ssFieldList = "INPUT_MAIN";
                    // PROCESS_ID and TL_ID are both the checked columns and the mandatory ones, so
                    // a row missing either value fails validation.
                    ssColumnList = "PROCESS_ID,TL_ID";

                    //For the fields PROCESS_ID and TL_ID are mandatory
                    ssMandatoryList = "PROCESS_ID,TL_ID";

                    // ValidateInputDataTable collects its findings in oMessageList rather than on
                    // the baton; the finally block moves them to moBaton.Messages.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref oMessageList, ref oDsInput, ssFieldList, ssColumnList, ssMandatoryList))
                    {
                        //From the above checking if all reuired input datatables and columns are belonging
                        //then data is in valid format 
                        eReturnValue = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception exArgument)
            {
                // Any exception is reported as TimeSheet message 1 with the exception text as its
                // only argument, and the method still returns Failure.
                osStringArray = new List<string>();
                osStringArray.Add(exArgument.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 1, osStringArray), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs after both success and failure, so validation messages reach the baton even
                // when an exception interrupted the method.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnose = null;
                oMessageList = null;
                ssColumnList = null;
                osStringArray = null;
            }
            return eReturnValue;
        }

        /// <summary>
        /// Decides whether the caller may delete the time log named by TL_ID in the first
        /// INPUT_MAIN row. Approvers may delete any existing log; other users must own the log and
        /// it must be Deleted, Rejected or Submitted. Returns Success only when every check passes.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDeleteTimeSheet(DataSet oDsInput)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            //default the return value to failure
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Failure;

            //Local variables
            DataSet oDsResult = null;
            int iTimeSheetId = -1;
            int iStatus = -1;
            string sSQL = string.Empty;
            List<string> osStringArray = null;
            List<string> osParameterList = null;
            string sFieldList = string.Empty;
            bool bAllowDelete = true;
            bool bHasAccess = false;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //input checks: check for null
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    //missing input parameter, exception and return
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 2, null));
                }

                //validate input
                if (ValidateDataDeleteTimeSheet(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // The structural check has already added its own messages, so this path adds
                    // nothing further.
                    return CEnumerator.ReturnCode.Failure;
                }

                // An approver has the ManageTimeSheetApprover right; holding it skips both the
                // ownership and the status check further down.
                CSecurity oSecurity = new CSecurity(ref moBaton);
                if (oSecurity.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.TimeSheet, (int)CEnumerator.Objects.TimeSheet, CEnumerator.TimeSheet.Security.ManageTimeSheetApprover, moBaton.msLoginName) == CEnumerator.SecurityAccess.Allow)
                {
                    bHasAccess = true;
                }
                else
                {
                    // On a denied check the most recent baton message is dropped, so lacking the
                    // approver right is not reported as an error by itself.
                    moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                //parse the input values
                oDsResult = new DataSet();
                sSQL = string.Empty;
                osParameterList = new List<string>();
                // int.TryParse sets iTimeSheetId to 0 when TL_ID is not a number, so the lookup
                // runs with 0 and, if no row matches, ends with InvalidTimeLog.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTimeSheetId);
                osParameterList.Add(iTimeSheetId.ToString());
                sFieldList = "STATUS,LOGIN_NAME";
                // FilterFields cuts the time log query down to STATUS and LOGIN_NAME, the only two
                // columns the checks below read.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.GetTimeLogDetails, osParameterList), sFieldList);
                oDsResult = oDBManager.GetData(sSQL);
                // A missing time log is a failure for everyone, approvers included.
                if (oDsResult == null || oDsResult.Tables.Count < 1 || oDsResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.Messages.InvalidTimeLog), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return CEnumerator.ReturnCode.Failure;
                }
                if (bHasAccess == false)
                {
                    // The stored login is trimmed and both sides are upper-cased, so " jsmith" and
                    // "JSMITH" count as the same owner.
                    if (oDsResult.Tables[0].Rows[0]["LOGIN_NAME"].ToString().Trim().ToUpper() != moBaton.msLoginName.ToUpper())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.Messages.InvalidOperationNotApproverForTL), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        bAllowDelete = false;
                    }
                    // A STATUS that does not parse leaves iStatus at 0, which is then handled by
                    // the default branch.
                    int.TryParse(oDsResult.Tables[0].Rows[0]["STATUS"].ToString().Trim(), out iStatus);
                    // Deleted and Rejected pass without a message; in the default branch only
                    // Submitted also passes. For example, an approved log deleted by its own
                    // non-approver owner fails with InvalidTimeLogStatus.
                    switch (iStatus)
                    {
                        case (int)CEnumerator.TimeSheet.Status.Deleted:
                            break;
                        case (int)CEnumerator.TimeSheet.Status.Rejected:
                            break;
                        default:
                            // Both the ownership and status checks can fail at once, adding two
                            // messages; either one is enough to clear bAllowDelete.
                            if (iStatus != (int)CEnumerator.TimeSheet.Status.Submitted)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.Messages.InvalidTimeLogStatus), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                bAllowDelete = false;
                            }
                            break;
                    }

                }
                if (bAllowDelete)
                {
                    eReturnValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exArgument)
            {
                osStringArray = new List<string>();
                osStringArray.Add(exArgument.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 1, osStringArray), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                osParameterList = null;
                osStringArray = null;
                oDsResult = null;
            }
            return eReturnValue;
        }
        #endregion

        #region "Functionality"

        /// <summary>
        /// Deletes one time log and its transactions inside a database transaction and, when the
        /// log was approved, sets the linked task's actual duration from the remaining actual data.
        /// Returns Success only if validation, the SQL batch, any task update and the commit all
        /// succeed.
        /// </summary>
        public CEnumerator.ReturnCode DeleteTimeSheet(DataSet oDsInput)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            // set local variables to default
            CDBManager oDBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Failure;

            // local variables
            // used to specify errors but doesn't affect the return value
            List<string> osStringArray = null;
            List<string> osParameterList = null;
            List<string> osSQLList = null;
            int iTimeSheetId = -1;
            int iTaskId = -1;
            decimal dHours = 0;
            // oWorkCrap supplies the ManageTask input schema and performs the task update for
            // approved logs.
            CWorkBreakdownStructure oWorkCrap = new CWorkBreakdownStructure(ref moBaton);
            DataRow oDataRow = null;
            DataSet oDsResult = null;
            DataSet oDsInputManageTask = null;
            // ProcessContinue means no transaction is open; the value becomes Success only after
            // Begin succeeds, and the finally block commits or rolls back only in that state.
            CEnumerator.ReturnCode eDBTransaction = CEnumerator.ReturnCode.ProcessContinue;
            int iStatus = -1;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                //input checks: check for null
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    //missing input parameter, exception and return
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 2, null));
                }

                //Call the ValidateDeleteTimeSheet to check the input and whether the time log may be deleted
                if (ValidateDeleteTimeSheet(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // if failed
                    // return failure
                    return eReturnValue;
                }

                // Statements collect here and run together in one ExecuteSQL call once the
                // transaction has begun.
                osSQLList = new List<string>();
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTimeSheetId);

                // The delete statement receives the log id, the current user id and today's date
                // at day accuracy, in that order.
                osParameterList = new List<string>();
                osParameterList.Add(iTimeSheetId.ToString());
                osParameterList.Add(moBaton.iUserId.ToString());
                osParameterList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Day, false));

                osSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.DeleteTimeSheet, osParameterList));

                osParameterList = new List<string>();
                oDsResult = new DataSet();

                osParameterList.Add(iTimeSheetId.ToString());
                // get the task details
                oDsResult = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.GetTimeLogTaskDetails, osParameterList));
                // Task id and status are read before any delete statement runs, so they reflect
                // the log as it was; when no row is found, iTaskId and iStatus stay at -1 and the
                // task update is skipped.
                if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsResult.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                    int.TryParse(oDsResult.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                }

                osParameterList = new List<string>();
                oDsResult = new DataSet();
                // Only approved logs need the actual data, so the lookup by log id and task id is
                // skipped otherwise and oDsResult stays an empty DataSet.
                if (iStatus == (int)CEnumerator.TimeSheet.Status.IsApproved)
                {
                    osParameterList.Add(iTimeSheetId.ToString());
                    osParameterList.Add(iTaskId.ToString());
                    oDsResult = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.GetActualCPSForTimeLogId, osParameterList));
                }
                // The transactions delete is queued after the time sheet delete, so the two run in
                // that order within the same batch.
                osParameterList = new List<string>();
                osParameterList.Add(iTimeSheetId.ToString());
                // add the delete statement
                osSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.DeleteTimesheetTransactions, osParameterList));

                // begin transaction
                eDBTransaction = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // Leaving here with Failure is safe because eDBTransaction is not Success, so the
                // finally block attempts neither commit nor rollback.
                if (eDBTransaction == CEnumerator.ReturnCode.Failure)
                {
                    // if failed, return a failure
                    return CEnumerator.ReturnCode.Failure;
                }

                //execute the array of sqls
                if (oDBManager.ExecuteSQL(osSQLList) != CEnumerator.ReturnCode.Success)
                {
                    //as there are sqls to be exceuted, no need to check for their status in the if condition
                    //if fails to execute return the failure
                    return eReturnValue;
                }

                // only if the time log is approved then only perform the update
                // to the task
                if (iStatus == (int)CEnumerator.TimeSheet.Status.IsApproved)
                {

                    // A failed batch returns Failure before this point, and the finally block then
                    // rolls back both statements.
                    oDsInputManageTask = new DataSet();
                    // The Update schema supplies INPUT_MAIN and INPUT_TASK_DETAILS;
                    // SKIP_EDIT_SECURITY is added to INPUT_MAIN so that ManageTask can be told to
                    // skip its edit security check.
                    oWorkCrap.GetInputSchemaManageTask(CEnumerator.Task.Operations.Update, ref oDsInputManageTask);

                    // for managetask we need to set to skip edit security check
                    oDsInputManageTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));

                    // if the task id is not found don't set it and only make the entry in the 
                    // manage timesheet activitylog
                    if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                    {
                        // TASK_ID from the actual data replaces the one read earlier, and DURATION
                        // becomes the new actual duration; a non-numeric DURATION parses as 0.
                        int.TryParse(oDsResult.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                        decimal.TryParse(oDsResult.Tables[0].Rows[0]["DURATION"].ToString(), out dHours);
                    }
                    else
                    {
                        // Without actual data the duration is 0; the task id read earlier is kept,
                        // so the task is still updated and its actual duration set to 0.
                        dHours = 0;
                    }

                    // set the task only if we have a task id
                    if (iTaskId > 0)
                    {
                        // set only the task id and the actual duration in the input sheets
                        oDataRow = oDsInputManageTask.Tables["INPUT_MAIN"].NewRow();
                        // Both input rows use PROCESS_ID 1, the same value in INPUT_MAIN and
                        // INPUT_TASK_DETAILS.
                        oDataRow["PROCESS_ID"] = 1;
                        oDataRow["TASK_ID"] = iTaskId;
                        // The enum value ExecuteType.Execute is stored as the integer flag
                        // requesting the skip.
                        oDataRow["SKIP_EDIT_SECURITY"] = (int)CEnumerator.ExecuteType.Execute;
                        oDsInputManageTask.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                        // Only ACTUAL_DURATION is set in the detail row; other task fields are
                        // left as DBNull.
                        oDataRow = oDsInputManageTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                        oDataRow["PROCESS_ID"] = 1;
                        oDataRow["ACTUAL_DURATION"] = dHours;

                        oDsInputManageTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDataRow);
                    }

                    // now call manage task
                    if (oDsInputManageTask != null && oDsInputManageTask.Tables.Count > 0 && oDsInputManageTask.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {
                        // ManageTask runs only when an INPUT_MAIN row was added, which means only
                        // when iTaskId > 0; otherwise the delete commits with no task change.
                        eReturnValue = oWorkCrap.ManageTask(ref oDsInputManageTask, CEnumerator.Task.Operations.Update);
                        if (eReturnValue != CEnumerator.ReturnCode.Success)
                        {
                            // A failed task update adds a WorkBreakdownStructure message and
                            // returns the non-Success code, so the finally block rolls back the
                            // deletes too.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.Task.Messages.UpdateTask_NotAvailable, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnValue;
                        }
                    }

                }
                // Success is set only after every step above has passed; this value is what makes
                // the finally block commit.
                eReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exArgument)
            {
                osStringArray = new List<string>();
                osStringArray.Add(exArgument.Message);
                // After an exception eReturnValue is still Failure, so an open transaction is
                // rolled back.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 1, osStringArray), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The commit or rollback happens here so that every exit, including early returns
                // and exceptions, closes a transaction that was begun.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // check if we need to commit or roll back
                if (eReturnValue == CEnumerator.ReturnCode.Success)
                {
                    // do we have an transaction going on ?
                    if (eDBTransaction == CEnumerator.ReturnCode.Success)
                    {
                        // if successful commit
                        eDBTransaction = CEnumerator.ReturnCode.ProcessContinue;

                        // we need to commit the transaction
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            // log it
                            oTools.TransactionErrorLogger("Method Name : delete TimeSheet" + '\t' + " Transaction Commit Failed", null);
                            // return failure (only if nothing else is success)
                            eReturnValue = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    // A rollback failure is logged and forces Failure; the early returns in the
                    // try have already fixed their return value, while the normal path returns
                    // eReturnValue after this block.
                    if (eDBTransaction == CEnumerator.ReturnCode.Success)
                    {
                        // or else roll back
                        eDBTransaction = CEnumerator.ReturnCode.ProcessContinue;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.Success)
                        {
                            // log it
                            oTools.TransactionErrorLogger("Method Name : delete TimeSheet" + '\t' + " Transaction Rollback Failed", null);

                            // return failure (only if nothing else is success)
                            eReturnValue = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                // Clearing the references has no effect on the returned code.
                oDiagnose = null;
                oDBManager = null;
                osParameterList = null;
                osStringArray = null;
                osSQLList = null;
                oTools = null;
                oDsResult = null;
                oDsInputManageTask = null;
                oWorkCrap = null;
                oDataRow = null;
            }
            return eReturnValue;
        }

        /// <summary>
        /// Fills oDsTimeSheetDetails with deleted time logs, optionally narrowed by a filter built
        /// from oDsFilterCondition. Returns Success whenever no exception occurs, whatever GetData
        /// returns.
        /// </summary>
        public CEnumerator.ReturnCode GetDeletedTimeLogs(ref DataSet oDsTimeSheetDetails, DataSet oDsFilterCondition)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;

            //default the return value to failure
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Failure;
            //Local variables
            List<string> osStringArray = null;
            List<string> osParameters = null;
            List<SQL> oSqlList = null;
            string szFilterCondition = string.Empty;
            string sSQL = string.Empty;
            CUtility oUtility = null;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                //Making the search condition from the filter condition(if any exists)
                if (oDsFilterCondition != null && oDsFilterCondition.Tables.Count > 0 && oDsFilterCondition.Tables[0].Rows.Count > 0)
                {
                    // A filter is built only when the first table has at least one row; otherwise
                    // the query runs unfiltered.
                    szFilterCondition = oUtility.MakeFilterCondition(oDsFilterCondition);
                }
                else
                {
                    szFilterCondition = string.Empty;
                }
                // A condition not already starting with "and" (ignoring case and leading spaces)
                // is wrapped, so "STATUS = 3" becomes " AND ( STATUS = 3 ) ".
                if ((szFilterCondition.Length > 0) && (!szFilterCondition.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase)))
                {
                    szFilterCondition = " AND ( " + szFilterCondition + " ) ";
                }
                osParameters = new List<string>();

                // The filter goes into the SQL template as a parameter, and an empty string is
                // passed when there is none.
                osParameters.Add(szFilterCondition);

                //SQL for the deleted time logs with the search condition
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.GetDeletedTimelogs, osParameters);

                //Binding the query and the search condition in the list of SQL
                oSqlList = new List<SQL>();
                // The filter is also attached as FilterCriteria, but only when it is non-empty;
                // GetData(oSqlList) then replaces the caller's dataset through the ref parameter.
                if (szFilterCondition.Length > 0)
                {
                    oSqlList.Add(new SQL { Query = sSQL, FilterCriteria = szFilterCondition });
                }
                else
                {
                    oSqlList.Add(new SQL { Query = sSQL });
                }


                //fill the output value with the deleted time log details
                oDsTimeSheetDetails = oDBManager.GetData(oSqlList);

                //Successful completion of the function
                eReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exArgument)
            {
                //Handling the Exception in arguments
                osStringArray = new List<string>();
                osStringArray.Add(exArgument.Message);
                // After an exception the ref dataset keeps whatever value the caller passed in.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 1, osStringArray), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                oDBManager = null;
                // Assigning null here clears only the local parameter, not the caller's dataset.
                oDsFilterCondition = null;
                osStringArray = null;
                osParameters = null;
                oSqlList = null;
                //Setting the condition values to default
                oUtility = null;
            }
            return eReturnValue;
        }

        /// <summary>
        /// Returns the time logs that sApproverName can approve, as a DataSet sorted newest first.
        /// The query is assembled from configuration: calendar id, discipline-based approval flag,
        /// extra view fields and the WBS name style. On any exception the message is added to the
        /// baton and an empty DataSet is returned.
        /// </summary>
        public DataSet GetTimeLogsForApproval(string sApproverName, string sFilterCondition, bool bAllowDirtyReads = false)
        {
            //Initializing the return value
            DataSet oDsResult = new DataSet();

            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            //declaratios
            CDBManager oDbmanager = null;
            List<string> osStringArray = null;
            List<string> osParameterList = null;
            string sSQl = string.Empty;
            string szSqlTask = string.Empty;
            string sDynamic = string.Empty;
            int iCalenderID = -1;
            int iIsDiciplineFlag = 0;
            DataSet oDSResult = null;
            string sWbsQuery = string.Empty;
            int iWbsLevelDisplayStyle = 0;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //initializations
                oDbmanager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                //Validation Section

                //If the id is not passed then throwing the exception with out executing the stored procedure

                if (sApproverName.Length == 0)
                {
                    // An empty approver name is caught below, so the caller receives the empty
                    // DataSet created at the top along with message 2 on the baton.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 2, null));
                }

                // CALENDAR_ID stays -1 when it is not read, and IS_DISCIPLINE_BASED_APPROVER stays
                // 0.
                oDbmanager.GetFieldValue<int>("SYS_CONFIG", "CALENDAR_ID", ref iCalenderID);

                //getting the string for whether or not discipline values are considered.

                oDbmanager.GetFieldValue<int>("CONFIG_TIMESHEET", "IS_DISCIPLINE_BASED_APPROVER", ref iIsDiciplineFlag);


                //Getting the dynamic fields based on setting
                oDSResult = null;

                oDSResult = new DataSet();
                osParameterList = new List<string>();
                // The config lookup key is the numeric value of DynamicViewFields, appended to ""
                // to make a string.
                osParameterList.Add((int)CEnumerator.TimeSheet.ConfigTimesheetParameter.DynamicViewFields + "");
                szSqlTask = CSQLManager.GetSQL(CEnumerator.Modules.Settings, (int)CEnumerator.Settings.SQL.LookupConfigFields, osParameterList);

                // bAllowDirtyReads is passed to this lookup and to the main query, but not to the
                // GetFieldValue reads.
                oDSResult = oDbmanager.GetData(szSqlTask, bAllowDirtyReads);

                if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0)
                {
                    if (oDSResult.Tables[0].Rows[0]["FIELDS_LIST"].ToString().Length > 0)
                    {
                        // The leading " , " lets the configured FIELDS_LIST follow the template's
                        // existing select columns; with no list, sDynamic stays empty.
                        sDynamic += " , " + oDSResult.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                    }
                }

                oDbmanager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsLevelDisplayStyle);

                osParameterList = new List<string>();
                // "WBS_DETAILS." is passed as the table prefix for the WBS name SQL fragment.
                osParameterList.Add("WBS_DETAILS.");

                // Two styles choose their own fragment, and any other value, including an unread
                // 0, falls back to the HM ascending fragment.
                switch (iWbsLevelDisplayStyle)
                {
                    case (int)CEnumerator.WorkBreakdownStructure.WbsLevelDisplayStyle.WBS_Name_HM_Ascending:
                        sWbsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.SQL.WBSName_HM_Ascending, osParameterList);
                        break;
                    case (int)CEnumerator.WorkBreakdownStructure.WbsLevelDisplayStyle.WBS_Name_Ascending:
                        sWbsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.SQL.WBSName_Ascending, osParameterList);
                        break;
                    default:
                        sWbsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.SQL.WBSName_HM_Ascending, osParameterList);
                        break;
                }

                // The DataSet is reset here, so if an exception is thrown later, an empty DataSet
                // is returned rather than stale data.
                oDsResult = new DataSet();
                //Main condition section
                sSQl = string.Empty;
                osParameterList = new List<string>();

                // The values are added in a fixed order (approver, calendar, extra fields, filter,
                // discipline flag, WBS fragment), and GetSQL receives them as one list, so that
                // order must be kept.
                osParameterList.Add(sApproverName.ToString());
                osParameterList.Add(iCalenderID.ToString());
                osParameterList.Add(sDynamic);
                // A non-blank filter missing a leading AND gets one, so "TL_DATE > x" becomes "AND
                // TL_DATE > x"; a blank filter is left unchanged.
                if (sFilterCondition.Trim().Length > 0)
                {
                    if (!sFilterCondition.Trim().ToUpper().StartsWith("AND"))
                    {
                        sFilterCondition = "AND " + sFilterCondition;
                    }
                }

                if (sFilterCondition.Length > 0)
                {
                    // Every single quote in the filter is replaced by the marker text, so the
                    // parameter reaches GetSQL without any literal quote characters.
                    sFilterCondition = sFilterCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                   
                    // Each "[" becomes "[[]", for example "A[1" becomes "A[[]1"; in a T-SQL LIKE
                    // pattern "[[]" matches a literal bracket.
                    sFilterCondition = sFilterCondition.Replace("[", "[[]");
                }

                osParameterList.Add(sFilterCondition.ToString());
                osParameterList.Add(iIsDiciplineFlag.ToString());
                // The WBS fragment gets the same quote replacement as the filter before it is
                // passed in.
                osParameterList.Add(sWbsQuery.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                // The ORDER BY that follows sorts by date and then by TL_ID descending, so logs on
                // the same day appear newest id first.
                sSQl = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.GetTimeLogsForApproval, osParameterList);

                //sort by the latest date and time log
                sSQl = sSQl + " ORDER BY TL_DATE DESC,TL_ID DESC ";

                //Getting the table for the given id

                oDsResult = oDbmanager.GetData(sSQl, bAllowDirtyReads);

            }


            catch (Exception exArgument)
            {
                //Handling the Exception in arguments

                osStringArray = new List<string>();
                osStringArray.Add(exArgument.Message);
                // Exceptions are reported as message 1 with the exception text, and the method
                // still returns a DataSet rather than null.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 1, osStringArray), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                //Diagnos
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                //setting to default

                oDiagnose = null;
                oDbmanager = null;
                osStringArray = null;
                osParameterList = null;
                sSQl = null;
                oDSResult = null;
                oDbmanager = null;
            }

            // On success this is GetData's result, which is not checked for null.
            return oDsResult;

        }

        /// <summary>
        /// Returns a login's time sheet rows, newest first, optionally limited to the top iRowCount
        /// rows, filtered by sFilterCondition and reduced to the distinct columns in sFieldlist.
        /// The query also receives whether the current user is an approver. There is no catch
        /// block, so exceptions reach the caller after diagnostics end.
        /// </summary>
        public DataSet GetTimeSheetDetails(string sLoginName, int iRowCount, string sFilterCondition, string sFieldlist = "")
        {
            //Initializing the return value
            DataSet oDsResult = new DataSet();

            CDiagnostics oDiagose = new CDiagnostics(ref moBaton);

            //declaratios
            CDBManager oDbmanager = null;
            List<string> osParameterList = null;
            string sSQl = string.Empty;
            string szSqlTask = string.Empty;
            string sDynamic = string.Empty;
            int iIsApprover = -1;
            int iCalenderID = -1;
            DataSet oDSResult = null;
            string sWbsQuery = string.Empty;
            int iWbsLevelDisplayStyle = 0;
            int iMessage_Count = 0;
            int iMessage_Count_After = 0;

            try
            {
                oDiagose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //initializations
                oDbmanager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                //param check

                //If the loginname is not passed then throwing the exception with out executing the stored procedure

                if (sLoginName.Trim().Trim().Length == 0)
                {
                    // This exception is not caught here; it propagates to the caller after the
                    // finally block runs.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 2, null));
                }
                // CALENDAR_ID stays -1 if it is not read.
                oDbmanager.GetFieldValue<int>("SYS_CONFIG", "CALENDAR_ID", ref iCalenderID);


                if (moBaton.Messages != null)
                {
                    // The message count taken before the security check marks where any messages
                    // added by the check begin.
                    iMessage_Count = moBaton.Messages.Count;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The approver flag is passed into the query as 1 or 0 rather than used to branch
                // here.
                if (oSecurity.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.TimeSheet, (int)CEnumerator.Objects.TimeSheet, CEnumerator.TimeSheet.Security.ManageTimeSheetApprover, moBaton.msLoginName) == CEnumerator.SecurityAccess.Allow)
                {
                    iIsApprover = 1;
                }
                else
                {
                    //remove the messages added by the security check when the user is not an approver
                    iIsApprover = 0;
                    if (moBaton.Messages != null)
                    {
                        iMessage_Count_After = moBaton.Messages.Count;

                        if (iMessage_Count_After > iMessage_Count)
                        {
                            // Removing from the end keeps the lower indices valid; with 3 messages
                            // before the check and 5 after, indices 4 and then 3 are removed,
                            // leaving the original 3.
                            for (int i = iMessage_Count_After - 1; i >= iMessage_Count; i--)
                            {
                                moBaton.Messages.RemoveAt(i);
                            }
                        }
                    }

                }


                oDSResult = null;
                szSqlTask = string.Empty;

                oDSResult = new DataSet();
                osParameterList = new List<string>();
                // This is the same extra view field lookup as in GetTimeLogsForApproval, but it
                // always reads without the dirty-read option.
                osParameterList.Add((int)CEnumerator.TimeSheet.ConfigTimesheetParameter.DynamicViewFields + "");
                szSqlTask = CSQLManager.GetSQL(CEnumerator.Modules.Settings, (int)CEnumerator.Settings.SQL.LookupConfigFields, osParameterList);

                oDSResult = oDbmanager.GetData(szSqlTask);

                if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0)
                {
                    if (oDSResult.Tables[0].Rows[0]["FIELDS_LIST"].ToString().Length > 0)
                    {
                        sDynamic += " , " + oDSResult.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                    }
                }

                // As in GetTimeLogsForApproval, any unmatched style, including an unread 0, falls
                // back to the HM ascending fragment.
                oDbmanager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsLevelDisplayStyle);

                osParameterList = new List<string>();
                osParameterList.Add("WBS_DETAILS.");

                switch (iWbsLevelDisplayStyle)
                {
                    case (int)CEnumerator.WorkBreakdownStructure.WbsLevelDisplayStyle.WBS_Name_HM_Ascending:
                        sWbsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.SQL.WBSName_HM_Ascending, osParameterList);
                        break;
                    case (int)CEnumerator.WorkBreakdownStructure.WbsLevelDisplayStyle.WBS_Name_Ascending:
                        sWbsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.SQL.WBSName_Ascending, osParameterList);
                        break;
                    default:
                        sWbsQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.SQL.WBSName_HM_Ascending, osParameterList);
                        break;
                }

                oDsResult = new DataSet();
                //Main condition section
                sSQl = string.Empty;
                osParameterList = new List<string>();
                //Condition to check for top count
                if (iRowCount > 0)
                {
                    // With iRowCount 50 the first parameter is "TOP 50"; zero or a negative count
                    // passes an empty string, so all rows are returned.
                    osParameterList.Add("TOP " + iRowCount.ToString());
                }
                else
                {
                    osParameterList.Add("");
                }

                // Parameter order is row limit, login, calendar, approver flag, extra fields and
                // WBS fragment, matching what this template receives.
                osParameterList.Add(sLoginName.ToString());
                osParameterList.Add(iCalenderID.ToString());
                osParameterList.Add(iIsApprover.ToString());
                osParameterList.Add(sDynamic);
                osParameterList.Add(sWbsQuery.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                // Unlike the approval query, the filter is not passed as a template parameter; it
                // is appended to the built SQL below, and its quotes are not replaced.
                sSQl = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.SQL.GetTimeSheetDetails, osParameterList);


                // A blank filter is never prefixed, so nothing is appended for it.
                if (sFilterCondition.Trim().Length > 0)
                {
                    if (!sFilterCondition.Trim().ToUpper().StartsWith("AND"))
                    {
                        sFilterCondition = "AND " + sFilterCondition;
                    }
                }
                if (sFilterCondition.Length > 0)
                {
                   
                    // Each "[" becomes "[[]", so "A[1" becomes "A[[]1", the T-SQL LIKE form for a
                    // literal bracket.
                    sFilterCondition = sFilterCondition.Replace("[", "[[]");
                }

                if (sFilterCondition.Trim().Length > 0)
                {
                    sSQl = sSQl + " " + sFilterCondition;
                }
                // TL_DATE and TL_ID are added when missing because the ORDER BY appended below
                // sorts on both; for example "TASK_NAME" becomes "TASK_NAME,TL_DATE,TL_ID".
                if (sFieldlist.Trim().Length > 0)
                {
                    if (!sFieldlist.Contains("TL_DATE"))
                    {
                        sFieldlist = sFieldlist + ",TL_DATE";
                    }
                    if (!sFieldlist.Contains("TL_ID"))
                    {
                        sFieldlist = sFieldlist + ",TL_ID";
                    }
                    // FilterFields reduces the select list to these columns and MakeDistinct is
                    // applied to the result, so duplicate rows over the chosen columns are merged.
                    sSQl = CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQl, sFieldlist), 0, "");
                }
                //sort by the latest date and time log
                sSQl = sSQl + " ORDER BY TL_DATE DESC,TL_ID DESC ";
                //Getting the table for the given id
                oDsResult = oDbmanager.GetData(sSQl, true);
            }
            finally
            {
                //Diagnos
                oDiagose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                //setting to default
                oDiagose = null;
                oDbmanager = null;
                oDSResult = null;
                osParameterList = null;
            }
            // GetData is called with true as its second argument, the same argument that
            // GetTimeLogsForApproval fills from bAllowDirtyReads.
            return oDsResult;
        }

        #endregion
    }
}
