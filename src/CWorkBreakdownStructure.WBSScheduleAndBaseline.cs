/*
 * Schedules every task of a work breakdown structure, optionally starts the workflow of each task
 * left in planned status, then marks the tasks baselined and the WBS approved, all in one database
 * transaction. The method validates the request, opens the transaction, reads the WBS order id and
 * the task rows, then for each row calls ScheduleTask and, when asked, builds a RUN_ASSIGN
 * workflow request from the task's resources. After the loop it updates the summary tasks, runs
 * the two baseline updates and commits, and only then touches last access, sends mail and logs. A
 * scheduling failure stops the run and rolls back, while workflow failures become WARNING rows in
 * the process-details table and the run goes on. Helpers share moBaton, so the newest message they
 * add is what gets copied into each process-details row.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Wrench_Objects = Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Radar;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Schedules the tasks of a WBS, optionally starts their workflows, and baselines the WBS
        /// </summary>
        /// <param name="iWBSId">WBS to schedule</param>
        /// <param name="bStartWorkflow">Start the workflow of each planned task</param>
        /// <param name="oDtScheduleProcessDetails">Receives the per-task processing details</param>
        /// <returns>SUCCESS, WARNING or INVALID_PARAMETER</returns>
        public CEnumerator.ReturnCode WBSScheduleAndBaseline(int iWBSId, bool bStartWorkflow, ref DataTable oDtScheduleProcessDetails)
        {
            // The diagnostics, database and tool helpers all receive moBaton by reference, so
            // messages they add collect in the same moBaton.Messages list that this method reads
            // back through its last index.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);              //-- Used for Diagnosis        
            CDBManager oDB = new CDBManager(ref moBaton);                         //-- Used for DB Operations
            CTools oTools = new CTools(ref moBaton);                         //-- Used for common functions

            CWorkflow oWorkflow;

            // Starts as INVALID_PARAMETER so that every early return before a result is set
            // reports failure, and the finally block treats that value as a reason to roll back.
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
            // NO_RETURN_CODE marks that this method holds no open transaction; it takes Begin's
            // result and is reset right before each commit or rollback so either runs at most
            // once.
            CEnumerator.ReturnCode iDBTransaction = CEnumerator.ReturnCode.NO_RETURN_CODE;

            CEnumerator.Task.Status lTaskStatus = CEnumerator.Task.Status.PLANNED;

            DataSet odInputDataSet = null;
            DataSet odSQLParm = null;
            DataSet odListParm = null;
            DataSet odInputDataSet1 = null;
            DataSet odWorkflowParm = null;

            DataRow odSetParm = null;

            DateTime odPlanStartDate = DateTime.MinValue;
            DateTime odPlanEndDate = DateTime.MinValue;

            List<string> oSQLFieldValue = null;
            List<string> oCaption = null;

            string psSQL = string.Empty;
            string psSetStatement = string.Empty;

            bool bIsScheduleSucceded = true;

            int lTaskID = -1;
            int lWfTempId = -1;
            int _lWBSOrderId = -1;
            int lWBSOrderId = -1;
            int lSystemId = -1;
            int lAreaCodeId = -1;

            List<Wrench_Objects.ShortMessage.ShortMessage> oObjectShortMsgList = new List<Wrench_Objects.ShortMessage.ShortMessage>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCEDURE_ENTRY);
                // Ids below 1, such as 0 or -5, are rejected before any helper or transaction is
                // created.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, (int)CEnumerator.WBSMessages.INVALID_WBS, null, (int)CEnumerator.MessageType.VALIDATION_MSG), "", -1, -1, "", (int)CEnumerator.Lock.Column.NONE);
                    return iReturnValue;
                }
                #region Objects
                oWorkflow = new CWorkflow(ref moBaton);
                #endregion


                if (ValidateWBSScheduleAndBaseline(iWBSId, bStartWorkflow, ref oDtScheduleProcessDetails) != CEnumerator.ReturnCode.SUCCESS)
                {
                    iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                    return iReturnValue;
                }
                // Commit and rollback later run only when this Begin returned SUCCESS; any other
                // result apart from INVALID_PARAMETER lets the method go on without ending a
                // transaction itself.
                iDBTransaction = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin_Transaction);
                if (iDBTransaction == CEnumerator.ReturnCode.INVALID_PARAMETER)
                {
                    return CEnumerator.ReturnCode.INVALID_PARAMETER;
                }
                // Builds a WBS_ID equals iWBSId filter so GetFieldValue can read ORDER_ID from
                // WBS_HEADER into _lWBSOrderId, which the mail step needs; a failed read returns
                // with the starting INVALID_PARAMETER.
                CSQLManager.MakeParm(ref odListParm, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                if (oDB.GetFieldValue("WBS_HEADER", "ORDER_ID", ref _lWBSOrderId, odListParm) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, (int)CEnumerator.WBSMessages.INVALID_WBS_NO, null, (int)CEnumerator.MessageType.VALIDATION_MSG), "", -1, -1, "", (int)CEnumerator.Lock.Column.NONE);
                    return iReturnValue;
                }
                oCaption = new List<string>();
                oCaption.Add(iWBSId.ToString());
                oCaption.Add(0.ToString());
                oCaption.Add("0");
                // The task query gets the WBS id followed by two zero captions, and FilterFields
                // keeps only the listed columns, which include every column the loop reads.
                psSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WBSSQLs.GET_WF_TASK_WBS_DATA, oCaption), "PROCESS_ID,TASK_ID,TASK_NAME, FORECAST_START_DATE, FORECAST_FINISH_DATE, BASELINE_START_DATE, BASELINE_FINISH_DATE, PLAN_START_DATE, PLAN_FINISH_DATE, SYSTEM_ID,AREACODE_ID, WF_TEAM_ID");
                odInputDataSet = oDB.GetData(psSQL,false);
                // Only a missing data set or table is refused; a table with zero rows skips the
                // loop, and the WBS is still baselined and approved.
                if (odInputDataSet == null || odInputDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LOCATION, (int)CEnumerator.Task.Message.NO_TASK, null, (int)CEnumerator.MessageType.VALIDATION_MSG), "", -1, -1, "", (int)CEnumerator.Lock.Column.NONE);
                    return iReturnValue;
                }
                for (int i = 0; i < odInputDataSet.Tables[0].Rows.Count; i++)
                {
                    // The dates are reset for each row because their parse is skipped when the
                    // column is blank, so without the reset one task would inherit the previous
                    // task's plan dates; the status is reset because ScheduleTask updates it by
                    // reference.
                    odPlanStartDate = DateTime.MinValue;
                    odPlanEndDate = DateTime.MinValue;
                    lTaskStatus = CEnumerator.Task.Status.PLANNED;
                    // A DBNull or non-numeric value makes TryParse yield 0, so a row with no
                    // TASK_ID is scheduled as task 0.
                    int.TryParse(odInputDataSet.Tables[0].Rows[i]["TASK_ID"].ToString(), out lTaskID);
                    int.TryParse(odInputDataSet.Tables[0].Rows[i]["WF_TEAM_ID"].ToString(), out lWfTempId);
                    int.TryParse(odInputDataSet.Tables[0].Rows[i]["SYSTEM_ID"].ToString(), out lSystemId);
                    int.TryParse(odInputDataSet.Tables[0].Rows[i]["AREACODE_ID"].ToString(), out lAreaCodeId);

                    // DBNull turns into an empty string here, so a blank plan date stays
                    // DateTime.MinValue when it is handed to ScheduleTask.
                    if (odInputDataSet.Tables[0].Rows[i]["PLAN_START_DATE"].ToString().Length > 0)
                    {
                        DateTime.TryParse(odInputDataSet.Tables[0].Rows[i]["PLAN_START_DATE"].ToString(), out odPlanStartDate);
                    }
                    if (odInputDataSet.Tables[0].Rows[i]["PLAN_FINISH_DATE"].ToString().Length > 0)
                    {
                        DateTime.TryParse(odInputDataSet.Tables[0].Rows[i]["PLAN_FINISH_DATE"].ToString(), out odPlanEndDate);
                    }

                    // A failed schedule records the newest baton message against the task and
                    // returns at once, which leaves INVALID_PARAMETER for the finally block to
                    // roll back every task already scheduled in this run.
                    if (ScheduleTask(lTaskID, odPlanStartDate, odPlanEndDate, ref lTaskStatus) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        bIsScheduleSucceded = false;
                        oTools.FillProcessDetails(oDtScheduleProcessDetails, lTaskID, "", CEnumerator.Objects.TASK, lTaskID, odInputDataSet.Tables[0].Rows[i]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.INVALID_PARAMETER, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.ERROR);
                        iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                        return iReturnValue;
                    }

                    #region Start Workflow
                    // The workflow starts only when the status is still PLANNED after ScheduleTask
                    // has had a chance to change it.
                    if (bStartWorkflow && lTaskStatus == CEnumerator.Task.Status.PLANNED)
                    {
                        oWorkflow.GetWFResources(lTaskID, 1, lWfTempId, ref odInputDataSet1, false);
                        if (odInputDataSet1 != null && odInputDataSet1.Tables.Count > 0 && odInputDataSet1.Tables[0].Rows.Count > 0)
                        {
                            // GetInputSchema returns an empty request shape whose INPUT_MAIN and
                            // INPUT_RESOURCES tables are filled below, and its result replaces any
                            // earlier iReturnValue.
                            iReturnValue = oWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref odWorkflowParm);
                            if (iReturnValue == CEnumerator.ReturnCode.SUCCESS && odWorkflowParm != null && odWorkflowParm.Tables.Count > 0)
                            {
                                // The column is added only when the assign schema lacks it, so
                                // ROUTING_COMMENTS_ID can be set below in either case.
                                if (!odWorkflowParm.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    odWorkflowParm.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                }
                                odSetParm = odWorkflowParm.Tables["INPUT_MAIN"].NewRow();
                                // PROCESS_ID 1 on this main row matches the PROCESS_ID of 1 that
                                // every resource row gets below.
                                odSetParm["PROCESS_ID"] = 1;
                                odSetParm["WF_ID"] = lWfTempId;
                                odSetParm["OBJECT_ID"] = lTaskID;
                                odSetParm["OBJECT_TYPE"] = CEnumerator.Objects.TASK;
                                odSetParm["TASK_FOR_NEXT_STAGE"] = "Workflow started.";
                                odSetParm["TASK_FOR_NEXT_STAGE_CC_USER"] = "Workflow started.";
                                odSetParm["APPROVAL_OF_STAGE"] = 0;
                                odSetParm["ROUTING_COMMENTS"] = "Workflow started.";
                                odSetParm["ROUTING_COMMENTS_ID"] = (int)CEnumerator.WF_Routing.Start;
                                odWorkflowParm.Tables["INPUT_MAIN"].Rows.Add(odSetParm);
                                // AcceptChanges marks the new main row as unchanged before the
                                // resources are merged in.
                                odWorkflowParm.AcceptChanges();
                                if (!odInputDataSet1.Tables[0].Columns.Contains("PROCESS_ID"))
                                {
                                    // An expression column of "1" gives every resource row the
                                    // value 1 without looping over the rows.
                                    odInputDataSet1.Tables[0].Columns.Add("PROCESS_ID", typeof(int), "1");
                                }
                                // Merge brings the task's resource rows into INPUT_RESOURCES,
                                // matching their columns by name.
                                odWorkflowParm.Tables["INPUT_RESOURCES"].Merge(odInputDataSet1.Tables[0]);
                                odWorkflowParm.AcceptChanges();
                                iReturnValue = oWorkflow.WFOperations(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref odWorkflowParm, oObjectShortMsgList);
                                // A failed workflow start is turned into WARNING and logged
                                // against the task, and the task's schedule stays part of the
                                // transaction.
                                if (iReturnValue != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    iReturnValue = CEnumerator.ReturnCode.WARNING;
                                    oTools.FillProcessDetails(oDtScheduleProcessDetails, lTaskID, "", CEnumerator.Objects.TASK, lTaskID, odInputDataSet.Tables[0].Rows[i]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.WARNING, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.ERROR);
                                }
                            }
                            else
                            {
                                iReturnValue = CEnumerator.ReturnCode.WARNING;
                                oTools.FillProcessDetails(oDtScheduleProcessDetails, lTaskID, "", CEnumerator.Objects.TASK, lTaskID, odInputDataSet.Tables[0].Rows[i]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.WARNING, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.ERROR);
                            }
                        }
                        else
                        {
                            // A task with no workflow resources gets a NO_WF_PARTICIPATION message
                            // first, so the FillProcessDetails call right after it copies that
                            // message.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, (int)CEnumerator.WFMessages.NO_WF_PARTICIPATION, null, (int)CEnumerator.MessageType.VALIDATION_MSG), "", -1, -1, "", (int)CEnumerator.Lock.Column.NONE);
                            iReturnValue = CEnumerator.ReturnCode.WARNING;
                            oTools.FillProcessDetails(oDtScheduleProcessDetails, lTaskID, "", CEnumerator.Objects.TASK, lTaskID, odInputDataSet.Tables[0].Rows[i]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.WARNING, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.ERROR);
                        }
                    }
                    #endregion
                }
                // Summary task details are updated only after every task row has been scheduled,
                // and a failure here rolls back the whole run.
                if (UpdateSummaryTaskDetailsForWBS(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                    return iReturnValue;
                }
                odSQLParm = new DataSet();
                oSQLFieldValue = new List<string>();
                // The SET clause gives STATUS 1, the login name as APPROVED_BY and the current
                // date and time in SQL Server format as APPROVED_ON, and GetSetStatement builds it
                // using the client time zone.
                CSQLManager.MakeParm(ref odSQLParm, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, 1.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odSQLParm, "APPROVED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odSQLParm, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.DDMMYY_HHMMSS, true, CEnumerator.Utilities.CustomDateFormat.SQL_SERVER_FORMAT), CEnumerator.DBManager.DBOperators.EQUALS);
                psSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odSQLParm);
                oCaption = new List<string>();
                oCaption.Add(psSetStatement);
                oCaption.Add(iWBSId.ToString());
                // The task baseline statement gets the SET clause and the WBS id, and the header
                // statement gets only the WBS id; both are run together in one ExecuteSQL call.
                oSQLFieldValue.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WBSSQLs.WF_TASK_ALL_BASELINED, oCaption));

                oCaption = new List<string>();
                oCaption.Add(iWBSId.ToString());
                oSQLFieldValue.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WBSSQLs.WBS_HEADER_UPD_APPROVED_BY_ON, oCaption));

                // If either statement fails, the NO_TASK message is added and INVALID_PARAMETER
                // causes a rollback in the finally block.
                if (oDB.ExecuteSQL(oSQLFieldValue) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LOCATION, (int)CEnumerator.Task.Message.NO_TASK, null, (int)CEnumerator.MessageType.VALIDATION_MSG), "", -1, -1, "", (int)CEnumerator.Lock.Column.NONE);
                    iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                    return iReturnValue;
                }

                // Committing here, before last access, mail and logging, keeps the schedule and
                // baseline saved even if those later steps fail, and clearing iDBTransaction first
                // stops the finally block from committing a second time.
                if (iDBTransaction == CEnumerator.ReturnCode.SUCCESS)
                {
                    iDBTransaction = CEnumerator.ReturnCode.NO_RETURN_CODE;
                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit_Transaction) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : " + "WBSScheduleAndBaseline" + '\t' + " Transaction Commit Failed", null);
                        // A failed commit returns INVALID_PARAMETER, and since iDBTransaction is
                        // already cleared the finally block does not try a rollback.
                        return CEnumerator.ReturnCode.INVALID_PARAMETER;
                    }
                }

                // The result of UpdateWBSLastAccess is ignored, so it never changes the returned
                // code.
                UpdateWBSLastAccess(CEnumerator.Objects.WBS, iWBSId);

                // The mail uses the ORDER_ID read from WBS_HEADER at the start, and a mail failure
                // only lowers the result to WARNING.
                if (SendMailWBSScheduleAndBaseline(iWBSId, _lWBSOrderId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    iReturnValue = CEnumerator.ReturnCode.WARNING;
                }


                if (LogOperation(CEnumerator.LogOperations.WBS_ASSETAPPROVAL, CEnumerator.Objects.WBS, iWBSId, lWBSOrderId, "WBS scheduled and baselined", -1, 0, -1) != CEnumerator.ReturnCode.SUCCESS)
                {
                    iReturnValue = CEnumerator.ReturnCode.WARNING;
                }

                // From here on iReturnValue holds the last value any workflow, mail or log step
                // set; WARNING stays as it is and any other value becomes SUCCESS.
                if (!bIsScheduleSucceded)
                {
                    iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                }
                else
                {
                    if (iReturnValue != CEnumerator.ReturnCode.WARNING)
                    {
                        iReturnValue = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }
            catch (Exception ex)
            {
                oCaption = new List<string>();
                oCaption.Add(ex.Message);
                // The exception text goes to the user as message 1 of the WBS module, and the
                // result is INVALID_PARAMETER whatever a workflow step had set, so the finally
                // block rolls back.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oCaption, (int)CEnumerator.MessageType.VALIDATION_MSG), "", -1, -1, "", (int)CEnumerator.Lock.Column.NONE);
                // Any exception, including one thrown after a workflow step had set SUCCESS or
                // WARNING, ends as INVALID_PARAMETER here.
                iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
            }
            finally
            {
                // SUCCESS and WARNING commit a transaction that is still open, and every other
                // result rolls it back; a failure in either one is logged and turns the result
                // into INVALID_PARAMETER.
                if (iReturnValue == CEnumerator.ReturnCode.SUCCESS || iReturnValue == CEnumerator.ReturnCode.WARNING)
                {
                    if (iDBTransaction == CEnumerator.ReturnCode.SUCCESS)
                    {
                        iDBTransaction = CEnumerator.ReturnCode.NO_RETURN_CODE;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit_Transaction) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "WBSScheduleAndBaseline" + '\t' + " Transaction Commit Failed", null);
                            iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                        }
                    }
                }
                else
                {
                    if (iDBTransaction == CEnumerator.ReturnCode.SUCCESS)
                    {
                        iDBTransaction = CEnumerator.ReturnCode.NO_RETURN_CODE;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback_Transaction) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "WBSScheduleAndBaseline" + '\t' + " Transaction Rollback Failed", null);
                            iReturnValue = CEnumerator.ReturnCode.INVALID_PARAMETER;
                        }
                    }
                }
                // The exit diagnosis runs on every path, early returns included, because it sits
                // in the finally block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCEDURE_EXIT);
                oDiagnostics = null;
                oDB = null;
                oWorkflow = null;
                odInputDataSet = null;
                oSQLFieldValue = null;
                odListParm = null;
                odSQLParm = null;
                odSetParm = null;
                odInputDataSet1 = null;
                odWorkflowParm = null;
                oCaption = null;
                oObjectShortMsgList = null;

            }
            return iReturnValue;
        }
    }
}
