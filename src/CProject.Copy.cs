/*
 * Builds and returns the DataSet schema used for updating a copied project: a fixed INPUT_MAIN
 * table of order fields, a fixed ORDER_SETTINGS table, and the tables supplied by this class's
 * GetSchemaManage* methods for the requested update types. The int values in iUpdTypes are
 * compared with CEnumerator.CopyProjectUpdateType members. If ProjectSettings is among them, the
 * whole list of GetSchemaManage* methods is called; otherwise only the methods matching the listed
 * values are called. Each result has its INPUT_MAIN table removed and is merged into a scratch
 * settings DataSet. That DataSet's tables are copied into the result after ORDER_SETTINGS has been
 * added. The method then makes PROCESS_ID the primary key of INPUT_MAIN, and a finally block makes
 * sure the end trace is written even when a step throws.
 */
using System;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Because iUpdTypes is a params array, a call with no arguments passes an empty array. In
        /// that case Contains is false and the loop runs zero times, so the result holds only
        /// INPUT_MAIN and ORDER_SETTINGS. Passing null explicitly makes Enumerable.Contains throw
        /// ArgumentNullException before any settings are gathered. Integers that match no update
        /// type add nothing and raise no error. A new DataSet is built on every call and no field
        /// of the class keeps a reference to it.
        /// </summary>
        public DataSet GetSchemaUpdateProject(params int[] iUpdTypes)
        {
            // The diagnostics object is created before the try, so a failure in its constructor
            // skips the finally block entirely. Once inside try, the start trace is the first
            // step, and the end trace is the first step of finally, so every later step runs
            // between the two traces.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            // oSchemaSetProject is the DataSet returned at the end. Unlike the other locals, it is
            // not set to null in finally, so the return after the try block hands back the fully
            // built schema.
            DataSet oSchemaSetProject = new DataSet();
            // oSchemaSetSetting collects the per-type tables, never including an INPUT_MAIN, until
            // they are copied into oSchemaSetProject. oTempSchemaSetting holds one
            // GetSchemaManage* result at a time while it is filtered and merged.
            DataSet oSchemaSetSetting = new DataSet();
            DataSet oTempSchemaSetting = new DataSet();
            // oTblMain is reused to build INPUT_MAIN, ORDER_CUSTOM_PROPERTY and ORDER_SETTINGS in
            // turn. Each table is added to a DataSet before the variable is pointed at a new
            // DataTable, so reassigning it leaves the earlier table in place inside its set.
            DataTable oTblMain = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStartPoint);
                // CTools is created inside try, after the start trace, and is used here only to
                // add typed columns to the three tables this method builds itself.
                oTools = new CTools(ref moBaton);

                oTblMain = new DataTable();
                // The name INPUT_MAIN matters. Every GetSchemaManage* result has any table with
                // this name removed before merging, and the copy loop skips it too, so the columns
                // defined below are the only INPUT_MAIN columns that reach the result.
                oTblMain.TableName = "INPUT_MAIN";
                // PROCESS_ID and ORDER_ID use the two-argument overload, unlike every column after
                // them, so their type comes from that overload's own handling. PROCESS_ID is made
                // the primary key of this table at the end of the method.
                oTools.AddInputDataColumn(ref oTblMain, "PROCESS_ID");
                oTools.AddInputDataColumn(ref oTblMain, "ORDER_ID");
                // From here on, each call passes an explicit type and true. The declared type,
                // MAX_VAR_CHAR or INTEGER, is what AddInputDataColumn receives, so callers filling
                // rows must supply values that suit each column as built.
                oTools.AddInputDataColumn(ref oTblMain, "ORDER_NO", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ORDER_DESCRIPTION", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ORDER_SHORT_DESCRIPTION", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "REMARKS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                // START_DATE and END_DATE are declared MAX_VAR_CHAR rather than with a date type,
                // so date values travel through this table as text.
                oTools.AddInputDataColumn(ref oTblMain, "START_DATE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "END_DATE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "CUSTOMER", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "PROJECT_MANAGER", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "PM_DESIGNATION", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "MAN_HOUR_RATE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "AGING_DAYS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "MAIL_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "MAIL_GENO_KEY", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "PERCENTAGE_COMPLETED_ORDER", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "MAIL_PASSWORD", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "DELETE_MAILS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "AUTO_FETCH_MAILS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ACT_DUR_BASED_ON", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "GENO_KEY", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "DOC_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BLOCK_MANUAL_REPLICATION", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ORDER_VIEW_ALL_RESOURCES", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "USE_MINOR_TILL_FIRST_APPROVAL", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "XREF_ENABLED", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "CUSTOMER_NAME", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "IS_PACKAGE_BASED_PROGRESS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "CALC_PROGRESS_BASED_ON", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_DUPLICATE_FILE_NAME", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                // From RESTRICT_TIMELOG_FOR_PROJ_RES on, many flag-like columns are INTEGER while
                // others nearby, such as BLOCK_TIMELOG_EXCEED_PLANNED_TIME, stay MAX_VAR_CHAR. A
                // column's type cannot be inferred from its name, so check the call before writing
                // values.
                oTools.AddInputDataColumn(ref oTblMain, "RESTRICT_TIMELOG_FOR_PROJ_RES", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_MULT_DOC_REV", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "RETAIN_MANUALLY_ADDED_WF_RES", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "CURRENCY_SYMBOL", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "CAN_EDIT_SCHEDULE_AFTER_APPROVAL", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "COMPLETE_TASK_ON_PERCENTAGE_COMPLETION", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "LINK_REPLY", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "TIME_BOOKING_MODE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_TIME_LOG", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "APPROVAL_MANDATORY_FOR_MEETING", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "RESTRICT_EDIT_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "TIME_BOOKING_LEVEL", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "DECIMAL_PRECISION", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "DECIMAL_PRECISION_GENERAL", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "FETCH_CORRES_AS_DRAFT", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "BASE_CURRENCY", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "SYNCH_INHERITED_CUSTOM_PROPERTY", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "WRENCH_DRIVE_ROOT_PATH", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "RISK_ANALYSIS_MODE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "MIN_RULE_DATE_AS_SCH_START", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "PF_FOLDER_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ENABLE_PREVIOUS_ACTUAL_VALUE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "BID_INVITATION_MANDATORY", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_RECOMMENDATION_MANDATORY", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_REMINDER_MAIL_REQUIRED", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_REMINDER_MAIL_DAYS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "PROJECT_INFORMATION", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BIDDING_INSTRUCTION", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BID_RECEIPT_ACKNOWLEDGEMENT", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BID_SUBMISSION_REPLY_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_INVITATION_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_PUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_REPUBLISHING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_REMINDER_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_CLOSURE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_OBSOLETE_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TENDER_PO_ISSUED_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BLOCK_TIMELOG_EXCEED_PLANNED_TIME", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ENABLE_PLANNED_PROGRESS_AS_ON", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ROLE_MANDATORY_FOR_TIMESHEET", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "IS_APPROVAL_REQURIED_FOR_OVERTIME", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TIME_SHEET_OVER_TIME_APPROVER", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "AUTO_REFORECAST_RULE_FORECAST_DATE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ENABLE_TIMESHEET_LOCKING", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "LOCKING_INTERVAL_TYPE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "LOCKING_INTERVAL_VALUE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ROLLUP_WBS_WEIGHTAGE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "UPDATE_RULE_ACTUAL_DATE_AS_FORECAST", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "XCHANGE_INCOMING_TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "EMAIL_VERIFICATION_CODE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "EMAIL_VERIFICATION_TYPE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                // LAST_ARCHIVED_BY is INTEGER while LAST_ARCHIVED_ON is MAX_VAR_CHAR, which
                // follows the same text-for-dates pattern as START_DATE and END_DATE.
                oTools.AddInputDataColumn(ref oTblMain, "LAST_ARCHIVED_BY", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "LAST_ARCHIVED_ON", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);

                // INPUT_MAIN is added to the result before either branch runs. It must already be
                // present when the final step looks it up by name to set the primary key;
                // otherwise Tables["INPUT_MAIN"] would be null there.
                oSchemaSetProject.Tables.Add(oTblMain);

                // ProjectSettings works as a select-everything switch. When it is present, this
                // branch calls the full list of GetSchemaManage* methods in a fixed order, and the
                // per-type loop in the else branch never runs, so any other values in iUpdTypes
                // make no difference. For example, { ProjectSettings, Resource } gathers exactly
                // the same tables as { ProjectSettings } alone.
                if (System.Linq.Enumerable.Contains(iUpdTypes, (int)CEnumerator.CopyProjectUpdateType.ProjectSettings))
                {
                    oTempSchemaSetting = new DataSet();
                    // oSchemaSetSetting is replaced with a new DataSet so this branch starts
                    // gathering into an empty set.
                    oSchemaSetSetting = new DataSet();
                    // Every block below follows the same pattern. It takes one GetSchemaManage*
                    // result, skips it when it is null or has zero tables, drops its INPUT_MAIN
                    // table if one exists, and merges the rest into oSchemaSetSetting. Without the
                    // removal, the INPUT_MAIN tables of the different sources would be combined
                    // into one table by Merge, and a column whose type differed between two
                    // sources would make Merge throw.
                    oTempSchemaSetting = GetSchemaManageResource();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            // Remove acts on the DataSet object that GetSchemaManageResource
                            // returned, not on a copy made here.
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            // Merge uses the default MissingSchemaAction.Add, so any table or
                            // column that oSchemaSetSetting lacks is added to it. When two sources
                            // share a table name, their columns are combined into that single
                            // table instead of producing a second one.
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // The order of these calls is the order in which tables first appear in
                    // oSchemaSetSetting. That in turn is the order in which the copy loop adds
                    // them to the result.
                    oTempSchemaSetting = GetSchemaManageUserRoles();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // GetSchemaManageUserDisciplie is called by the name it has. Its tables join
                    // those already merged, and a table whose name matches an earlier source's
                    // table is widened in place.
                    oTempSchemaSetting = GetSchemaManageUserDisciplie();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // A null result from this or any other GetSchemaManage* call is skipped by the
                    // null check rather than treated as an error, so a missing schema just means
                    // fewer tables.
                    oTempSchemaSetting = GetSchemaManageTimesheetUsers();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Server configuration and, next, system configuration schemas are merged by
                    // the same steps. Either one returning a DataSet with zero tables adds
                    // nothing.
                    oTempSchemaSetting = GetSchemaManageServerConfiguration();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageSystem();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Transmittal type, approval status and internal status schemas follow. Each
                    // call's result replaces oTempSchemaSetting outright, so nothing from the
                    // previous block is merged again.
                    oTempSchemaSetting = GetSchemaManageTranstype();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageApprovalStatusCode();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageInternalStatusCode();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Meeting board, project type, project reference and area schemas come next,
                    // still feeding only oSchemaSetSetting. Nothing reaches oSchemaSetProject
                    // until the copy loop after ORDER_SETTINGS has been added.
                    oTempSchemaSetting = GetSchemaManageMeetingBoard();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageProjectTypes();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageProjectReference();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageArea();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Lifecycle and the document and meeting template schemas are gathered here,
                    // in the same relative order that the per-type switch lists their cases.
                    oTempSchemaSetting = GetSchemaManageLifecycle();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageDocTemplates();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageMeetingTemplates();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    // The line item, rule set and rule schemas are merged next, each through the
                    // same null, table-count and INPUT_MAIN checks.
                    oTempSchemaSetting = GetSchemaManageLineItems();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = GetSchemaManageRuleSet();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = GetSchemaManageRule();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    // Document and correspondence schemas are gathered here. A result with zero
                    // tables is passed over, so an empty DataSet from either method adds nothing.
                    oTempSchemaSetting = GetSchemaManageDocument();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = GetSchemaManageCorrespondence();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    // Order view resources, and then timesheet activities below, finish the first
                    // part of the sequence. The blocks that follow gather the later option types
                    // in the same way.
                    oTempSchemaSetting = GetSchemaManageOrderViewResources();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageTimesheetActivity();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // File matching options and order lifecycle distribution options merge here.
                    // As with every block, only tables not named INPUT_MAIN survive into
                    // oSchemaSetSetting.
                    oTempSchemaSetting = GetSchemaManageFileMatchingOption();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageOrderLifecycleDistributionOption();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageApprovalRequirementCode();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Numbering template and transmittal-type lifecycle schemas come next. Later
                    // blocks add the transmittal-type distribution list before ageing days and
                    // genealogy, which differs slightly from the order of the switch cases.
                    oTempSchemaSetting = GetSchemaManageNumberingTemplate();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageTransTypeLCS();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageTransTypeDistributionList();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageAgeingDays();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageGenealogy();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Doc link types are gathered here without building ORDER_CUSTOM_PROPERTY
                    // alongside them, as the DocLinkTypes case of the per-type loop does. In this
                    // branch that table is built once, after every source has been merged.
                    oTempSchemaSetting = GetSchemaManageDocLinkTypes();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageTenderInternalDistributionList();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }
                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Project IP address and role cost schemas merge here. The first matches the
                    // PackageIPAddress case in the per-type switch.
                    oTempSchemaSetting = GetSchemaManageProjectIPAddress();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageRoleCost();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    // Timesheet lock exceptions and rule access are the last sources gathered in
                    // this branch.
                    oTempSchemaSetting = GetSchemaManageTimeSheetLockExceptions();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    oTempSchemaSetting = null;
                    oTempSchemaSetting = new DataSet();
                    oTempSchemaSetting = GetSchemaManageRuleAccess();
                    if (oTempSchemaSetting != null)
                    {
                        if (oTempSchemaSetting.Tables.Count > 0)
                        {
                            if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                            oSchemaSetSetting.Merge(oTempSchemaSetting);
                        }
                    }

                    // ORDER_CUSTOM_PROPERTY is built after all sources have been merged and is
                    // added to oSchemaSetSetting rather than to the result. It therefore reaches
                    // oSchemaSetProject through the copy loop below, together with the gathered
                    // tables.
                    oTblMain = null;
                    oTblMain = new DataTable();
                    oTblMain.TableName = "ORDER_CUSTOM_PROPERTY";
                    // Unlike in INPUT_MAIN, every column here gets an explicit type, PROCESS_ID
                    // included. PROCESS_ID, OBJECT_ID, OBJECT_TYPE and LOV_ID are INTEGER, while
                    // CHAR_FIELD and CHAR_VALUE are MAX_VAR_CHAR.
                    oTools.AddInputDataColumn(ref oTblMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
                    oTools.AddInputDataColumn(ref oTblMain, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
                    oTools.AddInputDataColumn(ref oTblMain, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                    oTools.AddInputDataColumn(ref oTblMain, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                    oTools.AddInputDataColumn(ref oTblMain, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                    oTools.AddInputDataColumn(ref oTblMain, "LOV_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);

                    // This branch runs at most once per call, so this Add cannot meet an
                    // ORDER_CUSTOM_PROPERTY table created by an earlier pass of the same code.
                    oSchemaSetSetting.Tables.Add(oTblMain);
                }
                else
                {
                    // Each value of iUpdTypes is handled in array order, so that order decides
                    // which tables appear first. A repeated value calls the same GetSchemaManage*
                    // method again, and its tables merge by name onto the ones already present.
                    // For example, { Resource, Rules } gathers the tables of
                    // GetSchemaManageResource and then those of GetSchemaManageRule.
                    for (int i = 0; i < iUpdTypes.Length; i++)
                    {
                        // A new DataSet on every iteration means a value that no case matches
                        // cannot re-merge the previous iteration's result.
                        oTempSchemaSetting = new DataSet();

                        // Each case only chooses which GetSchemaManage* method supplies
                        // oTempSchemaSetting; the filtering and merging after the switch is shared
                        // by all cases. Every method called in the ProjectSettings branch has
                        // exactly one case here, and ProjectSettings itself never reaches this
                        // switch.
                        switch (iUpdTypes[i])
                        {
                            case (int)CEnumerator.CopyProjectUpdateType.Resource:
                                oTempSchemaSetting = GetSchemaManageResource();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.UserRoles:
                                oTempSchemaSetting = GetSchemaManageUserRoles();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Disciplines:
                                oTempSchemaSetting = GetSchemaManageUserDisciplie();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TimesheetUsers:
                                oTempSchemaSetting = GetSchemaManageTimesheetUsers();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.ServerConfigration:
                                oTempSchemaSetting = GetSchemaManageServerConfiguration();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.SysConfig:
                                oTempSchemaSetting = GetSchemaManageSystem();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TransmittalTypes:
                                oTempSchemaSetting = GetSchemaManageTranstype();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.ApprovalStatus:
                                oTempSchemaSetting = GetSchemaManageApprovalStatusCode();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.InternalStatus:
                                oTempSchemaSetting = GetSchemaManageInternalStatusCode();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.MeetingBoards:
                                oTempSchemaSetting = GetSchemaManageMeetingBoard();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.ProjectTypes:
                                oTempSchemaSetting = GetSchemaManageProjectTypes();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.ProjectReference:
                                oTempSchemaSetting = GetSchemaManageProjectReference();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Area:
                                oTempSchemaSetting = GetSchemaManageArea();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Lifecycle:
                                oTempSchemaSetting = GetSchemaManageLifecycle();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.DocTemplate:
                                oTempSchemaSetting = GetSchemaManageDocTemplates();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.MeetingTemplate:
                                oTempSchemaSetting = GetSchemaManageMeetingTemplates();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.LineItem:
                                oTempSchemaSetting = GetSchemaManageLineItems();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.RuleSet:
                                oTempSchemaSetting = GetSchemaManageRuleSet();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Rules:
                                oTempSchemaSetting = GetSchemaManageRule();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Document:
                                oTempSchemaSetting = GetSchemaManageDocument();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Correpondence:
                                oTempSchemaSetting = GetSchemaManageCorrespondence();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.OrderViewResources:
                                oTempSchemaSetting = GetSchemaManageOrderViewResources();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TimesheetActivities:
                                oTempSchemaSetting = GetSchemaManageTimesheetActivity();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.FileMatchingRule:
                                oTempSchemaSetting = GetSchemaManageFileMatchingOption();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.LCSDistributionOption:
                                oTempSchemaSetting = GetSchemaManageOrderLifecycleDistributionOption();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.ApprovalRequirement:
                                oTempSchemaSetting = GetSchemaManageApprovalRequirementCode();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.NumberingTemplate:
                                oTempSchemaSetting = GetSchemaManageNumberingTemplate();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TransTypeLCS:
                                oTempSchemaSetting = GetSchemaManageTransTypeLCS();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.AgeingDays:
                                oTempSchemaSetting = GetSchemaManageAgeingDays();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.Genealogy:
                                oTempSchemaSetting = GetSchemaManageGenealogy();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.DocLinkTypes:
                                // The DocLinkTypes case also builds ORDER_CUSTOM_PROPERTY, with
                                // the same six columns as in the ProjectSettings branch, but adds
                                // it straight to oSchemaSetProject instead of oSchemaSetSetting.
                                // If DocLinkTypes is listed twice, this Add runs twice with one
                                // table name. DataTableCollection.Add throws
                                // DuplicateNameException on the second call, and the method exits
                                // through finally without returning a result.
                                oTblMain = null;
                                oTblMain = new DataTable();
                                oTblMain.TableName = "ORDER_CUSTOM_PROPERTY";
                                oTools.AddInputDataColumn(ref oTblMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
                                oTools.AddInputDataColumn(ref oTblMain, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
                                oTools.AddInputDataColumn(ref oTblMain, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                                oTools.AddInputDataColumn(ref oTblMain, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                                oTools.AddInputDataColumn(ref oTblMain, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                                oTools.AddInputDataColumn(ref oTblMain, "LOV_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);

                                oSchemaSetProject.Tables.Add(oTblMain);
                                // The doc link type schema is fetched after the custom property
                                // table is in place. It then goes through the same shared merge
                                // step as every other case.
                                oTempSchemaSetting = GetSchemaManageDocLinkTypes();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TransTypeDistributionList:
                                oTempSchemaSetting = GetSchemaManageTransTypeDistributionList();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TenderInternalDistributionList:
                                oTempSchemaSetting = GetSchemaManageTenderInternalDistributionList();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.PackageIPAddress:
                                oTempSchemaSetting = GetSchemaManageProjectIPAddress();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.RoleCost:
                                oTempSchemaSetting = GetSchemaManageRoleCost();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.TimesheetLockExceptions:
                                oTempSchemaSetting = GetSchemaManageTimeSheetLockExceptions();
                                break;
                            case (int)CEnumerator.CopyProjectUpdateType.RuleAccess:
                                oTempSchemaSetting = GetSchemaManageRuleAccess();
                                break;
                            default:
                                break;
                        }
                        // oTempSchemaSetting is still the empty DataSet from the top of the
                        // iteration in the default case, so Count is zero and nothing is merged.
                        if (oTempSchemaSetting != null)
                        {
                            if (oTempSchemaSetting.Tables.Count > 0)
                            {
                                // As in the ProjectSettings branch, INPUT_MAIN is dropped before
                                // merging so oSchemaSetSetting never holds one.
                                if (oTempSchemaSetting.Tables.Contains("INPUT_MAIN"))
                                    oTempSchemaSetting.Tables.Remove("INPUT_MAIN");
                                oSchemaSetSetting.Merge(oTempSchemaSetting);
                            }
                        }
                    }
                }

                //Relationships between line items, cross reference table between package manger and document manager,  who have edit rights etc will change based on company requirement
                //For mail package, automail users, ftp log, mail fetch log etc, key references are made so  will not be copied.

                /* ---------------------------------Project Settings--------------------------------------*/

                oTblMain = null;
                // ORDER_SETTINGS is built after the branch, so every successful call returns it,
                // whatever iUpdTypes holds. For example, with { DocLinkTypes } the result gets
                // INPUT_MAIN, then ORDER_CUSTOM_PROPERTY from the loop, then ORDER_SETTINGS here,
                // then the doc link tables from the copy loop.
                oTblMain = new DataTable();
                oTblMain.TableName = "ORDER_SETTINGS";
                // The table has seventeen columns, all with explicit types. Apart from PROCESS_ID,
                // all are MAX_VAR_CHAR, including ones that read as levels, minutes or time zones.
                oTools.AddInputDataColumn(ref oTblMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oTblMain, "ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BLOCK_TIMESHEET_WITHOUT_TASK", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TIMESHEET_APPROVAL_LEVEL", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "TIME_ZONE", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "BID_EVAL_OTP_EXPIRY_DUR_MIN", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "RETAIN_WF_RES_ON_REV", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);
                oTools.AddInputDataColumn(ref oTblMain, "XCHANGE_USE_SOURCE_TRANS_NO", CEnumerator.DBManager.DataTypes.MAX_VAR_CHAR, true);

                // ORDER_SETTINGS is added before the settings tables are copied in. If a gathered
                // table were also named ORDER_SETTINGS, Merge would fold its columns into this one
                // rather than Tables.Add meeting a duplicate name.
                oSchemaSetProject.Tables.Add(oTblMain);

                // oSchemaSetSetting is never null here, because both assignments create a DataSet.
                // With zero tables, as with an empty iUpdTypes or only unmatched values, the copy
                // is skipped. The result then keeps just INPUT_MAIN, ORDER_SETTINGS and any
                // ORDER_CUSTOM_PROPERTY added by the DocLinkTypes case.
                if (oSchemaSetSetting != null)
                {
                    if (oSchemaSetSetting.Tables.Count > 0)
                    {
                        /* --------------------------------User , Resource--------------------------------------*/
                        for (int iTableCount = 0; iTableCount < oSchemaSetSetting.Tables.Count; iTableCount++)
                        {
                            // The name check keeps the result's INPUT_MAIN exactly as defined at
                            // the top of the method. Tables are copied by index, in the order they
                            // first appeared in oSchemaSetSetting.
                            if (!oSchemaSetSetting.Tables[iTableCount].TableName.Equals("INPUT_MAIN"))
                            {
                                // DataSet.Merge(DataTable) adds the table's schema and rows when
                                // the result has no table of that name. When the result already
                                // has one, it combines the columns into that existing table. A
                                // column type that differs between the two makes Merge throw.
                                oSchemaSetProject.Merge(oSchemaSetSetting.Tables[iTableCount]);
                            }
                        }
                        // AcceptChanges marks any rows brought in by the merges as unchanged, so a
                        // caller checking row states or calling GetChanges sees only what it adds
                        // itself. It runs only when oSchemaSetSetting had at least one table.
                        oSchemaSetProject.AcceptChanges();
                    }
                }
                // PROCESS_ID becomes the primary key of INPUT_MAIN on every successful call.
                // Setting PrimaryKey also makes the column unique and non-nullable, so adding a
                // row with a missing or repeated PROCESS_ID later raises a constraint exception.
                // Doing this last means the key is set on the exact table that is returned.
                oSchemaSetProject.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oSchemaSetProject.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // The end trace runs on both normal and exceptional exit. There is no catch, so
                // any exception from column building, a GetSchemaManage* call or a merge
                // propagates to the caller after this runs.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEndPoint);
                // Setting these locals to null only drops this method's references. It does not
                // affect oSchemaSetProject or the tables already added to it.
                oDiagnostics = null;
                oTools = null;
                oTblMain = null;
                oSchemaSetSetting = null;
                oTempSchemaSetting = null;
            }
            // The return comes after the try/finally block, so it is reached only when nothing
            // threw. The caller always receives a DataSet holding at least INPUT_MAIN, keyed on
            // PROCESS_ID, and ORDER_SETTINGS.
            return oSchemaSetProject;
        }
    }
}
