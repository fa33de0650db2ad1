/*
 * Runs beta distribution of plan or forecast figures for one task or for the child tasks found
 * under it, and builds and checks the input for refreshing a task rule. BetaDistributeTask reads
 * the task and process ids from INPUT_MAIN and looks up the task name. For each task it runs
 * ValidateBetaDistribution and then a two-step PlanDistribution or ForecastDistribution: a call
 * with the task id works on a schema dataset from GetSchemaManageBetaDistribution, and a second
 * call with only that dataset runs if the first succeeds. Each failure becomes a row in the
 * caller's PROCESS_DETAILS table. The refresh path uses GetSchemaRefreshTaskRule to define
 * INPUT_MAIN and INPUT_OBJECT_DTL, ValidateDataRefreshTaskRule to check columns in both, and
 * ValidateRefreshTaskRule to add database checks: a 30-minute refresh lock, edit security on the
 * order's WBS, allowed object types and a cap on forecast distribution rows. Every method reports
 * through the shared moBaton and opens and closes a diagnosis on it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
//==========================================================================================
// CWorkBreakdownStructure in BizLogic
// Description  : Defines the Processes to be executed while working with WorkBreakdownStructure
//==========================================================================================

namespace PelvaNix
{
    /// <summary>
    /// This is CWorkBreakdownStructure process, which deal with the processes to be executed for CWorkBreakdownStructure
    /// </summary>
    /// <value>None</value>
    /// <remarks>None</remarks>
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// BetaDistributeTask :Controls  the flow for beta distribution.
        /// </summary>
        /// <param name="oDsInput">This Dataset contains the task_id for which the Beta Distribution has to be processed</param>
        /// <returns>
        ///                 1 Indicates successful beta distribution for task<br></br>
        ///                 2 Indicates beta distribution for task failed<br></br>
        ///                 -1 Indicates validation of beta distribution failed<br></br>
        ///</returns>
        public CEnumerator.ReturnCode BetaDistributeTask(DataSet oDsInput,CEnumerator.Project.Distribution eDistribution,bool bIsDistributeChild)
        {
            // The diagnosis opened here is closed in the finally block, so it is released on every
            // early return and on exceptions too.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // eReturn stays E_FAIL on every early return and when an exception is caught; only the
            // end of the try block sets it to Success or Warning.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.E_FAIL;

            DataSet oDs = null;
            DataSet oDsTask = null;

            List<string> loInput = null;
            List<string> loInputParam = null;

            List<string> loMessage = null;
            int iExistTask = -1;

            CDBManager oDBManager;
            CTools oTools = null;
            DataTable oDataTable = null;
            DataSet oDsChild = null;
            int iChildTask = -1;
            string sErrMessage = string.Empty;
            int iProcessId = 0;
            // Category text written into every failure row this method adds to PROCESS_DETAILS,
            // for both plan and forecast runs.
            const string c_DIST_CATEGORY = "Beta Distribution";
            string sTaskName = string.Empty;
            // Set to false only when a child task fails in child mode; single-task failures return
            // E_FAIL directly and never reach the check that reads this flag.
            bool bIsAllValidTask = true;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InitialiseMethod);
                CUtility oUtility = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                //Create Connection
                oDBManager = new CDBManager(ref moBaton);
                //check for null
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    // No dataset, or a dataset with no tables: an error message is raised and
                    // E_FAIL is returned before anything else is touched.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_INPUTNOTSPECIFIED_ERROR, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    return eReturn;
                }

                // PROCESS_DETAILS is created when absent so that the failure rows below always
                // have a table to go into; it is added to the caller's own dataset, so the caller
                // can read the per-task results after the call returns.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDataTable = new DataTable();
                    oDataTable = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDataTable);
                }

                //Eexcute Main Task
                oDs = new DataSet();
                // TASK_ID comes from the first row of INPUT_MAIN. A missing table or row throws,
                // which ends in the catch block with E_FAIL; a value that does not parse leaves 0,
                // which the next check rejects.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iExistTask);
                if (iExistTask <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_INPUTNOTSPECIFIED_ERROR, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    return eReturn;
                }
                // PROCESS_ID defaults to 0 when it does not parse; the value tags the message
                // collection and every failure row.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                //get the task_name
                loInput = new List<string>();
                loInputParam = new List<string>();
                loInput.Add(iExistTask.ToString() );
                // FilterFields narrows the ViewByTask query to the TASK_NAME column; the query
                // only confirms that the task exists and supplies its name.
                loInputParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicQueries.ViewByTask, loInput), CEnumerator.WorkBreakDownStructure.TASK_NAME.ToString()));
                oDs = oDBManager.GetData(loInputParam, false);


                // An unknown task id stops the run with E_TASK_NOT_FOUND before any row is written
                // to PROCESS_DETAILS.
                if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_TASK_NOT_FOUND, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    return eReturn;
                }

                // One schema dataset is reused for every task processed below, so its rows must be
                // cleared before each child task.
                oDsTask = GetSchemaManageBetaDistribution();

                //validation for tasks
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    // Name of the requested task; in child mode the loop overwrites it per child,
                    // so each failure row carries the name of the child that failed.
                    sTaskName = oDs.Tables[0].Rows[0][CEnumerator.WorkBreakDownStructure.TASK_NAME.ToString()].ToString();
                    int iDistType = ((int)(eDistribution));
                    // Only Plan and Forecast do any work; any other distribution value falls to
                    // the default case, runs nothing and ends with Success.
                    switch (iDistType)
                    {
                        case ((int)(CEnumerator.Project.Distribution.Plan)):
                            
                            if (bIsDistributeChild)
                            {
                                loInput = new List<string>();
                                loInputParam = new List<string>();
                                loInput.Add(iExistTask.ToString());
                                // In child mode only the rows returned by GetAllChildTasks are
                                // processed, and iExistTask serves only as the query parameter.
                                // When the query returns no rows, the loop is skipped and the
                                // result is Success.
                                loInputParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicQueries.GetAllChildTasks, loInput));
                                oDsChild = oDBManager.GetData(loInputParam, false);
                                if (oDsChild != null && oDsChild.Tables.Count > 0 && oDsChild.Tables[0].Rows.Count > 0)
                                {
                                    for (int iTask = 0; iTask < oDsChild.Tables[0].Rows.Count; iTask++)
                                    {
                                        // Clearing both input tables keeps rows filled for the
                                        // previous child from being carried into this child's
                                        // distribution.
                                        oDsTask.Tables[CEnumerator.WorkBreakDownStructure.INPUT_MAIN.ToString()].Rows.Clear();
                                        oDsTask.Tables[CEnumerator.WorkBreakDownStructure.INPUT_BETA_DISTRIBUTION_DTL.ToString()].Rows.Clear();
                                        // int.TryParse sets iChildTask to 0 when TASK_ID does not
                                        // parse, so such a row goes on to validation with id 0.
                                        int.TryParse(oDsChild.Tables[0].Rows[iTask]["TASK_ID"].ToString(), out  iChildTask);
                                        sTaskName = oDsChild.Tables[0].Rows[iTask]["TASK_NAME"].ToString();
                                        // The process id is set on the message collection before
                                        // this child's calls, so it is in place for any message
                                        // they raise.
                                        moBaton.Messages.ProcessId = iProcessId;
                                        // A child that fails validation gets one failure row, and
                                        // the loop moves on to the next child; the other children
                                        // are still processed.
                                        if (ValidateBetaDistribution(iChildTask, (int)eDistribution) == CEnumerator.ReturnCode.E_FAIL)
                                        {
                                            sErrMessage = string.Empty;                 
                                            // ManageMessage fills sErrMessage, which
                                            // FillProcessDetails then stores as the error text of
                                            // this child's failure row.
                                            oTools.ManageMessage(iProcessId, ref sErrMessage);
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iChildTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                            // Clearing the baton messages after the row is written
                                            // keeps them from building up across children; the
                                            // failure stays visible only through PROCESS_DETAILS
                                            // and the Warning result.
                                            moBaton.Messages.Clear();
                                            bIsAllValidTask = false;
                                            continue;
                                        }
                                        // First step of the two-step call, taking the child id and
                                        // the shared schema dataset by reference; the second step
                                        // runs only when this returns Success.
                                        if (PlanDistribution(iChildTask, ref oDsTask) == CEnumerator.ReturnCode.Success)
                                        {
                                            // Second step, taking only the dataset prepared by the
                                            // first step; an E_FAIL here records the child and
                                            // continues with the next one.
                                            if (PlanDistribution(ref oDsTask) == CEnumerator.ReturnCode.E_FAIL)
                                            {
                                                sErrMessage = string.Empty;                        
                                                oTools.ManageMessage(iProcessId, ref sErrMessage);
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iChildTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                                moBaton.Messages.Clear();
                                                bIsAllValidTask = false;
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // The first step did not return Success, so the child
                                            // is recorded as failed in the same way as a
                                            // validation failure.
                                            sErrMessage = string.Empty;
                                            oTools.ManageMessage(iProcessId, ref sErrMessage);
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iChildTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                            moBaton.Messages.Clear();
                                            bIsAllValidTask = false;
                                            continue;
                                        }
                                    }//end for
                                }//end if
                            }
                            else if (ValidateBetaDistribution(iExistTask, (int)eDistribution) == CEnumerator.ReturnCode.E_FAIL)
                            {
                                // Single-task mode: a validation failure records one row and
                                // returns E_FAIL at once, without running either distribution
                                // step.
                                sErrMessage = string.Empty;               
                                oTools.ManageMessage(iProcessId, ref sErrMessage);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iExistTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                moBaton.Messages.Clear();
                                moBaton.Messages.ProcessId = iProcessId;
                                return eReturn;
                            }
                            //Execute for the sent task
                            else if (PlanDistribution(iExistTask, ref oDsTask) == CEnumerator.ReturnCode.Success)
                            {
                                // Single-task mode runs the same two steps on the requested task;
                                // an E_FAIL from the second step records the task and returns
                                // E_FAIL.
                                if (PlanDistribution(ref oDsTask) == CEnumerator.ReturnCode.E_FAIL)
                                {
                                    sErrMessage = string.Empty;                   
                                    oTools.ManageMessage(iProcessId, ref sErrMessage);
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iExistTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                    moBaton.Messages.Clear();
                                    return eReturn;
                                }
                            }
                            else
                            {
                                // The first step did not return Success for the requested task, so
                                // one failure row is written and E_FAIL is returned.
                                sErrMessage = string.Empty;                
                                oTools.ManageMessage(iProcessId, ref sErrMessage);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iExistTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                moBaton.Messages.Clear();
                                return eReturn;
                            }
                            // Plan work that completed without returning leaves the switch here
                            // and gets its result from bIsAllValidTask below.
                            break;
                        case ((int)( CEnumerator.Project.Distribution.Forecast)):

                            // Forecast mirrors the Plan case step for step, with
                            // ForecastDistribution in place of PlanDistribution and the same
                            // recording of failures.
                            if (bIsDistributeChild)
                            {
                                loInput = new List<string>();
                                loInputParam = new List<string>();
                                loInput.Add(iExistTask.ToString());
                                loInputParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicQueries.GetAllChildTasks, loInput));
                                oDsChild = oDBManager.GetData(loInputParam, false);
                                if (oDsChild != null && oDsChild.Tables.Count > 0 && oDsChild.Tables[0].Rows.Count > 0)
                                {
                                    for (int iTask = 0; iTask < oDsChild.Tables[0].Rows.Count; iTask++)
                                    {                           
                                        // Same per-child reset of the shared schema dataset as in
                                        // the Plan loop.
                                        oDsTask.Tables[CEnumerator.WorkBreakDownStructure.INPUT_MAIN.ToString()].Rows.Clear();
                                        oDsTask.Tables[CEnumerator.WorkBreakDownStructure.INPUT_BETA_DISTRIBUTION_DTL.ToString()].Rows.Clear();
                                        int.TryParse(oDsChild.Tables[0].Rows[iTask]["TASK_ID"].ToString(), out  iChildTask);
                                        sTaskName = oDsChild.Tables[0].Rows[iTask]["TASK_NAME"].ToString();
                                        moBaton.Messages.ProcessId = iProcessId;
                                        // A forecast child that fails validation is recorded and
                                        // skipped, and the remaining children are still processed.
                                        if (ValidateBetaDistribution(iChildTask, (int)eDistribution) == CEnumerator.ReturnCode.E_FAIL)
                                        {
                                            sErrMessage = string.Empty;                           
                                            oTools.ManageMessage(iProcessId, ref sErrMessage);
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iChildTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                            moBaton.Messages.Clear();
                                            bIsAllValidTask = false;
                                            continue;
                                        }
                                        // Two-step forecast call for the child; the dataset
                                        // version runs only after the id version returns Success.
                                        if (ForecastDistribution(iChildTask, ref oDsTask) == CEnumerator.ReturnCode.Success)
                                        {
                                            if (ForecastDistribution(ref oDsTask) == CEnumerator.ReturnCode.E_FAIL)
                                            {
                                                sErrMessage = string.Empty;
                                                oTools.ManageMessage(iProcessId, ref sErrMessage);
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iChildTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                                moBaton.Messages.Clear();
                                                bIsAllValidTask = false;
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            sErrMessage = string.Empty;
                                            oTools.ManageMessage(iProcessId, ref sErrMessage);
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iChildTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                            moBaton.Messages.Clear();
                                            bIsAllValidTask = false;
                                            continue;
                                        }
                                    }//end for
                                }//end if
                            }
                            else if (ValidateBetaDistribution(iExistTask, (int)eDistribution) == CEnumerator.ReturnCode.E_FAIL)
                            {
                                // Single-task forecast validation failure: one failure row,
                                // cleared messages, and E_FAIL.
                                sErrMessage = string.Empty;
                                oTools.ManageMessage(iProcessId, ref sErrMessage);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iExistTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                moBaton.Messages.Clear();
                                return eReturn;
                            }
                            //Execute for the sent task

                            else if (ForecastDistribution(iExistTask, ref oDsTask) == CEnumerator.ReturnCode.Success)
                            {
                                // Second forecast step for the requested task; E_FAIL writes a
                                // failure row and returns E_FAIL.
                                if (ForecastDistribution(ref oDsTask) == CEnumerator.ReturnCode.E_FAIL)
                                {
                                    sErrMessage = string.Empty;
                                    oTools.ManageMessage(iProcessId, ref sErrMessage);
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iExistTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                    moBaton.Messages.Clear();
                                    return eReturn;
                                }
                            }
                            else
                            {
                                sErrMessage = string.Empty;
                                oTools.ManageMessage(iProcessId, ref sErrMessage);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, c_DIST_CATEGORY, Wrench_Shared.CEnumerator.Objects.WorkBreakDownStructure, iExistTask, sTaskName, CEnumerator.ReturnCode.E_FAIL, sErrMessage);
                                moBaton.Messages.Clear();
                                // As on the other paths, the baton messages are cleared after
                                // the failure row is written.
                                return eReturn;
                            }
                            break;
                        // Distribution values other than Plan and Forecast are accepted without
                        // doing any work.
                        default:
                            break;
                    }
                }
                // Warning means at least one child failed and the others were processed. For
                // example, with three children of which one fails validation, two are distributed,
                // one failure row is added and Warning is returned.
                if (bIsAllValidTask)
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eReturn = CEnumerator.ReturnCode.Warning;
                }
            }
            catch (Exception oException)
            {
                // The exception text is passed as the message argument; eReturn is still E_FAIL at
                // this point because only the last step of the try block changes it.
                loMessage = new List<string>();
                loMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_EXCEPTION, loMessage), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
            }
            finally
            {
                // Runs on every exit, closing the diagnosis opened at method start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMethod);
                oDBManager = null;
                loInputParam = null;
                loInput = null;
                loMessage = null;
                oTools= null;
            }
            return eReturn;
        }

        /// <summary>
        /// This method returns the input schema for refreshing the task rule
        /// </summary>
        /// <returns>
        ///                 DataSet holding the input schema<br></br>
        ///</returns>
        public DataSet GetSchemaRefreshTaskRule()
        {
            // Builds an empty input dataset for the refresh-task-rule path; the caller fills it
            // and passes it to the validation methods below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loInput = null;
            DataTable loTable = null;
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InitialiseMethod);
                CTools oTools = new CTools(ref moBaton);
                // Every column in both tables is defined with the Number data type, including the
                // refresh flags and dates.
                loInput = new DataSet();
                //Main
                loTable = new DataTable();
                // INPUT_MAIN carries the process id, the order being refreshed and one column for
                // each refresh option.
                loTable.TableName = CEnumerator.WorkBreakDownStructure.INPUT_MAIN.ToString();
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.REFRESH_CRITERIA.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.REFRESH_PLAN_FINISH_DATE.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.REFRESH_FORECAST_FINISH_DATE.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.REFRESH_COMPLEATION_PERCENTAGE.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.REFRESH_WBS_PERCENTAGE.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                loInput.Tables.Add(loTable);
                //Object Detail
                loTable = new DataTable();
                loTable.TableName = CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString();
                // INPUT_OBJECT_DTL lists the objects to refresh by type and id;
                // ValidateRefreshTaskRule limits the allowed types.
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref loTable, CEnumerator.WorkBreakDownStructure.OBJECT_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, false);
                loInput.Tables.Add(loTable);


                // The primary key on PROCESS_ID makes adding a second INPUT_MAIN row with the same
                // process id throw a ConstraintException. The table is found through
                // CEnumerator.Library.INPUT_MAIN, whose enum name gives the same table name text.
                loInput.Tables[CEnumerator.Library.INPUT_MAIN.ToString()].PrimaryKey = new DataColumn[] { loInput.Tables[CEnumerator.Library.INPUT_MAIN.ToString()].Columns[CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString()] };
                
            }
            finally
            {
                // There is no catch block, so exceptions reach the caller after this cleanup has
                // run.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMethod);
                oDiagnostics = null;
                loTable = null;
            }
            return loInput;
        }

        /// <summary>
        /// This methods validates the data of the input schema
        /// </summary>
        /// <param name="oDsInput">This dataset contains the input for refreshing the task rule</param>
        /// <returns>
        ///                 1 If success<br></br>
        ///                 -1 if Fails<br></br>
        ///</returns>
        public CEnumerator.ReturnCode ValidateDataRefreshTaskRule(DataSet oDsInput)
        {
            // Returns Success only when both input tables pass the column checks in
            // ValidateInputDataTable.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.E_FAIL;
            string sInputTable = string.Empty;
            string sRequiredColumns = string.Empty;
            string sColumnWithBlankCheck = string.Empty;
            StringBuilder oStrColumns = null;
            List<CMessage> loMsgs = null;
            List<string> loMessage = null;
            bool bValidInputMain = false;
            bool bValidInputObjectList = false;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InitialiseMethod);
                //check for null
                if (oDsInput != null)
                {
                    // A null dataset skips every check and returns E_FAIL without adding any
                    // message.
                    loMsgs = new List<CMessage>();
                    // A dataset with no tables adds E_NOINPUTSCHEMA and returns E_FAIL; the
                    // finally block still runs, with nothing collected to add.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakDownStructure, (int)CEnumerator.BizLogicMessageTypes.E_NOINPUTSCHEMA, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                        return eReturn;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    StringBuilder oStrRequired = new StringBuilder();
                    oStrColumns = new StringBuilder();

                    //Main Table
                    sInputTable = CEnumerator.WorkBreakDownStructure.INPUT_MAIN.ToString();
                    // For INPUT_MAIN the required-column list and the blank-check list are the
                    // same, so each of these columns must exist and be non-blank.
                    oStrRequired.Append(CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString() + "," + CEnumerator.WorkBreakDownStructure.ORDER_ID.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_CRITERIA.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_PLAN_FINISH_DATE.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_FORECAST_FINISH_DATE.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_COMPLEATION_PERCENTAGE.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_WBS_PERCENTAGE.ToString());
                    sRequiredColumns = oStrRequired.ToString();
                    oStrColumns.Append(CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString() + "," + CEnumerator.WorkBreakDownStructure.ORDER_ID.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_CRITERIA.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_PLAN_FINISH_DATE.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_FORECAST_FINISH_DATE.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_COMPLEATION_PERCENTAGE.ToString() + "," + CEnumerator.WorkBreakDownStructure.REFRESH_WBS_PERCENTAGE.ToString());
                    sColumnWithBlankCheck = oStrColumns.ToString();
                    //validate and add message to loMsgs
                    bValidInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.WorkBreakDownStructure, ref loMsgs, ref oDsInput, sInputTable, sRequiredColumns, sColumnWithBlankCheck);

                    
                    //Object Table
                    oStrRequired = new StringBuilder();
                    oStrColumns = new StringBuilder();
                    sInputTable = CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString();
                    oStrRequired.Append(CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString() + "," + CEnumerator.WorkBreakDownStructure.OBJECT_TYPE.ToString() + "," + CEnumerator.WorkBreakDownStructure.OBJECT_ID.ToString() );
                    sRequiredColumns = oStrRequired.ToString();
                    oStrColumns.Append(CEnumerator.WorkBreakDownStructure.PROCESS_ID.ToString() + "," + CEnumerator.WorkBreakDownStructure.OBJECT_TYPE.ToString() + "," + CEnumerator.WorkBreakDownStructure.OBJECT_ID.ToString() );
                    sColumnWithBlankCheck = oStrColumns.ToString();
                    // The object table is validated even when INPUT_MAIN failed, so the messages
                    // for both tables are gathered in a single pass.
                    bValidInputObjectList = oTools.ValidateInputDataTable(CEnumerator.Modules.WorkBreakDownStructure, ref loMsgs, ref oDsInput, sInputTable, sRequiredColumns, sColumnWithBlankCheck);

                    

                    // Both tables must pass; if either check fails, eReturn stays E_FAIL.
                    if (bValidInputMain && bValidInputObjectList)
                    {
                        eReturn = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception oException)
            {
                loMessage = new List<string>();
                loMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_EXCEPTION, loMessage), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
            }
            finally
            {
                // Messages collected by ValidateInputDataTable are added to the baton here, so
                // they are reported whether the method returns normally or through the catch
                // block.
                if (loMsgs != null && loMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(loMsgs);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMethod);
                oDiagnostics = null;
                loMsgs = null;
                sRequiredColumns = null;
                oStrColumns = null;
                loMessage = null;
            }
            return eReturn;
        }


        /// <summary>
        /// This method validates schema
        /// </summary>
        /// <param name="oDsInput">This dataset contains the input for refreshing the task rule</param>
        /// <returns>
        ///                 1 on Success<br></br>
        ///                 -1 on Failure<br></br>
        ///</returns>
        private CEnumerator.ReturnCode ValidateRefreshTaskRule(DataSet oDsInput)
        {
            // Performs the full refresh check: input shape, column data, a refresh lock, WBS
            // security and the object list. The checks after the column check all run, each adding
            // its own message, and any single failure yields E_FAIL.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.E_FAIL;
            CTools oTools = new CTools(ref moBaton);
            List<string> loMessage = null;
            List<string> loInput = null;
            List<string> loInputParam = null;
            DataSet oDs = null;
            DataSet loData = null;
            DateTime ldtLockTime;
            DateTime ldtCurrentTime;
            bool bSecurity = true;
            int lWBSId = -1;
            int iOrderId = -1;
            int iObject = 0;
            int iCheckId = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InitialiseMethod);
                //check for null
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(CEnumerator.WorkBreakDownStructure.INPUT_MAIN.ToString()) || oDsInput.Tables[CEnumerator.WorkBreakDownStructure.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    // Requires INPUT_MAIN with at least one row before any further checks run.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_INPUTNOTSPECIFIED_ERROR, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    return eReturn;
                }
                
                //validate data   
                eReturn = ValidateDataRefreshTaskRule(oDsInput);
                // ValidateDataRefreshTaskRule returns only Success or E_FAIL, so the checks below
                // run only after the column check has passed.
                if (eReturn == CEnumerator.ReturnCode.E_FAIL)
                {
                    return eReturn;
                }

                // Only the first row of INPUT_MAIN is read; ORDER_ID is the key for the lock
                // query, the WBS lookup and therefore the security check.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                loData = new DataSet();
                loInput = new List<string>();
                loInputParam = new List<string>();

                loInput.Add(iOrderId.ToString());
                // CheckForTaskBeingUsed is looked up by order id; its first row supplies the last
                // refresh time and the user name.
                loInputParam.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakDownStructure,(int)CEnumerator.WorkBreakDownStructure.CheckForTaskBeingUsed, loInput));
                loData = oDBManager.GetData(loInputParam, false);
                if (loData != null && loData.Tables.Count > 0 && loData.Tables[0].Rows.Count > 0 &&
                    loData.Tables[0].Rows[0]["LAST_REFRESH_ON"].ToString().Length > 0)
                {
                    // A LAST_REFRESH_ON value that does not parse leaves DateTime.MinValue, and
                    // MinValue plus 30 minutes is earlier than any real current time, so no lock
                    // is applied.
                    DateTime.TryParse(loData.Tables[0].Rows[0]["LAST_REFRESH_ON"].ToString(), out ldtLockTime);
                    DateTime.TryParse(((string)oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DBDateTime)), out ldtCurrentTime);

                    // A refresh within the last 30 minutes blocks this one. For example, last
                    // refresh at 10:00 and now 10:20: 10:30 is later than 10:20, so the request
                    // fails; at 10:31 it passes.
                    if (ldtLockTime.AddMinutes(30) > ldtCurrentTime)
                    {
                        loInput = new List<string>();
                        // The user name from the lock row is inserted into the
                        // E_USER_IS_USING_TASK message.
                        loInput.Add(loData.Tables[0].Rows[0]["USER_NAME"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_USER_IS_USING_TASK, loInput), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                        bSecurity = false;
                    }
                }

                //check eligiblity of user
                oDs = new DataSet();
                // Builds a filter of ORDER_ID equal to the order id, used to read the order's
                // WBS_ID from WBS_HEADER.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, CEnumerator.Project.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // When the lookup does not return Success, lWBSId stays -1; the security and
                // object-id checks below still run against that value.
                if (oDBManager.GetFieldValue<int>(CEnumerator.WorkBreakDownStructure.WBS_HEADER.ToString(), CEnumerator.WorkBreakDownStructure.WBS_ID.ToString(), ref lWBSId, oDs) != CEnumerator.ReturnCode.Success)
                {
                    bSecurity = false;
                }

                // Edit access on the order's WBS must come back as DataSecurity for the login
                // name; any other access level fails the request.
                CSecurity oSecurity = new CSecurity(ref moBaton);
                //now in WBS security , checks data security and role of user
                if (oSecurity.CheckSecurity<CEnumerator.WorkbreakdownStructure.Security>(CEnumerator.Objects.WorkBreakDownStructure, lWBSId, CEnumerator.WorkbreakdownStructure.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.DataSecurity)
                {
                    bSecurity = false;
                }

                // Every object row is checked, and failing rows keep adding messages instead of
                // stopping at the first one.
                for (int iCount = 0; iCount < oDsInput.Tables[CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString()].Rows.Count; iCount++)
                {
                    int.TryParse(oDsInput.Tables[CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString()].Rows[iCount]["OBJECT_TYPE"].ToString(), out iObject);

                    // Only four object types are accepted: WorkBreakDownStructure,
                    // ForecastDistribution, PlanDistribution and Lag.
                    if (iObject != (int)CEnumerator.Objects.WorkBreakDownStructure && iObject != (int)CEnumerator.Objects.ForecastDistribution && iObject != (int)CEnumerator.Objects.PlanDistribution && iObject != (int)CEnumerator.Objects.Lag)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_INVALID_OBJECTTYPE, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                        bSecurity = false;
                    }
                    if (iObject == (int)CEnumerator.Objects.WorkBreakDownStructure)
                    {
                        // A WorkBreakDownStructure object must name the WBS of the order in
                        // INPUT_MAIN; any other id raises E_SUBTASK_MISSMATCH.
                        int.TryParse(oDsInput.Tables[CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString()].Rows[iCount]["OBJECT_ID"].ToString(), out iCheckId);
                        if (iCheckId != lWBSId)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_SUBTASK_MISSMATCH, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                            bSecurity = false;
                        }
                    }
                }
                if (oDsInput.Tables[CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString()].Rows.Count > 0)
                {
                    // At most 250 ForecastDistribution rows are allowed; 250 passes and 251 raises
                    // E_MAX_OBJECT_LIMIT_EXCEEDED.
                    if (oDsInput.Tables[CEnumerator.WorkBreakDownStructure.INPUT_OBJECT_DTL.ToString()].Select("OBJECT_TYPE=" + ((int)CEnumerator.Objects.ForecastDistribution).ToString()).Length > 250)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_MAX_OBJECT_LIMIT_EXCEEDED, null), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                        bSecurity = false;
                    }
                }

                // bSecurity collects the result of every check after the column validation, so a
                // single failed check gives E_FAIL.
                if (bSecurity)
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eReturn = CEnumerator.ReturnCode.E_FAIL;
                }
            }
            catch (Exception oException)
            {
                // The exception text is passed as the message argument so it is reported through
                // the baton.
                loMessage = new List<string>();
                loMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMessageTypes.E_EXCEPTION, loMessage), "", -1, -1, "", (int)CEnumerator.MessageSection.BIZLOGIC, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
            }
            finally
            {
                // Runs on every exit, closing the diagnosis opened at method start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMethod);
                oDiagnostics = null;
                loMessage = null;
                oDs = null;
                oTools = null;
                loInput = null;
                loInputParam = null;
                loData = null;
            }
            return eReturn;
        }


    }
}
