/*
 * Checks and carries out the removal of a task's workflow, and queues a schedule notification mail
 * for a task. All three methods share the class's moBaton context for messages, login name and
 * time zone. RemoveTaskWorkflow first calls ValidateRemoveWorkflow, which loads the task, checks
 * the caller's rights and rejects tasks that still have assignments or an application status; the
 * removal goes on only when that result is Success. Removal then finds the workflow run, passes it
 * through the workflow component's validate and execute steps for RemoveFlow, and resets the task
 * and deletes its assignments in one batch of SQL. SendMailTaskSchedule builds a subject and body
 * from a stored template or a built-in default, resolves placeholders, and inserts one mail
 * addressed to each login returned for the task. Failures add messages to moBaton.Messages; on the
 * removal path they can also add rows to the caller's process-detail table.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Radar;
using Wrench_FileManager;


namespace PelvaNix
{
	public partial class CWorkBreakdownStructure
	{
        /// <summary>
        /// Decides whether the workflow of task iTaskId may be removed, and returns Success only
        /// when every check passes. A failed security or state check does not stop the method: each
        /// one sets AccessDenied and adds a row to oDtProcessDetails through FillProcessDetails, so
        /// one call can report several reasons for the same task. For example, task 42 whose DELETE
        /// check is denied and which has two assignments gets two detail rows and the result
        /// AccessDenied.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveWorkflow(int iTaskId, ref DataTable oDtProcessDetails)
        {
            // Diagnostics marks Begin here and End in the finally block, so the End marker is also
            // written on every early return.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CSecurity oSecurity;
            CTools oTools;
            // Starts as Error so that each early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Error;
            CEnumerator.SecurityAccess enSecurityAccess = new CEnumerator.SecurityAccess();
            CEnumerator.SecurityAccess enSecurityAccess1 = new CEnumerator.SecurityAccess();
            DataSet oDataSet = null;
            DataSet oDataSet1 = null;
            List<string> oMessageDetails = null;
            List<string> oMessageParameters = null;
            string sSQL = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // Ids below 1 cannot name a task, so the method stops before creating any database
                // objects.
                if (iTaskId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.MANDATORY_INFO_MISSING, null));
                    return enReturnCode;
                }

                oDBManager = new CDBManager(ref this.moBaton);
                oSecurity = new CSecurity(ref this.moBaton);
                oTools = new CTools(ref moBaton);

                oMessageParameters = new List<string>();
                oMessageParameters.Add(iTaskId.ToString());

                // Only APP_STATUS_CODE and TASK_NAME are kept from the task query; TASK_NAME
                // labels every detail row, and APP_STATUS_CODE drives the in-progress check
                // further down.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.SQLs.GET_TASK_MIN_DET_W_ID,
                       oMessageParameters), "APP_STATUS_CODE,TASK_NAME");
                oDataSet = oDBManager.GetData(sSQL);

                // A null result or a result with no tables means the query itself failed, which is
                // kept apart from the next case, where the query ran but found no task.
                if (oDataSet == null || oDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, (int)CEnumerator.Database.Messages.DB_GET_DATA_FAIL, null));
                    return enReturnCode;
                }

                // Every later step reads row 0, so a task id that returns no row is rejected here
                // as an invalid task.
                if (oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.Messages.TASK_INVALID, null));
                    return enReturnCode;
                }

                //Security Access for Task
                enSecurityAccess = oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.DELETE, moBaton.msLoginName);
                // Any result other than Allow counts as a denial, including InvalidAccess; the
                // detail row uses the latest entry in moBaton.Messages as its message text.
                if (enSecurityAccess != CEnumerator.SecurityAccess.Allow)
                {
                    enReturnCode = CEnumerator.ReturnCode.AccessDenied;
                    oTools.FillProcessDetails(oDtProcessDetails, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.AccessDenied, moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                enSecurityAccess = CEnumerator.SecurityAccess.InvalidAccess;
                // Both the actual start date right and the actual finish date right must be Allow;
                // RemoveTaskWorkflow later sets both actual dates to null. A single detail row is
                // added when either or both are denied.
                enSecurityAccess = oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.ACTUALS_START_DATE, moBaton.msLoginName);
                enSecurityAccess1 = oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.ACTUALS_FINISH_DATE, moBaton.msLoginName);
                if (enSecurityAccess != CEnumerator.SecurityAccess.Allow || enSecurityAccess1 != CEnumerator.SecurityAccess.Allow)
                {
                    enReturnCode = CEnumerator.ReturnCode.AccessDenied;
                    oTools.FillProcessDetails(oDtProcessDetails, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.AccessDenied, moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                oMessageParameters = new List<string>();
                oMessageParameters.Add(iTaskId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.SQLs.GET_ASSIGNMENTS_W_TASK_ID, oMessageParameters);
                oDataSet1 = oDBManager.GetData(sSQL);
                // If this query fails, the method returns the current value: AccessDenied when a
                // security check above was denied, Error otherwise.
                if (oDataSet1 == null || oDataSet1.Tables.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, (int)CEnumerator.Database.Messages.DB_GET_DATA_FAIL, null));
                    return enReturnCode;
                }
                // Even one assignment row blocks removal; the detail row still takes the task name
                // from the first query.
                if (oDataSet1.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.Messages.TASK_WITH_ASSIGNMENTS, null));
                    enReturnCode = CEnumerator.ReturnCode.AccessDenied;
                    oTools.FillProcessDetails(oDtProcessDetails, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.AccessDenied, moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                // A non-empty APP_STATUS_CODE is treated as a workflow still in progress; an empty
                // or DBNull value converts to an empty string and passes.
                if (oDataSet.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.WORKFLOW_IN_PROGRESS, null));
                    enReturnCode = CEnumerator.ReturnCode.AccessDenied;
                    oTools.FillProcessDetails(oDtProcessDetails, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.AccessDenied, moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                // Success is set only if no check above has set AccessDenied; this is the only
                // place the method reports success.
                if (enReturnCode != CEnumerator.ReturnCode.AccessDenied)
                {
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // An exception adds an UNHANDLED message with its text and leaves the result as it
                // stood, either Error or AccessDenied.
                oMessageDetails = new List<string>();
                oMessageDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.General.Messages.UNHANDLED, oMessageDetails));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // Locals are cleared after the End marker; the result is already held in
                // enReturnCode and is not affected.
                oDiagnostics = null;
                oDBManager = null;
                oSecurity = null;
                oDataSet1 = null;
                oDataSet = null;
                oMessageParameters = null;
                oMessageDetails = null;
                oTools = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Removes the workflow of task iTaskId and resets the task; iTaskRevNo is used only for
        /// the log entry. Error rows go into oDtErrors, written both by ValidateRemoveWorkflow and
        /// by the failure paths here. The workflow component's three RemoveFlow steps run in order:
        /// validate input, validate the operation, then execute. The SQL batch is sent only if all
        /// three succeed.
        /// </summary>
        private CEnumerator.ReturnCode RemoveTaskWorkflow(int iTaskId, int iTaskRevNo, ref DataTable oDtErrors)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CTools oTools;
            CWorkflow oWorkflow;
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Error;
            DataSet oDataSet = null;
            DataSet oDataSet1 = null;
            DataSet oDataSet2 = null;
            DataSet oDataSetInput = null;
            DataRow oDataRow = null;
            DataTable oDataTable = null;
            List<string> oMessageDetails = null;
            List<string> sSQLList = null;
            List<string> sParameters = null;
            string sSQL = string.Empty;
            string sNewTime = string.Empty;
            int iRunId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if (iTaskId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.MANDATORY_INFO_MISSING, null));
                    return enReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                sSQLList = new List<string>();
                oTools = new CTools(ref moBaton);
                oWorkflow = new CWorkflow(ref moBaton);

                // ValidateRemoveWorkflow fills oDtErrors itself, so this method adds no row here.
                // Any result other than Success, AccessDenied included, reaches the caller as
                // Error.
                if (ValidateRemoveWorkflow(iTaskId, ref oDtErrors) != CEnumerator.ReturnCode.Success)
                {
                    return enReturnCode;
                }

                sParameters = new List<string>();
                sParameters.Add(iTaskId.ToString());
                // The task name is read again so that error rows added below can name the task;
                // ValidateRemoveWorkflow has already confirmed that the task row exists.
                oDataSet1 = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.SQLs.GET_TASK_MIN_DET_W_ID, sParameters), "TASK_NAME"));

                oDataSet = new DataSet();
                // OBJECT_ID and OBJECT_TYPE form the filter on WF_RUN; the task's object type code
                // is taken in the Workflow module's coding.
                CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.Workflow), CEnumerator.DBManager.DBOperators.None);
                // If the run id cannot be read, the removal stops with WORKFLOW_INVALID, and no
                // detail row is added.
                if (oDBManager.GetFieldValue<int>("WF_RUN", "RUN_ID", ref iRunId, oDataSet) != CEnumerator.ReturnCode.Success)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.WORKFLOW_INVALID, null));
                    return enReturnCode;
                }

                oDataSet2 = new DataSet();
                // INPUT_MAIN is the one-row input handed to the workflow component for RemoveFlow:
                // PROCESS_ID carries the task id and RUN_ID carries the run found above.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true, null, null, null);
                oTools.AddInputDataColumn(ref oDataTable, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null);
                oDataSet2.Tables.Add(oDataTable);

                oDataRow = oDataSet2.Tables["INPUT_MAIN"].NewRow();
                oDataRow["PROCESS_ID"] = iTaskId;
                oDataRow["RUN_ID"] = iRunId;
                oDataSet2.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                // AcceptChanges marks the added row as unchanged before the set is handed to the
                // workflow component.
                oDataSet2.AcceptChanges();

                // Each failure below adds a detail row that uses the latest entry in
                // moBaton.Messages as its message and the task name read above as its label.
                if (oWorkflow.ValidateInputData(CEnumerator.Workflow.Operations.RemoveFlow, ref oDataSet2) != CEnumerator.ReturnCode.Success)
                {
                    oTools.FillProcessDetails(oDtErrors, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet1.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.Error, moBaton.Messages[moBaton.Messages.Count - 1]);
                    return enReturnCode;
                }

                if (oWorkflow.ValidateWFOperations(CEnumerator.Workflow.Operations.RemoveFlow, ref oDataSet2) != CEnumerator.ReturnCode.Success)
                {
                    enReturnCode = CEnumerator.ReturnCode.Error;
                    oTools.FillProcessDetails(oDtErrors, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet1.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.Error, moBaton.Messages[moBaton.Messages.Count - 1]);
                    return enReturnCode;
                }

                // The RemoveFlow operation is executed only after both validations on the same
                // input set have passed.
                if (oWorkflow.WFOperations(CEnumerator.Workflow.Operations.RemoveFlow, ref oDataSet2, null) != CEnumerator.ReturnCode.Success)
                {
                    enReturnCode = CEnumerator.ReturnCode.Error;
                    oTools.FillProcessDetails(oDtErrors, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet1.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.Error, moBaton.Messages[moBaton.Messages.Count - 1]);
                    return enReturnCode;
                }

                // The batch holds three statements in this order: the Workflow module's
                // SET_DET_REMOVEFLOW for the task, the Task module's SET_DET_REMOVEFLOW with a
                // generated SET clause, and DEL_ALL_ASSIGN_WASSIGN for the task.
                sSQLList = new List<string>();

                sParameters = new List<string>();
                sParameters.Add(iTaskId.ToString());
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.SQLs.SET_DET_REMOVEFLOW, sParameters));

                oDataSetInput = new DataSet();
                // The SET clause resets STATUS and PERCENT_COMPLETED to 0, stamps the editor and
                // the edit time, and passes null for all four actual start and finish dates;
                // GetSetStatement renders it using the client's time zone.
                CSQLManager.MakeParm(ref oDataSetInput, "STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSetInput, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Double, "0", CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSetInput, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.None);
                // The edit time comes from GetDate at second accuracy, in the database date
                // format.
                CSQLManager.MakeParm(ref oDataSetInput, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true, CEnumerator.Utilities.CustomDateFormat.DBDateFormat), CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSetInput, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSetInput, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSetInput, "ACT_START_DATE_MANUAL", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.None);
                CSQLManager.MakeParm(ref oDataSetInput, "ACT_FINISH_DATE_MANUAL", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.None);
                sNewTime = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetInput);

                sParameters = new List<string>();
                sParameters.Add(sNewTime);
                sParameters.Add(iTaskId.ToString());
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.SQLs.SET_DET_REMOVEFLOW, sParameters));

                sParameters = new List<string>();
                sParameters.Add(iTaskId.ToString());
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.SQLs.DEL_ALL_ASSIGN_WASSIGN, sParameters));

                // All three statements go to ExecuteSQL in one call. On failure it adds
                // DB_GET_DATA_FAIL and a detail row, and the log entry below is skipped.
                if (oDBManager.ExecuteSQL(sSQLList) != CEnumerator.ReturnCode.Success)
                {
                    enReturnCode = CEnumerator.ReturnCode.Error;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, (int)CEnumerator.Database.Messages.DB_GET_DATA_FAIL, null));
                    oTools.FillProcessDetails(oDtErrors, iTaskId, string.Empty, CEnumerator.Objects.Task, iTaskId, oDataSet1.Tables[0].Rows[0]["TASK_NAME"].ToString(), CEnumerator.ReturnCode.Error, moBaton.Messages[moBaton.Messages.Count - 1]);
                    return enReturnCode;

                }

                // The log entry is written only after the batch succeeds, and it carries
                // iTaskRevNo.
                LogOperation(CEnumerator.LogOperations.RemoveWorkflow, CEnumerator.Objects.Task, iTaskId, iTaskRevNo, "Workflow flushed.");
                enReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // On an exception an UNHANDLED message is added, no detail row goes into
                // oDtErrors, and the result stays Error.
                oMessageDetails = new List<string>();
                oMessageDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.General.Messages.UNHANDLED, oMessageDetails));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oWorkflow = null;
                oTools = null;
                oDataSet = null;
                oDataSet2 = null;
                oDataSet1 = null;
                oDataSetInput = null;
                oDataRow = null;
                oDataTable = null;
                sSQLList = null;
                sParameters = null;
                oMessageDetails = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Queues a schedule notification mail about task iTaskId, with iWBSId choosing the
        /// template. The mail goes to every login returned by the task's recipient query. If that
        /// query returns no rows, nothing is sent and Success is returned. Placeholders in the
        /// subject and body are resolved before a single mail with one recipient row per login is
        /// inserted through the mail component.
        /// </summary>
        private CEnumerator.ReturnCode SendMailTaskSchedule(int iTaskId, int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CTools oTools;
            CUtility oUtility;
            CMail oMail;
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Error;
            CEnumerator.ReturnCode enReturnCode1 = CEnumerator.ReturnCode.Error;
            DataSet oDataSet = null;
            DataSet oDataSet1 = null;
            DataSet oDataSetInput = null;
            DataRow oDataRow = null;
            List<string> oMessageDetails = null;
            List<string> sSQLList = null;
            List<string> sParameters = null;
            Dictionary<string, string> dItems = null;
            string sSQL = string.Empty;
            string sMessage = string.Empty;
            string sSubject = string.Empty;
            string sTempSubject = string.Empty;
            string sTempMessage = string.Empty;
            string[] sOriginals = new string[2];


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // Both ids must be positive; if either is below 1 the method stops with
                // MANDATORY_INFO_MISSING.
                if (iTaskId < 1 || iWBSId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.MANDATORY_INFO_MISSING, null));
                    return enReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                oMail = new CMail(ref moBaton);

                sSQLList = new List<string>();
                sParameters = new List<string>();
                sParameters.Add(iTaskId.ToString());
                // GET_ALLCON_FOR_SCH_ALERT lists the recipients, and each row must carry a
                // LOGIN_NAME, which the recipient loop reads.
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.SQLs.GET_ALLCON_FOR_SCH_ALERT, sParameters));
                oDataSet = oDBManager.GetData(sSQLList);
                if (oDataSet == null || oDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, (int)CEnumerator.Database.Messages.DB_GET_DATA_FAIL, null));
                    return enReturnCode;
                }

                // With zero recipient rows the whole mail block is skipped, and the method falls
                // through to Success.
                if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    sSQLList = new List<string>();

                    sParameters = new List<string>();
                    // The template is looked up by the Internal mail type and the WBS id; only row
                    // 0 is used if several rows come back.
                    sParameters.Add(((int)CEnumerator.Mail.Types.Internal).ToString());
                    sParameters.Add(iWBSId.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Mail.SQLs.GET_TEMPLATE, sParameters));
                    oDataSet1 = oDBManager.GetData(sSQLList);
                    if (oDataSet1 == null || oDataSet1.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, (int)CEnumerator.Database.Messages.DB_GET_DATA_FAIL, null));
                        return enReturnCode;
                    }

                    // Subject and message fall back independently. A template with an empty
                    // MAIL_SUBJECT but a filled MAIL_MESSAGE gives the built-in subject with the
                    // stored message; no template row gives both defaults.
                    if (oDataSet1.Tables[0].Rows.Count == 0 || oDataSet1.Tables[0].Rows[0]["MAIL_SUBJECT"].ToString().Length == 0)
                    {
                        sTempSubject = "Task <<Task Name>> has been scheduled";
                        sSubject = sTempSubject;
                    }
                    else
                    {
                        sSubject = oDataSet1.Tables[0].Rows[0]["MAIL_SUBJECT"].ToString();
                    }

                    if (oDataSet1.Tables[0].Rows.Count == 0 || oDataSet1.Tables[0].Rows[0]["MAIL_MESSAGE"].ToString().Length == 0)
                    {
                        dItems = new Dictionary<string, string>();
                        // The default body is an intro line followed by a vertical table of label
                        // and value pairs separated by ':'. Every value except Scheduled On is a
                        // placeholder for MessageInterpreter; Scheduled On is filled now with the
                        // current display date and time.
                        sTempMessage = "The following task is scheduled.\n\n";
                        dItems.Add("Task Name", "<<Task Name>>");
                        dItems.Add("Task Information", "<<Task Information>>");
                        dItems.Add("Project ID", "<<Project ID>>");
                        dItems.Add("Project Description", "<<Project Description>>");
                        dItems.Add("Scheduled By", "<<Scheduled By>>");
                        dItems.Add("Scheduled On", oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DisplayDateTimeFormat));
                        sTempMessage += oTools.CreateHTMLTableVertical(dItems, ":");
                        sMessage = sTempMessage;
                    }
                    else
                    {
                        sMessage = oDataSet1.Tables[0].Rows[0]["MAIL_MESSAGE"].ToString();
                    }

                    // MessageInterpreter takes the subject and message together through one ref
                    // array, index 0 for the subject and index 1 for the message, and both are
                    // read back from the same slots. It runs on stored templates as well as on the
                    // defaults.
                    sOriginals[0] = sSubject;
                    sOriginals[1] = sMessage;
                    oUtility.MessageInterpreter(ref sOriginals, (int)CEnumerator.Mail.InterpreterSource.Task, iTaskId, 0, 0, 0);
                    sSubject = sOriginals[0];
                    sMessage = sOriginals[1];

                    // The mail component supplies the Insert schema holding the INPUT_MAIN and
                    // INPUT_MAIL_RECIPIENTS_INTERNAL tables used below; if that call fails, the
                    // method returns Error without adding a message of its own.
                    oDataSetInput = new DataSet();
                    if (oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDataSetInput) != CEnumerator.ReturnCode.Success)
                    {
                        return enReturnCode;
                    }
                    oDataRow = oDataSetInput.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID 1 ties this single mail row to each recipient row below, which
                    // use the same value.
                    oDataRow["PROCESS_ID"] = 1;
                    oDataRow["SUBJECT"] = sSubject;
                    oDataRow["MESSAGE"] = sMessage;
                    oDataRow["OBJECT_ID"] = iTaskId;
                    oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;
                    oDataRow["PRIORITY"] = 0;
                    // OPERATION_ID marks the mail as a task schedule notice, and PRIORITY is set
                    // to 0.
                    oDataRow["OPERATION_ID"] = (int)CEnumerator.Mail.Operations.SendTaskSchedule;
                    oDataRow["EXT_MAIL_TYPE"] = (int)CEnumerator.Mail.Types.External;
                    oDataSetInput.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                    oDataSetInput.AcceptChanges();

                    // One recipient row is added per login, each as an actual recipient; three
                    // logins give three rows under the one mail. Duplicate logins are added as
                    // they come.
                    for (int iIndex = 0; iIndex < oDataSet.Tables[0].Rows.Count; iIndex++)
                    {
                        oDataRow = oDataSetInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                        oDataRow["PROCESS_ID"] = 1;
                        oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[iIndex]["LOGIN_NAME"].ToString();
                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientModes.ActualRecipient;
                        oDataSetInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                        oDataSetInput.AcceptChanges();
                    }

                    // Both Success and SuccessWithNotification count as sent; any other result
                    // returns Error.
                    enReturnCode1 = oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDataSetInput, true);
                    if (enReturnCode1 != CEnumerator.ReturnCode.Success && enReturnCode1 != CEnumerator.ReturnCode.SuccessWithNotification)
                    {
                        enReturnCode = CEnumerator.ReturnCode.Error;
                        return enReturnCode;
                    }
                }
                // Reached both after a mail has been queued and when there were no recipients.
                enReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // An exception adds an UNHANDLED message and returns Error, because the result is
                // set to Success only at the end of the try block.
                oMessageDetails = new List<string>();
                oMessageDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.General.Messages.UNHANDLED, oMessageDetails));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oMail = null;
                oTools = null;
                oDataSet = null;
                oDataSet1 = null;
                oDataSetInput = null;
                oDataRow = null;
                sSQLList = null;
                sParameters = null;
                oMessageDetails = null;
                sOriginals = null;
            }
            return enReturnCode;
        }
    }
}
