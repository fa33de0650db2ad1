/*
 * Builds and returns a schema-only DataSet of eight tables: INPUT_MAIN with the project-wide
 * fields, plus PROJECT_VIEW_RESOURCES, ORDER_TYPE, ORDER_CUSTOM_PROPERTY, DOC_NUM_TEMPLATE,
 * ADD_APP_STATUS_CODE, ADD_INT_STATUS_CODE and ORDER_SETTINGS, and every one of them carries a
 * PROCESS_ID column. Each column is created through one CTools instance from a name, a DBManager
 * data type and, for most columns, a trailing true argument whose effect is decided inside CTools.
 * The tables are built one after another in a single reused local, each is attached to the
 * DataSet, and only INPUT_MAIN gets a primary key. Diagnostics entry and exit calls bracket the
 * work, with the exit call in a finally block.
 */
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Data;

namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Creates a new DataSet on every call, so a caller may fill or change the result without
        /// affecting later calls. Nothing is caught here. If CTools or the DataSet code throws, the
        /// exception reaches the caller after the finally block runs, and the partly built DataSet
        /// is dropped.
        /// </summary>
        public DataSet GetSchemaCreateProject()
        {
            // Stays null until the try block creates the DataSet. It is returned only when the
            // whole try block completes.
            DataSet loRetDS = null;
            // One local serves all eight tables. It is pointed at a new DataTable only after the
            // previous table has been added to loRetDS, which keeps its own reference, so earlier
            // tables are not lost.
            DataTable oTable = null;

            // The diagnostics object and the CTools instance below both receive the same baton
            // field by reference, so whatever that field carries is shared by the two helpers.
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            // The entry call sits before the try block. If the constructor or this call throws,
            // the finally block is never entered and no exit call is made.
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

            try
            {
                // Every column in all eight tables goes through this single CTools instance.
                CTools loTools = new CTools(ref this.moBaton);
                // The DataSet starts with no tables. It gains them only through the Tables.Add
                // calls that follow, in the order they are made.
                loRetDS = new DataSet();

                oTable = new DataTable();
                // INPUT_MAIN is looked up again by this exact string when the primary key is set
                // at the end. Renaming it here means changing that lookup as well, or the lookup
                // fails.
                oTable.TableName = "INPUT_MAIN";
                // This column becomes the primary key of INPUT_MAIN, so each row needs a distinct,
                // non-null value. The other seven tables repeat the column with no key, so several
                // of their rows may share one PROCESS_ID.
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "ORDER_NO", CEnumerator.DBManager.DataTypes.NVarChar);
                loTools.AddInputDataColumn(ref oTable, "ORDER_DESCRIPTION", CEnumerator.DBManager.DataTypes.NVarChar);
                // In INPUT_MAIN only PROCESS_ID, ORDER_NO, ORDER_DESCRIPTION and START_DATE are
                // added without the trailing true argument. Every other column here passes it, so
                // moving a column between the two groups changes what CTools is told about it.
                loTools.AddInputDataColumn(ref oTable, "ORDER_SHORT_DESCRIPTION", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "REMARKS", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // START_DATE and END_DATE are the only SmallDateTime columns. The other columns
                // use Int, NVarChar, Decimal, Tinyint or Bit from the same enum, and CTools turns
                // each enum member into the column's actual type.
                loTools.AddInputDataColumn(ref oTable, "START_DATE", CEnumerator.DBManager.DataTypes.SmallDateTime);
                loTools.AddInputDataColumn(ref oTable, "END_DATE", CEnumerator.DBManager.DataTypes.SmallDateTime, true);
                loTools.AddInputDataColumn(ref oTable, "CUSTOMER", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "PROJECT_MANAGER", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "PM_DESIGNATION", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "MAN_HOUR_RATE", CEnumerator.DBManager.DataTypes.Decimal, true);
                loTools.AddInputDataColumn(ref oTable, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, true);
                // AGING_DAYS here and the AGEING_DAYS_HIGH, MEDIUM and LOW columns further down
                // are separate strings. Columns are found by exact name, so each spelling must be
                // kept as written by anything that reads or fills this table.
                loTools.AddInputDataColumn(ref oTable, "AGING_DAYS", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "MAIL_ID", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "MAIL_GENO_KEY", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "PERCENTAGE_COMPLETED_PROJ", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "MAIL_PASSWORD", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "DELETE_MAILS", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "AUTO_FETCH_MAILS", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ACT_DUR_BASED_ON", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "PROJECT_ENQUIRY", CEnumerator.DBManager.DataTypes.Tinyint, true);
                // GENO_KEY and MAIL_GENO_KEY above are distinct Int columns. Both pass the true
                // argument like the other columns in this block.
                loTools.AddInputDataColumn(ref oTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "DOC_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "BLOCK_MANUAL_REPLICATION", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "PROJECT_VIEW_ALL_RESOURCES", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "CUSTOMER_NAME", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "IS_PACKAGE_BASED_PROGRESS", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "CALC_PROGRESS_BASED_ON", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_DUPLICATE_FILE_NAME", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "RESTRICT_TIMELOG_FOR_PROJ_RES", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_MULT_DOC_REV", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "RETAIN_MANUALLY_ADDED_WF_RES", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "CURRENCY_SYMBOL", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "CAN_EDIT_SCHEDULE_AFTER_APPROVAL", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "COMPLETE_TASK_ON_PERCENTAGE_COMPLETION", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "LINK_REPLY", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "TIME_BOOKING_MODE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_TIME_LOG", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "APPROVAL_MANDATORY_FOR_MEETING", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "RESTRICT_EDIT_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "TIME_BOOKING_LEVEL", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "DECIMAL_PRECISION", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "DECIMAL_PRECISION_GENERAL", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "FETCH_CORRES_AS_DRAFT", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "BASE_CURRENCY", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // This column, SYNCH_INHERITED_CUSTOM_PROPERTY and OVERWRITE_MAN_HOUR_COST_MANUAL
                // further down use Bit, while most neighbouring columns use Tinyint. Values
                // supplied for each column have to fit its own declared type.
                loTools.AddInputDataColumn(ref oTable, "INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT", CEnumerator.DBManager.DataTypes.Bit, true);
                loTools.AddInputDataColumn(ref oTable, "SYNCH_INHERITED_CUSTOM_PROPERTY", CEnumerator.DBManager.DataTypes.Bit, true);
                loTools.AddInputDataColumn(ref oTable, "RISK_ANALYSIS_MODE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "MIN_RULE_DATE_AS_SCH_START", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "PF_FOLDER_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ENABLE_PREVIOUS_ACTUAL_VALUE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "BID_INVITATION_MANDATORY", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_RECOMMENDATION_MANDATORY", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_REMINDER_MAIL_REQUIRED", CEnumerator.DBManager.DataTypes.Tinyint, true);
                // TENDER_REMINDER_MAIL_DAYS is declared Tinyint like the surrounding columns, so
                // it gets whatever range CTools maps Tinyint to, not the Int range used for the
                // other day counts above.
                loTools.AddInputDataColumn(ref oTable, "TENDER_REMINDER_MAIL_DAYS", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "PROJECT_INFORMATION", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "BIDDING_INSTRUCTION", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "BID_RECEIPT_ACKNOWLEDGEMENT", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // The next eight columns are all Int template IDs, and every one passes the true
                // argument.
                loTools.AddInputDataColumn(ref oTable, "BID_SUBMISSION_REPLY_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_INVITATION_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_PUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_REPUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_REMINDER_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_CLOSURE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_OBSOLETE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TENDER_PO_ISSUED_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ENABLE_PLANNED_PROGRESS_AS_ON", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ROLE_MANDATORY_FOR_TIMESHEET", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS", CEnumerator.DBManager.DataTypes.Tinyint, true);
                // The column name is matched exactly as spelled, so code that reads or fills this
                // column must use this same string.
                loTools.AddInputDataColumn(ref oTable, "IS_APPROVAL_REQURIED_FOR_OVERTIME", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "TIME_SHEET_OVER_TIME_APPROVER", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "AUTO_REFORECAST_RULE_FORECAST_DATE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ENABLE_TIMESHEET_LOCKING", CEnumerator.DBManager.DataTypes.Tinyint, true);
                // LOCKING_INTERVAL_TYPE and LOCKING_INTERVAL_VALUE are both Tinyint, so the
                // interval value is held in the same enum type as the interval type.
                loTools.AddInputDataColumn(ref oTable, "LOCKING_INTERVAL_TYPE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "LOCKING_INTERVAL_VALUE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "ROLLUP_WBS_WEIGHTAGE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "UPDATE_RULE_ACTUAL_DATE_AS_FORECAST", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "XCHANGE_INCOMING_TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // The rates, currencies and margin CreateProject reads from its input row.
                loTools.AddInputDataColumn(ref oTable, "MARGIN_PERCENT", CEnumerator.DBManager.DataTypes.Decimal, true);
                // The nine columns from here form three groups of ID (Int), CODE (NVarChar) and
                // hour rate (Decimal): functional role, base currency and generic search. Each
                // group keeps that same three-column shape.
                loTools.AddInputDataColumn(ref oTable, "FUNCTIONAL_ROLE_RATE_TYPE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "FUNCTIONAL_ROLE_RATE_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "FUNCTIONAL_ROLE_HOUR_RATE", CEnumerator.DBManager.DataTypes.Decimal, true);
                loTools.AddInputDataColumn(ref oTable, "BASE_CURRENCY_RATE_TYPE_ID_FOR_HOUR_RATE", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "BASE_CURRENCY_RATE_TYPE_CODE_FOR_HOUR_RATE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "BASE_CURRENCY_HOUR_RATE", CEnumerator.DBManager.DataTypes.Decimal, true);
                loTools.AddInputDataColumn(ref oTable, "GENERIC_SEARCH_RATE_TYPE_ID_FOR_HOUR_RATE", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "GENERIC_SEARCH_RATE_TYPE_CODE_FOR_HOUR_RATE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "GENERIC_SEARCH_HOUR_RATE", CEnumerator.DBManager.DataTypes.Decimal, true);
                loTools.AddInputDataColumn(ref oTable, "FUNCTIONAL_CURRENCY", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // This precision column is Decimal, while DECIMAL_PRECISION and
                // DECIMAL_PRECISION_GENERAL above are Int, so each is supplied in its own declared
                // type.
                loTools.AddInputDataColumn(ref oTable, "FUNCTIONAL_CURRENCY_DECIMAL_PRECISION", CEnumerator.DBManager.DataTypes.Decimal, true);
                loTools.AddInputDataColumn(ref oTable, "OVERWRITE_MAN_HOUR_COST_MANUAL", CEnumerator.DBManager.DataTypes.Bit, true);
                // The time zone and exchange settings CreateProject also reads from its input row.
                loTools.AddInputDataColumn(ref oTable, "TIME_ZONE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // TIME_ZONE, this column, RETAIN_WF_RES_ON_REV and XCHANGE_USE_SOURCE_TRANS_NO are
                // declared again in ORDER_SETTINGS. The last three are Int in both tables, while
                // TIME_ZONE is NVarChar here and Int there.
                loTools.AddInputDataColumn(ref oTable, "BID_EVAL_OTP_EXPIRY_DUR_MIN", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "RETAIN_WF_RES_ON_REV", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "XCHANGE_USE_SOURCE_TRANS_NO", CEnumerator.DBManager.DataTypes.Int, true);

                // Once added, the table belongs to this DataSet. ADO.NET refuses to add one
                // DataTable to the same or another DataSet a second time, so every following table
                // is a new DataTable.
                loRetDS.Tables.Add(oTable);

                oTable = new DataTable();
                // Both of its columns omit the true argument. With no key, one PROCESS_ID can pair
                // with any number of LOGIN_NAME rows.
                oTable.TableName = "PROJECT_VIEW_RESOURCES";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarChar);

                loRetDS.Tables.Add(oTable);

                oTable = new DataTable();
                // PROCESS_ID and ORDER_TYPE_ID omit the true argument, while the two name columns
                // pass it.
                oTable.TableName = "ORDER_TYPE";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "LINE_ITEM_NAME", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "SITE_NAME", CEnumerator.DBManager.DataTypes.NVarChar, true);

                loRetDS.Tables.Add(oTable);

                oTable = new DataTable();
                // Of its six columns, PROCESS_ID, OBJECT_ID, OBJECT_TYPE and CHAR_FIELD omit the
                // true argument. CHAR_VALUE and LOV_ID pass it.
                oTable.TableName = "ORDER_CUSTOM_PROPERTY";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.NVarChar);
                loTools.AddInputDataColumn(ref oTable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "LOV_ID", CEnumerator.DBManager.DataTypes.Int, true);

                loRetDS.Tables.Add(oTable);

                oTable = new DataTable();
                // This table holds only PROCESS_ID and a single template ID, and only the ID
                // passes the true argument.
                oTable.TableName = "DOC_NUM_TEMPLATE";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "DOC_NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, true);

                loRetDS.Tables.Add(oTable);
                oTable = null;

                oTable = new DataTable();
                // APP_STAT_CODE joins PROCESS_ID as a column added without the true argument. The
                // same REVISION_REQUIRED name also appears in ADD_INT_STATUS_CODE, as a separate
                // column in a separate table.
                oTable.TableName = "ADD_APP_STATUS_CODE";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.NVarChar);
                loTools.AddInputDataColumn(ref oTable, "DESCRIPTION", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "CLIENT_CODE", CEnumerator.DBManager.DataTypes.NVarChar, true);
                // PERCENTAGE_APPROVAL is Decimal, while the two columns after it are Tinyint.
                loTools.AddInputDataColumn(ref oTable, "PERCENTAGE_APPROVAL", CEnumerator.DBManager.DataTypes.Decimal, true);
                loTools.AddInputDataColumn(ref oTable, "FIRST_ANTICIPATED", CEnumerator.DBManager.DataTypes.Tinyint, true);
                loTools.AddInputDataColumn(ref oTable, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.Tinyint, true);

                loRetDS.Tables.Add(oTable);
                oTable = null;

                oTable = new DataTable();
                // Its layout is a code, a description and REVISION_REQUIRED. Only PROCESS_ID and
                // INT_STATUS_CODE omit the true argument.
                oTable.TableName = "ADD_INT_STATUS_CODE";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.NVarChar);
                loTools.AddInputDataColumn(ref oTable, "INT_STATUS_DESC", CEnumerator.DBManager.DataTypes.NVarChar, true);
                loTools.AddInputDataColumn(ref oTable, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.Tinyint, true);

                loRetDS.Tables.Add(oTable);
                oTable = null;

                oTable = new DataTable();
                // Every column in ORDER_SETTINGS is Int, and every one except PROCESS_ID passes
                // the true argument.
                oTable.TableName = "ORDER_SETTINGS";
                loTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                loTools.AddInputDataColumn(ref oTable, "ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "BLOCK_TIMESHEET_WITHOUT_TASK", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "TIMESHEET_APPROVAL_LEVEL", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING", CEnumerator.DBManager.DataTypes.Int, true);
                // TIME_ZONE is Int here but NVarChar in INPUT_MAIN. Each table's column is filled
                // according to its own type.
                loTools.AddInputDataColumn(ref oTable, "TIME_ZONE", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "BID_EVAL_OTP_EXPIRY_DUR_MIN", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "RETAIN_WF_RES_ON_REV", CEnumerator.DBManager.DataTypes.Int, true);
                loTools.AddInputDataColumn(ref oTable, "XCHANGE_USE_SOURCE_TRANS_NO", CEnumerator.DBManager.DataTypes.Int, true);

                // This is the last table. No DataRelation is defined between any of the eight
                // tables, so whatever reads the DataSet must match rows across tables by
                // PROCESS_ID itself.
                loRetDS.Tables.Add(oTable);

                // Setting PrimaryKey makes PROCESS_ID unique and non-nullable in INPUT_MAIN.
                // Adding a second row with the same PROCESS_ID, or a row without one, then throws.
                // It also lets Rows.Find look up rows by PROCESS_ID. The table and the column are
                // both found by name, so these strings must match the ones used when they were
                // created.
                loRetDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loRetDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs both when the try block succeeds and when it throws, so the exit call pairs
                // with the entry call. It is skipped only when the code before the try block
                // failed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oTable = null;
            }
            // Reached only when the try block finished normally. The caller then receives all
            // eight tables, with no rows added by this method.
            return loRetDS;
        }


    }
}
