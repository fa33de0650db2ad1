/*
 * Holds the resource-booking check, the WBS task-detail loader and the custom-property and
 * rule-copy helpers used when a task is cloned. Each method builds SQL from CSQLManager templates
 * or string concatenation and runs it through a CDBManager created on the shared moBaton. moBaton
 * also gathers the user-facing messages that every method adds when it fails.
 * IsResourceBookingAvailable first reads a project setting and checks bookings only when that
 * setting asks for blocking. GetRelatedSummaryTasketails chooses between working and released task
 * data by checking the revision first. UpdateCustomProperties and OverrideRuleCriteria copy or
 * rewrite rows for the new task id.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Methods

        /// <summary>
        /// This function is used to check whether the resource is booked properly to time book a task
        /// based on the booking mode enabled
        /// </summary>
        public CEnumerator.ReturnCode IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode eTimeBookingMode,
                                                                  string sResource,
                                                                  DateTime dtTlDate,
                                                                  int iOrderId,
                                                                  int iActvityID,
                                                                  string sDiscipline,
                                                                  int iGroupCode,
                                                                  int iTaskId)
        {
            #region Declaration Section
            // Enter is logged below and Exit in the finally block, so every path out of the method
            // logs both, including the early returns.
            CDiagnostics callerDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poGetData = null;
            // Nothing below assigns this variable, so a caller gets Success only from the early
            // returns; reaching the end of the method, or the catch block, returns this Failure
            // value.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            int WorkOrderBasedBookingId = -1;
            List<string> saCurrentParams = null;
            List<string> saParams = null;
            DataSet dsDisciPlineOriginId = null;
            List<string> ParamsList = null; DataSet dsBlockTimeSheetValidation = null;
            // Stays 0 when the settings query returns no row or the value does not parse, and the
            // flag comparison below is then made with 0.
            int iBlockTimeSheetWithOutResourceBooking = 0;
            string strBookingDate = string.Empty;
            DataSet dsGetGroupBooking = null;
            int id = 0;
            #endregion
            try
            {
                #region Diagnosis

                callerDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                #endregion
                #region Validations

                //----------Initialize Module specific parameter----------------------
                poGetData = new CDBManager(ref moBaton);
                dsBlockTimeSheetValidation = new DataSet();


                //get project wise TimeSheet validation flag
                saParams = new List<string>();
                // The order id is the only template parameter for the project-settings query.
                saParams.Add(iOrderId.ToString());
                ParamsList = new List<string>();
                // The settings SQL goes through FilterFields with the block-timesheet column name,
                // and the row read below is indexed by that same column name.
                ParamsList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Administration, CEnumerator.AdministrationSQL.GET_PROJECT_SETTINGS_FOR_ORDER_ID, saParams), CEnumerator.CPMGeneralEnumerator.BlockTimesheetWithOutResourceBooking));

                // The false argument is the same dirty-read switch that
                // GetRelatedSummaryTasketails passes through, so this read does not allow dirty
                // reads.
                dsBlockTimeSheetValidation = poGetData.GetData(ParamsList, false);
                if (dsBlockTimeSheetValidation != null && dsBlockTimeSheetValidation.Tables.Count > 0 && dsBlockTimeSheetValidation.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse writes 0 on failure, and a DBNull cell gives an empty string,
                    // so a blank setting behaves like a missing one.
                    int.TryParse(dsBlockTimeSheetValidation.Tables[0].Rows[0][CEnumerator.CPMGeneralEnumerator.BlockTimesheetWithOutResourceBooking].ToString(), out iBlockTimeSheetWithOutResourceBooking);

                }
                // check timesheet validation flag: if false return true, if true continue with resource booking validation.
                if (iBlockTimeSheetWithOutResourceBooking != (int)CEnumerator.CPMGeneralEnumerator.BlockTimesheeetBookingWithoutResource.BlockTimesheet)
                {

                    return CEnumerator.ReturnCode.Success;
                }

                // Uses the invariant culture with a fixed year/month/day and 24-hour hour:minute
                // pattern, so the string is the same on any server culture and seconds are
                // dropped.
                strBookingDate = dtTlDate.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);

                // Order, activity and task ids must be positive and the discipline non-empty; if
                // any is missing, the code skips to the "can't be validated" message and returns
                // Failure. The resource itself may be null.
                if ((iOrderId > 0) && (iActvityID > 0) && (sDiscipline != null && sDiscipline.Length > 0) && (iTaskId > 0))
                {
                    // Builds a one-condition filter, DISPLN_CODE equal to the discipline code, for
                    // the master-table lookup that follows.
                    CSQLManager.MakeParm(ref dsDisciPlineOriginId, "DISPLN_CODE", CEnumerator.DBManager.DataTypes.String, sDiscipline, CEnumerator.DBManager.DBOperators.Equal);
                    // Reads the discipline's ORIGIN_ID; if the read fails, only a message is added
                    // and the booking check still runs.
                    if (poGetData.GetFieldValue<int>(CEnumerator.Tables.Discipline.DISCIPLINE_MSTR, CEnumerator.Tables.Discipline.ORIGIN_ID, ref WorkOrderBasedBookingId, dsDisciPlineOriginId) == CEnumerator.ReturnCode.Failure)
                    {
                        //Failed to get discipline information
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ResourceManagement, 88));

                    }
                    dsDisciPlineOriginId = new DataSet();
                    saParams = new List<string>();
                    dsGetGroupBooking = new DataSet();
                    saParams.Add(iTaskId.ToString());
                    // Single quotes are doubled because these values are placed into the SQL text
                    // of the template, for example a'b becomes a''b; a null resource is passed on
                    // as null.
                    saParams.Add(sResource == null ? null : sResource.Replace("'", "''"));
                    // sDiscipline cannot be null here, because the guard above already checked it.
                    saParams.Add(sDiscipline.Replace("'", "''"));
                    saParams.Add(iActvityID.ToString());
                    // The booking templates use these values by position: task, resource,
                    // discipline, activity, booking date.
                    saParams.Add(strBookingDate);
                    // Only IndividualResource and GroupResource are checked; any other mode falls
                    // through to the failure message.
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.IndividualResource)
                    {
                        dsGetGroupBooking = poGetData.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ResourceManagement, CEnumerator.AdministrationSQL.GET_RESOURCE_BOOKING_DETAILS_INDIVIDUAL, saParams), false);

                        // Success needs a first row whose individual booking id parses to a value
                        // above 0; an empty table, a DBNull id or an id of 0 all fall through to
                        // failure.
                        if (dsGetGroupBooking != null && dsGetGroupBooking.Tables.Count > 0 && dsGetGroupBooking.Tables[0].Rows.Count > 0 && int.TryParse(dsGetGroupBooking.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out id) && id > 0)
                        {
                            return CEnumerator.ReturnCode.Success;
                        }
                    }
                    else if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.GroupResource)
                    {
                        // The same parameters are used against the group-booking template, so the
                        // group query sees the same task, resource, discipline, activity and date.
                        dsGetGroupBooking = poGetData.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ResourceManagement, CEnumerator.AdministrationSQL.GET_RESOURCE_BOOKING_DETAILS_GROUP, saParams), false);
                        // Same test as the individual branch, but on the group booking id column.
                        if (dsGetGroupBooking != null && dsGetGroupBooking.Tables.Count > 0 && dsGetGroupBooking.Tables[0].Rows.Count > 0 && int.TryParse(dsGetGroupBooking.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out id) && id > 0)
                        {
                            return CEnumerator.ReturnCode.Success;
                        }
                    }

                }
                // Reached when blocking is on and no booking was found, when an id is missing, or
                // when the mode is not recognized; the method then returns the Failure value.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Administration, 438)); // Timesheet can't be validated.


                #endregion
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the detailed-exception message, and
                // the method returns Failure instead of rethrowing.
                saCurrentParams = new List<string>();
                saCurrentParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Administration, (int)CEnumerator.ExceptionMessages.DetailedException, saCurrentParams));
            }
            finally
            {
                // Runs after the early returns as well, so the Exit entry always pairs with the
                // Enter entry.
                callerDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                #region Free Memory
                callerDiagnostics = null;
                poGetData = null;
                saParams = null;
                dsDisciPlineOriginId = null;
                dsBlockTimeSheetValidation = null;
                saCurrentParams = null;
                dsGetGroupBooking = null;
                #endregion
            }
            // Only the blocked-but-unverified and exception paths reach this return.
            return eReturn;
        }

        /// <summary>
        /// This function is used to get the release revison details based on task id value
        /// NOTE: This method cannot be used to check if the task id has any release history. This method
        /// is only to get the summary task and last release id details if then task id has release history,
        /// If task is never released, the last release info will also contains data about summary task but the child tasks info
        /// will be missing in it
        /// </summary>
        private DataSet GetRelatedSummaryTasketails(int iTaskId, int iTaskRevNo = -1, bool bAllowDirtyReads = false)
        {
            #region Declaration Section
            // Unlike the booking check, this method has no catch block, so exceptions thrown here
            // reach the caller after the finally block logs Exit.
            CDiagnostics callerDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poGetData;
            List<string> saParams = null;
            DataSet dsWBS = null;
            DataSet dsParam = null;
            CTools poTools = null;

            // Collects the SQL statements sent to GetData; exactly one statement is added on
            // either path.
            List<string> saTblNames = null;
            string sql = string.Empty;
            // Starts at -1, so if the config read leaves it unchanged the style switch takes its
            // default branch.
            int iPrefixZeroSetting = -1;
            #endregion

            try
            {
                #region Diagnosis

                callerDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                #endregion
                #region Validations

                // Task ids below 1 throw the WBS message 2 at once.
                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                }
                #endregion
                #region Processing Logic

                // Database class instantiate
                poGetData = new CDBManager(ref moBaton);

                saTblNames = new List<string>();
                saParams = new List<string>();

                // Stays true unless a revision number is given and that revision has no row in
                // WBS_DETAILS.
                bool bGetLatestTaskDetails = true;

                // The default of -1, or any negative value, means "latest". For example,
                // iTaskRevNo 3 with no WBS_DETAILS row for that task and revision switches to the
                // released-history query with "3".
                if (iTaskRevNo >= 0)
                {
                    CSQLManager.MakeParm(ref dsParam, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParam, "TASK_REVNO", CEnumerator.DBManager.DataTypes.Integer, iTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The count uses both filters, TASK_ID and TASK_REVNO, so a match means the
                    // requested revision is still in the working table.
                    if (poGetData.GetRowCount(CEnumerator.Tables.WBSDetails.WBS_DETAILS, CEnumerator.Tables.WBSDetails.TASK_ID, dsParam) == 0)
                    {
                        bGetLatestTaskDetails = false;
                    }
                }

                poTools = new CTools(ref moBaton);
                if (bGetLatestTaskDetails)
                {
                    // The display style decides which WBS numbering SQL is embedded in the detail
                    // query.
                    poGetData.GetFieldValue<int>(CEnumerator.Tables.Administration.CONFIG_WBS, CEnumerator.Tables.Administration.WBSLevelDisplayStyle, ref iPrefixZeroSetting);

                    saParams = new List<string>();
                    // The style template receives the single parameter "WD." before it is
                    // selected.
                    saParams.Add("WD.");

                    // PrefixedZerostoParent picks the parent-prefixed variant; PrefixedZerostoALL,
                    // and any other value including -1, use the all-prefixed variant.
                    switch (iPrefixZeroSetting)
                    {
                        case (int)CEnumerator.WBSLevelDisplayStyle.PrefixedZerostoALL:
                            sql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_WBS_STYLE_ZERO_PREFIXED, saParams);
                            break;
                        case (int)CEnumerator.WBSLevelDisplayStyle.PrefixedZerostoParent:
                            sql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_WBS_STYLE_PARENT_ZERO_PREFIXED, saParams);
                            break;
                        default:
                            sql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_WBS_STYLE_ZERO_PREFIXED, saParams);
                            break;
                    }

                    // get latest requested task details from WBS_DETAILS
                    saParams = new List<string>();
                    saParams.Add(iTaskId.ToString());
                    // Single quotes in the generated style SQL are swapped for the marker text
                    // before it is placed as a parameter inside the range-wise query template, so
                    // the embedded SQL carries no bare quote.
                    saParams.Add(sql.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    // The description column name depends on language, so the query reads the text
                    // in the session's language.
                    saParams.Add(poTools.GetLanguageSpecificField(CEnumerator.Tables.WBSDetails.DESCRIPTION));
                    saTblNames.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ALL_WBS_DETAILS_RANGE_WISE, saParams));
                }
                else
                {
                    // get requested released revision task details from TASK_HISTORY_DETAILS
                    saParams.Add(iTaskId.ToString());
                    saParams.Add(iTaskRevNo.ToString());
                    saParams.Add(poTools.GetLanguageSpecificField(CEnumerator.Tables.WBSDetails.DESCRIPTION));
                    saTblNames.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ALL_RELEASED_REV_WBS_DETAILS_RANGE_WISE, saParams));
                }

                // The caller's bAllowDirtyReads flag is passed through to this single read.
                dsWBS = poGetData.GetData(saTblNames, bAllowDirtyReads);
                // A null result or a result with no tables throws general message 26; a table with
                // zero rows is still returned.
                if (dsWBS == null || dsWBS.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.General, 26));
                }
                #endregion
            }
            finally
            {
                #region Diagnosis
                callerDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                #endregion
                #region Free Memory
                callerDiagnostics = null;
                poGetData = null;
                saTblNames = null;
                saParams = null;
                dsParam = null;
                #endregion
            }

            // The DataSet holds the one table produced by whichever query was chosen.
            return dsWBS;
        }

        /// <summary>
        /// Doubles single quotes and then trims whitespace, for example " it's " becomes "it''s"; a
        /// null input throws NullReferenceException.
        /// </summary>
        private string CompileSQL(string vsInput)
        {
            return vsInput.Replace("'", "''").Trim().ToString();
        }

        /// <summary>
        /// Update the custom properties values for the task
        /// </summary>
        /// <param name="iTaskId">Task id which is to be cloned</param>
        /// <param name="iNewTaskId">The task id which is cloned</param>
        /// <param name="iTaskRevNo">task revision number for cloned task</param>
        private CEnumerator.ReturnCode UpdateCustomProperties(int iTaskId, int iNewTaskId, int iTaskRevNo)
        {

            CDBManager poDBMgr;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            // One-element arrays hold the single statement that is built and run at each step.
            string[] saSQLParams = new string[1];
            string[] saSQLs = new string[1];
            string fields = string.Empty;
            DataSet dsGetData = null;
            try
            {

                // Both ids must be positive; otherwise nothing is copied and Failure is returned
                // without a message.
                if (iTaskId > 0 && iNewTaskId > 0)
                {
                    poDBMgr = new CDBManager(ref moBaton);
                    dsGetData = new DataSet();
                    fields = string.Empty;
                    // This query is used only for the column list of the custom-character table;
                    // its rows are never read.
                    saSQLParams[0] = "SELECT * FROM " +
                                    CEnumerator.Tables.CustomTaskCharDetails.TABLE +
                                    " WHERE " + CEnumerator.Tables.CustomTaskCharDetails.OBJECT_ID + " = -999";
                    dsGetData = poDBMgr.GetData(saSQLParams[0], false);
                    if (dsGetData != null && dsGetData.Tables.Count > 0)
                    {
                        // Builds a comma-separated list of every column except OBJECT_ID,
                        // OBJECT_REV_NO and ROWGUID; for example, columns A, OBJECT_ID, B give
                        // "A,B".
                        foreach (DataColumn drColumn in dsGetData.Tables[0].Columns)
                        {
                            if (drColumn.Caption.ToString() != CEnumerator.Tables.CustomTaskCharDetails.OBJECT_ID
                                && drColumn.Caption.ToString() != CEnumerator.Tables.CustomTaskCharDetails.OBJECT_REV_NO
                                && drColumn.Caption.ToString() != CEnumerator.Tables.CustomTaskCharDetails.ROWGUID)
                            {
                                // A comma goes in only before the second and later names, so the
                                // list has no leading comma.
                                if (fields.Length > 0)
                                {
                                    fields = fields + ",";
                                }
                                fields = fields + drColumn.Caption;
                            }

                        }
                        // INSERT … SELECT copies the source task's rows of object type Task,
                        // setting OBJECT_ID to the new task id and OBJECT_REV_NO to WORKING_REV_NO
                        // while the listed columns keep their values; ROWGUID is left out of both
                        // lists.
                        saSQLs[0] = " INSERT INTO " +
                                    CEnumerator.Tables.CustomTaskCharDetails.TABLE +
                                    " (" + CEnumerator.Tables.CustomTaskCharDetails.OBJECT_ID + "," + CEnumerator.Tables.CustomTaskCharDetails.OBJECT_REV_NO + "," + fields + " ) SELECT " + iNewTaskId.ToString() + "," +
                                    CProjectDetails.WORKING_REV_NO.ToString() + "," +
                                    fields +
                                    " FROM " + CEnumerator.Tables.CustomTaskCharDetails.TABLE +
                                    "  WHERE " + CEnumerator.Tables.CustomTaskCharDetails.OBJECT_ID + " = " + iTaskId.ToString() + " AND " + CEnumerator.Tables.CustomTaskCharDetails.OBJECT_TYPE + " = " + (int)CEnumerator.CustomPropertyObjectType.Task;

                        // If the first insert fails, the method returns Failure and the
                        // list-of-values copy below is not attempted; rows already inserted are
                        // not removed here.
                        if (poDBMgr.ExecuteSQL(saSQLs[0]) != CEnumerator.ReturnCode.Success)
                        {
                            return eReturn;
                        }
                    }
                    // Copies the task's CHAR_ID/LOV_ID selections to the new task at
                    // WORKING_REV_NO; this runs even when the column query above returned no
                    // table.
                    saSQLs[0] = " INSERT INTO " +
                                    CEnumerator.Tables.CustomObjectCharLOVValues.TABLE + " (" + CEnumerator.Tables.CustomObjectCharLOVValues.OBJECT_TYPE + ", " + CEnumerator.Tables.CustomObjectCharLOVValues.OBJECT_ID + ", " + CEnumerator.Tables.CustomObjectCharLOVValues.OBJECT_REV_NO + ", " + CEnumerator.Tables.CustomObjectCharLOVValues.CHAR_ID + ", " + CEnumerator.Tables.CustomObjectCharLOVValues.LOV_ID + ") " +
                                    " SELECT " + (int)CEnumerator.CustomPropertyObjectType.Task + "," + iNewTaskId.ToString() + "," + CProjectDetails.WORKING_REV_NO.ToString() + "," +
                                    CEnumerator.Tables.CustomObjectCharLOVValues.CHAR_ID + ", " + CEnumerator.Tables.CustomObjectCharLOVValues.LOV_ID +
                                    " FROM " + CEnumerator.Tables.CustomObjectCharLOVValues.TABLE +
                                    "  WHERE " + CEnumerator.Tables.CustomObjectCharLOVValues.OBJECT_ID + " = " + iTaskId.ToString() + " AND " + CEnumerator.Tables.CustomObjectCharLOVValues.OBJECT_TYPE + " = " + (int)CEnumerator.CustomPropertyObjectType.Task;
                    if (poDBMgr.ExecuteSQL(saSQLs[0]) != CEnumerator.ReturnCode.Success)
                    {
                        return eReturn;
                    }
                    // Success is set only after the list-of-values insert succeeds, and after the
                    // first insert too whenever that insert ran.
                    eReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Only the raw exception message is recorded, and Failure is returned.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                saSQLs = null;
                dsGetData = null;
                fields = string.Empty;
            }
            return eReturn;
        }

        /// <summary>
        /// Override records in Task Rule Trans table based on data that needs to be changed
        /// </summary>
        /// <param name="iTaskId">Cloned Task Id</param>
        /// <param name="oDtRules">Rule Detail Data Table</param>
        /// <returns>CEnumerator.ReturnCode //Success or Failure</returns>
        private CEnumerator.ReturnCode OverrideRuleCriteria(int iTaskId, DataTable oDtRules)
        {
            #region Declaration Section
            // Enter and Exit are logged around the whole method; the finally block logs Exit on
            // the early returns as well.
            CDiagnostics callerDiagnostics = new CDiagnostics(ref moBaton);
            CTools cTools = new CTools(ref moBaton);

            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;

            CDBManager poGetData;
            DataSet dsTaskDetails = null;
            DataSet dsTaskRules = null;
            DataRow[] drRulesTaskDetails = null;
            List<string> saParams = null;
            List<string> saRecords = null;
            string sUpdateSQLStatement = string.Empty;
            string saRuleText = string.Empty;
            #endregion

            try
            {
                #region Diagnosis
                callerDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);
                #endregion
                #region Validations
                // A bad task id or an empty or null rule table adds WBS message 2 and returns
                // Failure before any database work.
                if (iTaskId < 1 || oDtRules == null || oDtRules.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return eReturn;
                }
                #endregion
                #region Processing Logic
                //Database class instantiate
                poGetData = new CDBManager(ref moBaton);

                dsTaskDetails = new DataSet();

                saParams = new List<string>();
                saParams.Add(iTaskId.ToString());

                // Loads the cloned task's WBS rows; each row carries a rule id, the rule text and
                // the setting columns checked below.
                dsTaskDetails = poGetData.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_WBS_DETAILS_BY_TASK_ID, saParams), false);

                // Only a null result is treated as "nothing to do" and returns Warning.
                if (dsTaskDetails == null)
                {
                    eReturn = CEnumerator.ReturnCode.Warning;
                    return eReturn;
                }
                // Every statement for every rule is queued here and run together at the end.
                saRecords = new List<string>();

                // Each incoming rule row is handled on its own; a rule produces statements only if
                // it passes both filters below.
                for (int i = 0; i < oDtRules.Rows.Count; i++)
                {
                    // Only rules with a non-empty actual finish date are overridden; a DBNull date
                    // gives an empty string and is skipped.
                    if (oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.ACT_FINISH_DATE].ToString().Length > 0)
                    {
                        // Only rules whose type equals Fixed, compared as text, are processed.
                        if (oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_TYPE].ToString().Equals(((int)CEnumerator.Rules.Fixed).ToString()))
                        {
                            // Finds the WBS rows carrying this rule id through a DataTable filter
                            // expression; only the first match is used.
                            drRulesTaskDetails = dsTaskDetails.Tables[0].Select(CEnumerator.Tables.TaskRulesTrans.RULE_ID + "=" + oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                            if (drRulesTaskDetails != null && drRulesTaskDetails.Count() > 0)
                            {
                                saRuleText = string.Empty;
                                // Each setting below is handled only when its column is non-empty
                                // and the rule's internal text contains that column name.
                                saRuleText = drRulesTaskDetails[0][CEnumerator.Tables.TaskRuleDetails.RULE_TEXT_INTERNAL].ToString();
                                // A fresh parameter set per rule keeps SET values from one rule
                                // out of the next rule's update.
                                dsTaskRules = new DataSet();
                                // Each setting block queues an add-setting statement of task,
                                // rule, object type and value, then adds the same column to the
                                // SET parameters.
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.UserRevNo].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.UserRevNo))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.Tasks).ToString());
                                    saParams.Add(drRulesTaskDetails[0][CEnumerator.ObjectColumns.UserRevNo].ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ADD_SETTING_VAL_TO_RULES_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.UserRevNo, CEnumerator.DBManager.DataTypes.String, drRulesTaskDetails[0][CEnumerator.ObjectColumns.UserRevNo].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.AppStatCode].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.AppStatCode))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.AppStatus).ToString());
                                    saParams.Add(drRulesTaskDetails[0][CEnumerator.ObjectColumns.AppStatCode].ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ADD_SETTING_VAL_TO_RULES_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.AppStatCode, CEnumerator.DBManager.DataTypes.String, drRulesTaskDetails[0][CEnumerator.ObjectColumns.AppStatCode].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.IntrStatCode].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.IntrStatCode))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.IntrStatus).ToString());
                                    saParams.Add(drRulesTaskDetails[0][CEnumerator.ObjectColumns.IntrStatCode].ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ADD_SETTING_VAL_TO_RULES_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.IntrStatCode, CEnumerator.DBManager.DataTypes.String, drRulesTaskDetails[0][CEnumerator.ObjectColumns.IntrStatCode].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.LifecyCode].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.LifecyCode))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.Lifecycle).ToString());
                                    saParams.Add(drRulesTaskDetails[0][CEnumerator.ObjectColumns.LifecyCode].ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ADD_SETTING_VAL_TO_RULES_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.LifecyCode, CEnumerator.DBManager.DataTypes.String, drRulesTaskDetails[0][CEnumerator.ObjectColumns.LifecyCode].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.WFTeamID].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.WFTeamID))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.WFTeam).ToString());
                                    saParams.Add(drRulesTaskDetails[0][CEnumerator.ObjectColumns.WFTeamID].ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ADD_SETTING_VAL_TO_RULES_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.WFTeamID, CEnumerator.DBManager.DataTypes.Integer, drRulesTaskDetails[0][CEnumerator.ObjectColumns.WFTeamID].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                // Completion percentage is only written into the SET clause; no
                                // settings statement is queued for it.
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.CompletionPercentage].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.CompletionPercentage))
                                {
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.CompletionPercentage, CEnumerator.DBManager.DataTypes.Decimal, drRulesTaskDetails[0][CEnumerator.ObjectColumns.CompletionPercentage].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                // The document-related settings queue a remove statement that
                                // takes only task, rule and object type, with no value.
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.DocumentAttached].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.DocumentAttached))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.TaskAttachDocument).ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_REMOVE_SETTING_ITEM_FROM_RULES_SETTING_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.DocumentAttached, CEnumerator.DBManager.DataTypes.Integer, drRulesTaskDetails[0][CEnumerator.ObjectColumns.DocumentAttached].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.AssociationType].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.AssociationType))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.TaskAssocDocument).ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_REMOVE_SETTING_ITEM_FROM_RULES_SETTING_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.AssociationType, CEnumerator.DBManager.DataTypes.Integer, drRulesTaskDetails[0][CEnumerator.ObjectColumns.AssociationType].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.LinkType].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.LinkType))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.TaskLinkDocument).ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_REMOVE_SETTING_ITEM_FROM_RULES_SETTING_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.LinkType, CEnumerator.DBManager.DataTypes.Integer, drRulesTaskDetails[0][CEnumerator.ObjectColumns.LinkType].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                // The document key goes back to the add form, with its value as
                                // the fourth parameter.
                                if (drRulesTaskDetails[0][CEnumerator.ObjectColumns.DocGenoKey].ToString().Length > 0 && saRuleText.Contains(CEnumerator.ObjectColumns.DocGenoKey))
                                {
                                    saParams = new List<string>();
                                    saParams.Add(iTaskId.ToString());
                                    saParams.Add(oDtRules.Rows[i][CEnumerator.Tables.TaskRulesTrans.RULE_ID].ToString());
                                    saParams.Add(((int)CEnumerator.WFObjectTypes.TaskReviewDocument).ToString());
                                    saParams.Add(drRulesTaskDetails[0][CEnumerator.ObjectColumns.DocGenoKey].ToString());
                                    saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_ADD_SETTING_VAL_TO_RULES_SQL, saParams));
                                    CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.ObjectColumns.DocGenoKey, CEnumerator.DBManager.DataTypes.Integer, drRulesTaskDetails[0][CEnumerator.ObjectColumns.DocGenoKey].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }

                                // The override text, user and date are added for every matched
                                // Fixed rule, even when none of its setting columns applied.
                                CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.Tables.TaskRulesTrans.RULE_OVERRIDEN, CEnumerator.DBManager.DataTypes.String, "Overridden by " + moBaton.msLoginName + " on " + cTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.Tables.TaskRulesTrans.OVERRIDEN_BY, CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsTaskRules, CEnumerator.Tables.TaskRulesTrans.OVERRIDEN_ON, CEnumerator.DBManager.DataTypes.Date, cTools.GetDate(CEnumerator.TimeAccuracy.Date, true, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.Equal);

                                // Turns the collected parameters into a SET clause, using the
                                // client time zone for the date value.
                                sUpdateSQLStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTaskRules);
                                saParams = new List<string>();
                                saParams.Add(sUpdateSQLStatement);
                                // The task and rule ids for the update come from the matched WBS
                                // row, not from the incoming rule table.
                                saParams.Add(drRulesTaskDetails[0][CEnumerator.Tables.TaskRuleDetails.TASK_ID].ToString());
                                saParams.Add(drRulesTaskDetails[0][CEnumerator.Tables.TaskRuleDetails.RULE_ID].ToString());

                                // The update is queued after that rule's setting statements, so it
                                // runs after them.
                                saRecords.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WorkBreakdownSQL.GET_UPDATE_TO_RULES_SQL, saParams));

                            }
                        }
                    }
                }


                // All queued statements go to ExecuteSQL in one call, in the order they were
                // added.
                if (saRecords != null && saRecords.Count > 0)
                {
                    if (poGetData.ExecuteSQL(saRecords) == CEnumerator.ReturnCode.Success)
                    {
                        eReturn = CEnumerator.ReturnCode.Success;
                        return eReturn;
                    }
                    else
                    {
                        eReturn = CEnumerator.ReturnCode.Failure;
                        return eReturn;
                    }
                }
                else
                {
                    // Warning means no finished Fixed rule matched the task's rows, so nothing was
                    // written.
                    eReturn = CEnumerator.ReturnCode.Warning;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the detailed-exception message, and
                // the method returns Failure.
                List<string> saParam = new List<string>();
                saParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, (int)CEnumerator.ExceptionMessages.DetailedException, saParam));
            }
            finally
            {
                #region Diagnosis
                // Exit is logged here on every path, including the early returns above.
                callerDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                #endregion
                #region Free Memory
                callerDiagnostics = null;
                poGetData = null;
                cTools = null;
                drRulesTaskDetails = null;
                dsTaskDetails = null;
                saParams = null;
                sUpdateSQLStatement = string.Empty;
                dsTaskRules = null;
                saRecords = null;
                saRuleText = string.Empty;
                #endregion
            }
            // Reached only after the Warning or exception paths, since the execution branch
            // returns directly.
            return eReturn;
        }
        #endregion
    }
}
