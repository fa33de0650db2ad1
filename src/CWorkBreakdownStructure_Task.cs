/*
 * Builds and returns an empty DataSet that describes the input tables for a task update, with one
 * DataTable for each kind of change: task fields, resources, access resources, related items,
 * rules, rule sets, predecessor links, custom properties, related files and external links. Each
 * table is created fresh, named, given its columns in order through CTools.AddInputDataColumn, and
 * then added to the set. The schema from GetSchemaManageCorrespondence is merged in without its
 * own INPUT_MAIN, and INPUT_MAIN then gets PROCESS_ID as its primary key. Diagnostic markers are
 * written at the start and, through the finally block, at the end even when a step throws. This
 * method adds no rows itself; it shapes the set that a caller fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        /// <summary>
        /// Returns the input schema for a task update. There is no catch block, so an exception
        /// from a helper, a reused table name or the merge goes straight to the caller and no
        /// DataSet is returned. The end diagnosis in the finally block still runs. Every one of the
        /// 24 tables built directly in this method has a PROCESS_ID column, but only INPUT_MAIN
        /// makes it a primary key.
        /// </summary>
        private System.Data.DataSet GetSchemaUpdateTask()
        {
            // The diagnostics object and the CTools helper below both receive the moBaton field by
            // reference. Both therefore work on the same field this class holds, not on a copy of
            // its value.
            Wrench_Utilities.CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            System.Data.DataSet oDataSet = new System.Data.DataSet();
            System.Data.DataTable oDataTable = null;
            System.Data.DataSet oCorrespondenceSchema = new System.Data.DataSet();
            try
            {
                // The start marker sits inside the try block. Its paired end marker in the finally
                // block therefore fires even if this first call or any later step throws.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AtWBSMethodStart);

                // The one oDataTable variable is reused for every table. Each block must begin
                // with a new DataTable; otherwise its columns would be added to a table that
                // already belongs to the set.
                oDataTable = new System.Data.DataTable();
                // A single CTools instance serves every table in the method. AddInputDataColumn
                // takes the table by ref, so it could replace the table object, but every block
                // adds to the set whatever oDataTable refers to after its column calls.
                CTools oTools = new CTools(ref this.moBaton);
                // Table names are how the set is addressed later, including the Contains check
                // against the correspondence schema and the primary-key lookup at the end.
                // Tables.Add throws DuplicateNameException if a name is used twice in the set.
                oDataTable.TableName = "INPUT_MAIN";
                // In INPUT_MAIN, PROCESS_ID is the only column passed true for both flags, as it
                // is in INPUT_TASK_DETAILS. TASK_ID and TRUSTED_SOURCE are passed false for both,
                // and the other two columns are passed true, false.
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CHECK_IN_REQUIRED", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                // TRUSTED_SOURCE is the only column in the method given a fifth argument, the
                // string "0". Every other column is added with four arguments.
                oTools.AddInputDataColumn(ref oDataTable, "TRUSTED_SOURCE", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false, "0");
                // Columns keep the order of the calls above. Reordering the calls therefore
                // changes column ordinals for any caller that reads values by index instead of by
                // name.
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // INPUT_TASK_DETAILS has 98 columns. Apart from PROCESS_ID, every one is declared
                // TYPE_VARCHAR, including dates, costs, quantities, percentages and flags, so any
                // parsing of those values happens outside this method.
                oDataTable.TableName = "INPUT_TASK_DETAILS";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_REVNO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONTRIBUTION_TO_PROJECT", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "AREACODE_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PRIORITY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_MILESTONE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_CUST_SCH", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CUST_WEIGHTAGE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BUDGETED_COST", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                // The forecast, interim, planned, constraint, actual, early and late dates are all
                // VARCHAR here. INPUT_RULE_CREATE declares its finish dates as TYPE_DATETIME, so a
                // date copied between the two tables changes type.
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "INTR_START_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "INTR_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_START", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_FINISH", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_DOCUMENTTASK", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DOC_GENO_KEY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DOC_NO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SHEET_NO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DOC_CREATED_ON", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DOC_ORGIN_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ORGIN_NAME_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PART_GENO_KEY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "AUTO_SCH_OPTION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "NO_OF_DAYS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "AUTO_SCHEDULED_BY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WORK_PERCENT", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REV_REQ", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "APP_STATUS_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CLIENT_REF", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                // WEIGHTAGE is VARCHAR here but TYPE_DOUBLE in INPUT_TASK_RELATED_ITEMS_CREATE and
                // _UPDATE. No relation is set up between tables in this method, so the shared name
                // does not tie those columns together.
                oTools.AddInputDataColumn(ref oDataTable, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BUDGETED_QUANTITY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "UOM", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONTRIBUTION_TOWARDS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONVERSION_FACTOR", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "AS_BUILT_QUANTITY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PROGRESS_VALUE_TYPE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_INTERVAL", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REV_REQ_INTERNAL", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CAPTURE_WEIGHTAGE_AS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_COST", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_QUANTITY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_COST", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_QUANTITY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WBS_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLANNING_MODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IGNORE_CHILD_SUMMARY_WEIGHTAGE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PARENT_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EDIT_ACTUAL", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WEEK", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "MONTH_END", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARLY_START_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARLY_PERCENT", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LATE_START_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LATE_PERCENT", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "AUTO_SCHEDULE_ENABLED", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                // PREDECESSORS is a single VARCHAR column on the task row. It is separate from the
                // per-link rows of INPUT_TASK_LINKED_WBS_CREATE, which hold PRE_TASK_ID as
                // TYPE_INT.
                oTools.AddInputDataColumn(ref oDataTable, "PREDECESSORS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "MSP_TASK_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_INACTIVE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TOTAL_FLOAT", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SLNO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_PROJECTED_PROGRESS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_DISTRIBUTE_FROM", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOQ_QUANTITY", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                // Once this is added the set holds two tables. Each later block follows the same
                // steps: new table, name, columns, Tables.Add.
                oDataSet.Tables.Add(oDataTable);

                // The resource tables come as create, remove and update tables, and each row names
                // a LOGIN_NAME. REMOVE carries only the login, while CREATE and UPDATE also carry
                // DURATION as TYPE_DOUBLE.
                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_RESOURCES_CREATE";
                // PROCESS_ID is passed false, false here, unlike INPUT_MAIN, where it is passed
                // true, true. The same column name can therefore carry different flag settings in
                // different tables.
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DURATION", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_RESOURCES_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_RESOURCES_UPDATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DURATION", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oDataSet.Tables.Add(oDataTable);

                // The access-resource tables hold only PROCESS_ID and LOGIN_NAME, with no
                // DURATION, for both create and remove. No access-resource update table is built.
                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_ACCESS_RESOURCES_CREATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_ACCESS_RESOURCES_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // Related-item creation takes LINK_TYPE and PROGRESS_AND_CLOSURE as TYPE_INT and
                // WEIGHTAGE as TYPE_DOUBLE. The remove table has none of these and names an item
                // only by OBJECT_ID and OBJECT_TYPE.
                oDataTable.TableName = "INPUT_TASK_RELATED_ITEMS_CREATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LINK_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PROGRESS_AND_CLOSURE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_RELATED_ITEMS_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // The update table repeats OBJECT_ID and OBJECT_TYPE and adds PERCENTAGE_PROGRESS,
                // which the create table lacks. It drops LINK_TYPE and PROGRESS_AND_CLOSURE.
                oDataTable.TableName = "INPUT_TASK_RELATED_ITEMS_UPDATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PERCENTAGE_PROGRESS", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oDataSet.Tables.Add(oDataTable);



                oDataTable = new System.Data.DataTable();
                // INPUT_RULE_CREATE is the most strongly typed table here. Percentages and values
                // are TYPE_DOUBLE, finish dates are TYPE_DATETIME and identifiers are TYPE_INT, so
                // rows added to it need values of those kinds.
                oDataTable.TableName = "INPUT_RULE_CREATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                // SUB_PROCESS_ID and PARENT_RULE_ID are columns of their own, separate from
                // PROCESS_ID. Of the three, only PROCESS_ID appears in every table built here.
                oTools.AddInputDataColumn(ref oDataTable, "SUB_PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SL_NO", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARNED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECASTED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CUST_PLANNED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_DATETIME, true, false);
                // PREVIOUS_ACTUAL_VALUE exists only in the create table. INPUT_RULE_UPDATE has no
                // column of that name.
                oTools.AddInputDataColumn(ref oDataTable, "PREVIOUS_ACTUAL_VALUE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oDataSet.Tables.Add(oDataTable);

                // Remove the Rule set
                oDataTable = new System.Data.DataTable();
                // A rule set is removed by RULE_SET_ID alone.
                oDataTable.TableName = "INPUT_RULE_SET_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                // Remove the Rule
                oDataTable = new System.Data.DataTable();
                // A single rule is removed by RULE_ID alone. Unlike the related-item and file
                // tables, this table has no OBJECT_TYPE column.
                oDataTable.TableName = "INPUT_RULE_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // INPUT_RULE_UPDATE reuses many names from INPUT_RULE_CREATE but declares most of
                // them TYPE_VARCHAR. Besides PROCESS_ID, only RULE_ID, RULE_TYPE and
                // PARENT_RULE_ID stay TYPE_INT, and only EARNED_VALUE stays TYPE_DOUBLE. A create
                // row's DATETIME FORECAST_FINISH_DATE and the update's text FORECAST_FINISH_DATE
                // are therefore different types.
                oDataTable.TableName = "INPUT_RULE_UPDATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                // SL_NO is TYPE_INT in INPUT_RULE_CREATE but TYPE_VARCHAR here.
                oTools.AddInputDataColumn(ref oDataTable, "SL_NO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                // WF_TEAM_ID through USER_REV_NO, and RULE_TEXT and RULE_TEXT_INTERNAL below,
                // appear only in the update table. INPUT_RULE_CREATE has none of them.
                oTools.AddInputDataColumn(ref oDataTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "STAGE_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "STATUS_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "USER_REV_NO", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_TEXT", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARNED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECASTED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CUST_PLANNED_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oDataSet.Tables.Add(oDataTable);

                /// Remove predecessor from the Link temp table
                oDataTable = new System.Data.DataTable();
                // Both linked-WBS tables pass true, false for PROCESS_ID, as do the two
                // external-link tables; most other child tables pass false, false.
                // CLEAR_ALL_PREDECESSORS is a TYPE_INT column on each remove row, next to
                // PRE_TASK_ID.
                oDataTable.TableName = "INPUT_TASK_LINKED_WBS_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PRE_TASK_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CLEAR_ALL_PREDECESSORS", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                /// Add predecessor to the LinkedWBS temp table
                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_TASK_LINKED_WBS_CREATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PRE_TASK_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                // TYPE, LAG and ELAG are declared TYPE_VARCHAR, while PRE_TASK_ID and PROCESS_ID
                // are TYPE_INT.
                oTools.AddInputDataColumn(ref oDataTable, "TYPE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LAG", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ELAG", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // TASK_CUSTOM_PROPERTY and TASK_RULE_CUSTOM_PROPERTY further down have the same
                // columns, types and flags and differ only in name. Neither name has the INPUT_
                // prefix, so code that looks them up must use the names exactly as written.
                oDataTable.TableName = "TASK_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                // CHAR_FIELD is passed false, false, like PROCESS_ID, OBJECT_ID and OBJECT_TYPE.
                // CHAR_VALUE and LOV_ID are passed true, false.
                oTools.AddInputDataColumn(ref oDataTable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOV_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // The file create table carries SUB_PROCESS_ID and the REF_OBJECT_ID and
                // REF_OBJECT_TYPE pair, which the update table lacks. FILE_ID is passed false,
                // false here but true, false in the update table.
                oDataTable.TableName = "INPUT_TASK_RELATED_FILE_CREATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "SUB_PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PURPOSE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_URL", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SOURCE_FILE_LOCATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_ENCRYPTED", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                // Latitude and longitude are TYPE_DOUBLE, but altitude is TYPE_DEC. These altitude
                // columns, here and in the update table, are the only TYPE_DEC columns in the
                // method.
                oTools.AddInputDataColumn(ref oDataTable, "GPS_LATITUDE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_LONGITUDE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_ALTITUDE", CEnumerator.DBManager.DataTypes.TYPE_DEC, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_LOCATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REF_OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REF_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // An update names the existing file link by RELATED_FILE_ID, passed false, false
                // like PROCESS_ID, and also carries FILE_ID and the descriptive and GPS fields.
                oDataTable.TableName = "INPUT_TASK_RELATED_FILE_UPDATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RELATED_FILE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PURPOSE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_URL", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_NAME", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SOURCE_FILE_LOCATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_ENCRYPTED", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_LATITUDE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_LONGITUDE", CEnumerator.DBManager.DataTypes.TYPE_DOUBLE, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_ALTITUDE", CEnumerator.DBManager.DataTypes.TYPE_DEC, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "GPS_LOCATION", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // Removing a file link needs only PROCESS_ID and RELATED_FILE_ID.
                oDataTable.TableName = "INPUT_TASK_RELATED_FILE_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RELATED_FILE_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // This table has the same two columns and types as INPUT_RULE_SET_REMOVE; only its
                // name differs. Table order in the set follows the order of the Tables.Add calls,
                // so moving blocks would shift any index-based access to Tables.
                oDataTable.TableName = "INPUT_RULE_SET_CREATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // This is the second custom-property table. It must keep a name different from
                // TASK_CUSTOM_PROPERTY, because Tables.Add rejects a duplicate name.
                oDataTable.TableName = "TASK_RULE_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOV_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                //RADAR- NCN-001//
                oDataTable = new System.Data.DataTable();
                // EXT_LINK_ID is TYPE_VARCHAR, while EXT_LINK_TYPE and the REF_OBJECT_ID and
                // REF_OBJECT_TYPE pair are TYPE_INT.
                oDataTable.TableName = "INPUT_TASK_EXTERNAL_LINK_ADD";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EXT_LINK_ID", CEnumerator.DBManager.DataTypes.TYPE_VARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EXT_LINK_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REF_OBJECT_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REF_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                // The remove table has only PROCESS_ID and TASK_ID, so PROCESS_ID is its only
                // column shared with the add table.
                oDataTable.TableName = "INPUT_TASK_EXTERNAL_LINK_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_ID", CEnumerator.DBManager.DataTypes.TYPE_INT, true, false);
                oDataSet.Tables.Add(oDataTable);
                //RADAR- NCN-001//

                //RADAR-MIS//
                // Get the schema for Correspondence
                oCorrespondenceSchema = GetSchemaManageCorrespondence();
                // The correspondence schema is merged only when GetSchemaManageCorrespondence
                // returns a set that holds at least one table. A null or empty result leaves the
                // 24 tables above as they are.
                if (oCorrespondenceSchema != null && oCorrespondenceSchema.Tables.Count > 0)
                {
                    // Remove the INPUT_MAIN table from the correspondence schema. This is added already
                    if (oCorrespondenceSchema.Tables.Contains("INPUT_MAIN"))
                    {
                        // Merge matches tables by name. If INPUT_MAIN were left in, the
                        // correspondence copy's columns would be folded into the INPUT_MAIN built
                        // above, which would gain any column it lacks.
                        oCorrespondenceSchema.Tables.Remove("INPUT_MAIN");
                    }
                    // Merge with its defaults adds the tables whose names are new and, for a name
                    // already present, adds the columns the existing table lacks. A same-named
                    // column with a different data type makes the merge throw. Example: if the
                    // correspondence set held INPUT_MAIN and one table with a new name, the result
                    // has 25 tables after the removal and merge.
                    oDataSet.Merge(oCorrespondenceSchema);
                }

                ///RADAR-MIS//
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // On success, INPUT_MAIN now has PROCESS_ID as its primary key, which makes the
                // column unique and non-null. Adding a second row with PROCESS_ID 7 throws
                // ConstraintException, and a row without a PROCESS_ID is rejected. This end marker
                // runs whether the method returns or throws.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AtWBSMethodEnd);
                oCDiagnostics = null;
                oDataTable = null;
                oCorrespondenceSchema = null;
            }
            // This line is reached only when every step above succeeded; an exception skips it and
            // returns nothing to the caller.
            return oDataSet;
        }

    }
}
