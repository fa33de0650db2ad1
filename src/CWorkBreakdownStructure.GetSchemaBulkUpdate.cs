/*
 * Builds and returns an empty DataSet holding the schema of seventeen input tables for a bulk
 * update. INPUT_MAIN is one wide table with a column for each task field. Sixteen narrow tables
 * cover resources, access resources, related items, rules, rule sets, linked tasks, custom
 * properties and external links. Each table is created new, given its columns through one CTools
 * helper, and added to the set before the next one starts. Every table has a PROCESS_ID column,
 * but only INPUT_MAIN is keyed on it, and only once all tables exist. Entry and exit are logged
 * through CDiagnostics, and no rows are added, so callers fill them.
 */
using System.Data;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// this method is used to return the
        /// data set for all the input tables required
        /// for the bulk update
        /// </summary>
        /// <returns>datatable instance</returns>
        public DataSet GetSchemaBulkUpdate()
        {
            // The diagnostics object is created before the try so the finally block can always log
            // the method exit, even when building a table throws.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            // The set is created outside the try but reaches the caller only if the whole try
            // completes. It starts with no tables, and each block below adds exactly one.
            DataSet oOutputDataSet = new DataSet();
            // One variable is reused for every table, but each block assigns a fresh DataTable. A
            // DataTable can belong to only one DataSet, so adding the same instance twice would
            // throw.
            DataTable dtInputtable = null;
            // There is no catch block. Any exception from building a column or table goes to the
            // caller after the exit diagnosis is logged, and no partial DataSet is returned.
            try
            {
                // Logs the method entry; it is paired with the MethodExit call in the finally
                // block.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                // One helper instance builds every column of all seventeen tables. It is
                // constructed after the MethodStart log, so an exception from its constructor
                // still reaches the finally block and logs MethodExit. Like the diagnostics
                // object, it receives the moBaton field by ref, which allows its constructor to
                // assign a new value to that field.
                CTools oTools = new CTools(ref moBaton);
                //create input data table for Main table and columns
                dtInputtable = new DataTable();
                // The table names are the keys callers and the PrimaryKey line below use to find
                // each table. DataSet.Tables.Add throws if two tables share a name, so every name
                // in this method must stay distinct.
                dtInputtable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the row key of INPUT_MAIN. It is made the primary key at the end
                // of the method, and every other table here carries a PROCESS_ID column to tie its
                // rows to a task row.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID",
                                          CEnumerator.DBManager.DataTypes.eInteger, true,
                                          true);
                // TASK_ID is a separate integer column from PROCESS_ID. The primary key set at the
                // end covers PROCESS_ID alone, so two rows may share a TASK_ID as long as their
                // PROCESS_ID values differ. PROCESS_ID is the only column in the whole method
                // whose second flag is true; every other call that passes a second flag passes
                // false.
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_ID", CEnumerator.DBManager.DataTypes.eInteger, true
                                          , false);
                // What each flag controls is decided inside AddInputDataColumn, not here, so check
                // that helper before changing one. The calls that pass two flags are limited to
                // the first six columns of INPUT_MAIN and to TRUSTED_SOURCE.
                oTools.AddInputDataColumn(ref dtInputtable, "WBS_ID", CEnumerator.DBManager.DataTypes.eInteger, false
                                          , false);
                // TASK_REVNO passes an extra "0" argument, and so does TRUSTED_SOURCE further
                // down. No other column in this method does.
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_REVNO", CEnumerator.DBManager.DataTypes.eInteger, true,
                                          false, "0");
                // SLNO and PARENT_ID are plain integers. No relation or constraint ties PARENT_ID
                // to PROCESS_ID or TASK_ID, so the DataSet accepts any parent value, including one
                // that matches no row.
                oTools.AddInputDataColumn(ref dtInputtable, "SLNO", CEnumerator.DBManager.DataTypes.eInteger, true, false);
                oTools.AddInputDataColumn(ref dtInputtable, "PARENT_ID", CEnumerator.DBManager.DataTypes.eInteger, true,
                                          false);
                // From here on, every INPUT_MAIN column passes a single true flag and leaves the
                // remaining parameters to the helper, except TRUSTED_SOURCE at the end.
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_NAME", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "STATUS", CEnumerator.DBManager.DataTypes.eInteger, true);
                // In this table the forecast, actual, internal, plan, baseline and constraint
                // dates are all declared eDatetime. The early and late dates further down are
                // strings instead.
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_FINISH_DATE",
                                          CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                // CLIENT_REF is a string that sits among the date columns. The calls run in this
                // order, so any code that reads INPUT_MAIN columns by position rather than by name
                // depends on the sequence kept here.
                oTools.AddInputDataColumn(ref dtInputtable, "CLIENT_REF", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "INTR_START_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "INTR_FINISH_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_CREATED_ON", CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "FORCAST_DATE", CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "MEETING_DATE", CEnumerator.DBManager.DataTypes.eDatetime, true);
                // PERCENT_COMPLETED is eFloat, as are PLANNED_PERCENT and FORECAST_PERCENT below.
                // WORK_PERCENT is eInteger, and EARLY_PERCENT and LATE_PERCENT are strings, so
                // each percent column has to be filled with a value of its own declared type.
                oTools.AddInputDataColumn(ref dtInputtable, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.eFloat,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "REMARKS", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PRIORITY", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACT_START_DATE_MANUAL", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACT_FINISH_DATE_MANUAL", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "STATUS_UPDATE_METHOD", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                // The IS_ and HAS_ indicator columns are declared eInteger, not a boolean type, so
                // callers store numbers in them.
                oTools.AddInputDataColumn(ref dtInputtable, "IS_MILESTONE", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "IS_CUST_SCH", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "IS_EXPORTABLE", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "IS_DOCUMENTTASK", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "IS_CUST_FAIL", CEnumerator.DBManager.DataTypes.eInteger, true);
                // CUST_WEIGHTAGE, CONTRIBUTION_TO_PROJECT and BUDGETED_COST are eFloat.
                // CONTRIBUTION_TOWARDS further down is eInteger.
                oTools.AddInputDataColumn(ref dtInputtable, "CUST_WEIGHTAGE", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CONTRIBUTION_TO_PROJECT", CEnumerator.DBManager.DataTypes.eFloat,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "BUDGETED_COST", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "KEY_TASK_ID", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "BASELINE_START_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "BASELINE_FINISH_DATE",
                                          CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_TASK", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "BASELINE_DURATION", CEnumerator.DBManager.DataTypes.eFloat,
                                          true);
                // Several fields come as an id or code column next to a description column:
                // checklist, origin, approval requirement, area and team. The table only stores
                // each pair and does not check that the two agree, so keeping them consistent
                // falls to whoever fills the row.
                oTools.AddInputDataColumn(ref dtInputtable, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CHECK_LIST_DESC", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_ORGIN_CODE", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ORGIN_NAME_CODE", CEnumerator.DBManager.DataTypes.eString,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "ORIGIN_NAME", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CONSTRAINT_START", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "CONSTRAINT_FINISH",
                                          CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CONSTRAINT_CREATED_BY", CEnumerator.DBManager.DataTypes.eString
                                          , true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_NO", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "SHEET_NO", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_CHAR_GROUP_ID", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "APP_STATUS_CODE", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "EXTERNAL_APPLINK_ID", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "APPROVED_BY", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "APPROVED_ON", CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CLOSED_BY", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CLOSED_ON", CEnumerator.DBManager.DataTypes.eDatetime, true);
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_LEVEL", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_CODE", CEnumerator.DBManager.DataTypes.eString, true);
                // WORK_PERCENT is the only INPUT_MAIN percent column declared eInteger. Copying a
                // value such as 12.5 from PLANNED_PERCENT into it requires the caller to decide
                // how to convert it.
                oTools.AddInputDataColumn(ref dtInputtable, "WORK_PERCENT", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PLANNED_PERCENT", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_PERCENT", CEnumerator.DBManager.DataTypes.eFloat,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "SI_NO", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "GROUP_CODE", CEnumerator.DBManager.DataTypes.eString, true);
                // QTY is eInteger, while BUDGETED_QUANTITY, FORECAST_QUANTITY, ACTUAL_QUANTITY and
                // AS_BUILT_QUANTITY are eFloat.
                oTools.AddInputDataColumn(ref dtInputtable, "QTY", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PART_NO", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "GROUP_DESC", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PART_DESCR", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "SYS_PART_GENEALOGY_STRING", CEnumerator.DBManager.DataTypes.eString
                                          , true);
                oTools.AddInputDataColumn(ref dtInputtable, "HAS_DOCUMENT", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "WF_TEAM_NAME", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "APR_REQ_DESC", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_ORG_DESC", CEnumerator.DBManager.DataTypes.eString, true);
                // Three genealogies each come as an integer key column followed by a string
                // column: GENO_KEY, DOC_GENO_KEY and PART_GENO_KEY. SYS_PART_GENEALOGY_STRING
                // above is a string with no key column beside it.
                oTools.AddInputDataColumn(ref dtInputtable, "GENO_KEY", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "GENEALOGY_STRING", CEnumerator.DBManager.DataTypes.eString,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_GENO_KEY", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "DOC_GENEALOGY_STRING", CEnumerator.DBManager.DataTypes.eString,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "PART_GENO_KEY", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "PART_GENEALOGY_STRING", CEnumerator.DBManager.DataTypes.eString
                                          , true);
                oTools.AddInputDataColumn(ref dtInputtable, "AREACODE_ID", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "AREA_CODE", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "AREA_DESCRIPTION", CEnumerator.DBManager.DataTypes.eString,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "NEXT_MAND_DATE", CEnumerator.DBManager.DataTypes.eDatetime,
                                          true);
                // ROW_STATUS is a string and is separate from the integer STATUS column near the
                // top. No constraint ties the two together.
                oTools.AddInputDataColumn(ref dtInputtable, "ROW_STATUS", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "HAS_LINKED_TASK", CEnumerator.DBManager.DataTypes.eInteger, true);
                // PREDECESSORS, PRED_TASK_IDS and PRED_DETAILS hold text in the main row.
                // INPUT_TASK_LINKED_WBS below holds linked tasks as separate rows, and the schema
                // does not keep the two in step.
                oTools.AddInputDataColumn(ref dtInputtable, "PREDECESSORS", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PRED_TASK_IDS", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PRED_DETAILS", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_SET_NAME", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "HAS_ATTACHMENTS_TO_UPLOAD",
                                          CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "IS_DELAYED", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "MSP_TASK_ID", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CAN_UPDATE_PRED_DETAILS", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "BUDGETED_QUANTITY", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "UOM", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "CONTRIBUTION_TOWARDS", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "CONVERSION_FACTOR", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "AS_BUILT_QUANTITY", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PROGRESS_VALUE_TYPE", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "BETA_VALUE", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "BETA_INTERVAL", CEnumerator.DBManager.DataTypes.eInteger, true);
                // BULK_OPERATION_ID is an ordinary integer column and is not part of the primary
                // key, which stays PROCESS_ID alone.
                oTools.AddInputDataColumn(ref dtInputtable, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "CAPTURE_WEIGHTAGE_AS", CEnumerator.DBManager.DataTypes.eInteger,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_COST", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_QUANTITY", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACTUAL_COST", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "ACTUAL_QUANTITY", CEnumerator.DBManager.DataTypes.eFloat, true);
                oTools.AddInputDataColumn(ref dtInputtable, "PLANNING_MODE", CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "WBS_CODE", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "IGNORE_CHILD_SUMMARY_WEIGHTAGE",
                                          CEnumerator.DBManager.DataTypes.eInteger, true);
                oTools.AddInputDataColumn(ref dtInputtable, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.eInteger, true);
                // The early and late dates and percents are declared as strings, not datetime or
                // float. Whoever fills them must supply text.
                oTools.AddInputDataColumn(ref dtInputtable, "EARLY_START_DATE",
                                          CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "EARLY_FINISH_DATE",
                                          CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "EARLY_PERCENT", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "LATE_START_DATE", CEnumerator.DBManager.DataTypes.eString, true);
                oTools.AddInputDataColumn(ref dtInputtable, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.eString,
                                          true);
                oTools.AddInputDataColumn(ref dtInputtable, "LATE_PERCENT", CEnumerator.DBManager.DataTypes.eString, true);
                // TRUSTED_SOURCE is the only column besides WBS_ID whose first flag is false, and
                // it also takes the extra "0" argument, as TASK_REVNO does.
                oTools.AddInputDataColumn(ref dtInputtable, "TRUSTED_SOURCE", CEnumerator.DBManager.DataTypes.eInteger,
                                          false, false, "0");
                // INPUT_MAIN must be added under this exact name. The primary key assignment at
                // the end looks it up by name, and a missing table would make that lookup return
                // null.
                oOutputDataSet.Tables.Add(dtInputtable);
                //create input data table for Resource ADD columns
                dtInputtable = new DataTable();
                // The create, remove and update resource tables share PROCESS_ID and LOGIN_NAME.
                // Only create and update carry DURATION.
                dtInputtable.TableName = "INPUT_TASK_RESOURCES_CREATE";
                // In this table both PROCESS_ID and LOGIN_NAME pass false. The remove and update
                // resource tables pass false for PROCESS_ID only and give LOGIN_NAME no flag.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.eString, false);
                // DURATION passes no flag at all, like most columns outside INPUT_MAIN.
                oTools.AddInputDataColumn(ref dtInputtable, "DURATION", CEnumerator.DBManager.DataTypes.eFloat);
                oOutputDataSet.Tables.Add(dtInputtable);
                //removing resources table 
                dtInputtable = new DataTable();
                dtInputtable.TableName = "INPUT_TASK_RESOURCES_REMOVE";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                // None of the resource tables has a primary key, so the same PROCESS_ID and
                // LOGIN_NAME pair may appear in several rows, and the DataSet does not reject the
                // repeats.
                oTools.AddInputDataColumn(ref dtInputtable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.eString);

                oOutputDataSet.Tables.Add(dtInputtable);
                //updating resource table
                dtInputtable = new DataTable();
                dtInputtable.TableName = "INPUT_TASK_RESOURCES_UPDATE";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.eString);
                // Apart from the flag on LOGIN_NAME, this table has the same three columns as
                // INPUT_TASK_RESOURCES_CREATE.
                oTools.AddInputDataColumn(ref dtInputtable, "DURATION", CEnumerator.DBManager.DataTypes.eFloat);

                oOutputDataSet.Tables.Add(dtInputtable);

                //create input data table for access Resource ADD columns
                dtInputtable = new DataTable();
                // Access resources carry only PROCESS_ID and LOGIN_NAME, with no duration, unlike
                // the task resource tables above.
                dtInputtable.TableName = "INPUT_TASK_ACCESS_RESOURCES_CREATE";
                // The access create and access remove tables match in both columns and flags; only
                // their names tell them apart.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.eString);
                oOutputDataSet.Tables.Add(dtInputtable);

                //removing access resources table 
                dtInputtable = new DataTable();
                dtInputtable.TableName = "INPUT_TASK_ACCESS_RESOURCES_REMOVE";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.eString);

                oOutputDataSet.Tables.Add(dtInputtable);

                //create input data table for related items ADD columns
                dtInputtable = new DataTable();
                // A related item row ties a task, by PROCESS_ID, to an object identified by
                // OBJECT_ID and OBJECT_TYPE, with its WEIGHTAGE.
                dtInputtable.TableName = "INPUT_TASK_RELATED_ITEMS_CREATE";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                // Only PROCESS_ID passes a flag in this table. LINK_TYPE, OBJECT_ID, OBJECT_TYPE,
                // WEIGHTAGE and PROGRESS_AND_CLOSURE leave every parameter after the type to the
                // helper.
                oTools.AddInputDataColumn(ref dtInputtable, "LINK_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
                // A WEIGHTAGE column also exists in INPUT_MAIN. Column names only need to be
                // unique within one table, so the two do not clash.
                oTools.AddInputDataColumn(ref dtInputtable, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.eFloat);
                oTools.AddInputDataColumn(ref dtInputtable, "PROGRESS_AND_CLOSURE", CEnumerator.DBManager.DataTypes.eInteger);
                oOutputDataSet.Tables.Add(dtInputtable);

                //create input data table for Rule Create
                dtInputtable = new DataTable();
                // In this table the percentage and dates are typed as float and datetime. The
                // matching columns in INPUT_RULE_UPDATE are strings, so values are filled
                // differently for create and update.
                dtInputtable.TableName = "INPUT_RULE_CREATE";
                // PROCESS_ID is added with no flag arguments here, unlike the remove and update
                // rule tables, which pass false.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_ID", CEnumerator.DBManager.DataTypes.eInteger);
                // SL_NO is eInteger here but eString in INPUT_RULE_UPDATE, and INPUT_MAIN uses the
                // name SLNO. Code that copies between these tables must map the names and convert
                // the types.
                oTools.AddInputDataColumn(ref dtInputtable, "SL_NO", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_TEXT", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.eFloat);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.eDatetime);
                oTools.AddInputDataColumn(ref dtInputtable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.eDatetime);
                oTools.AddInputDataColumn(ref dtInputtable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.eDatetime);
                oTools.AddInputDataColumn(ref dtInputtable, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "EARNED_VALUE", CEnumerator.DBManager.DataTypes.eFloat);
                // PARENT_RULE_ID is a plain integer with no relation to RULE_ID, so a row may name
                // a parent rule that is absent from the table.
                oTools.AddInputDataColumn(ref dtInputtable, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECASTED_VALUE", CEnumerator.DBManager.DataTypes.eFloat);
                oTools.AddInputDataColumn(ref dtInputtable, "CUST_PLANNED_VALUE", CEnumerator.DBManager.DataTypes.eFloat);
                oOutputDataSet.Tables.Add(dtInputtable);

                //rule set remove table 
                dtInputtable = new DataTable();
                dtInputtable.TableName = "INPUT_RULE_SET_REMOVE";
                // Rule set rows pair a PROCESS_ID with a RULE_SET_ID. INPUT_RULE_SET_CREATE
                // further down has the same two columns with the same flags.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oOutputDataSet.Tables.Add(dtInputtable);

                //RULE REMOVE
                dtInputtable = new DataTable();
                dtInputtable.TableName = "INPUT_RULE_REMOVE";
                // Removing a rule takes only PROCESS_ID and RULE_ID; none of the other columns of
                // the create table are carried here.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oOutputDataSet.Tables.Add(dtInputtable);

                //create input data table for Rule Update
                dtInputtable = new DataTable();
                // Most value columns in this table are strings, including COMPLETION_PERCENTAGE,
                // the finish dates, SL_NO and WF_TEAM_ID. RULE_TYPE and PARENT_RULE_ID stay
                // integers and EARNED_VALUE stays a float.
                dtInputtable.TableName = "INPUT_RULE_UPDATE";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "SL_NO", CEnumerator.DBManager.DataTypes.eString);
                // WF_TEAM_ID is a string here but eInteger in INPUT_MAIN, so a value moved between
                // the two must be converted. This column and those through USER_REV_NO, plus
                // RULE_TEXT_INTERNAL, have no counterpart in INPUT_RULE_CREATE; every create
                // column does appear here.
                oTools.AddInputDataColumn(ref dtInputtable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "STAGE_NAME", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "STATUS_CODE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "USER_REV_NO", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_TEXT", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "EARNED_VALUE", CEnumerator.DBManager.DataTypes.eFloat);
                oTools.AddInputDataColumn(ref dtInputtable, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.eInteger);
                // FORECASTED_VALUE and CUST_PLANNED_VALUE are strings here but eFloat in
                // INPUT_RULE_CREATE, while EARNED_VALUE is eFloat in both.
                oTools.AddInputDataColumn(ref dtInputtable, "FORECASTED_VALUE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "CUST_PLANNED_VALUE", CEnumerator.DBManager.DataTypes.eString);
                oOutputDataSet.Tables.Add(dtInputtable);

                //task linked WBS
                dtInputtable = new DataTable();
                // Linked task rows carry the predecessor id, TYPE and LAG as strings, next to
                // integer WBS_ID, TASK_ID and TASK_REVNO.
                dtInputtable.TableName = "INPUT_TASK_LINKED_WBS";
                // PROCESS_ID passes no flag here, as in INPUT_RULE_CREATE and both external link
                // tables. Every other table except INPUT_MAIN passes false for it.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "WBS_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "PRE_TASK_ID", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "TYPE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "LAG", CEnumerator.DBManager.DataTypes.eString);
                // TASK_REVNO here passes no extra "0" argument, unlike the INPUT_MAIN column of
                // the same name.
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_REVNO", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "CREATED_BY", CEnumerator.DBManager.DataTypes.eString);
                // CREATED_BY and CREATED_ON appear only in this table, and nothing here gives them
                // values.
                oTools.AddInputDataColumn(ref dtInputtable, "CREATED_ON", CEnumerator.DBManager.DataTypes.eDatetime);
                oOutputDataSet.Tables.Add(dtInputtable);

                //Schema for custom properties

                //create input data table for custom property value
                dtInputtable = new DataTable();
                // TASK_CUSTOM_PROPERTY and TASK_RULE_CUSTOM_PROPERTY have the same columns. If one
                // changes, the other likely needs the same change. Their names lack the INPUT_
                // prefix the other tables use, so lookups must use these exact names.
                dtInputtable.TableName = "TASK_CUSTOM_PROPERTY";
                // The four identifying columns pass false, and the value columns CHAR_VALUE and
                // LOV_ID pass nothing. The same pattern repeats in TASK_RULE_CUSTOM_PROPERTY.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.eString, false);
                oTools.AddInputDataColumn(ref dtInputtable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.eString);
                // CHAR_VALUE holds text and LOV_ID an integer, as two separate columns with
                // different types in the same row.
                oTools.AddInputDataColumn(ref dtInputtable, "LOV_ID", CEnumerator.DBManager.DataTypes.eInteger);

                oOutputDataSet.Tables.Add(dtInputtable);

                //create input data table for Rule Set Create
                dtInputtable = new DataTable();
                dtInputtable.TableName = "INPUT_RULE_SET_CREATE";
                // This table has exactly the columns and flags of INPUT_RULE_SET_REMOVE.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oOutputDataSet.Tables.Add(dtInputtable);

                //create input data table for custom property value
                dtInputtable = new DataTable();
                // This table has the same layout as TASK_CUSTOM_PROPERTY; the two are told apart
                // only by table name.
                dtInputtable.TableName = "TASK_RULE_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.eInteger, false);
                oTools.AddInputDataColumn(ref dtInputtable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.eString, false);
                oTools.AddInputDataColumn(ref dtInputtable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "LOV_ID", CEnumerator.DBManager.DataTypes.eInteger);

                oOutputDataSet.Tables.Add(dtInputtable);

                dtInputtable = new DataTable();
                // EXT_LINK_ID is a string while the reference object id and type are integers.
                dtInputtable.TableName = "INPUT_TASK_EXTERNAL_LINK_ADD";
                // PROCESS_ID passes no flag here, as in the removal table below.
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "EXT_LINK_ID", CEnumerator.DBManager.DataTypes.eString);
                oTools.AddInputDataColumn(ref dtInputtable, "EXT_LINK_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "REF_OBJECT_ID", CEnumerator.DBManager.DataTypes.eInteger);
                oTools.AddInputDataColumn(ref dtInputtable, "REF_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.eInteger);
                oOutputDataSet.Tables.Add(dtInputtable);

                dtInputtable = new DataTable();
                // Removal rows are keyed by PROCESS_ID and TASK_ID only.
                dtInputtable.TableName = "INPUT_TASK_EXTERNAL_LINK_REMOVE";
                oTools.AddInputDataColumn(ref dtInputtable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eInteger);
                // TASK_ID is the only other column; the link id, link type and reference object
                // columns of the add table are absent.
                oTools.AddInputDataColumn(ref dtInputtable, "TASK_ID", CEnumerator.DBManager.DataTypes.eInteger);
                // This is the last table added, so the set now holds seventeen tables. No
                // DataRelation or foreign key is declared between them, so the DataSet does not
                // check that a PROCESS_ID in any other table exists in INPUT_MAIN.
                oOutputDataSet.Tables.Add(dtInputtable);

                // Setting the primary key makes PROCESS_ID unique and non-null in INPUT_MAIN.
                // Adding a second row with the same PROCESS_ID, or a row with no PROCESS_ID,
                // throws a ConstraintException. This runs after the table is added, so the name
                // lookup must match the name set earlier.
                oOutputDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { oOutputDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                // Runs on both success and failure, so every MethodStart gets a matching
                // MethodExit.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                // Clearing these locals does not affect the returned set. The tables stay
                // reachable through oOutputDataSet, which is not cleared.
                oDiagnosis = null;
                dtInputtable = null;
            }
            // On success the DataSet holds the tables in the order they were added, with no rows.
            // Callers fill the rows, and INPUT_MAIN enforces one row per PROCESS_ID.
            return oOutputDataSet;
        }       
    }
}
