/*
 * Builds the layout of the input accepted when tasks are created, as an empty DataSet of eleven
 * named tables, and then folds in the layout returned by GetSchemaManageCorrespondence. Each table
 * is built column by column through CTools.AddInputDataColumn into one reused DataTable variable,
 * which is added to the set before the variable is pointed at the next table. Both helper objects
 * receive the class member moBaton by ref, so they work against the same shared state. Every table
 * built here has a PROCESS_ID column, but only INPUT_MAIN gets a primary key and no relation is
 * declared between tables. The key is set only after all tables are added, and the merge runs
 * last, so a name clash with the merged layout cannot replace a table defined here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns a fresh DataSet describing the input accepted when creating tasks. The table and
        /// column names are the contract callers fill in, so renaming one breaks any caller that
        /// looks tables or columns up by name. Columns are appended in call order, so inserting a
        /// column shifts the ordinal of every column after it.
        /// </summary>
        private DataSet GetSchemaCreateTask()
        {
            // Built outside the try so that finally can reach it. If this constructor throws, the
            // try is never entered and no elapsed entry is written.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The set is created before the try so it stays in scope for the return after finally.
            DataSet odsSchema = new DataSet();
            // Assigned only late in the try from GetSchemaManageCorrespondence and cleared in
            // finally, so it is never read outside the merge branch.
            DataSet odsContributions;
            // One variable serves every table. Reassigning it to a new DataTable does not affect
            // tables already added, because the set keeps its own reference to each one. Clearing
            // it in finally therefore leaves the returned set intact.
            DataTable odtTable;
            // Created inside the try, after the entry diagnosis, and not cleared in finally like
            // the other locals.
            CTools oTools;
            try
            {
                // Opens the entry that is closed by the elapsed call in finally; the two calls
                // bracket the whole build.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);
                // The tools object shares the same baton, passed by ref, as the diagnostics
                // object.
                oTools = new CTools(ref moBaton);

                //TABLE: INPUT_MAIN

                odtTable = new DataTable();
                // INPUT_MAIN is looked up by this exact name when the key is set and again when
                // the correspondence copy is removed, so all three places must match.
                odtTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column here given the full argument list with true, true.
                // It becomes the primary key below.
                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, true, null, null, null);
                // WBS_ID, TASK_NAME, GENO_KEY and later IS_DOCUMENTTASK are the four INPUT_MAIN
                // columns that pass a bare false as the only extra argument.
                oTools.AddInputDataColumn(ref odtTable, "WBS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32, false);
                oTools.AddInputDataColumn(ref odtTable, "TASK_NAME"
                                                , CEnumerator.DBManager.DataTypes.String, false);
                oTools.AddInputDataColumn(ref odtTable, "GENO_KEY"
                                                , CEnumerator.DBManager.DataTypes.Int32, false);
                // From PARENT_ID on, many columns use the plain name-and-type call. Any extra
                // behaviour then comes from AddInputDataColumn's own handling of the omitted
                // arguments.
                oTools.AddInputDataColumn(ref odtTable, "PARENT_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "TASK_CODE"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "TASK_REVNO"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "REMARKS"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "WF_TEAM_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // CONTRIBUTION_TO_PROJECT is Double, while CONTRIBUTION_TOWARDS further down is
                // Int32. Values sent to the two differ in form even though the names are close.
                oTools.AddInputDataColumn(ref odtTable, "CONTRIBUTION_TO_PROJECT"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "CHECKLIST_ID"
                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "SYSTEM_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "AREACODE_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // PRIORITY, IS_MILESTONE and IS_CUST_SCH use a five-argument call ending in "0".
                // BUDGETED_COST below uses seven arguments with null in the last three.
                oTools.AddInputDataColumn(ref odtTable, "PRIORITY"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "IS_MILESTONE"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "IS_CUST_SCH"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true, false, "0");
                // CUST_WEIGHTAGE takes the plain call and no default, unlike the defaulted Int32
                // columns just above it.
                oTools.AddInputDataColumn(ref odtTable, "CUST_WEIGHTAGE"
                                                , CEnumerator.DBManager.DataTypes.Double);
                // BUDGETED_COST passes null where FORECAST_COST and ACTUAL_COST further down pass
                // "0". The budget, forecast and actual cost columns are therefore not declared
                // alike.
                oTools.AddInputDataColumn(ref odtTable, "BUDGETED_COST"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true, false, null, null, null);
                // The forecast, internal, constraint, early, late and distribution dates below
                // pass null for the last three arguments rather than a default value.
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_START_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date,true, false, null, null, null);
                // Declared the same way as FORECAST_START_DATE, so the start and finish pair share
                // one call shape.
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                //INTR_START_DATE - INTERNAL START DATE
                oTools.AddInputDataColumn(ref odtTable, "INTR_START_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                //INTR_FINISH_DATE - INTERNAL FINISH DATE
                oTools.AddInputDataColumn(ref odtTable, "INTR_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                // The plan dates pass only the first flag, not the null trailing arguments used by
                // the forecast dates above.
                oTools.AddInputDataColumn(ref odtTable, "PLAN_START_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                // The finish column uses the same three-argument call as PLAN_START_DATE.
                oTools.AddInputDataColumn(ref odtTable, "PLAN_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                // CONSTRAINT_START and CONSTRAINT_FINISH are separate from CONSTRAINT_TYPE and
                // CONSTRAINT_DATE near the end of the table. Those two use the plain call, so the
                // table holds two distinct groups of constraint columns.
                oTools.AddInputDataColumn(ref odtTable, "CONSTRAINT_START"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "CONSTRAINT_FINISH"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                // IS_DOCUMENTTASK starts the run of document columns. The run continues through
                // APR_REQ_CODE, and every column after this one in it uses the plain call.
                oTools.AddInputDataColumn(ref odtTable, "IS_DOCUMENTTASK"
                                                , CEnumerator.DBManager.DataTypes.Int32, false);
                oTools.AddInputDataColumn(ref odtTable, "DOC_GENO_KEY"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // DOC_NO, SHEET_NO, CLIENT_DOC_NO and VENDOR_DOC_NO are all String, so number-like
                // values are carried as text, not as integers.
                oTools.AddInputDataColumn(ref odtTable, "DOC_NO"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "SHEET_NO"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "CLIENT_DOC_NO"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "VENDOR_DOC_NO"
                                                , CEnumerator.DBManager.DataTypes.String);
                // DOC_CREATED_ON is a Date with the plain call, unlike the task date columns above
                // that pass extra arguments.
                oTools.AddInputDataColumn(ref odtTable, "DOC_CREATED_ON"
                                                , CEnumerator.DBManager.DataTypes.Date);
                // Names are matched by exact text. DOC_ORGIN_CODE here is Int32, while
                // ORGIN_NAME_CODE on the next call is String, so the pair must be filled with
                // different value types.
                oTools.AddInputDataColumn(ref odtTable, "DOC_ORGIN_CODE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "ORGIN_NAME_CODE"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "APR_REQ_CODE"
                                                , CEnumerator.DBManager.DataTypes.String);
                // PART_GENO_KEY, DOC_GENO_KEY and GENO_KEY are all Int32, so all three GENO_KEY
                // columns take the same value type.
                oTools.AddInputDataColumn(ref odtTable, "PART_GENO_KEY"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // ADJACENT_TASK_ID and AFTER_BEFORE_ADJACENT_TASK are both Int32, so the position
                // relative to the adjacent task is passed as a number, not as text.
                oTools.AddInputDataColumn(ref odtTable, "ADJACENT_TASK_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "AFTER_BEFORE_ADJACENT_TASK"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // Of the four weightage-named columns in this table, CUST_WEIGHTAGE and WEIGHTAGE
                // are Double. CAPTURE_WEIGHTAGE_AS and IGNORE_CHILD_SUMMARY_WEIGHTAGE are Int32.
                oTools.AddInputDataColumn(ref odtTable, "WEIGHTAGE"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "BUDGETED_QUANTITY"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, null, null, null);
                // UOM is the only String column in INPUT_MAIN declared with the seven-argument
                // call. Every other String column uses the plain call, except TASK_NAME, which
                // passes false.
                oTools.AddInputDataColumn(ref odtTable, "UOM"
                                                , CEnumerator.DBManager.DataTypes.String, true, false, null, null, null);
                // Int32, in contrast with the Double CONTRIBUTION_TO_PROJECT above.
                oTools.AddInputDataColumn(ref odtTable, "CONTRIBUTION_TOWARDS"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "CONVERSION_FACTOR"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "AS_BUILT_QUANTITY"
                                                , CEnumerator.DBManager.DataTypes.Double);
                // PROGRESS_VALUE_TYPE, BETA_DISTRIBUTION_TYPE and BETA_INTERVAL are Int32.
                // ALPHA_VALUE and BETA_VALUE between them are Double, so a fractional value fits
                // only the two value columns.
                oTools.AddInputDataColumn(ref odtTable, "PROGRESS_VALUE_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "ALPHA_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "BETA_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "BETA_DISTRIBUTION_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "BETA_INTERVAL"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // INT_STATUS_CODE is text and REV_REQ_INTERNAL an integer. Both use the plain call
                // with no default.
                oTools.AddInputDataColumn(ref odtTable, "INT_STATUS_CODE"
                                                , CEnumerator.DBManager.DataTypes.String); 
                oTools.AddInputDataColumn(ref odtTable, "REV_REQ_INTERNAL"
                                                , CEnumerator.DBManager.DataTypes.Int32); 
                // IS_SUMMARY begins a run of five-argument calls defaulting to "0" that ends at
                // ACTUAL_QUANTITY.
                oTools.AddInputDataColumn(ref odtTable,"IS_SUMMARY"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "CAPTURE_WEIGHTAGE_AS"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "0");
                // For the Double columns in this run the "0" text has to convert to a Double, as
                // it does for the Int32 columns.
                oTools.AddInputDataColumn(ref odtTable, "BUDGETED_DURATION"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_DURATION"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                // FORECAST_COST takes "0" here, while BUDGETED_COST above takes null. For example,
                // a caller that leaves both unset meets two different declared defaults.
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_COST"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_QUANTITY"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "ACTUAL_DURATION"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "ACTUAL_COST"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "ACTUAL_QUANTITY"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, "0");
                // WBS_CODE is a String, separate from the Int32 WBS_ID near the top of the table.
                oTools.AddInputDataColumn(ref odtTable, "WBS_CODE"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "PLANNING_MODE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "IGNORE_CHILD_SUMMARY_WEIGHTAGE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // BOOK_RESOURCE and EDIT_ACTUAL are Int32 flags declared with a "0" default.
                oTools.AddInputDataColumn(ref odtTable, "BOOK_RESOURCE"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "EDIT_ACTUAL"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "LOADING_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // WEEK and MONTH_END share the five-argument "0" form used by the flags above.
                oTools.AddInputDataColumn(ref odtTable, "WEEK"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "0");
                oTools.AddInputDataColumn(ref odtTable, "MONTH_END"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "0");
                // DISTRIBUTION_DATE begins a run of seven-argument calls with null trailing
                // arguments. The run covers the early and late dates and both Double percent
                // columns, and ends at LATE_PERCENT.
                oTools.AddInputDataColumn(ref odtTable, "DISTRIBUTION_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "EARLY_START_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "EARLY_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "EARLY_PERCENT"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "LATE_START_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "LATE_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                oTools.AddInputDataColumn(ref odtTable, "LATE_PERCENT"
                                                , CEnumerator.DBManager.DataTypes.Double, true, false, null, null, null);
                // DOC_WF_TEAM_ID is an Int32 column alongside WF_TEAM_ID, so two team ids can be
                // sent for one row.
                oTools.AddInputDataColumn(ref odtTable, "DOC_WF_TEAM_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "IS_PROJECTED_PROGRESS"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // AUTO_SCHEDULE_ENABLED is the only column defaulting to "1"; every other default
                // in this table is "0". Defaults are passed as strings, so the text must convert
                // to the column's type.
                oTools.AddInputDataColumn(ref odtTable, "AUTO_SCHEDULE_ENABLED"
                                                , CEnumerator.DBManager.DataTypes.Int32, true, false, "1");
                // From CALENDAR_ID through CHECK_IN_REQUIRED every column uses the plain call.
                oTools.AddInputDataColumn(ref odtTable, "CALENDAR_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "CONSTRAINT_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "CONSTRAINT_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date);
                // PREDECESSORS is a single String column per task row. It is separate from the
                // per-row PRE_TASK_ID carried in INPUT_TASK_LINKED_WBS_CREATE.
                oTools.AddInputDataColumn(ref odtTable, "PREDECESSORS"
                                                , CEnumerator.DBManager.DataTypes.String);
                // A String column, so its values are text even though the name ends in ID.
                oTools.AddInputDataColumn(ref odtTable, "MSP_TASK_ID"
                                                , CEnumerator.DBManager.DataTypes.String);
                // IS_INACTIVE is Int32 with no default, unlike the defaulted Int32 flags such as
                // IS_SUMMARY.
                oTools.AddInputDataColumn(ref odtTable, "IS_INACTIVE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "TOTAL_FLOAT"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "CHECK_IN_REQUIRED"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // The last date column in INPUT_MAIN, declared with the seven-argument call used
                // by the other forecast dates.
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_DISTRIBUTE_FROM"
                                                    , CEnumerator.DBManager.DataTypes.Date, true, false, null, null, null);
                // ACTIVITY_ID and SUB_ACTIVITY_ID are Int32 and use the plain call.
                oTools.AddInputDataColumn(ref odtTable, "ACTIVITY_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "SUB_ACTIVITY_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // TRUSTED_SOURCE is the only column with a "0" default whose first flag is false.
                // Every other defaulted column passes true, so this one is handled differently by
                // AddInputDataColumn.
                oTools.AddInputDataColumn(ref odtTable, "TRUSTED_SOURCE"
                                                , CEnumerator.DBManager.DataTypes.Int32, false, false, "0");

                // Adding a second table with an existing name throws DuplicateNameException. Each
                // block therefore starts with a new DataTable and a distinct name.
                odsSchema.Tables.Add(odtTable);


                //TABLE: INPUT_TASK_RESOURCES_CREATE
                odtTable = new DataTable();
                // Only INPUT_MAIN is given a PrimaryKey in this method. This table receives none
                // here.
                odtTable.TableName = "INPUT_TASK_RESOURCES_CREATE";

                // PROCESS_ID is Int32 here as in INPUT_MAIN, so values in the two tables can be
                // compared directly.
                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "LOGIN_NAME"
                                                , CEnumerator.DBManager.DataTypes.String);
                // DURATION is a Double, so fractional durations fit.
                oTools.AddInputDataColumn(ref odtTable, "DURATION"
                                                , CEnumerator.DBManager.DataTypes.Double);
                odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_TASK_ACCESS_RESOURCES_CREATE
                odtTable = new DataTable();
                // Holds the same first two columns as the resources table but no DURATION.
                odtTable.TableName = "INPUT_TASK_ACCESS_RESOURCES_CREATE";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "LOGIN_NAME"
                                                , CEnumerator.DBManager.DataTypes.String);
                odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_TASK_RELATED_ITEMS_CREATE
                odtTable = new DataTable();
                odtTable.TableName = "INPUT_TASK_RELATED_ITEMS_CREATE";

                // Every column in this table passes the first flag as true, as do most columns in
                // INPUT_RULE_CREATE and INPUT_TASK_LINKED_WBS_CREATE. The resource, access, file,
                // rule set and external link tables pass only a name and type.
                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // LINK_TYPE, OBJECT_ID and OBJECT_TYPE are Int32. OBJECT_ID and OBJECT_TYPE appear
                // again in both custom property tables.
                oTools.AddInputDataColumn(ref odtTable, "LINK_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "OBJECT_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "OBJECT_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // WEIGHTAGE here is Int32, while WEIGHTAGE in INPUT_MAIN is Double. Fractional
                // values fit the main table but not this one.
                oTools.AddInputDataColumn(ref odtTable, "WEIGHTAGE"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // Added before INPUT_RULE_CREATE, so it comes earlier in the set's table order.
                odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_RULE_CREATE
                odtTable = new DataTable();
                // Several names here also exist in INPUT_MAIN, such as FORECAST_FINISH_DATE,
                // PLAN_FINISH_DATE, REMARKS, EARLY_FINISH_DATE and LATE_FINISH_DATE. Column names
                // only need to be unique within one DataTable, so these do not clash.
                odtTable.TableName = "INPUT_RULE_CREATE";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // RULE_ID and PARENT_RULE_ID further down are both Int32, so a parent reference
                // takes the same type as a rule id.
                oTools.AddInputDataColumn(ref odtTable, "RULE_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // SL_NO is Int32, so sequence numbers are passed as whole numbers.
                oTools.AddInputDataColumn(ref odtTable, "SL_NO"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "RULE_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "RULE_DESCRIPTION"
                                                , CEnumerator.DBManager.DataTypes.String
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "RULE_TEXT"
                                                , CEnumerator.DBManager.DataTypes.String
                                                , true);
                // COMPLETION_PERCENTAGE is Double, so fractional percentages fit.
                oTools.AddInputDataColumn(ref odtTable, "COMPLETION_PERCENTAGE"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);
                // Here the call passes only true, where the same-named column in INPUT_MAIN passes
                // true, false and three nulls.
                oTools.AddInputDataColumn(ref odtTable, "FORECAST_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "PLAN_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "ACT_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                // SCHEDULE_CODE is the only column in INPUT_RULE_CREATE added without the first
                // flag.
                oTools.AddInputDataColumn(ref odtTable, "SCHEDULE_CODE"
                                                , CEnumerator.DBManager.DataTypes.String);
                // EARNED_VALUE, PLANNED_VALUE, FORECASTED_VALUE, CUST_PLANNED_VALUE and
                // PREVIOUS_ACTUAL_VALUE are all Double.
                oTools.AddInputDataColumn(ref odtTable, "EARNED_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);
                // Int32 like RULE_ID, declared after the value columns rather than beside RULE_ID.
                oTools.AddInputDataColumn(ref odtTable, "PARENT_RULE_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "PLANNED_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "FORECASTED_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "CUST_PLANNED_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "REMARKS"
                                                , CEnumerator.DBManager.DataTypes.String
                                                , true);
                // EARLY_FINISH_DATE and LATE_FINISH_DATE here take only true, unlike their
                // seven-argument counterparts in INPUT_MAIN.
                oTools.AddInputDataColumn(ref odtTable, "EARLY_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "LATE_FINISH_DATE"
                                                , CEnumerator.DBManager.DataTypes.Date
                                                , true);
                // PREVIOUS_ACTUAL_VALUE is the last column, so it has the highest ordinal in this
                // table.
                oTools.AddInputDataColumn(ref odtTable, "PREVIOUS_ACTUAL_VALUE"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);

                // Added after the related items table and before the linked WBS table.
                odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_TASK_LINKED_WBS_CREATE
                odtTable = new DataTable();
                // Every column in this table passes true.
                odtTable.TableName = "INPUT_TASK_LINKED_WBS_CREATE";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // PRE_TASK_ID is Int32, matching the type of the task id columns in INPUT_MAIN.
                oTools.AddInputDataColumn(ref odtTable, "PRE_TASK_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32
                                                , true);
                // TYPE is a String, so the link type is passed as text.
                oTools.AddInputDataColumn(ref odtTable, "TYPE"
                                                , CEnumerator.DBManager.DataTypes.String
                                                , true);
                // LAG is a String while ELAG is a Double, so the two lag columns take different
                // value forms.
                oTools.AddInputDataColumn(ref odtTable, "LAG"
                                                , CEnumerator.DBManager.DataTypes.String
                                                , true);
                oTools.AddInputDataColumn(ref odtTable, "ELAG"
                                                , CEnumerator.DBManager.DataTypes.Double
                                                , true);
                // Added before both custom property tables.
                odsSchema.Tables.Add(odtTable);


                //TABLE: TASK_CUSTOM_PROPERTY
                odtTable = new DataTable();
                // This table and TASK_RULE_CUSTOM_PROPERTY have the same six columns. Unlike most
                // tables here, neither name starts with INPUT_. Keep both in step if one changes.
                odtTable.TableName = "TASK_CUSTOM_PROPERTY";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "OBJECT_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "OBJECT_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // CHAR_FIELD and CHAR_VALUE are both String, so every property value here is
                // carried as text.
                oTools.AddInputDataColumn(ref odtTable, "CHAR_FIELD"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "CHAR_VALUE"
                                                , CEnumerator.DBManager.DataTypes.String);
                // LOV_ID is Int32, so it takes a whole-number id.
                oTools.AddInputDataColumn(ref odtTable, "LOV_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // Added before the file table.
                odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_TASK_RELATED_FILE_CREATE
                odtTable = new DataTable();
                // Every column here uses the plain call with no flags or defaults.
                odtTable.TableName = "INPUT_TASK_RELATED_FILE_CREATE";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "FILE_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "PURPOSE_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "REMARKS"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "FILE_URL"
                                                , CEnumerator.DBManager.DataTypes.String);
                // FILE_URL, FILE_NAME and SOURCE_FILE_LOCATION are separate String columns. A row
                // can carry any combination of them.
                oTools.AddInputDataColumn(ref odtTable, "FILE_NAME"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "SOURCE_FILE_LOCATION"
                                                , CEnumerator.DBManager.DataTypes.String);
                // IS_ENCRYPTED is Int32, not a Boolean column, so it is filled with a number.
                oTools.AddInputDataColumn(ref odtTable, "IS_ENCRYPTED"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "GPS_LATITUDE"
                                                , CEnumerator.DBManager.DataTypes.Double);
                oTools.AddInputDataColumn(ref odtTable, "GPS_LONGITUDE"
                                                , CEnumerator.DBManager.DataTypes.Double);
                // GPS_ALTITUDE uses Float while latitude and longitude use Double, so altitude is
                // held at a different precision.
                oTools.AddInputDataColumn(ref odtTable, "GPS_ALTITUDE"
                                                , CEnumerator.DBManager.DataTypes.Float);
                // GPS_LOCATION is text kept beside the numeric coordinate columns above.
                oTools.AddInputDataColumn(ref odtTable, "GPS_LOCATION"
                                                , CEnumerator.DBManager.DataTypes.String);
                
                    // Added after the custom property table and before the rule set table.
                    odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_RULE_SET_CREATE
                odtTable = new DataTable();
                // Only two columns, PROCESS_ID and RULE_SET_ID.
                odtTable.TableName = "INPUT_RULE_SET_CREATE";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "RULE_SET_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // Added before TASK_RULE_CUSTOM_PROPERTY.
                odsSchema.Tables.Add(odtTable);

                //TABLE: TASK_RULE_CUSTOM_PROPERTY
                odtTable = new DataTable();
                // Same layout as TASK_CUSTOM_PROPERTY.
                odtTable.TableName = "TASK_RULE_CUSTOM_PROPERTY";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // OBJECT_ID and OBJECT_TYPE here have the same names and types as in
                // TASK_CUSTOM_PROPERTY.
                oTools.AddInputDataColumn(ref odtTable, "OBJECT_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "OBJECT_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "CHAR_FIELD"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "CHAR_VALUE"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "LOV_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // Added before INPUT_TASK_EXTERNAL_LINK, the last task table.
                odsSchema.Tables.Add(odtTable);

                //TABLE: INPUT_TASK_EXTERNAL_LINK
                odtTable = new DataTable();
                odtTable.TableName = "INPUT_TASK_EXTERNAL_LINK";

                oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // EXT_LINK_ID is a String, unlike the other Int32 id columns.
                oTools.AddInputDataColumn(ref odtTable, "EXT_LINK_ID"
                                                , CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref odtTable, "EXT_LINK_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // REF_OBJECT_ID and REF_OBJECT_TYPE are Int32, like OBJECT_ID and OBJECT_TYPE in
                // the related items table.
                oTools.AddInputDataColumn(ref odtTable, "REF_OBJECT_ID"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                oTools.AddInputDataColumn(ref odtTable, "REF_OBJECT_TYPE"
                                                , CEnumerator.DBManager.DataTypes.Int32);
                // After this line all eleven task tables are in the set, so the name lookups on
                // the next statement find INPUT_MAIN.
                odsSchema.Tables.Add(odtTable);
                
                //SET PRIMARY KEY
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {
                odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
                    
                // The correspondence layout is built by a separate call and folded in last, so
                // every table defined above already exists under its own name when the merge runs.
                // If that call returns null or a set with no tables, the merge is skipped and only
                // the task tables are returned.
                odsContributions = GetSchemaManageCorrespondence();
                // For example, null skips the merge, and a set with zero tables also skips it. A
                // set with three tables, one of them INPUT_MAIN, drops that one and merges the
                // other two. A set holding only INPUT_MAIN is left empty after removal and the
                // merge then adds nothing.
                if (odsContributions != null && odsContributions.Tables.Count > 0)
                {
                    // Checked before Remove so that the removal only runs when that table is
                    // present in the returned set.
                    if (odsContributions.Tables.Contains("INPUT_MAIN"))
                    {
                        // The correspondence layout has its own INPUT_MAIN. DataSet.Merge matches
                        // tables by name and would add that table's columns and constraints to the
                        // task INPUT_MAIN defined here. Removing it first keeps this method's
                        // INPUT_MAIN, with its PROCESS_ID key, as the only definition. Only the
                        // local copy returned by that call is changed.
                        odsContributions.Tables.Remove("INPUT_MAIN");
                    }
                    // Tables whose names do not exist here are added as new tables. Any other
                    // shared name would have its columns merged into the table already defined
                    // above, so names in both layouts must not collide unless that combining is
                    // wanted.
                    odsSchema.Merge(odsContributions);
                }

            }
            finally
            {
                // This runs in finally, so the elapsed entry is written even when building a table
                // or the merge throws. There is no catch, so exceptions reach the caller and
                // nothing is returned in that case.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ELAPSED);
                // Clears the locals. odsSchema is not touched, so the return below still sees the
                // built set.
                oDiag = null;
                // Drops only the variable's reference. Every table it pointed to is still held by
                // odsSchema.
                odtTable = null;
                // The correspondence tables already merged live on in odsSchema, so clearing this
                // reference does not remove them.
                odsContributions = null;
            }
            // Reached only when the try completes without an exception, and returns the set
            // holding the task tables and any merged tables.
            return odsSchema;
        }
    }
}
