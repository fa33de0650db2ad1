/*
 * Imports a batch of tasks into a work breakdown structure in two passes over the caller's
 * dataset. The first pass creates one task per INPUT_MAIN row through ManageTask and resolves each
 * parent from an earlier row's SL_NO. It then writes the new task id back into the row and into
 * matching INPUT_TASK_LINKED_WBS rows. The second pass sends each linked-WBS row, with its owning
 * task row, to TaskLinking. When a bulk operation id is present, progress and a final status go to
 * UpdateBulkOperation, and the annotated dataset is saved as an XML log file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime;
using System.Web;
using Newtonsoft.Json.Linq;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Document;
using System.Web.Services.Description;
using System.IO.Ports;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using DocumentType = Wrench_Shared.CEnumerator.Document.DocumentType;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using DBOperators = Wrench_Shared.CEnumerator.DBManager.DBOperators;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Creates every task in oDsInput under iWBSId and falls back to iParentTaskId as the
        /// parent when a row names none. oDsInput is changed in place: status, error and id columns
        /// are added and filled, so the caller can read per-row results. The return value folds
        /// only the ManageTask results of the first pass; the linking pass records its results on
        /// the rows but does not change the value returned.
        /// </summary>
        public ReturnCode BulkImport(ref DataSet oDsInput,int iWBSId, int iParentTaskId)
        {
            // Each helper is built on the shared moBaton, so messages they raise go to the same
            // collection that ManageMessage later reads per process id.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            // enResult holds the latest single result, and enfResult holds the folded overall
            // result. Unknown marks that no task has been processed yet.
            ReturnCode enResult = ReturnCode.Failed;
            ReturnCode enfResult = ReturnCode.Unknown;
            CUtility oCUtility = new CUtility(ref moBaton);
            List<string> sMessageArgs = null;
            DataSet oDSTask = null;
            DataSet oDsTemp;
            DataSet oDSWIPNew;
            DataRow oDRNew;
            DataRow[] oDrTemp;
            DataRow[] oDrExceptionParent;
            string strErrorMsg = string.Empty;
            string strName = string.Empty;
            int iProcessId = 0;
            int iTotalRows = 0;
            int iParentId = -1;
            int iNewParentId = -1;
            int iTaskId = -1;
            int iStatus = -1;
            List<string> lSQL = null;
            List<string> lschemas = null;
            DataSet oDsParm;
            string sSQL = string.Empty;
            DataSet oDsBulkOps = null;
            DataRow oDrIns = null;
            int iChkStatus = -5;
            int iBulkOperationId = -1;
            try
            {
                // Opens the diagnostics measurement that WrenchDiagnosis(WriteInfo) closes in the
                // finally block.
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.CPUCycles);

                // A missing dataset, a missing INPUT_MAIN table or an empty INPUT_MAIN table is
                // fatal: one FTL message is added and Failed is returned before any bulk-operation
                // record is touched.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 2), string.Empty, -1, -1, String.Empty, 1, null, MessageType.FTL);
                    return enResult;
                }

                // When validation does not pass, Failed is returned at once. Any messages come
                // from ValidateDataBulkImport itself.
                if (ValidateDataBulkImport(oDsInput) != CEnumerator.ReturnCode.Pass) { return enResult; }


                // Adds any missing working columns to the caller's INPUT_MAIN. SL_NO and
                // PARENT_SL_NO carry the row keys used for parent lookup, IS_SUMMARY is set on
                // rows that turn out to be parents, and the two underscore columns hold each row's
                // result code and error text.
                if(oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SL_NO")==false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("SL_NO", typeof(int));
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PARENT_SL_NO") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("PARENT_SL_NO", typeof(int));
                }


                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_SUMMARY") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("IS_SUMMARY", typeof(int));
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TASK_CURRENT_STATUS") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("TASK_CURRENT_STATUS", typeof(int));
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                }
                    




                // The create-task schema is the template for each per-row work dataset. These
                // extra columns are added once here so that every Copy taken in the loop already
                // has them.
                oDsTemp = GetSchemaCreateTask();
                if(oDsTemp.Tables["INPUT_MAIN"].Columns.Contains("CREATED_BY") == false)
                {
                    oDsTemp.Tables["INPUT_MAIN"].Columns.Add("CREATED_BY", typeof(string));
                }


                if (oDsTemp.Tables["INPUT_MAIN"].Columns.Contains("CREATED_ON") == false)
                {
                    oDsTemp.Tables["INPUT_MAIN"].Columns.Add("CREATED_ON", typeof(DateTime));
                }


                if (oDsTemp.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_") == false)
                {
                    oDsTemp.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                }

                if (oDsTemp.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_") == false)
                {
                    oDsTemp.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                }

                if (oDsTemp.Tables["INPUT_MAIN"].Columns.Contains("PART_NO") == false)
                {
                    oDsTemp.Tables["INPUT_MAIN"].Columns.Add("PART_NO", typeof(string));
                }


                if (oDsTemp.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUMMARY_TASK_UPDATION") == false)
                {
                    oDsTemp.Tables["INPUT_MAIN"].Columns.Add("SKIP_SUMMARY_TASK_UPDATION", typeof(int));
                }

              


                // The row count is taken before the loop. Rows merged back into INPUT_MAIN during
                // the loop therefore do not extend it.
                iTotalRows = oDsInput.Tables["INPUT_MAIN"].Rows.Count;

                // The bulk operation id is read from the first row only. If the column is absent,
                // iBulkOperationId stays -1 and all progress, status and log-file steps are
                // skipped. If the value does not parse, it becomes 0: the TOTAL_COUNT record below
                // is still sent, but every later step guarded by iBulkOperationId > 0 is skipped.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationId);
                    oDsBulkOps = new DataSet();
                    oDsBulkOps = oCUtility.GetSchemaBulkOperation();

                    // Records the expected total before any task is created. For example, 40 input
                    // rows give TOTAL_COUNT 40, against which the PROCESS_COUNT updates below
                    // count up.
                    oDrIns = oDsBulkOps.Tables["INPUT_MAIN"].NewRow();
                    oDrIns["PROCESS_ID"] = 1;
                    oDrIns["BULK_OPERATION_ID"] = iBulkOperationId;
                    oDrIns["TOTAL_COUNT"] = iTotalRows;
                    oDsBulkOps.Tables["INPUT_MAIN"].Rows.Add(oDrIns);
                    oCUtility.UpdateBulkOperation(oDsBulkOps);
                }




                for (int i = 0; i < iTotalRows; i++)
                {
                    oDSTask = new DataSet();

                    // Unparsable PROCESS_ID or TASK_ID values become 0. iTaskId is the incoming id
                    // that linked-WBS rows use in PRE_TASK_ID.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(),out iProcessId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["TASK_ID"].ToString(), out iTaskId);

                    // Only the first INPUT_MAIN row of the returned per-process dataset is read
                    // below. Its child tables are merged into the work dataset as they are.
                    oDSTask = oCTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInput, true);

                    // A fresh copy of the template is taken for each row, so the rows and child
                    // tables of earlier tasks never reach the next ManageTask call.
                    oDSWIPNew = oDsTemp.Copy();
                    oDRNew = oDSWIPNew.Tables["INPUT_MAIN"].NewRow();

                    // iParentId is reset for each row. A PARENT_ID of 0, negative or unparsable
                    // leaves it at 0, so the task falls back to iParentTaskId at the check below.
                    iParentId = 0;
                    int.TryParse(oDSTask.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"].ToString(), out iNewParentId);

                    if (iNewParentId > 0)
                    {
                        // PARENT_ID is looked up as another row's SL_NO. After a row is processed,
                        // its SL_NO is set to its incoming TASK_ID and its TASK_ID to the created
                        // id before it is merged back. A parent listed earlier in the batch can
                        // thus supply its new TASK_ID here.
                        oDrTemp = oDsInput.Tables["INPUT_MAIN"].Select("SL_NO=" + iNewParentId);

                        if (oDrTemp.Length > 0)
                        {
                            int.TryParse(oDrTemp[0]["TASK_ID"].ToString(), out iParentId);

                            // Marks the matched parent row in the caller's dataset as a summary
                            // task, so the returned data shows which imported rows became parents.
                            oDrTemp[0]["IS_SUMMARY"] = 1;


                        }
                        else if (iNewParentId > 0)
                        {
                            // When no row carries that SL_NO, the PARENT_ID value is used directly
                            // as a task id.
                            iParentId = iNewParentId;
                        }
                    }



                    // If the parent row's TASK_ID does not parse, iParentId is 0 here too, so that
                    // case also falls back to iParentTaskId. If iParentTaskId is not positive
                    // either, PARENT_ID is left unset below.
                    if(iParentId==0 ) { iParentId = iParentTaskId; }

                    oDRNew["PROCESS_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    oDRNew["WBS_ID"] = iWBSId;

                    // Every task created by this import is sent with SKIP_SUMMARY_TASK_UPDATION
                    // set to 1.
                    oDRNew["SKIP_SUMMARY_TASK_UPDATION"] = 1;

                    strName = oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_NAME"].ToString();
                    // Longer names are cut to 251 characters plus "...", 254 in all. A
                    // 300-character name becomes 254 characters, and a name of exactly 254 is kept
                    // as is.
                    if(strName.Length > 254)
                    {
                        strName = strName.Substring(0, 251);
                        strName = strName + "...";
                    }
                    oDRNew["TASK_NAME"] = strName;

                    oDRNew["GENO_KEY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"];

                    if (iParentId > 0)
                    {
                        oDRNew["PARENT_ID"] = iParentId;
                    }

                    oDRNew["TASK_CODE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_CODE"];
                    oDRNew["TASK_REVNO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_REVNO"];
                    oDRNew["REMARKS"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["REMARKS"];
                    oDRNew["WF_TEAM_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"];
                    oDRNew["CONTRIBUTION_TO_PROJECT"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TO_PROJECT"];
                    oDRNew["CHECKLIST_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CHECKLIST_ID"];
                    oDRNew["SYSTEM_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"];
                    oDRNew["AREACODE_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"];
                    oDRNew["PRIORITY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PRIORITY"];
                    oDRNew["IS_MILESTONE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IS_MILESTONE"];
                    oDRNew["IS_CUST_SCH"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IS_CUST_SCH"];
                    oDRNew["CUST_WEIGHTAGE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CUST_WEIGHTAGE"];
                    oDRNew["BUDGETED_COST"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_COST"];
                    oDRNew["FORECAST_START_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"];
                    oDRNew["FORECAST_FINISH_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"];
                    oDRNew["INTR_START_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"];
                    oDRNew["INTR_FINISH_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"];
                    oDRNew["PLAN_START_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"];
                    oDRNew["PLAN_FINISH_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"];
                    oDRNew["CONSTRAINT_START"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"];
                    oDRNew["CONSTRAINT_FINISH"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"];
                    oDRNew["IS_DOCUMENTTASK"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IS_DOCUMENTTASK"];
                    oDRNew["DOC_GENO_KEY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"];
                    oDRNew["DOC_NO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"];
                    oDRNew["SHEET_NO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"];
                    oDRNew["CLIENT_DOC_NO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"];
                    oDRNew["VENDOR_DOC_NO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"];
                    oDRNew["DOC_CREATED_ON"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["DOC_CREATED_ON"];
                    oDRNew["DOC_ORGIN_CODE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"];
                    oDRNew["ORGIN_NAME_CODE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"];
                    oDRNew["APR_REQ_CODE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"];
                    oDRNew["PART_GENO_KEY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PART_GENO_KEY"];
                    oDRNew["ADJACENT_TASK_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ADJACENT_TASK_ID"];
                    oDRNew["AFTER_BEFORE_ADJACENT_TASK"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["AFTER_BEFORE_ADJACENT_TASK"];

                    oDRNew["CREATED_BY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CREATED_BY"];
                    oDRNew["CREATED_ON"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"];

                    // BUDGETED_QUANTITY is copied only when both tables have the column. The other
                    // fields are copied unconditionally, so each one must exist in both the
                    // per-process row and the create schema.
                    if (oDSTask.Tables["INPUT_MAIN"].Columns.Contains("BUDGETED_QUANTITY") && oDRNew.Table.Columns.Contains("BUDGETED_QUANTITY"))
                    {
                        oDRNew["BUDGETED_QUANTITY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"];
                    }

                    oDRNew["WEIGHTAGE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["WEIGHTAGE"];
                    oDRNew["UOM"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["UOM"];
                    oDRNew["CONTRIBUTION_TOWARDS"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TOWARDS"];
                    oDRNew["CONVERSION_FACTOR"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONVERSION_FACTOR"];
                    oDRNew["AS_BUILT_QUANTITY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["AS_BUILT_QUANTITY"];
                    oDRNew["PROGRESS_VALUE_TYPE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"];
                    oDRNew["ALPHA_VALUE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"];
                    oDRNew["BETA_VALUE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"];
                    oDRNew["BETA_DISTRIBUTION_TYPE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"];
                    oDRNew["BETA_INTERVAL"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"];
                    oDRNew["IS_SUMMARY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"];
                    oDRNew["CAPTURE_WEIGHTAGE_AS"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CAPTURE_WEIGHTAGE_AS"];
                    oDRNew["BUDGETED_DURATION"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"];
                    oDRNew["FORECAST_DURATION"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"];
                    oDRNew["FORECAST_COST"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["FORECAST_COST"];
                    oDRNew["FORECAST_QUANTITY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"];
                    oDRNew["ACTUAL_DURATION"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_DURATION"];
                    oDRNew["ACTUAL_COST"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_COST"];
                    oDRNew["ACTUAL_QUANTITY"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"];
                    oDRNew["PLANNING_MODE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PLANNING_MODE"];
                    oDRNew["WBS_CODE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"];
                    oDRNew["IGNORE_CHILD_SUMMARY_WEIGHTAGE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"];
                    oDRNew["BOOK_RESOURCE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["BOOK_RESOURCE"];
                    oDRNew["EDIT_ACTUAL"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["EDIT_ACTUAL"];
                    oDRNew["EARLY_START_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"];
                    oDRNew["EARLY_FINISH_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"];
                    oDRNew["EARLY_PERCENT"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["EARLY_PERCENT"];
                    oDRNew["LATE_START_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"];
                    oDRNew["LATE_FINISH_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"];
                    oDRNew["LATE_PERCENT"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["LATE_PERCENT"];
                    oDRNew["DOC_WF_TEAM_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"];
                    oDRNew["AUTO_SCHEDULE_ENABLED"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["AUTO_SCHEDULE_ENABLED"];
                    oDRNew["CALENDAR_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"];
                    oDRNew["CONSTRAINT_TYPE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_TYPE"];
                    oDRNew["CONSTRAINT_DATE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_DATE"];
                    oDRNew["PREDECESSORS"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PREDECESSORS"];
                    oDRNew["MSP_TASK_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["MSP_TASK_ID"];
                    oDRNew["IS_INACTIVE"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IS_INACTIVE"];
                    oDRNew["TOTAL_FLOAT"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["TOTAL_FLOAT"];
                    oDRNew["CHECK_IN_REQUIRED"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"];
                    oDRNew["IS_PROJECTED_PROGRESS"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["IS_PROJECTED_PROGRESS"];
                    oDRNew["ACTIVITY_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"];
                    oDRNew["SUB_ACTIVITY_ID"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"];




                    // The single new row and the per-process child tables (resources, access, rule
                    // sets, rules, custom properties, external links) make up the whole create
                    // request. AcceptChanges leaves every row Unchanged before ManageTask receives
                    // the dataset by ref.
                    oDSWIPNew.Tables["INPUT_MAIN"].Rows.Add(oDRNew);
                    oDSWIPNew.Tables["INPUT_TASK_RESOURCES_CREATE"].Merge(oDSTask.Tables["INPUT_TASK_RESOURCES_CREATE"]);
                    oDSWIPNew.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Merge(oDSTask.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"]);
                    oDSWIPNew.Tables["INPUT_RULE_SET_CREATE"].Merge(oDSTask.Tables["INPUT_RULE_SET_CREATE"]);
                    oDSWIPNew.Tables["INPUT_RULE_CREATE"].Merge(oDSTask.Tables["INPUT_RULE_CREATE"]);
                    oDSWIPNew.Tables["TASK_CUSTOM_PROPERTY"].Merge(oDSTask.Tables["TASK_CUSTOM_PROPERTY"]);
                    oDSWIPNew.Tables["TASK_RULE_CUSTOM_PROPERTY"].Merge(oDSTask.Tables["TASK_RULE_CUSTOM_PROPERTY"]);
                    oDSWIPNew.Tables["INPUT_TASK_EXTERNAL_LINK"].Merge(oDSTask.Tables["INPUT_TASK_EXTERNAL_LINK"]);
                    oDSWIPNew.AcceptChanges();

                    // ManageTask works on the work dataset. The created TASK_ID and PARENT_ID are
                    // read back from its INPUT_MAIN row further down.
                    enResult = ManageTask(ref oDSWIPNew, Task.Operations.Create);

                    // Reports progress after each row whatever the outcome. After the third row,
                    // for example, PROCESS_COUNT is 3.
                    if (iBulkOperationId > 0)
                    {
                        oDsBulkOps = new DataSet();
                        oDsBulkOps = oCUtility.GetSchemaBulkOperation();

                        oDrIns = oDsBulkOps.Tables["INPUT_MAIN"].NewRow();
                        oDrIns["PROCESS_ID"] = 1;
                        oDrIns["BULK_OPERATION_ID"] = iBulkOperationId;
                        oDrIns["PROCESS_COUNT"] = i+1;
                        oDsBulkOps.Tables["INPUT_MAIN"].Rows.Add(oDrIns);
                        oCUtility.UpdateBulkOperation(oDsBulkOps);
                    }

                    // Folds results with Failed taking precedence over ValueExists, which takes
                    // precedence over Pass. The first result is taken as is. From Pass, only Pass,
                    // Failed or ValueExists replace it. From ValueExists, only Failed does. Once
                    // Failed, the result never changes. For example, Pass, ValueExists, Pass
                    // yields ValueExists.
                    switch (enfResult)
                    {
                        case CEnumerator.ReturnCode.Unknown:

                            enfResult = enResult;
                            break;

                            case CEnumerator.ReturnCode.Pass:
                            if(enResult== CEnumerator.ReturnCode.Pass || enResult == CEnumerator.ReturnCode.Failed || enResult == CEnumerator.ReturnCode.ValueExists)
                            {
                                enfResult = enResult;
                            }


                            break;

                            case CEnumerator.ReturnCode.ValueExists:
                                if(enResult==CEnumerator.ReturnCode.Failed)
                                {
                                    enfResult = enResult;
                                }
                            break;
                    }

                    // The buffer is cleared first, so ManageMessage writes only this process id's
                    // messages, and no text from a previous row carries over.
                    strErrorMsg = string.Empty;
                    oCTools.ManageMessage(iProcessId, ref strErrorMsg);

                    // Stamps the result code and error text on the per-process row. SL_NO takes
                    // the incoming TASK_ID and PARENT_SL_NO the incoming PARENT_ID, both before
                    // they are replaced with the created values below.
                    oDSTask.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)enResult;
                    oDSTask.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] =    strErrorMsg.ToString();
                    oDSTask.Tables["INPUT_MAIN"].Rows[0]["SL_NO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                    oDSTask.Tables["INPUT_MAIN"].Rows[0]["PARENT_SL_NO"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"];
                    if (oDSWIPNew.Tables["INPUT_MAIN"].Columns.Contains("TASK_ID"))
                    {

                        // Linked-WBS rows that point at this task's incoming id in PRE_TASK_ID are
                        // rewritten. On Failed they are cleared to DBNull. On any other result
                        // they get the TASK_ID now in the work row, so the linking pass uses
                        // created ids.
                        if (oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows.Count > 0)
                        {
                            oDrExceptionParent = null;
                            oDrExceptionParent = oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Select("PRE_TASK_ID = '" + iTaskId + "'");

                            if(enResult== CEnumerator.ReturnCode.Failed)
                            {
                                if (oDrExceptionParent != null && oDrExceptionParent.Length > 0)
                                {
                                    for (int t = 0; t < oDrExceptionParent.Length; t++)
                                    {
                                        oDrExceptionParent[t]["PRE_TASK_ID"] = System.DBNull.Value;
                                    }
                                }

                            }

                            else if (oDrExceptionParent != null && oDrExceptionParent.Length > 0)
                            {
                                for (int t = 0; t < oDrExceptionParent.Length; t++)
                                {
                                    oDrExceptionParent[t]["PRE_TASK_ID"] = oDSWIPNew.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                                }
                            }
                           
                        }



                        // Replaces the incoming TASK_ID with the value from the work row after
                        // ManageTask. This is the id that later child rows find through SL_NO.
                        oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = oDSWIPNew.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                    }
                    if (oDSWIPNew.Tables["INPUT_MAIN"].Columns.Contains("PARENT_ID"))
                    {
                        oDSTask.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"] = oDSWIPNew.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"];
                    }

                    // Every processed row leaves this pass with TASK_CURRENT_STATUS 0, whatever
                    // its result.
                    oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_CURRENT_STATUS"] = 0;
                    oDSTask.AcceptChanges();

                    // After a successful create, fields outside the create schema are written with
                    // a separate update. Each non-empty field adds one SET fragment, and the
                    // fragments are joined with commas. For example, PREDECESSORS "3FS" plus
                    // MSP_TASK_ID "12" gives two fragments. If no field qualifies, no SQL runs.
                    if (enResult == CEnumerator.ReturnCode.Pass) 
                    {
                        oDsParm = new DataSet();
                        sSQL = string.Empty;


                        // IS_EXPORTABLE is always written as 1 whenever the row's value is greater
                        // than 0.
                        if (oDSTask.Tables["INPUT_MAIN"].Select("IS_EXPORTABLE > 0").Length > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "IS_EXPORTABLE", DataTypes.CBool, "1", DBOperators.Equal);
                            if (sSQL.Length > 0)
                            {
                                sSQL += "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                            else
                            {
                                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                        }



                        if (oDSTask.Tables["INPUT_MAIN"].Select("PREDECESSORS <> ''").Length > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "PREDECESSORS", DataTypes.CVarString2, oDSTask.Tables["INPUT_MAIN"].Rows[0]["PREDECESSORS"].ToString(), DBOperators.Equal);
                            if (sSQL.Length > 0)
                            {
                                sSQL += "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                            else
                            {
                                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                        }

                        if (oDSTask.Tables["INPUT_MAIN"].Select("PRED_TASK_IDS <> ''").Length > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "PRED_TASK_IDS", DataTypes.CVarString2, oDSTask.Tables["INPUT_MAIN"].Rows[0]["PRED_TASK_IDS"].ToString(), DBOperators.Equal);
                            if (sSQL.Length > 0)
                            {
                                sSQL += "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                            else
                            {
                                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                        }


                        if (oDSTask.Tables["INPUT_MAIN"].Select("PRED_DETAILS <> ''").Length > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "PRED_DETAILS", DataTypes.CVarString2, oDSTask.Tables["INPUT_MAIN"].Rows[0]["PRED_DETAILS"].ToString(), DBOperators.Equal);
                            if (sSQL.Length > 0)
                            {
                                sSQL += "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                            else
                            {
                                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                        }

                        if (oDSTask.Tables["INPUT_MAIN"].Select("TASK_LEVEL > 0").Length > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "TASK_LEVEL", DataTypes.CBool, oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_LEVEL"].ToString(), DBOperators.Equal);
                            if (sSQL.Length > 0)
                            {
                                sSQL += "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                            else
                            {
                                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                        }

                        if (oDSTask.Tables["INPUT_MAIN"].Select("MSP_TASK_ID <> ''").Length > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "MSP_TASK_ID", DataTypes.CVarString2, oDSTask.Tables["INPUT_MAIN"].Rows[0]["MSP_TASK_ID"].ToString(), DBOperators.Equal);
                            if (sSQL.Length > 0)
                            {
                                sSQL += "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                            else
                            {
                                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                            }
                        }



                        // The statement is built from query 1003 with two arguments, the joined
                        // SET clause and the created TASK_ID, in that order. A failed execution
                        // only adds an FTL message. The row's status and the folded result stay as
                        // ManageTask left them.
                        if (sSQL.Length > 0)
                        {
                            if (oCDBManager == null)
                            {
                                oCDBManager = new CDBManager(ref moBaton);
                            }
                            lschemas = new List<string>();
                            lschemas.Add(sSQL);
                            lschemas.Add(oDSTask.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString());
                           

                            lSQL = new List<string>();
                            lSQL.Add(CSQLManager.GetSQL(Modules.WBS, 1003, lschemas));

                            if (oCDBManager.ExecuteSQL(lSQL) != ReturnCode.Pass)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, 26), string.Empty, -1, -1, String.Empty, 1, null, MessageType.FTL);
                            }
                        }

                    }




                    // Merges the annotated row back into the caller's INPUT_MAIN. This is how
                    // later iterations' SL_NO lookups and the final status count see its outcome
                    // and new ids.
                    oDsInput.Tables["INPUT_MAIN"].Merge(oDSTask.Tables["INPUT_MAIN"]);

                    // PROCESS_DETAILS is merged only when the per-process dataset has it. The
                    // caller's dataset must then already contain a PROCESS_DETAILS table.
                    if (oDSTask.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oDSTask.Tables["PROCESS_DETAILS"]);
                    }
                   
                    oDsInput.AcceptChanges();
                }


                // SUC_TASKS is added to the linked-WBS table when absent, so the per-row clones
                // below carry the column into TaskLinking.
                if (oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Columns.Contains("SUC_TASKS") == false)
                {
                    oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Columns.Add("SUC_TASKS", typeof(int));
                }

                // Second pass: each linked-WBS row is linked separately. Its PRE_TASK_ID values
                // were already rewritten in the first pass.
                for (int i=0;i< oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows.Count ; i++)
                {
                    oDSTask = new DataSet();
                    // Clone copies the schema only. The request holds just this link row and the
                    // first INPUT_MAIN row with the same PROCESS_ID.
                    oDSTask = oDsInput.Clone();
                    oDrExceptionParent = null;
                    int.TryParse (oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows[i]["PROCESS_ID"].ToString(),out iProcessId);
                    oDrExceptionParent = oDsInput.Tables["INPUT_MAIN"].Select("PROCESS_ID = " + iProcessId);

                    oDSTask.Tables["INPUT_TASK_LINKED_WBS"].ImportRow(oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows[i]);
                    if (oDrExceptionParent != null && oDrExceptionParent.Length > 0)
                    {
                        oDSTask.Tables["INPUT_MAIN"].ImportRow(oDrExceptionParent[0]);
                    }


                    if (oDSTask.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_") == false)
                    {
                        oDSTask.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                    }

                    if (oDSTask.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_") == false)
                    {
                        oDSTask.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                    }

                    // Rows whose stored status is -1 are not linked. An empty or unparsable status
                    // parses to 0 and is linked.
                    int.TryParse( oDSTask.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"].ToString(),out iStatus);

                    if (iStatus != -1)
                    {
                        // TaskLinking reads the link rows under the name
                        // INPUT_TASK_LINKED_WBS_CREATE. The rename applies only to this clone.
                        oDSTask.Tables["INPUT_TASK_LINKED_WBS"].TableName = "INPUT_TASK_LINKED_WBS_CREATE";
                        enResult = TaskLinking(oDSTask);

                        strErrorMsg = string.Empty;
                        oCTools.ManageMessage(iProcessId, ref strErrorMsg);

                        // The row's status is overwritten with the linking result. On failure the
                        // linking messages are appended to any error text already stored from the
                        // create step.
                        oDSTask.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)enResult;

                        if (enResult != CEnumerator.ReturnCode.Pass)
                        {
                            oDSTask.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = oDSTask.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"].ToString() + strErrorMsg.ToString();
                        }

                        oDsInput.Tables["INPUT_MAIN"].Merge(oDSTask.Tables["INPUT_MAIN"]);
                    }
                }

                // The return value is the folded create result. Linking outcomes affect only the
                // per-row statuses used for the bulk status below.
                enResult = enfResult;


                if (iBulkOperationId > 0)
                {
                    oDrTemp = null;

                    // Counts rows whose status is not Pass. For example, with 10 rows: 0 such rows
                    // give Success, 3 give PartialFailed, and 10 give Failed. Linking failures
                    // count here because they overwrote the row status.
                    oDrTemp = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + (int)CEnumerator.ReturnCode.Pass);
                    if (oDrTemp.Length > 0)
                    {
                        if (oDrTemp.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)//ALL FAILED
                        {
                            iChkStatus = (int)BulkOperationStatus.Failed;
                        }
                        else
                        {
                            iChkStatus = (int)BulkOperationStatus.PartialFailed;
                        }
                    }
                    else
                    {
                        iChkStatus = (int)BulkOperationStatus.Success;
                    }


                    oDsBulkOps = new DataSet();
                    oDsBulkOps = oCUtility.GetSchemaBulkOperation();

                    oDrIns = oDsBulkOps.Tables["INPUT_MAIN"].NewRow();
                    oDrIns["PROCESS_ID"] = 1;
                    oDrIns["BULK_OPERATION_ID"] = iBulkOperationId;
                    oDrIns["PROCESS_STATUS"] = iChkStatus;
                    oDsBulkOps.Tables["INPUT_MAIN"].Rows.Add(oDrIns);
                    oCUtility.UpdateBulkOperation(oDsBulkOps);
                }




            }
            catch (Exception ex)
            {
                enResult = ReturnCode.Failed;
                sMessageArgs = new List<string>();
                sMessageArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 1, sMessageArgs), string.Empty, -1, -1, String.Empty, 1, null, MessageType.FTL);

            }
            finally
            {
                // Runs even after an exception in the main block. Any failure here is swallowed,
                // so logging never changes the returned result.
                try
                {
                    if (iBulkOperationId > 0)
                    {

                        oCTools = new CTools(ref moBaton);
                        string strtempfilepath = string.Empty;
                        string sFullPath = string.Empty;
                        string sLog = string.Empty;
                        string sFileName = string.Empty;
                        int iFileId = -1;
                        CFileManager oCFileManager = new CFileManager(ref moBaton);
                         // The log file name is built from the bulk operation id. For id 57 it is
                         // BulkImportTask57.xml, placed in the temporary folder.
                         sFileName = "BulkImportTask" + iBulkOperationId + ".xml";
                        

                        strtempfilepath = oCFileManager.GetTempFilePath();
                        sFullPath = strtempfilepath + sFileName ;
                        if (sFullPath.Length > 0)
                        {
                            // Writes the whole annotated input dataset, schema included, so the
                            // log shows each row's status, error text and created ids.
                            oDsInput.WriteXml(sFullPath, XmlWriteMode.WriteSchema);
                        }

                        CDocument doc = new CDocument(ref moBaton);
                     


                        // If the upload fails, iFileId may stay -1. That value is still recorded
                        // below, together with a remark that the upload failed.
                        if (doc.ManageFile(DocumentType.BulkImportLogFile, sFileName, sFullPath, sFullPath, 0, ref iFileId, ".xml", -1,"", "", 0, 0, 0f, null, -1, -1) == ReturnCode.Failed)
                        {
                            sLog = "Bulk import log file upload failed";
                        }

                        oDsBulkOps = new DataSet();
                        // Fresh helper objects are built here because this block can run after the
                        // main block was left at any point.
                        oCUtility = new CUtility(ref moBaton);
                        oDsBulkOps = oCUtility.GetSchemaBulkOperation();

                        oDrIns = oDsBulkOps.Tables["INPUT_MAIN"].NewRow();
                        oDrIns["PROCESS_ID"] = 1;
                        oDrIns["BULK_OPERATION_ID"] = iBulkOperationId;
                        oDrIns["FILE_ID"] = iFileId;

                        if (sLog.Length > 0)
                        {
                            oDrIns["REMARKS"] = sLog;
                        }

                        oDsBulkOps.Tables["INPUT_MAIN"].Rows.Add(oDrIns);

                        oCUtility.UpdateBulkOperation(oDsBulkOps);
                    }
                }
                catch (Exception)
                { }


                // Closes the diagnostics measurement opened at the start. The references are then
                // released.
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.WriteInfo);
                oCDiagnostics = null;
                oCTools = null;
                oCDBManager = null;
                sMessageArgs = null;
                oDSTask = null;

                oDsTemp = null;
                oDSWIPNew = null;
                oDRNew = null;
                oDrTemp = null;
                lSQL = null;
                oDsParm = null;
                oDsBulkOps = null;
                oCUtility = null;

               
               
            }
            // Returns the folded creation result, or Failed if an exception occurred.
            return enResult;
        }
    }
}
