/*
 * Builds an empty DataSet that holds only the schema for a bulk import of work-breakdown tasks. It
 * has one wide INPUT_MAIN table of task fields and a series of smaller side tables for resources,
 * access resources, related items, rules, rule sets, linked WBS entries, custom properties and
 * external links. Each table is made fresh, given typed columns through CTools.AddInputDataColumn,
 * and appended to the DataSet in turn, and no rows are ever added. Diagnostics wrap the work in
 * START and END markers, with END written in a finally block. The only constraint placed on the
 * result is a primary key on INPUT_MAIN.PROCESS_ID, set after every table exists.
 */
using System.Data;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns a new DataSet on each call, so callers can fill one copy without touching
        /// another. There is no catch block, so any exception from the diagnostics, the tools
        /// helper or DataSet itself reaches the caller, and the caller then gets no DataSet at all.
        /// The result has fourteen tables whose names and columns callers must match exactly.
        /// </summary>
        public DataSet GetSchemaBulkImport()
        {
            // Created before the try, so if this constructor throws, the finally block never runs
            // and no END marker is written. Passing moBaton by ref lets the diagnostics object
            // reassign the class field, and CTools below gets the same field the same way.
            Wrench_Utilities.CDiagnostics LoDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // The DataSet is the only object that outlives the method. Every table built below is
            // attached to it, and it is returned once the finally block has run.
            DataSet loDS = new DataSet();
            // One local is reused as a cursor for each table in turn. Starting it at null means
            // the finally block can clear it whether or not any table was built.
            DataTable loDT = null;
            try
            {
                // The START marker is inside the try, so even if this call throws, the finally
                // block still writes the matching END marker.
                LoDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
                // The helper that adds every column below. It shares moBaton through the same ref
                // field as the diagnostics object, so whatever state that field carries applies to
                // both.
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);

                // Each table block begins with a brand new DataTable. A DataTable can belong to
                // only one DataSet, and the table collection rejects a table that is already a
                // member, so reusing an added instance here would throw.
                loDT = new DataTable();
                // The name must be set before the table is added, and it must be unique within the
                // DataSet, because the collection rejects duplicate names. Callers and the
                // primary-key step at the end look tables up by this exact string, so renaming it
                // breaks those lookups.
                loDT.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column in the whole schema whose second flag is true. It
                // is also the column made the primary key at the end of the method, so a row's
                // PROCESS_ID is how it is found in INPUT_MAIN.
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                // TASK_ID and WBS_ID are both integers but take different first flags: true here,
                // false for WBS_ID on the next line.
                loTools.AddInputDataColumn(ref loDT, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // The first flag is false for only a few INPUT_MAIN columns: WBS_ID, TASK_NAME,
                // STATUS, the six IS_ flag columns, TASK_LEVEL, TASK_CODE, GENO_KEY and
                // TRUSTED_SOURCE. Every other main column passes true.
                loTools.AddInputDataColumn(ref loDT, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                // Uses the longer overload with the trailing arguments "0", null, null, false,
                // false and 0. The IS_ flag columns and TRUSTED_SOURCE use the same trailing
                // arguments, so a change to how one of them is declared should probably be
                // repeated for the others.
                loTools.AddInputDataColumn(ref loDT, "TASK_REVNO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, "0", null, null, false, false, 0);
                loTools.AddInputDataColumn(ref loDT, "SLNO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "PARENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // TASK_NAME is a VARCHAR column. No length is passed here, so any size limit is
                // whatever the helper itself applies.
                loTools.AddInputDataColumn(ref loDT, "TASK_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, false, false);
                loTools.AddInputDataColumn(ref loDT, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                // A long run of DATE columns follows: forecast, actual, internal, plan, created,
                // forecast and meeting dates. They are interleaved with a VARCHAR (CLIENT_REF), so
                // the column sequence is not grouped strictly by type.
                loTools.AddInputDataColumn(ref loDT, "FORECAST_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACT_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "CLIENT_REF", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACT_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "INTR_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "INTR_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "PLAN_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                // FORCAST_DATE is spelled as shown. Callers must use this exact spelling to reach
                // the column, because column lookups by name match the declared text.
                loTools.AddInputDataColumn(ref loDT, "FORCAST_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "MEETING_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                // PERCENT_COMPLETED is FLOAT, while WORK_PERCENT further down is INTEGER. Callers
                // filling percentages must match each column's own type rather than assume one
                // type for all percent fields.
                loTools.AddInputDataColumn(ref loDT, "PERCENT_COMPLETED", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "PRIORITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // The _MANUAL actual dates are separate DATE columns from ACT_START_DATE and
                // ACT_FINISH_DATE above, so both pairs can be filled on the same row.
                loTools.AddInputDataColumn(ref loDT, "ACT_START_DATE_MANUAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACT_FINISH_DATE_MANUAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "STATUS_UPDATE_METHOD", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // These six IS_ integer columns share one pattern: the first flag is false and the
                // longer overload is used with the same trailing arguments as TASK_REVNO.
                loTools.AddInputDataColumn(ref loDT, "IS_MILESTONE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                loTools.AddInputDataColumn(ref loDT, "IS_CUST_SCH", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                loTools.AddInputDataColumn(ref loDT, "IS_EXPORTABLE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                loTools.AddInputDataColumn(ref loDT, "IS_DOCUMENTTASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                loTools.AddInputDataColumn(ref loDT, "IS_SUMMARY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                loTools.AddInputDataColumn(ref loDT, "IS_CUST_FAIL", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                // Weightage, contribution and cost are FLOAT. Integer columns in this table will
                // not hold fractional values.
                loTools.AddInputDataColumn(ref loDT, "CUST_WEIGHTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "CONTRIBUTION_TO_PROJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "BUDGETED_COST", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                // KEY_TASK_ID is a plain integer column. No DataRelation is defined anywhere in
                // this DataSet, so the DataSet does not check it against TASK_ID.
                loTools.AddInputDataColumn(ref loDT, "KEY_TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "BASELINE_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "BASELINE_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_TASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "BASELINE_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "CHECKLIST_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CHECK_LIST_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // DOC_ORGIN_CODE and ORGIN_NAME_CODE use the spelling shown, while ORIGIN_NAME on
                // the next lines is spelled differently. Each name must be used exactly as
                // declared.
                loTools.AddInputDataColumn(ref loDT, "DOC_ORGIN_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "ORGIN_NAME_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "ORIGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "APR_REQ_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // The CONSTRAINT_START and CONSTRAINT_FINISH dates are distinct from
                // CONSTRAINT_TYPE and CONSTRAINT_DATE further down. All four columns exist side by
                // side in the same table.
                loTools.AddInputDataColumn(ref loDT, "CONSTRAINT_START", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "CONSTRAINT_FINISH", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "CONSTRAINT_CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "SHEET_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CLIENT_DOC_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "VENDOR_DOC_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "TASK_CHAR_GROUP_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "SYSTEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "APP_STATUS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "EXTERNAL_APPLINK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // The audit-style columns pair a VARCHAR for who with a DATE for when: edited,
                // approved and closed here, and created further down.
                loTools.AddInputDataColumn(ref loDT, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                // RECIVE_BACK_ON is spelled as shown and must be referenced with that exact name.
                loTools.AddInputDataColumn(ref loDT, "RECIVE_BACK_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "APPROVED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "APPROVED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "CLOSED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CLOSED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                // TASK_LEVEL and TASK_CODE are among the few main columns with the first flag
                // false. Compare this with WBS_CODE, which is declared further down with the flag
                // true.
                loTools.AddInputDataColumn(ref loDT, "TASK_LEVEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "TASK_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, false, false);
                // WORK_PERCENT is INTEGER, unlike PLANNED_PERCENT and FORECAST_PERCENT on the next
                // lines, which are FLOAT.
                loTools.AddInputDataColumn(ref loDT, "WORK_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "PLANNED_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "SI_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "GROUP_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // QTY is INTEGER here, while BUDGETED_QUANTITY, FORECAST_QUANTITY and the other
                // quantity columns further down are FLOAT.
                loTools.AddInputDataColumn(ref loDT, "QTY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "PART_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "GROUP_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "PART_DESCR", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "SYS_PART_GENEALOGY_STRING", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "HAS_DOCUMENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "WF_TEAM_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "APR_REQ_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_ORG_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // Each GENO_KEY integer is paired with a GENEALOGY_STRING text column, and the
                // same pairing repeats for document and part. Only the plain GENO_KEY takes a
                // false first flag.
                loTools.AddInputDataColumn(ref loDT, "GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "GENEALOGY_STRING", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_GENEALOGY_STRING", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "PART_GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "PART_GENEALOGY_STRING", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "AREACODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "AREA_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "AREA_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "NEXT_MAND_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                // ROW_STATUS is VARCHAR, so any row-state marker a caller writes here is free text
                // as far as this schema is concerned.
                loTools.AddInputDataColumn(ref loDT, "ROW_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "HAS_LINKED_TASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // Predecessor data is carried as three VARCHAR columns rather than integers. Any
                // list of task ids must be put into text by the caller, and parsed back by
                // whatever reads it.
                loTools.AddInputDataColumn(ref loDT, "PREDECESSORS", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "PRED_TASK_IDS", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "PRED_DETAILS", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_SET_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "HAS_ATTACHMENTS_TO_UPLOAD", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "IS_DELAYED", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // MSP_TASK_ID is VARCHAR even though the other task id columns in this table are
                // INTEGER.
                loTools.AddInputDataColumn(ref loDT, "MSP_TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CAN_UPDATE_PRED_DETAILS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // BUDGETED_QUANTITY through CONVERSION_FACTOR mix FLOAT and INTEGER columns.
                // CONTRIBUTION_TOWARDS is the only INTEGER among them.
                loTools.AddInputDataColumn(ref loDT, "BUDGETED_QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "WEIGHTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "UOM", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CONTRIBUTION_TOWARDS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CONVERSION_FACTOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "AS_BUILT_QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "PROGRESS_VALUE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // ALPHA_VALUE and BETA_VALUE are FLOAT, while the BETA_ distribution type and
                // interval that follow are INTEGER.
                loTools.AddInputDataColumn(ref loDT, "ALPHA_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "BETA_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "BETA_DISTRIBUTION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "BETA_INTERVAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                // BULK_OPERATION_ID is an ordinary nullable-flagged integer column. Nothing in
                // this schema ties its value to PROCESS_ID or to any other table.
                loTools.AddInputDataColumn(ref loDT, "BULK_OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CAPTURE_WEIGHTAGE_AS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // The budgeted, forecast and actual duration, cost and quantity columns are all
                // FLOAT.
                loTools.AddInputDataColumn(ref loDT, "BUDGETED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_COST", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACTUAL_COST", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACTUAL_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACTUAL_QUANTITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "PLANNING_MODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "WBS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "IGNORE_CHILD_SUMMARY_WEIGHTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "BOOK_RESOURCE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "EDIT_ACTUAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // The EARLY_ and LATE_ groups each pair start and finish DATE columns with a FLOAT
                // percent column.
                loTools.AddInputDataColumn(ref loDT, "EARLY_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "EARLY_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "EARLY_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "LATE_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "LATE_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "LATE_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "DOC_WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "AUTO_SCHEDULE_ENABLED", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CALENDAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // CONSTRAINT_TYPE is INTEGER and CONSTRAINT_DATE is DATE. Both differ from the
                // CONSTRAINT_START, CONSTRAINT_FINISH and CONSTRAINT_CREATED_BY columns declared
                // earlier.
                loTools.AddInputDataColumn(ref loDT, "CONSTRAINT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CONSTRAINT_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "IS_INACTIVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // TOTAL_FLOAT is a FLOAT-typed column. The name is the scheduling term and does
                // not reflect the data type.
                loTools.AddInputDataColumn(ref loDT, "TOTAL_FLOAT", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "CHECK_IN_REQUIRED", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // ADJACENT_TASK_ID and AFTER_BEFORE_ADJACENT_TASK are separate integer columns.
                // Nothing here checks the adjacent id against another row.
                loTools.AddInputDataColumn(ref loDT, "ADJACENT_TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "AFTER_BEFORE_ADJACENT_TASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "IS_PROJECTED_PROGRESS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "SUB_ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // TRUSTED_SOURCE is the last main column and uses the same false first flag and
                // trailing arguments as the IS_ columns.
                loTools.AddInputDataColumn(ref loDT, "TRUSTED_SOURCE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, "0", null, null, false, false, 0);
                // Adding the table here makes it the first table in the collection, so index zero
                // refers to INPUT_MAIN. The primary key is not set yet; that happens after every
                // table is added.
                loDS.Tables.Add(loDT);

                // The side tables that follow each carry PROCESS_ID, but no DataRelation links
                // them to INPUT_MAIN. The DataSet will accept side rows whose PROCESS_ID has no
                // matching main row.
                loDT = new DataTable();
                loDT.TableName = "INPUT_TASK_RESOURCES_CREATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                // LOGIN_NAME takes a false first flag in this create table. In the remove and
                // update resource tables that follow, the same column takes true.
                loTools.AddInputDataColumn(ref loDT, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, false, false);
                // DURATION appears only in the create and update resource tables, not in the
                // remove table.
                loTools.AddInputDataColumn(ref loDT, "DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loDS.Tables.Add(loDT);

                // The remove table has just PROCESS_ID and LOGIN_NAME. Its column list is the same
                // as the two access-resource tables below.
                loDT = new DataTable();
                loDT.TableName = "INPUT_TASK_RESOURCES_REMOVE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // The update table repeats the create table's columns but passes true as the first
                // flag for LOGIN_NAME.
                loDT.TableName = "INPUT_TASK_RESOURCES_UPDATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // The access-resource create and remove tables have identical columns. Only the
                // table name tells them apart, so callers must pick the table by name.
                loDT.TableName = "INPUT_TASK_ACCESS_RESOURCES_CREATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                loDT.TableName = "INPUT_TASK_ACCESS_RESOURCES_REMOVE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // LINK_TYPE, OBJECT_ID and OBJECT_TYPE are plain integers. WEIGHTAGE is FLOAT,
                // like the main table's WEIGHTAGE column.
                loDT.TableName = "INPUT_TASK_RELATED_ITEMS_CREATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "LINK_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "WEIGHTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "PROGRESS_AND_CLOSURE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // INPUT_RULE_CREATE is one of the few side tables whose PROCESS_ID takes a true
                // first flag. INPUT_TASK_LINKED_WBS and INPUT_TASK_EXTERNAL_LINK do the same;
                // every other side table passes false.
                loDT.TableName = "INPUT_RULE_CREATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // In the create table, the completion percentage and the three finish dates use
                // FLOAT and DATE. The update table declares the same-named columns as VARCHAR.
                loTools.AddInputDataColumn(ref loDT, "COMPLETION_PERCENTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACT_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loTools.AddInputDataColumn(ref loDT, "SCHEDULE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "EARNED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                // PARENT_RULE_ID is a plain integer. No relation inside this DataSet ties it back
                // to RULE_ID.
                loTools.AddInputDataColumn(ref loDT, "PARENT_RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECASTED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "CUST_PLANNED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // The rule-set remove table identifies the set by RULE_SET_ID alone, beside
                // PROCESS_ID.
                loDT.TableName = "INPUT_RULE_SET_REMOVE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // The rule remove table identifies each rule by RULE_ID alone, beside PROCESS_ID.
                loDT.TableName = "INPUT_RULE_REMOVE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // Most columns of the update table are VARCHAR, including dates, percentages,
                // SL_NO and WF_TEAM_ID, even where the create table uses FLOAT, DATE or INTEGER.
                // Callers must fill these as text.
                loDT.TableName = "INPUT_RULE_UPDATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "COMPLETION_PERCENTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "ACT_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "STAGE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "STATUS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "APP_STAT_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "INTR_STAT_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // USER_REV_NO and the status code columns exist only in the update table, not in
                // INPUT_RULE_CREATE.
                loTools.AddInputDataColumn(ref loDT, "USER_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // Apart from PROCESS_ID and RULE_ID, only RULE_TYPE, EARNED_VALUE and
                // PARENT_RULE_ID keep non-text types in the update table.
                loTools.AddInputDataColumn(ref loDT, "RULE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // RULE_TEXT_INTERNAL is a separate VARCHAR column from RULE_TEXT and is present
                // only in the update table.
                loTools.AddInputDataColumn(ref loDT, "RULE_TEXT_INTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "SCHEDULE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "EARNED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.FLOAT, true, false);
                loTools.AddInputDataColumn(ref loDT, "PARENT_RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // FORECASTED_VALUE and CUST_PLANNED_VALUE are VARCHAR here but FLOAT in the create
                // table.
                loTools.AddInputDataColumn(ref loDT, "FORECASTED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CUST_PLANNED_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // Each row of the linked-WBS table pairs a TASK_ID with a PRE_TASK_ID. Every
                // column here takes a true first flag.
                loDT.TableName = "INPUT_TASK_LINKED_WBS";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                // PRE_TASK_ID is VARCHAR while TASK_ID is INTEGER. TYPE, LAG and ELAG are also
                // text, so any numeric lag is passed as a string.
                loTools.AddInputDataColumn(ref loDT, "PRE_TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "LAG", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "ELAG", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // TASK_REVNO here uses the short overload, unlike TASK_REVNO in INPUT_MAIN, which
                // uses the longer overload with trailing arguments.
                loTools.AddInputDataColumn(ref loDT, "TASK_REVNO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // This table name has no INPUT_ prefix. Lookups by name must use exactly
                // TASK_CUSTOM_PROPERTY.
                loDT.TableName = "TASK_CUSTOM_PROPERTY";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                // CHAR_FIELD takes a false first flag, while CHAR_VALUE and LOV_ID take true. A
                // row can therefore carry a field with either a free-text value or a LOV_ID.
                loTools.AddInputDataColumn(ref loDT, "CHAR_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, false, false);
                loTools.AddInputDataColumn(ref loDT, "CHAR_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "LOV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // This table is added after TASK_CUSTOM_PROPERTY, and the collection keeps tables
                // in the order they were added. Any caller that walks the tables by index sees
                // that order.
                loDT.TableName = "INPUT_RULE_SET_CREATE";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // The column list is identical to TASK_CUSTOM_PROPERTY. The two tables are kept
                // apart only by name.
                loDT.TableName = "TASK_RULE_CUSTOM_PROPERTY";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                loTools.AddInputDataColumn(ref loDT, "CHAR_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, false, false);
                loTools.AddInputDataColumn(ref loDT, "CHAR_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "LOV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                loDT = new DataTable();
                // EXT_LINK_ID is VARCHAR, while the link type and the REF_OBJECT id and type are
                // INTEGER.
                loDT.TableName = "INPUT_TASK_EXTERNAL_LINK";
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "EXT_LINK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                loTools.AddInputDataColumn(ref loDT, "EXT_LINK_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "REF_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loTools.AddInputDataColumn(ref loDT, "REF_OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                loDS.Tables.Add(loDT);

                // The key is set last, and through name lookups on the DataSet, so the table must
                // already be in the set under this exact name; a misspelled name would return null
                // and throw. Once set, the DataTable adds a unique constraint and disallows nulls
                // on PROCESS_ID. Adding an INPUT_MAIN row with a repeated or missing PROCESS_ID
                // then throws, and Rows.Find can locate a row by its PROCESS_ID.
                loDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs on both success and failure, so every START marker written above is matched
                // by an END marker.
                LoDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
                // Nulling the diagnostics local only drops this method's reference to it.
                LoDiag = null;
                // Clearing the cursor does not remove any table from the DataSet, since each table
                // is already held by the DataSet's collection.
                loDT = null;
            }
            // Reached only when no exception was thrown; otherwise the exception leaves the method
            // after the finally block and nothing is returned.
            return loDS;
        }
    }
}
