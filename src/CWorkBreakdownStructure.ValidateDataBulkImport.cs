/*
 * Checks a bulk-import or bulk-update DataSet of work breakdown structure tasks before it is used,
 * confirming that each of five named input tables carries its required columns. Both methods run
 * the same sequence: start diagnostics, reject a null DataSet, warn when fewer than five tables
 * arrive, then pass each table name and its comma-separated field list to
 * CTools.ValidateInputDataTable. Messages from those checks go into a local list that is merged
 * into moBaton.Messages in the finally block. Success is returned only when all five table checks
 * pass.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Collections.Generic;

using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns Success only when every one of the five table checks passes, and Failure
        /// otherwise. Any messages it produces reach the caller through moBaton.Messages rather
        /// than through the return value.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataBulkImport(DataSet odsInputData)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            // Stays null when the DataSet is null, which is how the finally block knows there is
            // nothing to merge.
            List<CMessage> loLocalMessages = null;
            string lsTableName = string.Empty;
            string lsMandatoryFields = string.Empty;
            string lsSkipFields = string.Empty;
            bool llInputMainValidation = false;
            bool llInputResourcesValidation = false;
            bool llInputItemsValidation = false;
            bool llInputRuleValidation = false;
            bool llInputLinkedWBSValidation = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (odsInputData != null)
                {
                    loLocalMessages = new List<CMessage>();
                    // A short table count only records a message and does not stop the run. Each
                    // table check still runs, and the return code depends on the five flags alone.
                    if (odsInputData.Tables.Count < 5)
                    {
                        loLocalMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 24));
                    }

                    // One CTools instance shares moBaton and serves all five table checks below.
                    CTools loTools = new CTools(ref moBaton);


                    lsTableName = "INPUT_MAIN";
                    // The verbatim literal keeps its line breaks and indentation inside the
                    // string. All of it is passed unchanged as one mandatory-field list.
                    lsMandatoryFields = @"PROCESS_ID,TASK_ID,WBS_ID,TASK_REVNO,SLNO,PARENT_ID,TASK_NAME,STATUS,FORECAST_START_DATE,FORECAST_FINISH_DATE,ACT_START_DATE,
                        CLIENT_REF,ACT_FINISH_DATE,INTR_START_DATE,INTR_FINISH_DATE,PLAN_START_DATE,PLAN_FINISH_DATE,DOC_CREATED_ON,FORCAST_DATE,
                        MEETING_DATE,PERCENT_COMPLETED,REMARKS,WF_TEAM_ID,PRIORITY,ACT_START_DATE_MANUAL,ACT_FINISH_DATE_MANUAL,STATUS_UPDATE_METHOD,
                        IS_MILESTONE,IS_CUST_SCH,IS_EXPORTABLE,IS_DOCUMENTTASK,IS_SUMMARY,IS_CUST_FAIL,CUST_WEIGHTAGE,CONTRIBUTION_TO_PROJECT,BUDGETED_COST,
                        KEY_TASK_ID,BASELINE_START_DATE,BASELINE_FINISH_DATE,DOC_TASK,BASELINE_DURATION,CHECKLIST_ID,CHECK_LIST_DESC,DOC_ORGIN_CODE,
                        ORGIN_NAME_CODE,ORIGIN_NAME,APR_REQ_CODE,CONSTRAINT_START,CONSTRAINT_FINISH,CONSTRAINT_CREATED_BY,DOC_NO,SHEET_NO,CLIENT_DOC_NO,
                        VENDOR_DOC_NO,TASK_CHAR_GROUP_ID,SYSTEM_ID,APP_STATUS_CODE,EXTERNAL_APPLINK_ID,LAST_EDITED_BY,LAST_EDITED_ON,RECIVE_BACK_ON,
                        APPROVED_BY,APPROVED_ON,CLOSED_BY,CLOSED_ON,TASK_LEVEL,TASK_CODE,WORK_PERCENT,PLANNED_PERCENT,FORECAST_PERCENT,SI_NO,
                        GROUP_CODE,UOM,QTY,PART_NO,GROUP_DESC,PART_DESCR,SYS_PART_GENEALOGY_STRING,HAS_DOCUMENT,WF_TEAM_NAME,APR_REQ_DESC,
                        DOC_ORG_DESC,GENO_KEY,GENEALOGY_STRING,DOC_GENO_KEY,DOC_GENEALOGY_STRING,PART_GENO_KEY,PART_GENEALOGY_STRING,AREACODE_ID,
                        AREA_CODE,AREA_DESCRIPTION,NEXT_MAND_DATE,ROW_STATUS,HAS_LINKED_TASK,PREDECESSORS,PRED_TASK_IDS,PRED_DETAILS,RULE_SET_NAME,HAS_ATTACHMENTS_TO_UPLOAD,CAN_UPDATE_PRED_DETAILS,
                        WEIGHTAGE,BUDGETED_QUANTITY,UOM,CONTRIBUTION_TOWARDS,CONVERSION_FACTOR,AS_BUILT_QUANTITY,PROGRESS_VALUE_TYPE,ALPHA_VALUE,BETA_VALUE,BETA_DISTRIBUTION_TYPE,BETA_INTERVAL,
                        CAPTURE_WEIGHTAGE_AS,BUDGETED_DURATION,FORECAST_DURATION,FORECAST_COST,FORECAST_QUANTITY,ACTUAL_DURATION,ACTUAL_COST,ACTUAL_QUANTITY,
                        PLANNING_MODE,WBS_CODE,IGNORE_CHILD_SUMMARY_WEIGHTAGE,BOOK_RESOURCE,EDIT_ACTUAL,
                        EARLY_START_DATE,EARLY_FINISH_DATE,EARLY_PERCENT,LATE_START_DATE,LATE_FINISH_DATE,LATE_PERCENT,
                        AUTO_SCHEDULE_ENABLED,CALENDAR_ID,CONSTRAINT_TYPE,CONSTRAINT_DATE,IS_INACTIVE,TOTAL_FLOAT,CHECK_IN_REQUIRED,IS_PROJECTED_PROGRESS";
                    // PROCESS_ID and TASK_ID are passed as skip fields only for INPUT_MAIN. The
                    // other four tables are checked without a skip list.
                    lsSkipFields = "PROCESS_ID,TASK_ID";
                    // The message list is passed by ref, so each call adds to the same list. A
                    // failure in one table does not prevent the later tables from being checked.
                    llInputMainValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields, lsSkipFields);

                    // The resource, related-item, rule and linked-WBS tables are each checked with
                    // their own short required-column list.
                    lsTableName = "INPUT_TASK_RESOURCES_CREATE";
                    lsMandatoryFields = "PROCESS_ID,LOGIN_NAME,DURATION";
                    llInputResourcesValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    lsTableName = "INPUT_TASK_RELATED_ITEMS_CREATE";
                    lsMandatoryFields = "PROCESS_ID,LINK_TYPE,OBJECT_ID,OBJECT_TYPE,WEIGHTAGE,PROGRESS_AND_CLOSURE";
                    llInputItemsValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    lsTableName = "INPUT_RULE_CREATE";
                    lsMandatoryFields = "PROCESS_ID,RULE_ID,COMPLETION_PERCENTAGE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,ACT_FINISH_DATE";
                    llInputRuleValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);


                    // The import version of this table also requires ELAG. The update version
                    // below does not.
                    lsTableName = "INPUT_TASK_LINKED_WBS";
                    lsMandatoryFields = "PROCESS_ID,WBS_ID,PRE_TASK_ID,TASK_REVNO,CREATED_BY,CREATED_ON,TYPE,LAG,ELAG";
                    llInputLinkedWBSValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    // All five flags must be true. For example, if only INPUT_RULE_CREATE fails,
                    // the result stays Failure and its messages are still merged in the finally
                    // block.
                    if (llInputMainValidation & llInputResourcesValidation & llInputItemsValidation & llInputRuleValidation & llInputLinkedWBSValidation)
                    {
                        loReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet skips every table check. Its message goes straight to
                    // moBaton.Messages because no local list exists yet.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                }
            }
            catch (Exception loException)
            {
                // Any exception leaves the return code at Failure, since Success is assigned only
                // as the final step in the try block. Only the exception text is recorded.
                moBaton.Messages.Add(loException.Message);
            }
            finally
            {
                // This runs after the catch, so an exception message comes before the table
                // messages gathered up to that point. Messages collected before a failure are
                // therefore kept.
                if (loLocalMessages != null && loLocalMessages.Count > 0)
                    moBaton.Messages.AddRange(loLocalMessages);

                // The End trigger sits in finally so it pairs with the Start call on every path,
                // including exceptions.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                loLocalMessages = null; loDiagnostics = null;
            }
            return loReturnCode;
        }

        /// <summary>
        /// Follows the same steps and table names as ValidateDataBulkImport but uses shorter
        /// required lists for two tables. The method returns Success only when all five checks
        /// pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataBulkUpdate(DataSet odsInputData)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            List<CMessage> loLocalMessages = null;
            string lsTableName = string.Empty;
            string lsMandatoryFields = string.Empty;
            string lsSkipFields = string.Empty;
            bool llInputMainValidation = false;
            bool llInputResourcesValidation = false;
            bool llInputItemsValidation = false;
            bool llInputRuleValidation = false;
            bool llInputLinkedWBSValidation = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (odsInputData != null)
                {
                    loLocalMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count < 5)
                    {
                        loLocalMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 24));
                    }

                    CTools loTools = new CTools(ref moBaton);


                    lsTableName = "INPUT_MAIN";
                    // Unlike the import list, this one omits EDIT_ACTUAL and the columns from
                    // AUTO_SCHEDULE_ENABLED through IS_PROJECTED_PROGRESS. An update DataSet
                    // lacking those columns can still pass here.
                    lsMandatoryFields = @"PROCESS_ID,TASK_ID,WBS_ID,TASK_REVNO,SLNO,PARENT_ID,TASK_NAME,STATUS,FORECAST_START_DATE,FORECAST_FINISH_DATE,ACT_START_DATE,
                        CLIENT_REF,ACT_FINISH_DATE,INTR_START_DATE,INTR_FINISH_DATE,PLAN_START_DATE,PLAN_FINISH_DATE,DOC_CREATED_ON,FORCAST_DATE,
                        MEETING_DATE,PERCENT_COMPLETED,REMARKS,WF_TEAM_ID,PRIORITY,ACT_START_DATE_MANUAL,ACT_FINISH_DATE_MANUAL,STATUS_UPDATE_METHOD,
                        IS_MILESTONE,IS_CUST_SCH,IS_EXPORTABLE,IS_DOCUMENTTASK,IS_SUMMARY,IS_CUST_FAIL,CUST_WEIGHTAGE,CONTRIBUTION_TO_PROJECT,BUDGETED_COST,
                        KEY_TASK_ID,BASELINE_START_DATE,BASELINE_FINISH_DATE,DOC_TASK,BASELINE_DURATION,CHECKLIST_ID,CHECK_LIST_DESC,DOC_ORGIN_CODE,
                        ORGIN_NAME_CODE,ORIGIN_NAME,APR_REQ_CODE,CONSTRAINT_START,CONSTRAINT_FINISH,CONSTRAINT_CREATED_BY,DOC_NO,SHEET_NO,CLIENT_DOC_NO,
                        VENDOR_DOC_NO,TASK_CHAR_GROUP_ID,SYSTEM_ID,APP_STATUS_CODE,EXTERNAL_APPLINK_ID,LAST_EDITED_BY,LAST_EDITED_ON,RECIVE_BACK_ON,
                        APPROVED_BY,APPROVED_ON,CLOSED_BY,CLOSED_ON,TASK_LEVEL,TASK_CODE,WORK_PERCENT,PLANNED_PERCENT,FORECAST_PERCENT,SI_NO,
                        GROUP_CODE,UOM,QTY,PART_NO,GROUP_DESC,PART_DESCR,SYS_PART_GENEALOGY_STRING,HAS_DOCUMENT,WF_TEAM_NAME,APR_REQ_DESC,
                        DOC_ORG_DESC,GENO_KEY,GENEALOGY_STRING,DOC_GENO_KEY,DOC_GENEALOGY_STRING,PART_GENO_KEY,PART_GENEALOGY_STRING,AREACODE_ID,
                        AREA_CODE,AREA_DESCRIPTION,NEXT_MAND_DATE,ROW_STATUS,HAS_LINKED_TASK,PREDECESSORS,PRED_TASK_IDS,PRED_DETAILS,RULE_SET_NAME,HAS_ATTACHMENTS_TO_UPLOAD,CAN_UPDATE_PRED_DETAILS,
                        WEIGHTAGE,BUDGETED_QUANTITY,UOM,CONTRIBUTION_TOWARDS,CONVERSION_FACTOR,AS_BUILT_QUANTITY,PROGRESS_VALUE_TYPE,ALPHA_VALUE,BETA_VALUE,BETA_DISTRIBUTION_TYPE,BETA_INTERVAL,
                        CAPTURE_WEIGHTAGE_AS,BUDGETED_DURATION,FORECAST_DURATION,FORECAST_COST,FORECAST_QUANTITY,ACTUAL_DURATION,ACTUAL_COST,ACTUAL_QUANTITY,
                        PLANNING_MODE,WBS_CODE,IGNORE_CHILD_SUMMARY_WEIGHTAGE,BOOK_RESOURCE,
                        EARLY_START_DATE,EARLY_FINISH_DATE,EARLY_PERCENT,LATE_START_DATE,LATE_FINISH_DATE,LATE_PERCENT";
                    // INPUT_MAIN again is the only table checked with PROCESS_ID and TASK_ID as
                    // skip fields.
                    lsSkipFields = "PROCESS_ID,TASK_ID";
                    llInputMainValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields, lsSkipFields);

                    lsTableName = "INPUT_TASK_RESOURCES_CREATE";
                    lsMandatoryFields = "PROCESS_ID,LOGIN_NAME,DURATION";
                    llInputResourcesValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    lsTableName = "INPUT_TASK_RELATED_ITEMS_CREATE";
                    lsMandatoryFields = "PROCESS_ID,LINK_TYPE,OBJECT_ID,OBJECT_TYPE,WEIGHTAGE,PROGRESS_AND_CLOSURE";
                    llInputItemsValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    lsTableName = "INPUT_RULE_CREATE";
                    lsMandatoryFields = "PROCESS_ID,RULE_ID,COMPLETION_PERCENTAGE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,ACT_FINISH_DATE";
                    llInputRuleValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    lsTableName = "INPUT_TASK_LINKED_WBS";
                    // ELAG is not required for an update, so a linked-WBS table with LAG but no
                    // ELAG column can pass this check.
                    lsMandatoryFields = "PROCESS_ID,WBS_ID,PRE_TASK_ID,TASK_REVNO,CREATED_BY,CREATED_ON,TYPE,LAG";
                    llInputLinkedWBSValidation = loTools.ValidateInputDataTable(CEnumerator.Modules.Planning, ref loLocalMessages, ref odsInputData, lsTableName, lsMandatoryFields);

                    // Combines the five results exactly as the import method does. A single false
                    // flag keeps the return code at Failure.
                    if (llInputMainValidation & llInputResourcesValidation & llInputItemsValidation & llInputRuleValidation & llInputLinkedWBSValidation)
                    {
                        loReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // With a null DataSet, the local message list stays null and the finally block
                    // adds nothing more.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                }
            }
            catch (Exception loException)
            {
                // An exception keeps the Failure result, and its text is placed ahead of any table
                // messages merged in the finally block.
                moBaton.Messages.Add(loException.Message);
            }
            finally
            {
                // Skipped when the DataSet was null or no table check reported anything, so
                // moBaton.Messages gains only real entries.
                if (loLocalMessages != null && loLocalMessages.Count > 0)
                    moBaton.Messages.AddRange(loLocalMessages);

                // Closes the diagnostics session opened at the start of the method, on both the
                // success path and the exception path.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                loLocalMessages = null; loDiagnostics = null;
            }
            return loReturnCode;
        }
    }
}
