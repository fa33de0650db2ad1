/*
 * Validates one task-update request, returning Success only when no rule fails and the login may
 * edit the task. ValidateUpdateTask loads the stored task row and turns each proposed field in
 * INPUT_TASK_DETAILS that equals the stored value into DBNull. It overlays the rest onto the
 * stored row, then checks dates, quantities, documents, hierarchy, security and lookup codes
 * against that merged row and the database. Most rules add a failure message to moBaton.Messages
 * and clear one shared flag instead of returning, so one call can report many problems. The
 * caller's input is rewritten too: unchanged fields become DBNull and a BOQ quantity may be copied
 * into a quantity field.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// Business logic for work breakdown structure.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region Methods

        #region Private
        /// <summary>
        /// Takes the request by ref. INPUT_MAIN row 0 must carry TASK_ID, and INPUT_TASK_DETAILS
        /// row 0 carries the proposed values. In that table DBNull means the field is not being
        /// changed, and an empty string means the stored value should be cleared. The result starts
        /// as Failure. It becomes Success only on the no-details path, or after every check below
        /// has run without clearing the status flag.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateTask(ref DataSet oDsInput)
        {
            // CDiagnostics shares moBaton by ref. Its Start and End triggers bracket the whole
            // try, so each exit, early returns included, is closed in finally.
            CDiagnostics diagNew = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            CWorkflow oWorkflow = null;
            CCustomProperties oCustomProperties = null;
            CSecurity oSecurity = null;
            // Failure by default, so every early return and the catch block report failure unless
            // a path sets Success first.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            // Default only; Enum.TryParse overwrites it when the stored origin code is checked
            // against its name code.
            CEnumerator.Document.OriginType eOriginType = CEnumerator.Document.OriginType.Client;
            // Filled through ref by CheckResourceBookingAllowed; None means no booking conflict
            // and adds no message.
            CEnumerator.WorkBreakdownStructure.ResourceBookedLevels eBookedlevel = CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.None;
            // oDS holds the stored task row. After the merge step it holds the proposed state of
            // the task, which most date and document rules read.
            DataSet oDS = null;
            DataSet oDSParentTask = null;
            DataSet oDsSQL = null;
            DataSet oDSAssignedLevels = null;
            DataSet oDSChildTasks = null;
            DataSet oDSCustomProperty = null;
            DataSet oDSTaskCustomProperty = null;
            DataSet oDSTCRCount = null;
            DataSet oDSSecurityProperty = null;
            DataSet oDSSecurityPropertyInput = null;
            DataRow[] arrDRSecurity = null;
            DataSet oDSSecurityPropertyOutput = null;
            DataSet oDSComments = null;
            DataSet oDSCheckInfo = null;
            DataSet oDSSystem = null;
            DataSet oDsActivity = null;
            // Distinct SHEET_NO values from the document revision query, compared with the total
            // revision row count.
            DataTable tblRevisionCount = null;
            DataRow dr = null;
            // Each of these dates is parsed from the merged row before the date rules. Each is
            // paired with a b-flag below that is true only when the parse succeeded, so rules skip
            // absent dates instead of comparing against DateTime.MinValue.
            DateTime dForeCastStart = default(DateTime);
            DateTime dForeCastFinish = default(DateTime);
            DateTime dBudgetedStart = default(DateTime);
            DateTime dBudgetedFinish = default(DateTime);
            DateTime dPlanStart = default(DateTime);
            DateTime dPlanFinish = default(DateTime);
            DateTime dConstraintStart = default(DateTime);
            DateTime dConstraintFinish = default(DateTime);
            DateTime dEndDate = default(DateTime);
            DateTime dStartDate = default(DateTime);
            DateTime dActStartDate = default(DateTime);
            DateTime dActFinishDate = default(DateTime);
            DateTime dEarlyStart = default(DateTime);
            DateTime dEarlyFinish = default(DateTime);
            DateTime dLateStart = default(DateTime);
            DateTime dLateFinish = default(DateTime);
            DateTime dDistributedDate = default(DateTime);
            // Stored forecast finish as it was before the merge. It is kept so the
            // distribution-date rule can still use it when the request clears the finish.
            DateTime dOldForecastFinishDate = default(DateTime);
            List<string> lsParam = null;
            List<string> lsMsgParam = null;
            List<string> lsFailureParam = null;
            string sFailure = string.Empty;
            string sMessage = string.Empty;
            string sCheckInfo = string.Empty;
            string sFieldName = string.Empty;
            // Shared pass/fail flag. Each failing rule clears it and validation continues, so
            // several failures are reported in one call; no statement sets it back to true.
            bool bValidationStatus = true;
            // Cleared when the request switches the task to a different BOQ item, which skips the
            // balance checks for that request.
            bool bBOQItemBalanceValidation = true;
            // Cleared by any schedule field that is blocked for auto-scheduled tasks; used only
            // inside that block.
            bool bCanUpdateDates = true;
            bool bActStartDate = false;
            bool bActFinishDate = false;
            bool bForeCastStart = false;
            bool bForeCastFinish = false;
            bool bPlanStart = false;
            bool bPlanFinish = false;
            bool bBudgetedStart = false;
            bool bBudgetedFinish = false;
            bool bConstraintStart = false;
            bool bConstraintFinish = false;
            bool bStartDate = false;
            bool bEndDate = false;
            // Mark whether actual-type dates (actual, INTR, constraint) or forecast-type dates
            // (forecast, plan, early, late) are in the request. The summary branch sets them and
            // may cancel them, and the code after it sets them again from the input for every
            // task.
            bool bActualDatesModified = false;
            bool bForecastDatesModified = false;
            bool bEarlyStart = false;
            bool bEarlyFinish = false;
            bool bLateStart = false;
            bool bLateFinish = false;
            // True when the merged row has a parseable FORECAST_DISTRIBUTE_FROM date.
            bool bForecastDistributedDate = false;
            // True when the stored row had a parseable forecast finish, even if the request later
            // clears it; this enables the fallback comparison in the distribution-date rule.
            bool bModifyAgspec = false;
            // Raised when the approval status or receive-back date in the request differs from the
            // stored one; it triggers the transmittal validation near the end.
            bool bUpdateBillingDate = false;
            // Proposed and stored percent values. The stored one is re-read from WBS_DETAILS when
            // a change is being tested for a decrease.
            decimal dPercentCompleted = 0;
            decimal dOldPercentCompleted = 0;
            decimal dForecastDuration = 0;
            decimal dBudgetedDuration = 0;
            decimal dActualdDuration = 0;
            decimal dCustomWeightage = 0;
            // Quantities before the request, read from the stored row; the BOQ and progress-type
            // rules compare against them.
            decimal dBudgetedQuantityOld = 0;
            decimal dForecastQuantityOld = 0;
            decimal dBudgetedQuantity = 0;
            decimal dForecastQuantity = 0;
            decimal dActualQuantity = 0;
            decimal dAlphaValue = 0;
            decimal dBetaValue = 0;
            decimal dContribuitionToPorject = 0;
            decimal dDecWF = 0;
            decimal dDecWFInput = 0;
            double dDoubleWF = 0;
            double dDoubleWFInput = 0;
            // BOQ balance inputs: the sent BOQ quantity, the item's unallocated balance and the
            // amount already allocated to this task, all 0 until read.
            decimal dBOQQuantity = 0;
            decimal dBOQInventoryBalance = 0;
            decimal dForecastQuantityAllocated = 0;
            decimal dQuantityAllocatedForTask = 0;
            // -1 until parsed from INPUT_MAIN; a non-numeric TASK_ID ends the call at the first
            // guard.
            int iTaskId = -1;
            int iPriority = -1;
            int iWBSId = -1;
            int iTaskStatus = -1;
            // Reused several times. It first holds the proposed geno key for the restriction and
            // GENEALOGY checks, then the merged-row key for the checklist check, then the proposed
            // key again for custom properties. Its value is whatever the last parse left, and a
            // failed int.TryParse leaves 0.
            int iGenoKey = -1;
            int iSummary = -1;
            int iDocumentTask = -1;
            // Stored geno key. A proposed key that differs from it counts as moving the task to
            // another genealogy node.
            int iOldGenoKey = -1;
            int iPartGenoKey = -1;
            // Holds a parsed DOC_GENO_KEY in the predecessor-link check and in the document block.
            int iIntStatCode = -1;
            int iOrderId = -1;
            int iTaskRevNo = -1;
            int iChecklistId = -1;
            int iSystemId = -1;
            int iAreaCodeId = -1;
            int iDocOriginCode = -1;
            // Starts as the stored parent and is replaced by a proposed PARENT_ID, so the parent
            // checks near the end use the proposed parent.
            int iParentId = -1;
            int iSourceChecklist = -1;
            int iWorkflowTeamId = -1;
            int iTaskCount = 0;
            // Set to 1 by INPUT_MAIN.SKIP_PERCENTAGE_VALIDATION to bypass the child, rule,
            // workflow and link tests on a percent change; the 0 to 100 range check runs
            // regardless.
            int iPercentValidationFlag = -1;
            int iSkipCustomPropertyValidate = -1;
            int iReferenceId = -1;
            // -1 in the new value means no progress type was sent; -1 in the old value means the
            // stored one was empty. A failed parse of sent text gives 0 instead.
            int iProgressType = -1;
            int iOldProgressType = -1;
            // -1 when the stored beta setting was empty. A beta change is tested against existing
            // rules only when an old value existed.
            int iBetaDistributionOldType = -1;
            int iBetaLogOldInterval = -1;
            // Scratch count shared by the activity lookup and the document revision check.
            int iTotalCount = -1;
            int iBetaDistributionType = 0;
            int iBetaLogInterval = 0;
            // Stored STATUS value; the obsolete status ends the call early.
            int iWJWPStatus = -1;
            // Stored and proposed document geno keys; 0 means none, because DBNull and empty
            // values are not parsed.
            int iDocOldGenoKey = 0;
            int iDocGenoKey = 0;
            int iRecCount = 0;
            // Proposed IGNORE_CHILD_SUMMARY_WEIGHTAGE; only 1 triggers the child and roll-up
            // checks.
            int iIgnoreChildSummaryWeightage = 0;
            // Planning mode and edit-actual setting for summary tasks. Both are read from
            // WBS_DETAILS and then overridden by proposed values; they stay 0 for other tasks.
            int iPlanningMode = 0;
            int iEditActual = 0;
            // Compared with IsScheduleIndicatorEditing.Yes. An empty or non-numeric
            // CHECK_IN_REQUIRED parses to 0, which is treated like any other non-Yes value.
            int iCheckInRequired = -1;
            // Stored AUTO_SCHEDULE_ENABLED; 1 locks the schedule fields tested in the block that
            // builds sMessage.
            int iOldActivityPlanning = 0;
            int iDocNoRequiredForSchedule = -1;
            int iSumOfWeightageofParentGroup = 0;
            // Stored IS_LOCKED. A value of 1, together with a proposed AUTO_SCHEDULE_ENABLED
            // change, adds the checkout failure.
            int iCheckedout = 0;
            // -1 means no BOQ item: for the old id, none was stored; for the new id, none was
            // sent.
            int iOldBOQItemId = -1;
            int iBOQItemId = -1;
            int iActivityId = -1;
            int iSubActivityId = -1;
            List<int> liOrderIds = null;
            List<int> liGenoKeys = null;
            // Scratch holders for parsed stored and proposed dates, not the current time; both are
            // overwritten before being read.
            DateTime dNow = DateTime.Now;
            DateTime dTimeInput = DateTime.Now;
            // Set only when INPUT_MAIN.SKIP_EDIT_SECURITY is exactly "1"; it skips the active-user
            // test and the property-restriction test.
            bool bSkipEditSecurity = false;
            DataSet oDSWFActions = null;
            // Starts true and turns false only when the login is neither active on the task's
            // workflow nor granted Modify. It is combined with bValidationStatus at the end, and
            // no message is added for it here.
            bool bIsActiveUser = true;
            Nullable<DateTime> dActivityStartDate = null;
            // Date from CTools.GetDate, used as the upper limit for the actual finish.
            DateTime dServerDate;
            CTools oTools = null;
            List<SQL> arrSQL = null;
            String sQuery = String.Empty;
            CTransmittal oTransmittal = null;
            DataSet oDsInputForReceiveBack = null;
            DataRow dRow = null;
            // Holds CONFIG_DOC.RESTRICT_DOC_NO_DUPLICATION. A value of 0 with a sheet number
            // selects the document-plus-sheet availability query; otherwise the document-only
            // query runs.
            byte byRestrict = 0;
            String sCheckedOutBy = String.Empty;
            String sUserName = String.Empty;
            String sBOQItemsCondition = String.Empty;

            try
            {
                // Paired with the End trigger in finally.
                diagNew.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Structural guard: without an INPUT_MAIN row holding a numeric TASK_ID nothing
                // can be looked up, so the call returns Failure with InvalidInput at once. For
                // example, a TASK_ID of "12a" fails int.TryParse and stops here.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.InvalidInput),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);

                    return eReturn;
                }

                // Reads the column directly, so INPUT_MAIN must contain CHECK_IN_REQUIRED even
                // when it is empty.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"].ToString(), out iCheckInRequired);
                // Every helper is built on the same moBaton by ref, so messages they add land in
                // the collection the caller reads.
                oDBManager = new CDBManager(ref this.moBaton);
                oWorkflow = new CWorkflow(ref this.moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oTools = new CTools(ref this.moBaton);


                // Runs the separate data validation first. A non-Success result returns Failure
                // before any database read, without adding a message here.
                if (ValidateDataUpdateTask(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturn;
                }
                // The column is optional, and only the exact text "1" enables the skip; "true" or
                // " 1" leave security on.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    bSkipEditSecurity = true;
                }
                lsParam = new List<string>();
                lsParam.Add(iTaskId.ToString());
                // Column list handed to CSQLManager.FilterFields to shape the task-details query.
                // Every stored column read below must appear here. An input column absent from
                // this list can never be recognised as unchanged, because the compare loop only
                // tests columns the stored row contains.
                sCheckInfo = "WBS_ID,TASK_NAME,GENO_KEY,PARENT_ID,TASK_CODE,TASK_REVNO,REMARKS,WF_TEAM_ID,CONTRIBUTION_TO_PROJECT,BUDGETED_DURATION,ACTUAL_DURATION,CHECKLIST_ID, SYSTEM_ID, AREACODE_ID, PRIORITY, IS_MILESTONE, IS_CUST_SCH, CUST_WEIGHTAGE,";
                sCheckInfo += " BUDGETED_COST, FORECAST_START_DATE, FORECAST_FINISH_DATE ,INTR_START_DATE,INTR_FINISH_DATE, PLAN_START_DATE, PLAN_FINISH_DATE, CONSTRAINT_START, ";
                sCheckInfo += "CONSTRAINT_FINISH, PLAN_START_DATE,PLAN_FINISH_DATE, ACT_START_DATE,ACT_FINISH_DATE,IS_DOCUMENTTASK, DOC_GENO_KEY, DOC_NO, SHEET_NO,CLIENT_DOC_NO, VENDOR_DOC_NO,DOC_CREATED_ON,";
                sCheckInfo += "DOC_ORGIN_CODE, ORGIN_NAME_CODE, APR_REQ_CODE, PART_GENO_KEY,AUTO_SCH_OPTION, NO_OF_DAYS, AUTO_SCHEDULED_BY,START_DATE,END_DATE,ORDER_ID,TASK_STATUS,IS_SUMMARY,PERCENT_COMPLETED,";
                sCheckInfo += "DOC_GENO,PART_GENO,ORIGIN_NAME,WF_TEAM_NAME,WORK_PERCENT,REV_REQ,APP_STATUS_CODE,CLIENT_REF,RECIVE_BACK_ON,BUDGETED_QUANTITY,WEIGHTAGE,UOM,CONTRIBUTION_TOWARDS,CONVERSION_FACTOR,";
                sCheckInfo += "AS_BUILT_QUANTITY,PROGRESS_VALUE_TYPE,ALPHA_VALUE,BETA_VALUE,BETA_DISTRIBUTION_TYPE,BETA_INTERVAL,INT_STATUS_CODE,REV_REQ_INTERNAL,STATUS,";
                sCheckInfo += "CAPTURE_WEIGHTAGE_AS,FORECAST_DURATION,FORECAST_COST,FORECAST_QUANTITY,ACTUAL_COST,ACTUAL_QUANTITY,WBS_CODE,PLANNING_MODE,IGNORE_CHILD_SUMMARY_WEIGHTAGE,BOOK_RESOURCE,EDIT_ACTUAL,";
                sCheckInfo += "LOADING_TYPE, WEEK,MONTH_END,DISTRIBUTION_DATE,";
                sCheckInfo += "EARLY_START_DATE,EARLY_FINISH_DATE,EARLY_PERCENT,LATE_START_DATE,LATE_FINISH_DATE,LATE_PERCENT,AUTO_SCHEDULE_ENABLED,SLNO,";
                sCheckInfo += "CONSTRAINT_TYPE, CONSTRAINT_DATE,IS_PROJECTED_PROGRESS,IS_INACTIVE,TOTAL_FLOAT,MSP_TASK_ID,PREDECESSORS,IS_LOCKED,LOCKED_BY,FORECAST_DISTRIBUTE_FROM,BOQ_ITEM_ID,ACTIVITY_ID,SUB_ACTIVITY_ID,CALENDAR_ID";
                sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                    CSQLManager.QueryID.GetTaskDetails), sCheckInfo);
                arrSQL = new List<SQL>();
                arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                // Row 0 of the result is the stored task; a later step overwrites it with the
                // proposed values.
                oDS = oDBManager.GetData(arrSQL, false);
                                
                // Capture stored values before the merge loop overwrites row 0. These are the only
                // old values the method keeps, apart from the percent re-read in the progress
                // block.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDS.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iOldGenoKey);
                    int.TryParse(oDS.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSId);
                    int.TryParse(oDS.Tables[0].Rows[0]["TASK_STATUS"].ToString(), out iTaskStatus);
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(oDS.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParentId);
                    // Stored summary flag; the document block may re-read it from the merged row.
                    int.TryParse(oDS.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iSummary);
                    int.TryParse(oDS.Tables[0].Rows[0]["STATUS"].ToString(), out iWJWPStatus);
                    int.TryParse(oDS.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out iCheckedout);
                    sCheckedOutBy = oDS.Tables[0].Rows[0]["LOCKED_BY"].ToString();

                    // Empty stored values leave the old markers at -1, which later rules read as
                    // no previous value.
                    if (oDS.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                    {
                        int.TryParse(oDS.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iOldProgressType);
                    }

                    decimal.TryParse(oDS.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgetedQuantityOld);
                    decimal.TryParse(oDS.Tables[0].Rows[0]["PERCENT_COMPLETED"].ToString(), out dOldPercentCompleted);
                    int.TryParse(oDS.Tables[0].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString(), out iOldActivityPlanning);
                    decimal.TryParse(oDS.Tables[0].Rows[0]["FORECAST_QUANTITY"].ToString(), out dForecastQuantityOld);
                    // bModifyAgspec records that a stored forecast finish existed.
                    if (DateTime.TryParse(oDS.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dOldForecastFinishDate))
                    {
                        bModifyAgspec = true;
                    }

                    if (oDS.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString().Length > 0)
                        int.TryParse(oDS.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iBetaDistributionOldType);

                    if (oDS.Tables[0].Rows[0]["BETA_INTERVAL"].ToString().Length > 0)
                        int.TryParse(oDS.Tables[0].Rows[0]["BETA_INTERVAL"].ToString(), out iBetaLogOldInterval);

                    // DBNull and empty text are treated alike, leaving iDocOldGenoKey at 0.
                    if (oDS.Tables[0].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value && oDS.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString().Length > 0)
                    {
                        int.TryParse(oDS.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocOldGenoKey);
                    }
					if (oDS.Tables[0].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value && oDS.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString().Length > 0)
					{
						int.TryParse(oDS.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocOldGenoKey);
					}

                    // Without a stored BOQ item iOldBOQItemId stays -1, so the BOQ block runs only
                    // when a new item is sent.
                    if (oDS.Tables[0].Rows[0]["BOQ_ITEM_ID"] != System.DBNull.Value && oDS.Tables[0].Rows[0]["BOQ_ITEM_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oDS.Tables[0].Rows[0]["BOQ_ITEM_ID"].ToString(), out iOldBOQItemId);
                    }
				}
                else
                {
                    // No stored row means the task id is unknown, so the call returns with
                    // UnknownTask.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.UnknownTask),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);

                    return eReturn;
                }

                // An obsoleted task cannot be updated. This returns with message 531 before the
                // permission and field checks.
                if (iWJWPStatus == (Int32)Wrench_Shared.CEnumerator.WJWPStatus.Obsoleted)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 531),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                    bValidationStatus = false;

                    return eReturn;
                }

                // Document-task flag from the stored row. It is re-read from the merged row
                // further down, so later checks see a proposed change.
                int.TryParse(oDS.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iDocumentTask);

                // CanUserDoThisOperation is a hard gate: false returns Failure without this method
                // adding a message.
                if (!this.CanUserDoThisOperation(iTaskId, moBaton.msLoginName))
                {
                    return eReturn;
                }
                /***Active user check***/
                if (!bSkipEditSecurity)
                {
                    // Editing is allowed when the login is active on the task's workflow or,
                    // failing that, holds Modify security. Otherwise bIsActiveUser becomes false,
                    // which only changes the final result, so field checks still run and report
                    // their errors.
                    oDSWFActions = new DataSet();
                    if (oWorkflow.IsActiveUser(iTaskId, CEnumerator.Objects.Task, moBaton.msLoginName, ref oDSWFActions))
                    {
                        bIsActiveUser = true;
                    }
                    else if (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task,
                        iTaskId, CEnumerator.Task.Security.Modify, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                    {
                        bIsActiveUser = false;
                    }
                }
                else
                {
                    bIsActiveUser = true;
                }
                /***Active user check***/

                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count == 0) /***fix for no data in INPUT_TASK_DETAILS table***/
                {
                    // With no proposed values there is nothing to validate, and the call succeeds
                    // if the user may edit. Every later read of row 0 in INPUT_TASK_DETAILS relies
                    // on this return.
                    if (bIsActiveUser)
                    {
                        eReturn = CEnumerator.ReturnCode.Success;
                    }
                    return eReturn;
                }

                // Normalise the input: each proposed value equal to the stored one becomes DBNull,
                // so the rest of the method treats it as unchanged. The stored column type picks
                // the comparison: dates to the minute, decimals and doubles numerically, and
                // everything else as text.
                for (int iCntI = 0; iCntI < oDsInput.Tables["INPUT_TASK_DETAILS"].Columns.Count; iCntI++)
                {
                    sFieldName = oDsInput.Tables["INPUT_TASK_DETAILS"].Columns[iCntI].ColumnName;
                    // Only columns the stored row also has can be judged; a DBNull input already
                    // means no change.
                    if (oDS.Tables[0].Columns.Contains(sFieldName) && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName] != System.DBNull.Value)
                    {
                        if (oDS.Tables[0].Columns[sFieldName].DataType == typeof(System.DateTime))
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName].ToString(), out dTimeInput);
                            DateTime.TryParse(oDS.Tables[0].Rows[0][sFieldName].ToString(), out dNow);
                            // The dd-MM-yyyy HH:mm format drops seconds, so 10:30:05 and 10:30:50
                            // on the same day match and the proposal is removed. A value that
                            // fails to parse becomes DateTime.MinValue. So clearing an already
                            // empty date (empty input, DBNull stored) matches and is removed,
                            // while clearing a set date is kept.
                            if (dTimeInput.ToString("dd-MM-yyyy HH:mm") == dNow.ToString("dd-MM-yyyy HH:mm"))
                            {
                                oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName] = System.DBNull.Value;
                            }
                        }
                        else if (oDS.Tables[0].Columns[sFieldName].DataType == typeof(decimal))
                        {
                            // A failed parse gives 0. So a proposal of 12.50 against a stored 12.5
                            // is removed, and an empty string against a stored 0 is removed as
                            // well.
                            decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName].ToString(), out dDecWFInput);
                            decimal.TryParse(oDS.Tables[0].Rows[0][sFieldName].ToString(), out dDecWF);
                            if (dDecWFInput == dDecWF)
                            {
                                oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName] = System.DBNull.Value;
                            }
                        }
                        else if (oDS.Tables[0].Columns[sFieldName].DataType == typeof(double))
                        {
                            double.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName].ToString(), out dDoubleWFInput);
                            double.TryParse(oDS.Tables[0].Rows[0][sFieldName].ToString(), out dDoubleWF);
                            if (dDoubleWFInput == dDoubleWF)
                            {
                                oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName] = System.DBNull.Value;
                            }
                        }
                        else
                        {
                            // Text comparison is exact and covers integer columns too: "05"
                            // against a stored 5 counts as changed, and "ABC " differs from "ABC".
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName].ToString() == oDS.Tables[0].Rows[0][sFieldName].ToString())
                            {
                                oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName] = System.DBNull.Value;
                            }
                        }
                    }
                }
                // Commits the DBNull replacements so the input rows no longer carry them as
                // pending edits.
                oDsInput.AcceptChanges();

                // A task without a WBS id is not in a baseline. This returns after normalisation,
                // so the caller's input has already been changed when the failure comes back.
                if (iWBSId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.TaskNotInBaseline),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                    bValidationStatus = false;

                    return eReturn;
                }

                // Overlay each still-set proposal onto the stored row, giving oDS row 0 the state
                // the task would have after saving. Empty text clears the stored value, and
                // PROCESS_ID and BOQ_QUANTITY are never copied.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TASK_DETAILS"].Columns.Count; iCount++)
                    {
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][iCount] != System.DBNull.Value)
                        {
                            sFieldName = oDsInput.Tables["INPUT_TASK_DETAILS"].Columns[iCount].ColumnName;
                            if (!sFieldName.Equals("PROCESS_ID") && !sFieldName.Equals("BOQ_QUANTITY"))
                            {
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName].ToString().Length > 0)
                                {
                                    // The assignment targets a column by the input's name, so
                                    // every copied input column must exist in the stored row.
                                    oDS.Tables[0].Rows[0][sFieldName] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0][sFieldName];
                                }
                                else
                                {
                                    /***Clearing the existing value***/
                                    oDS.Tables[0].Rows[0][sFieldName] = System.DBNull.Value;
                                    /***Clearing the existing value***/
                                }
                            }
                        }
                    }
                }
                else
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }
                // Property-level restrictions: collect the geno keys and order the lookup needs,
                // then let CSecurity report which proposed properties this login may not change.
                if (!bSkipEditSecurity)
                {
                    if (oSecurity == null)
                    {
                        oSecurity = new CSecurity(ref moBaton);
                    }

                    // Read after normalisation, so a GENO_KEY equal to the stored one is already
                    // DBNull and iGenoKey stays -1.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"] != System.DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    }

                    liGenoKeys = new List<int>();

                    // Both keys are sent when the key changes, so restrictions on either node
                    // apply. Old 12 with new 15 gives [15, 12]; with no proposed key the list is
                    // [12].
                    if (iOldGenoKey != iGenoKey)
                    {
                        if (iGenoKey > 0)
                        {
                            liGenoKeys.Add(iGenoKey);
                        }

                        liGenoKeys.Add(iOldGenoKey);
                    }
                    else
                    {
                        liGenoKeys.Add(iOldGenoKey);
                    }

                    liOrderIds = new List<int>();
                    liOrderIds.Add(iOrderId);

                    // True when a restriction applies; oDSSecurityProperty then holds its rows.
                    if (oSecurity.IsPropertyRestrictionEnabled(CEnumerator.Objects.Task, moBaton.msLoginName, ref oDSSecurityProperty, liOrderIds, liGenoKeys))
                    {
                        oDSSecurityPropertyInput = new DataSet();
                        // Restrictions of the DOC sub-type are left out; only the remaining rows
                        // go into oDSSecurityPropertyInput.
                        arrDRSecurity = oDSSecurityProperty.Tables[0].Select("OBJECT_SUB_TYPE <> " + ((int)CEnumerator.WorkBreakdownStructure.SubObjectTypes.DOC).ToString());
                        if (arrDRSecurity != null && arrDRSecurity.Length > 0)
                        {
                            oDSSecurityPropertyInput.Merge(arrDRSecurity);
                            // The checks run on a copy, so they cannot alter the caller's
                            // INPUT_TASK_DETAILS. ORDER_ID is added from the merged row when the
                            // copy lacks it.
                            DataTable dtTask = new DataTable();
                            dtTask = oDsInput.Tables["INPUT_TASK_DETAILS"].Copy();
                            DataSet dsTask = new DataSet();
                            dsTask.Tables.Add(dtTask);
                            if (!dsTask.Tables[0].Columns.Contains("ORDER_ID"))
                            {
                                dsTask.Tables[0].Columns.Add("ORDER_ID", typeof(System.Int32));
                                dsTask.Tables[0].Rows[0]["ORDER_ID"] = oDS.Tables[0].Rows[0]["ORDER_ID"];
                            }

                            // Custom-property metadata is fetched only when some restriction row
                            // has the CUST property type and the request carries task custom
                            // properties. A fetch failure adds its message and clears the flag,
                            // yet ManagePropertyRestriction still runs.
                            if (oDSSecurityProperty.Tables[0].Select("PROPERTY_TYPE = " + ((int)CEnumerator.WorkBreakdownStructure.PropertyType.CUST).ToString()).Length > 0
                                && oDsInput.Tables.Contains("TASK_CUSTOM_PROPERTY") && oDsInput.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0)
                            {
                                oCustomProperties = new CCustomProperties(ref this.moBaton);
                                // Revision taken from the merged row.
                                int.TryParse(oDS.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iTaskRevNo);
                                if (oCustomProperties.GetCustomPropertiesMetadataSecurity(CEnumerator.Objects.Task, iTaskId, iTaskRevNo, oDsInput, ref dsTask) == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Properties, CMsgManager.MessageID.CustomPropertiesMetadataFetchFailed),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    eReturn = CEnumerator.ReturnCode.Failure;
                                    bValidationStatus = false;
                                }
                            }
                            // Output rows list the violated properties; no rows means every
                            // proposed property is allowed.
                            oSecurity.ManagePropertyRestriction(CEnumerator.Objects.Task, iTaskId, oDSSecurityPropertyInput, dsTask, ref oDSSecurityPropertyOutput);

                            if (oDSSecurityPropertyOutput != null && oDSSecurityPropertyOutput.Tables.Count > 0 && oDSSecurityPropertyOutput.Tables[0].Rows.Count > 0)
                            {

                                // One violation is reported with its own FAILURE text. Several are
                                // summarised as distinct display names in sorted order, so rows
                                // named Cost, Area and Cost give "(Area,Cost)" in Security message
                                // 39.
                                if (oDSSecurityPropertyOutput.Tables[0].Rows.Count == 1)
                                {
                                    sFailure = oDSSecurityPropertyOutput.Tables[0].Rows[0]["FAILURE"].ToString();
                                    lsFailureParam = new List<string>();
                                    lsFailureParam.Add(sFailure);
                                    moBaton.Messages.Add(sFailure);
                                    bValidationStatus = false;
                                }
                                else
                                {
                                    string[] arrFailure = oDSSecurityPropertyOutput.Tables[0].AsEnumerable().OrderBy(row => row.Field<string>("PROPERTY_DISP_NAME")).Select(row => "" + row.Field<string>("PROPERTY_DISP_NAME")).Distinct().ToArray();
                                    sFailure = "(" + String.Join(",", arrFailure) + ")";
                                    lsFailureParam = new List<string>();
                                    lsFailureParam.Add(sFailure);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, 39, lsFailureParam), string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }
                            }
                        }
                    }
                }

                // A locked task cannot change AUTO_SCHEDULE_ENABLED. The message carries the
                // USER_NAME that USER_MSTR holds for the stored LOCKED_BY login. Because unchanged
                // values are already DBNull, resending the current setting does not trigger this.
                if (iCheckedout == 1 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULE_ENABLED"] != System.DBNull.Value)
                {
                    oDsSQL = null;
                    // oDsSQL is cleared first so this lookup starts with an empty parameter set.
                    CSQLManager.MakeParm(ref oDsSQL, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sCheckedOutBy, CEnumerator.DBManager.DBOperators.Equals);
                    oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUserName, oDsSQL);
                    lsMsgParam = new List<string>();
                    lsMsgParam.Add(sUserName);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.CheckoutUserCheck, lsMsgParam),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                    bValidationStatus = false;
                }

                // For a task with auto-scheduling already on, schedule fields may only change
                // while INPUT_MAIN.CHECK_IN_REQUIRED equals IsScheduleIndicatorEditing.Yes. Each
                // blocked group appends its text to sMessage, and all groups are reported together
                // in one ValueCanNotModify message.
                if (iOldActivityPlanning == 1 && iCheckInRequired != (int)CEnumerator.WorkBreakdownStructure.IsScheduleIndicatorEditing.Yes)
                {
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_START_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_FINISH_DATE"] != System.DBNull.Value)
                    {
                        // The first blocked group starts the list and later groups append with ",
                        // ". For example, plan and calendar changes together give the plan text, a
                        // comma, then the calendar text.
                        sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                            CMsgManager.MessageID.ValueCanNotModifyInBac);
                        bCanUpdateDates = false;
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"] != System.DBNull.Value)
                    {
                        if (sMessage.Trim().Length == 0)
                        {
                            sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInFbac);
                        }
                        else
                        {
                            sMessage += ", " + (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInFbac);
                        }

                        bCanUpdateDates = false;
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_START_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_FINISH_DATE"] != System.DBNull.Value)
                    {
                        if (sMessage.Trim().Length == 0)
                        {
                            sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInEac);
                        }
                        else
                        {
                            sMessage += ", " + (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInEac);
                        }

                        bCanUpdateDates = false;
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_START_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_FINISH_DATE"] != System.DBNull.Value)
                    {
                        if (sMessage.Trim().Length == 0)
                        {
                            sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInLac);
                        }
                        else
                        {
                            sMessage += ", " + (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInLac);
                        }

                        bCanUpdateDates = false;
                    }

                    // Either constraint field alone is enough to block.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_TYPE"] != System.DBNull.Value)
                    {
                        if (sMessage.Trim().Length == 0)
                        {
                            sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInCdac);
                        }
                        else
                        {
                            sMessage += ", " + (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInCdac);
                        }

                        bCanUpdateDates = false;
                    }

                    // IS_INACTIVE is blocked without adding text. If it is the only blocked field,
                    // validation fails with no ValueCanNotModify message.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_INACTIVE"] != System.DBNull.Value)
                    {
                        bCanUpdateDates = false;
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CALENDAR_ID"] != System.DBNull.Value)
                    {
                        if (sMessage.Trim().Length == 0)
                        {
                            sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInCaac);
                        }
                        else
                        {
                            sMessage += ", " + (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInCaac);
                        }

                        bCanUpdateDates = false;
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"] != System.DBNull.Value)
                    {
                        if (sMessage.Trim().Length == 0)
                        {
                            sMessage = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInBuac);
                        }
                        else
                        {
                            sMessage += ", " + (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModifyInBuac);
                        }

                        bCanUpdateDates = false;
                    }

                    // Any blocked group fails validation; the combined text is passed as the
                    // single parameter of ValueCanNotModify.
                    if (!bCanUpdateDates)
                    {
                        if (sMessage.Trim().Length > 0)
                        {
                            lsMsgParam = new List<string>();
                            lsMsgParam.Add(sMessage);
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                CMsgManager.MessageID.ValueCanNotModify, lsMsgParam), string.Empty, -1, -1, null,
                                (int)CEnumerator.MessageType.Failure);
                        }
                        bValidationStatus = false;
                    }

                }

                // A proposed parent replaces the stored one for the parent checks near the end.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PARENT_ID"] != System.DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PARENT_ID"].ToString(), out iParentId);
                }

                // Percent rules apply only to a parseable proposal. Ceiling and Floor round
                // outward, so 100.2 (ceiling 101) and -0.5 (floor -1) are rejected with message
                // 163, while 100 and 0 pass.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"] != System.DBNull.Value
                    && decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"].ToString(), out dPercentCompleted))
                {
                    if (decimal.Ceiling(dPercentCompleted) > 100 || decimal.Floor(dPercentCompleted) < 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 163),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }

                    // The column is read only if present, so the skip flag is optional.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_PERCENTAGE_VALIDATION"))
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_PERCENTAGE_VALIDATION"].ToString(), out iPercentValidationFlag);
                    }

                    // A numerically equal percentage is removed from the input even when its text
                    // differs, such as "50.00" against 50. The comparisons below use the parsed
                    // numbers, not the input cell.
                    if (dPercentCompleted == dOldPercentCompleted)
                    {
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"] = System.DBNull.Value;
                    }

                    // A real percent change is refused when the task has child tasks (CNT from
                    // GetChildTasksByAnId), when the request defines rules in INPUT_RULE_CREATE,
                    // when GetObjectWF reports more than 1, or when WBS_OBJECTS holds a link of
                    // type 0 for the task. The tests run in that order and only the first match is
                    // reported.
                    if (iPercentValidationFlag != 1 && dPercentCompleted != dOldPercentCompleted)
                    {
                        lsParam = new List<string>();
                        lsParam.Add(iTaskId.ToString());
                        oDSChildTasks = new DataSet();
                        String sQueryPercentCompleted = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                          CSQLManager.QueryID.GetChildTasksByAnId);
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sQueryPercentCompleted, Parameter = lsParam });
                        oDSChildTasks = oDBManager.GetData(arrSQL, false);


                        // No rows leaves iTaskCount at 0.
                        if (oDSChildTasks != null && oDSChildTasks.Tables.Count > 0 && oDSChildTasks.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDSChildTasks.Tables[0].Rows[0]["CNT"].ToString(), out iTaskCount);
                        }

                        if (iTaskCount > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 246),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        /***Checking for rule definition***/
                        else if (oDsInput.Tables.Contains("INPUT_RULE_CREATE") && oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                        {
                            // Rule definitions in the same request block a manual percent change
                            // (320).
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 320),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (oWorkflow.GetObjectWF(CEnumerator.Objects.Task, iTaskId, true) > 1)
                        {
                            // More than one workflow reported by GetObjectWF blocks it with the
                            // same message as child tasks (246).
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 246),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        else
                        {
                            oDsSQL = new DataSet();
                            CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsSQL, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equals);
                            // A WBS_OBJECTS row of link type 0 for the task blocks it too (246).
                            if (oDBManager.GetRowCount("WBS_OBJECTS", "OBJECT_ID", oDsSQL) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 246),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                            else
                            {
                                /***Checking there is any progress updated for current task or not***/
                                oDsSQL = new DataSet();
                                // When none of those apply, a decrease is dropped without a
                                // message: the stored percent is re-read from WBS_DETAILS and, if
                                // it is larger, the proposal becomes DBNull. Stored 60 with
                                // proposed 40 keeps 60; proposed 70 goes through.
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"].ToString().Length > 0)
                                {
                                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"].ToString(), out dPercentCompleted);
                                    CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer,
                                                         iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                    // A failed read leaves the proposal as sent.
                                    if (oDBManager.GetFieldValue<decimal>("WBS_DETAILS", "PERCENT_COMPLETED", ref dOldPercentCompleted, oDsSQL) != CEnumerator.ReturnCode.Failure)
                                    {
                                        if (dOldPercentCompleted > dPercentCompleted)
                                        {
                                            oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"] = System.DBNull.Value;
                                        }
                                    }
                                }
                                /***Checking there is any progress updated for current task or not***/
                            }

                        }
                    }
                }

                // A sent TASK_NAME must contain non-space text (171); an unchanged name is DBNull
                // and is skipped.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_NAME"] != System.DBNull.Value
                    && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_NAME"].ToString().Trim().Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 171),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                    bValidationStatus = false;
                }

                // DBNull parses to 0, so an unsent team skips the module test; the > 1 test also
                // skips id 1.
                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"].ToString(), out iWorkflowTeamId);

                if (iWorkflowTeamId > 1 && !oWorkflow.WFAvailableInModule(iWorkflowTeamId, CEnumerator.Objects.Task))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 238),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                    bValidationStatus = false;
                }

                // For tasks with predecessor links in WBS_OBJECTS, a stored document task may not
                // take a DOC_GENO_KEY below 1 (249). Otherwise a proposed IS_DOCUMENTTASK of "1"
                // is refused (262).
                oDsSQL = new DataSet();
                CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsSQL, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.WorkBreakdownStructure.WbsLinkType.Predecessor).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDBManager.GetRowCount("WBS_OBJECTS", "TASK_ID", oDsSQL) > 0)
                {
                    if (iDocumentTask == 1 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value)
                    {
                        // An empty string, meaning clear, parses to 0 and is refused like any
                        // non-positive key.
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString(), out iIntStatCode);
                        if (iIntStatCode < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 249),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    else if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_DOCUMENTTASK"].ToString().Equals("1"))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 262),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // DBNull or empty ids parse to 0.
                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTIVITY_ID"].ToString(), out iActivityId);
                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), out iSubActivityId);

                // A proposed activity must be known for the task's order. The RADAR
                // GetActivityDetails query returns a COUNT, and no row or a count below 1 fails
                // with RADAR message 87. Here sMessage holds the SQL text, not a message.
                if (iActivityId > 0 && iOrderId > 0)
                {
                    oDsActivity = new DataSet();
                    sMessage = string.Empty;
                    lsParam = new List<string>();
                    lsParam.Add(iOrderId.ToString());
                    lsParam.Add(iActivityId.ToString());
                    sMessage = CSQLManager.GetSQL(CEnumerator.Modules.RADAR, CSQLManager.QueryID.GetActivityDetails, lsParam);
                    oDsActivity = oDBManager.GetData(sMessage, false);

                    if (oDsActivity != null && oDsActivity.Tables.Count > 0 && oDsActivity.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsActivity.Tables[0].Rows[0]["COUNT"].ToString(), out iTotalCount);
                    }
                    if (iTotalCount < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, 87),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // Ids that were not proposed fall back to the merged row. So a sub-activity change
                // is checked under the current activity, and an activity change against the
                // current sub-activity.
                if (iActivityId <= 0)
                {
                    int.TryParse(oDS.Tables[0].Rows[0]["ACTIVITY_ID"].ToString(), out iActivityId);
                }

                if (iSubActivityId <= 0)
                {
                    int.TryParse(oDS.Tables[0].Rows[0]["SUB_ACTIVITY_ID"].ToString(), out iSubActivityId);
                }

                // The resolved activity must exist in TSHT_ACTIVITY_MASTER (RADAR 87).
                if (iActivityId > 0)
                {
                    oDsSQL = new DataSet();                    
                    CSQLManager.MakeParm(ref oDsSQL, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Integer, iActivityId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("TSHT_ACTIVITY_MASTER", "ACTIVITY_DESCRIPTION", oDsSQL) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, 87),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // The sub-activity must exist in TSHT_ACTIVITY_DETAILS under the resolved activity
                // (RADAR 89).
                if (iSubActivityId > 0)
                {
                    oDsSQL = new DataSet();                    
                    CSQLManager.MakeParm(ref oDsSQL, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Integer, iSubActivityId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsSQL, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Integer, iActivityId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("TSHT_ACTIVITY_DETAILS", "SUB_ACTIVITY_DESCRIPTION", oDsSQL) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, 89),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // Re-read from the merged row, so a proposed IS_DOCUMENTTASK now decides the
                // document branch.
                int.TryParse(oDS.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iDocumentTask);

                // Document checks run only when one of the four document fields is proposed. They
                // read DOC_NO and SHEET_NO from the merged row, covering both proposed and kept
                // values.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_DOCUMENTTASK"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"] != System.DBNull.Value)
                {
                    int.TryParse(oDS.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iIntStatCode);
                    
                    if (iDocumentTask == 1)
                    {
                        // A started document task without a document number fails (241) when its
                        // DP_LEVEL_TASK row has DOC_NO_REQ_SCHE equal to 1. The row is looked up
                        // by the proposed geno key, or by the stored one if none is proposed.
                        if (oDS.Tables[0].Rows[0]["DOC_NO"].ToString().Length == 0 && iTaskStatus != (int)CEnumerator.Task.TaskStatus.NotStarted)
                        {
                            oDsSQL = new DataSet();
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref oDsSQL, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsSQL, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iOldGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }

                            // GetFieldValue reports failure separately from the value, so only a
                            // successful read of 1 adds message 241.
                            if (oDBManager.GetFieldValue<int>("DP_LEVEL_TASK", "DOC_NO_REQ_SCHE", ref iDocNoRequiredForSchedule, oDsSQL) != CEnumerator.ReturnCode.Failure && iDocNoRequiredForSchedule == 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 241),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                    else if (iWorkflowTeamId > 0)
                    {
                        // For a non-document task with a proposed team, a team already assigned at
                        // the Doc or Document DP levels is refused (192).
                        oDSAssignedLevels = null;                        
                        lsParam = new List<string>();
                        lsParam.Add(((int)CEnumerator.DPLevel.Doc).ToString());
                        lsParam.Add(((int)CEnumerator.DPLevel.Document).ToString());
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Radar, CSQLManager.QueryID.GetAssignedLevels);
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                        oDSAssignedLevels = oDBManager.GetData(arrSQL, false);
                        
                        if (oDSAssignedLevels != null && oDSAssignedLevels.Tables.Count > 0 && oDSAssignedLevels.Tables[0].Rows.Count > 0)
                        {
                            if (oDSAssignedLevels.Tables[0].Select("WF_TEAM_ID = " + iWorkflowTeamId).Length > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 192),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                    // DBNull and empty values leave iDocGenoKey at 0, which skips the
                    // completed-task test.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocGenoKey);
                    }

                    // Changing the document geno key of a completed task is refused (535).
                    if (iDocGenoKey > 0 && iDocOldGenoKey != iDocGenoKey && iTaskStatus == (int)CEnumerator.Task.TaskStatus.Completed)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 535),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }

                    if (oDS.Tables[0].Rows[0]["IS_SUMMARY"].ToString().Length > 0)
                    {
                        // iSummary is re-read from the merged row here, and that value carries
                        // into the summary branch below.
                        int.TryParse(oDS.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iSummary);

                        if (iSummary != 1)
                        {
                            /***Checking for document task task for duplication of document + sheet***/
                            if (oDS.Tables[0].Rows[0]["DOC_NO"].ToString().Length > 0)
                            {
                                // For a non-summary task with a document number, another task
                                // already using the same document is reported by name. With a
                                // sheet, GetWFDetails also matches the sheet (34); without one,
                                // GetWFforDocWithSheet is used (33).
                                if (oDS.Tables[0].Rows[0]["SHEET_NO"].ToString().Length > 0)
                                {
                                    oDsSQL = null;                                
                                    lsParam = new List<string>();
                                    lsParam.Add(iTaskId.ToString());
                                    lsParam.Add(oDS.Tables[0].Rows[0]["DOC_NO"].ToString());
                                    lsParam.Add(oDS.Tables[0].Rows[0]["SHEET_NO"].ToString());
                                    sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                        CSQLManager.QueryID.GetWFDetails), "TASK_NAME,WBS_NAME");
                                    arrSQL = new List<SQL>();
                                    arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                                    oDsSQL = oDBManager.GetData(arrSQL, false);

                                    // A null result or one without tables means the lookup itself
                                    // failed, which also fails validation.
                                    if (oDsSQL == null || oDsSQL.Tables.Count < 1)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement,
                                            CMsgManager.MessageID.FetchDataFailed), string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                    else if (oDsSQL.Tables[0].Rows.Count > 0)
                                    {
                                        lsMsgParam = new List<string>();
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["WBS_NAME"].ToString());

                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 34, lsMsgParam),
                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }
                                else
                                {
                                    oDsSQL = null;
                                    lsParam = new List<string>();
                                    lsParam.Add(iTaskId.ToString());
                                    lsParam.Add(oDS.Tables[0].Rows[0]["DOC_NO"].ToString());
                                    sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                        CSQLManager.QueryID.GetWFforDocWithSheet), "TASK_NAME,WBS_NAME");
                                    arrSQL = new List<SQL>();
                                    arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                                    oDsSQL = oDBManager.GetData(arrSQL, false);

                                    if (oDsSQL == null || oDsSQL.Tables.Count < 1)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement,
                                            CMsgManager.MessageID.FetchDataFailed), string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                    else if (oDsSQL.Tables[0].Rows.Count > 0)
                                    {
                                        lsMsgParam = new List<string>();
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["WBS_NAME"].ToString());

                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 33, lsMsgParam),
                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }
                                // CONFIG_DOC is read with no filter. A sheet number with
                                // RESTRICT_DOC_NO_DUPLICATION equal to 0 runs the
                                // document-plus-sheet availability query (36); any other case runs
                                // the document-only query (35). Either reports the first
                                // conflicting task and WBS name.
                                oDBManager.GetFieldValue<byte>("CONFIG_DOC", "RESTRICT_DOC_NO_DUPLICATION", ref byRestrict, null);
                                if (oDS.Tables[0].Rows[0]["SHEET_NO"].ToString().Length > 0 && byRestrict == 0)
                                {
                                    oDsSQL = null;                                
                                    lsParam = new List<string>();
                                    lsParam.Add(iTaskId.ToString());
                                    lsParam.Add(oDS.Tables[0].Rows[0]["DOC_NO"].ToString());
                                    lsParam.Add(oDS.Tables[0].Rows[0]["SHEET_NO"].ToString());
                                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                        CSQLManager.QueryID.IsDocAndSheetAvailable);
                                    arrSQL = new List<SQL>();
                                    arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                                    oDsSQL = oDBManager.GetData(arrSQL, false);

                                    if (oDsSQL != null && oDsSQL.Tables.Count > 0 && oDsSQL.Tables[0].Rows.Count > 0)
                                    {
                                        lsMsgParam = new List<string>();
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["WBS_NAME"].ToString());

                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 36, lsMsgParam),
                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }
                                else
                                {
                                    oDsSQL = null;
                                    lsParam = new List<string>();
                                    lsParam.Add(iTaskId.ToString());
                                    lsParam.Add(oDS.Tables[0].Rows[0]["DOC_NO"].ToString());
                                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                        CSQLManager.QueryID.IsDocumentAvailable);
                                    arrSQL = new List<SQL>();
                                    arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                                    oDsSQL = oDBManager.GetData(arrSQL, false);

                                    if (oDsSQL != null && oDsSQL.Tables.Count > 0 && oDsSQL.Tables[0].Rows.Count > 0)
                                    {
                                        lsMsgParam = new List<string>();
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                        lsMsgParam.Add(oDsSQL.Tables[0].Rows[0]["WBS_NAME"].ToString());

                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 35, lsMsgParam),
                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }

                            }
                            else if (oDS.Tables[0].Rows[0]["SHEET_NO"].ToString().Length > 0)
                            {
                                // A sheet number without a document number is refused (131).
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 131),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                            /***Checking for document task task for duplication of document + sheet***/
                        }
                    }
                }

                // Parse each merged date once. A b-flag set true means the date exists and parsed,
                // so the comparisons below skip absent or unparseable dates.
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out dForeCastStart))
                {
                    bForeCastStart = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dForeCastFinish))
                {
                    bForeCastFinish = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["INTR_START_DATE"].ToString(), out dBudgetedStart))
                {
                    bBudgetedStart = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["INTR_FINISH_DATE"].ToString(), out dBudgetedFinish))
                {
                    bBudgetedFinish = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dPlanStart))
                {
                    bPlanStart = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dPlanFinish))
                {
                    bPlanFinish = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["CONSTRAINT_START"].ToString(), out dConstraintStart))
                {
                    bConstraintStart = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["CONSTRAINT_FINISH"].ToString(), out dConstraintFinish))
                {
                    bConstraintFinish = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["END_DATE"].ToString(), out dEndDate))
                {
                    bEndDate = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["START_DATE"].ToString(), out dStartDate))
                {
                    bStartDate = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["ACT_START_DATE"].ToString(), out dActStartDate))
                {
                    bActStartDate = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString(), out dActFinishDate))
                {
                    bActFinishDate = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["EARLY_START_DATE"].ToString(), out dEarlyStart))
                {
                    bEarlyStart = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["EARLY_FINISH_DATE"].ToString(), out dEarlyFinish))
                {
                    bEarlyFinish = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["LATE_START_DATE"].ToString(), out dLateStart))
                {
                    bLateStart = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["LATE_FINISH_DATE"].ToString(), out dLateFinish))
                {
                    bLateFinish = true;
                }
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString(), out dDistributedDate))
                {
                    bForecastDistributedDate = true;
                }

                // Summary tasks: note which date groups are proposed, then let the planning mode
                // and edit-actual setting cancel them. INACTIVITY planning clears the forecast
                // flag and EditActual YES clears the actual flag. If both flags remain, message
                // 412 is added. Otherwise a remaining forecast flag needs schedule-indicator
                // editing (164), and a remaining actual flag is refused (365).
                if (iSummary == 1) /***For summary task***/
                {
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_FINISH_DATE"] != System.DBNull.Value ||
                           oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_START"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_FINISH"] != System.DBNull.Value ||
                           oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"] != System.DBNull.Value)
                    {
                        bActualDatesModified = true;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_FINISH_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_FINISH_DATE"] != System.DBNull.Value ||
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_FINISH_DATE"] != System.DBNull.Value)
                    {
                        bForecastDatesModified = true;
                    }

                    // Stored settings come from WBS_DETAILS row counts: a matching row sets the
                    // value, and no match leaves 0. Proposed PLANNING_MODE and EDIT_ACTUAL
                    // override them afterwards.
                    oDsSQL = null;
                    CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsSQL, "PLANNING_MODE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.WorkBreakdownStructure.PlanningMode.INACTIVITY).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsSQL) > 0)
                    {
                        iPlanningMode = (Int32)CEnumerator.WorkBreakdownStructure.PlanningMode.INACTIVITY;
                    }

                    oDsSQL = null;
                    CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsSQL, "EDIT_ACTUAL", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.WorkBreakdownStructure.EditActual.YES).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsSQL) > 0)
                    {
                        iEditActual = (Int32)CEnumerator.WorkBreakdownStructure.EditActual.YES;
                    }

                    // A proposed value wins over the stored one.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLANNING_MODE"] != System.DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLANNING_MODE"].ToString(), out iPlanningMode);
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"] != System.DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"].ToString(), out iEditActual);
                    }

                    /***Validey whether forecast date should be updated to summary***/
                    if (iPlanningMode == (Int32)CEnumerator.WorkBreakdownStructure.PlanningMode.INACTIVITY)
                    {
                        // INACTIVITY planning lets forecast-type dates change on a summary task.
                        bForecastDatesModified = false;
                    }

                    /***Validey whether Percent should be updated to summary or not***/
                    if (iEditActual == (Int32)CEnumerator.WorkBreakdownStructure.EditActual.YES)
                    {
                        // EditActual YES lets actual-type dates change on a summary task.
                        bActualDatesModified = false;
                    }

                    if (bActualDatesModified && bForecastDatesModified)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 412),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    else
                    {
                        if (bForecastDatesModified && iCheckInRequired != (int)CEnumerator.WorkBreakdownStructure.IsScheduleIndicatorEditing.Yes)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 164),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        if (bActualDatesModified)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 365),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    // On a summary task a real percent change needs EditActual YES (165).
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"].ToString().Length > 0)
                    {
                        decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"].ToString(), out dPercentCompleted);
                        if (dOldPercentCompleted != dPercentCompleted) /***Percentage check***/
                        {
                            if (iEditActual != (Int32)CEnumerator.WorkBreakdownStructure.EditActual.YES)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 165),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                    // Summary tasks cannot take a positive CONTRIBUTION_TO_PROJECT (283); 0
                    // passes.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString().Length > 0)
                    {
                        decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString(), out dContribuitionToPorject);
                        if (dContribuitionToPorject > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 283),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    // The merged-row flag is used, so a summary task already flagged, or proposed,
                    // as a document task fails (166).
                    if (iDocumentTask == 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 166),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }

                    // Fields a summary task may not change, each with its own message. Unchanged
                    // values are DBNull by now, so resending the stored value passes.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 167),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 370),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 168),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 169),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AREACODE_ID"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 372),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 360),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 361),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 362),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != System.DBNull.Value)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 363),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }

                    // A proposed WBS_CODE must be non-blank (333). It must also be unused
                    // elsewhere, judged by the CNT from IsWBSCodeAvailable for this WBS and task
                    // (335); the uniqueness query runs even for a blank code.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"].ToString().Trim().Length == 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 333, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        oDsSQL = null;
                        lsParam = new List<string>();
                        lsParam.Add(iWBSId.ToString());
                        lsParam.Add(iTaskId.ToString());
                        lsParam.Add(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"].ToString());
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                            CSQLManager.QueryID.IsWBSCodeAvailable);
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                        oDsSQL = oDBManager.GetData(arrSQL, false);

                        if (oDsSQL != null && oDsSQL.Tables.Count > 0 && oDsSQL.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsSQL.Tables[0].Rows[0]["CNT"].ToString(), out iRecCount);
                            if (iRecCount > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 335, lsMsgParam),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                    // Weightage cannot change under a parent for which
                    // CheckIgnoreChildSummaryWeightage returns true (336).
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WEIGHTAGE"] != System.DBNull.Value && iParentId > 0 && CheckIgnoreChildSummaryWeightage(iParentId))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 336),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }


                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"] != System.DBNull.Value)
                    {

                        /*** Setting is N , checking if there is any child and child weightage**/

                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString(), out iIgnoreChildSummaryWeightage);
                        // Turning the setting on is refused when children already carry weightage
                        // (339), or when ORDER_MASTER.ROLLUP_WBS_WEIGHTAGE is 1 for the task's
                        // order (621). Other values are not checked.
                        if (iIgnoreChildSummaryWeightage == 1)
                        {
                            oDsSQL = null;
                            lsParam = new List<string>();
                            lsParam.Add(iTaskId.ToString());
                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                CSQLManager.QueryID.IfChildsWeightageAvailable);
                            arrSQL = new List<SQL>();
                            arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                            oDsSQL = oDBManager.GetData(arrSQL, false);
                            
                            // CNT above 0 means some child already has weightage.
                            if (oDsSQL != null && oDsSQL.Tables.Count > 0 && oDsSQL.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDsSQL.Tables[0].Rows[0]["CNT"].ToString(), out iRecCount);
                                if (iRecCount > 0)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 339, lsMsgParam),
                                   string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }
                            }

                            // Roll-up setting for the task's order; a failed read leaves 0.
                            oDsSQL = new DataSet();
                            CSQLManager.MakeParm(ref oDsSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            oDBManager.GetFieldValue<Int32>("ORDER_MASTER", "ROLLUP_WBS_WEIGHTAGE", ref iSumOfWeightageofParentGroup, oDsSQL);

                            if (iSumOfWeightageofParentGroup == 1)
                            {

                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 621, lsMsgParam),
                              string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                    // When either setting is proposed and the result is ACTIVE planning with
                    // EditActual NO, any WBS_TASK_RULES row for the task refuses it (374).
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLANNING_MODE"] != System.DBNull.Value
                        || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"] != System.DBNull.Value)
                    {
                        if (iPlanningMode == (int)CEnumerator.WorkBreakdownStructure.PlanningMode.ACTIVE
                            && iEditActual == (int)CEnumerator.WorkBreakdownStructure.EditActual.NO)
                        {

                            oDsSQL = null;
                            CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDsSQL) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 374),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                }
                else
                {
                    /***Non-summary task***/
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"].ToString().Trim().Length > 0)
                    {
                        // Only summary tasks take a WBS code; a non-blank one on another task is
                        // refused (349).
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 349),
                                   string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }

                    /***Checking whether any other task is miss planned under current task or not ***/
                    oDsSQL = null;
                    // A non-summary task must not be the parent of rows in WBS_DETAILS (331). The
                    // table name carries a NOLOCK hint for this count.
                    CSQLManager.MakeParm(ref oDsSQL, "PARENT_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("WBS_DETAILS WITH(NOLOCK)", "TASK_ID", oDsSQL) > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 331),
                                                  string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // Set for every task from the input. These assignments only ever set true, so for
                // summary tasks the cancellations made above do not reach the gates below; those
                // gates test iPlanningMode and iEditActual directly.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_FINISH_DATE"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_FINISH_DATE"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_FINISH_DATE"] != System.DBNull.Value)
                {
                    bForecastDatesModified = true;
                }
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_START_DATE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_FINISH_DATE"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_START"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_FINISH"] != System.DBNull.Value)
                {
                    bActualDatesModified = true;
                }

                // Forecast-type pairs are checked when any of those dates is proposed, for
                // non-summary tasks and for summary tasks in INACTIVITY planning. Each pair uses
                // the merged row: if one end is set both must be, and the finish may not precede
                // the start.
                if ((iSummary == (int)CEnumerator.WorkBreakdownStructure.IsSummary.NO ||
                    (iSummary == (int)CEnumerator.WorkBreakdownStructure.IsSummary.YES && iPlanningMode == (int)CEnumerator.WorkBreakdownStructure.PlanningMode.INACTIVITY)) && bForecastDatesModified)
                {
                    if (oDS.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0 || oDS.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                    {
                        // One end set without the other (37).
                        if (oDS.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length <= 0 || oDS.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 37),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (bForeCastStart && bForeCastFinish)
                        {
                            // DateTime.Compare below 0 means the finish is earlier. A start on day
                            // 10 with a finish on day 8 fails (38); equal instants pass.
                            if (DateTime.Compare(dForeCastFinish, dForeCastStart) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 38),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                    // Plan pair: 41 for one end only, 42 for reversed dates.
                    if (oDS.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0 || oDS.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString().Length > 0)
                    {
                        if (oDS.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length <= 0 || oDS.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString().Length <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 41),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (bPlanStart && bPlanFinish)
                        {
                            if (DateTime.Compare(dPlanFinish, dPlanStart) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 42),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                    // Early pair: 455 for one end only, 453 for reversed dates.
                    if (oDS.Tables[0].Rows[0]["EARLY_START_DATE"].ToString().Length > 0 || oDS.Tables[0].Rows[0]["EARLY_FINISH_DATE"].ToString().Length > 0)
                    {
                        if (oDS.Tables[0].Rows[0]["EARLY_START_DATE"].ToString().Length <= 0 || oDS.Tables[0].Rows[0]["EARLY_FINISH_DATE"].ToString().Length <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 455),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (bEarlyStart && bEarlyFinish)
                        {
                            if (DateTime.Compare(dEarlyFinish, dEarlyStart) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 453),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                    // Late pair: 456 for one end only, 454 for reversed dates.
                    if (oDS.Tables[0].Rows[0]["LATE_START_DATE"].ToString().Length > 0 || oDS.Tables[0].Rows[0]["LATE_FINISH_DATE"].ToString().Length > 0)
                    {
                        if (oDS.Tables[0].Rows[0]["LATE_START_DATE"].ToString().Length <= 0 || oDS.Tables[0].Rows[0]["LATE_FINISH_DATE"].ToString().Length <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 456),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (bLateStart && bLateFinish)
                        {
                            if (DateTime.Compare(dLateFinish, dLateStart) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 454),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                    // With an order, no start may precede START_DATE and no finish may pass
                    // END_DATE of the merged row. Absent dates are skipped through the b-flags.
                    if (iOrderId > 0)
                    {
                        /***Start Date Validation***/
                        if (oDS.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                        {
                            // Forecast start before START_DATE (43); plan, early and late starts
                            // follow with 44, 449 and 451.
                            if (bForeCastStart && bStartDate && DateTime.Compare(dForeCastStart, dStartDate) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 43),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (bPlanStart && bStartDate && DateTime.Compare(dPlanStart, dStartDate) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 44),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (bEarlyStart && bStartDate && DateTime.Compare(dEarlyStart, dStartDate) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 449),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (bLateStart && bStartDate && DateTime.Compare(dLateStart, dStartDate) < 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 451),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                        /***Start Date Validation***/

                        /***End Date Validation***/

                        if (oDS.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                        {
                            // Forecast finish after END_DATE (45); plan, early and late finishes
                            // follow with 46, 450 and 452.
                            if (bForeCastFinish && bEndDate && DateTime.Compare(dForeCastFinish, dEndDate) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 45),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (bPlanFinish && bEndDate && DateTime.Compare(dPlanFinish, dEndDate) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 46),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (bEarlyFinish && bEndDate && DateTime.Compare(dEarlyFinish, dEndDate) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 450),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (bLateFinish && bEndDate && DateTime.Compare(dLateFinish, dEndDate) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 452),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                        /***End Date Validation***/
                    }
                }

                //======================= For Forecast Distribution Date Validation.=================================
                if (bForecastDistributedDate && bForeCastFinish)
                {
                    // A forecast finish earlier than FORECAST_DISTRIBUTE_FROM fails (666). This
                    // rule runs whether or not dates were proposed.
                    if (dForeCastFinish < dDistributedDate)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 666),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                else if (bForecastDistributedDate && bModifyAgspec)
                {
                    // When the merged finish is absent, for example because the request clears it,
                    // the stored finish read at the start is compared instead.
                    if (dOldForecastFinishDate < dDistributedDate)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 666),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                //==========================End============================================

                if ((iSummary == (int)CEnumerator.WorkBreakdownStructure.IsSummary.NO ||
                    (iSummary == (int)CEnumerator.WorkBreakdownStructure.IsSummary.YES && iEditActual == (int)CEnumerator.WorkBreakdownStructure.EditActual.YES)) && bActualDatesModified)
                {
                    // Actual-type checks run when any actual, INTR or constraint date is proposed,
                    // for non-summary tasks or for summary tasks with EditActual YES. Clearing
                    // ACT_START_DATE with an empty string is refused once the task is Completed,
                    // Inprogress or Suspended (386).
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString().Trim().Length == 0)
                    {
                        if (iTaskStatus == (int)CEnumerator.Task.TaskStatus.Completed ||
                            iTaskStatus == (int)CEnumerator.Task.TaskStatus.Inprogress || iTaskStatus == (int)CEnumerator.Task.TaskStatus.Suspended)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 386),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    /***Start and Finish check***/

                    if (oDS.Tables[0].Rows[0]["INTR_START_DATE"].ToString().Length > 0 || oDS.Tables[0].Rows[0]["INTR_FINISH_DATE"].ToString().Length > 0)
                    {
                        // INTR pair: both ends or neither (39), and the finish not before the
                        // start (40).
                        if (oDS.Tables[0].Rows[0]["INTR_START_DATE"].ToString().Length <= 0 || oDS.Tables[0].Rows[0]["INTR_FINISH_DATE"].ToString().Length <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 39),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (bBudgetedStart && bBudgetedFinish && DateTime.Compare(dBudgetedFinish, dBudgetedStart) < 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 40),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }


                    // Constraint pair follows the same rule: 47 for one end only, 48 for reversed
                    // dates.
                    if (oDS.Tables[0].Rows[0]["CONSTRAINT_START"].ToString().Length > 0 || oDS.Tables[0].Rows[0]["CONSTRAINT_FINISH"].ToString().Length > 0)
                    {
                        if (oDS.Tables[0].Rows[0]["CONSTRAINT_START"].ToString().Length <= 0 || oDS.Tables[0].Rows[0]["CONSTRAINT_FINISH"].ToString().Length <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 47),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else if (bConstraintStart && bConstraintFinish && DateTime.Compare(dConstraintFinish, dConstraintStart) < 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 48),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    /***Start and Finish check***/


                    /***Actual Date Validation***/
                    if (oDS.Tables[0].Rows[0]["ACT_START_DATE"].ToString().Length > 0)
                    {
                        // Actual start must not precede START_DATE (221) or pass END_DATE (222).
                        // It also must not follow the actual finish (223), nor be later than
                        // DateTime.Now on the machine running this code (224).
                        if (bStartDate && bActStartDate && DateTime.Compare(dActStartDate, dStartDate) < 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 221),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        if (bEndDate && bActStartDate && DateTime.Compare(dActStartDate, dEndDate) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 222),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        if (bActStartDate && bActFinishDate && DateTime.Compare(dActStartDate, dActFinishDate) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 223),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        // The comparison uses the full time, so a start later today already counts
                        // as future.
                        if (bActStartDate && DateTime.Compare(dActStartDate, DateTime.Now) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 224),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    if (oDS.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString().Length > 0)
                    {
                        // Actual finish has the same START_DATE and END_DATE bounds (228, 229) and
                        // must not precede the actual start (230).
                        if (bStartDate && bActFinishDate && DateTime.Compare(dActFinishDate, dStartDate) < 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 228),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        if (bEndDate && bActFinishDate && (DateTime.Compare(dActFinishDate, dEndDate) > 0))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 229),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        if (bActStartDate && bActFinishDate && DateTime.Compare(dActStartDate, dActFinishDate) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 230),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        // If GetDate's text does not parse, dServerDate becomes DateTime.MinValue
                        // and every actual finish counts as later than it.
                        DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.None, false, CEnumerator.Utilities.CustomDateFormat.System), out dServerDate);
                        if (bActFinishDate && DateTime.Compare(dActFinishDate, dServerDate) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.ActualFinishDateLessThanServerDate),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        // With no actual start on the merged row, WBS_DETAILS is read. If it holds
                        // none either, a finish on a calendar day before the server date is
                        // refused (StartDateLessThanFinishDate). If it holds one, that start may
                        // not fall on a later day than the finish (230). Only date parts are
                        // compared.
                        if (!bActStartDate)
                        {
                            oDsSQL = new DataSet();
                            CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (oDBManager.GetFieldValue<DateTime?>("WBS_DETAILS", "ACT_START_DATE", ref dActivityStartDate, oDsSQL) != CEnumerator.ReturnCode.Failure)
                            {
                                if (!dActivityStartDate.HasValue)
                                {
                                    if (dServerDate.Date > dActFinishDate.Date)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.StartDateLessThanFinishDate),
                                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }
                                else if (dActivityStartDate.Value.Date > dActFinishDate.Date)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 230),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }
                            }
                        }
                    }
                    /***Actual Date Validation***/
                }

                // A proposed task geno key must exist in GENEALOGY as a Task object (480).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"] != System.DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                    /***Geno key check***/
                    oDsSQL = new DataSet();
                    CSQLManager.MakeParm(ref oDsSQL, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsSQL, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Genealogy.Objects.Task).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsSQL) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 480),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    else
                    {
                        // If the key changes, a completed task is refused (536), and the login
                        // needs Create security on the new key. That last failure adds no message
                        // here.
                        if (iOldGenoKey != iGenoKey)
                        {
                            if (iTaskStatus == (int)CEnumerator.Task.TaskStatus.Completed)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 536),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            if (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task,
                                iGenoKey, CEnumerator.Task.Security.Create, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                            {
                                bValidationStatus = false;
                            }
                        }
                    }
                }

                // A proposed positive document geno key must exist in GENEALOGY as a Document
                // (481). It must also not already appear in DP_LEVEL_DOC with the GenoMaintainer
                // link (610). Zero or non-numeric text skips both.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != System.DBNull.Value)
                {
                    if (int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocGenoKey))
                    {
                        if (iDocGenoKey > 0)
                        {
                            /***Geno key check***/
                            oDsSQL = new DataSet();
                            CSQLManager.MakeParm(ref oDsSQL, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iDocGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsSQL, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Genealogy.Objects.Document).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsSQL) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 481),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                            /***Checking for Whether the document number is used by other task***/
                            oDsSQL = new DataSet();
                            CSQLManager.MakeParm(ref oDsSQL, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iDocGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsSQL, "GENO_CORRES", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Genealogy.Links.GenoMaintainer).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // A GenoMaintainer link in DP_LEVEL_DOC marks the document key as
                            // already taken.
                            if (oDBManager.GetRowCount("DP_LEVEL_DOC", "GENO_CORRES", oDsSQL) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 610),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                }
                // A parseable proposed part geno key must exist in GENEALOGY as a Part (482); an
                // empty string fails the parse and is skipped.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"] != System.DBNull.Value
                    && int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"].ToString(), out iPartGenoKey))
                {
                    /***Geno key check***/
                    oDsSQL = new DataSet();
                    CSQLManager.MakeParm(ref oDsSQL, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iPartGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsSQL, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Genealogy.Objects.Part).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsSQL) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 482),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                /***UOM check***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["UOM"].ToString().Length > 0)
                {
                    // A non-empty UOM must match a UOM_MSTR code exactly as sent. A mismatch uses
                    // the generic ValueMismatch message with "UOM".
                    oDsSQL = new DataSet();
                    CSQLManager.MakeParm(ref oDsSQL, "UOM_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["UOM"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("UOM_MSTR", "UOM_CODE", oDsSQL) < 1)
                    {
                        lsMsgParam = new List<string>();
                        lsMsgParam.Add("UOM");
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, CMsgManager.MessageID.ValueMismatch, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                /***UOM check***/


                /***Progress value with BUAC***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                {
                    // Changing PROGRESS_VALUE_TYPE is refused while the task has rules in
                    // WBS_TASK_RULES (259).
                    oDsSQL = null;
                    CSQLManager.MakeParm(ref oDsSQL, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDsSQL) > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 259),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }

                    // From here iProgressType holds the proposed type; -1 still means none was
                    // sent.
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressType);
                    // Switching to Manual without a proposed budgeted quantity is refused while
                    // the stored budget is above 0 (260).
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] == System.DBNull.Value
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual
                        && dBudgetedQuantityOld > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 260),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                /***Progress value with BUAC***/

                /***BOQ ITEM MANAGEMENT VALIDATIONS***/

                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"] != System.DBNull.Value)
                {
                    // DBNull leaves -1. Empty text or 0 gives 0, which counts neither as no change
                    // nor as an item.
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"].ToString(), out iBOQItemId);
                }

                // BOQ rules run when a new item is proposed, or when a stored item exists and none
                // is proposed. A proposed 0 against a stored item matches neither case.
                if ((iOldBOQItemId > 0 && iBOQItemId == -1) || (iBOQItemId > 0))
                {
                    // Replacing one BOQ item with another is refused outright (668), and the
                    // balance checks are skipped.
                    if (iOldBOQItemId > 0 && iBOQItemId > 0 && iOldBOQItemId != iBOQItemId)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 668),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;

                        bBOQItemBalanceValidation = false;
                    }

                    if (bBOQItemBalanceValidation)
                    {
                        /***Progress value With BOQ Item Updation***/
                        if ((iOldProgressType != (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.BOQ && iProgressType == -1)
                         || (iProgressType != -1 && iProgressType != (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.BOQ))
                        {
                            // A BOQ-linked task must use the BOQ progress type (667). The proposed
                            // type is tested when sent, otherwise the stored one.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 667),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        // The balance query is filtered on the proposed item, or on the stored one
                        // when none is proposed.
                        if (iBOQItemId > 0)
                        {
                            sBOQItemsCondition = " AND BID.BOQ_ITEM_ID IN(" + iBOQItemId + ")";
                        }
                        else
                        {
                            sBOQItemsCondition = " AND BID.BOQ_ITEM_ID IN(" + iOldBOQItemId + ")";
                        }

                        string sBOQItemSQL = string.Empty;
                        lsParam = new List<string>();

                        DataRow[] arrDr;
                        DataSet dsBOQItemBalance = new DataSet();


                        lsParam.Add(sBOQItemsCondition);
                        sBOQItemSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOQ,
                            CSQLManager.QueryID.BOQ_GET_BOQ_ITEMS_BALANCE, lsParam);
                        // A fresh CDBManager runs the balance query. The first returned row
                        // supplies UNALLOCATED_QTY and the row for this task supplies
                        // QTY_ALLOCATED_TO_TSK; either stays 0 when absent.
                        oDBManager = new CDBManager(ref this.moBaton);
                        dsBOQItemBalance = oDBManager.GetData(sBOQItemSQL, false);
                        if (dsBOQItemBalance != null && dsBOQItemBalance.Tables.Count > 0 && dsBOQItemBalance.Tables[0].Rows.Count > 0)
                        {
                            decimal.TryParse(dsBOQItemBalance.Tables[0].Rows[0]["UNALLOCATED_QTY"].ToString(), out dBOQInventoryBalance);
                            arrDr = dsBOQItemBalance.Tables[0].Select("TASK_ID =" + iTaskId.ToString());
                            if (arrDr != null && arrDr.Length > 0)
                            {
                                decimal.TryParse(arrDr[0]["QTY_ALLOCATED_TO_TSK"].ToString(), out dQuantityAllocatedForTask);
                            }
                        }

                        // With a proposed BOQ quantity, only the part above what this task already
                        // holds must fit in the unallocated balance. With 50 allocated and 60
                        // unallocated, 100 passes (extra 50) and 120 fails (extra 70, message
                        // 669).
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_QUANTITY"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_QUANTITY"].ToString().Length > 0)
                        {
                            decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_QUANTITY"].ToString(), out dBOQQuantity);
                            if (dBOQQuantity > 0)
                            {
                                if (dBOQQuantity > dQuantityAllocatedForTask && (dBOQQuantity - dQuantityAllocatedForTask) > dBOQInventoryBalance)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 669),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }

                                // The BOQ quantity is written into the caller's input: into
                                // FORECAST_QUANTITY when a forecast already exists, otherwise into
                                // BUDGETED_QUANTITY. The quantity rules after this block therefore
                                // see it.
                                if (dForecastQuantityOld > 0)
                                {
                                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"] = dBOQQuantity;
                                }
                                else
                                {
                                    oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] = dBOQQuantity;
                                }
                            }
                            else if (dBOQQuantity == 0)
                            {
                                // A BOQ quantity of 0 is refused (674); negative values add
                                // nothing here.
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 674),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                        else
                        {
                            // Without a BOQ quantity the proposed forecast or budget is checked
                            // instead; DBNull leaves each at 0.
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"] != System.DBNull.Value)
                            {
                                decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString(), out dForecastQuantity);
                            }
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] != System.DBNull.Value)
                            {
                                decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgetedQuantity);
                            }

                            // An existing forecast may not be set to 0 (671).
                            if (dForecastQuantityOld > 0)
                            {
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"] != System.DBNull.Value)
                                {
                                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString(), out dForecastQuantity);
                                    if (dForecastQuantity == 0)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 671),
                                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }
                            }
                            else
                            {
                                // With no forecast before or proposed, an existing budget may not
                                // be set to 0 (670).
                                if (dForecastQuantityOld == 0 && dForecastQuantity == 0 && dBudgetedQuantityOld > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] != System.DBNull.Value)
                                {

                                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgetedQuantity);
                                    if (dBudgetedQuantity == 0)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 670),
                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                    }
                                }
                            }

                            // The balance test uses the first positive value in this order:
                            // proposed forecast, stored forecast, proposed budget, stored budget.
                            // Forecasts report 672 and budgets 673, under the same
                            // extra-above-allocation rule as the BOQ quantity.
                            if (dForecastQuantity > 0)
                            {
                                if (dForecastQuantity > dQuantityAllocatedForTask && (dForecastQuantity - dQuantityAllocatedForTask) > dBOQInventoryBalance)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 672),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }
                            }
                            else if (dForecastQuantityOld > 0)
                            {
                                // The stored forecast is used when no positive forecast is
                                // proposed.
                                if (dForecastQuantityOld > dQuantityAllocatedForTask && (dForecastQuantityOld - dQuantityAllocatedForTask) > dBOQInventoryBalance)

                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 672),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }
                            }
                            else if (dBudgetedQuantity > 0)
                            {
                                if (dBudgetedQuantity > dQuantityAllocatedForTask && (dBudgetedQuantity - dQuantityAllocatedForTask) > dBOQInventoryBalance)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 673),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    bValidationStatus = false;
                                }
                            }
                            else if (dBudgetedQuantityOld > 0 && (dBudgetedQuantityOld > dQuantityAllocatedForTask && (dBudgetedQuantityOld - dQuantityAllocatedForTask) > dBOQInventoryBalance))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 673),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }

                        }
                    }
                }
                /***BOQ ITEM MANAGEMENT VALIDATIONS***/

                /***Budgeted quantity with BUAC***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString().Length > 0
                   && decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgetedQuantity)
                   && dBudgetedQuantity > 0)
                {
                    // A positive budgeted quantity sent with a Manual progress type is refused:
                    // 538 for summary tasks, 258 for others. A failed parse of PROGRESS_VALUE_TYPE
                    // sets iProgressType to 0.
                    if (int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressType)
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual)
                    {
                        if (iSummary == (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 538),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 258),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    if (iOldProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual)
                    {
                        if (iSummary == (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 538),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 258),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                }

                // DBNull also parses to 0, so the DBNull test below keeps an unsent budget out of
                // this rule.
                decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgetedQuantity);
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] != System.DBNull.Value && dBudgetedQuantity <= 0 && iSummary != (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES
                    && dBudgetedQuantity != dBudgetedQuantityOld)
                {
                    // A budget of zero or less that differs from the stored one is refused for
                    // non-summary tasks using Count progress, whether proposed or kept (407). Here
                    // -1 means no type was sent: the block above only reparses the type for a
                    // positive budget, which excludes this case.
                    if (iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Count ||
                        ((iProgressType == -1 && iOldProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Count)))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 407),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                /***Budgeted quantity with BUAC***/

                /***Forecast quantity with BUAC***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString().Length > 0
                      && decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString(), out dForecastQuantity)
                      && dForecastQuantity > 0)
                {
                    // Forecast quantities follow the budget's Manual rule: 539 for summary tasks,
                    // 540 for others.
                    if (int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressType)
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual)
                    {
                        if (iSummary == (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 539),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 540),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    if (iOldProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual)
                    {
                        if (iSummary == (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 539),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 540),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                }
                /***Forecast quantity with BUAC***/


                /***Actual quantity with BUAC***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_QUANTITY"].ToString().Length > 0
                      && decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_QUANTITY"].ToString(), out dActualQuantity)
                      && dActualQuantity > 0)
                {
                    // Actual quantities follow the same rule: 541 for summary tasks, 542 for
                    // others.
                    if (int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressType)
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual)
                    {
                        if (iSummary == (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 541),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 542),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    if (iOldProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual
                        && iProgressType == (int)CEnumerator.WorkBreakdownStructure.ProgressValueType.Manual)
                    {
                        if (iSummary == (Int32)CEnumerator.WorkBreakdownStructure.IsSummary.YES)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 541),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 542),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                }
                /***Actual quantity with BUAC***/

                /***Beta value checking***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ALPHA_VALUE"].ToString().Length > 0)
                {
                    // Alpha must lie in 1..99 inclusive, so 0.5 or 100 fail (526); non-numeric
                    // text parses to 0 and fails too.
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ALPHA_VALUE"].ToString(), out dAlphaValue);
                    if (dAlphaValue < 1 || dAlphaValue > 99)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 526),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_VALUE"].ToString().Length > 0)
                {
                    // Beta uses the same range (527).
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_VALUE"].ToString(), out dBetaValue);
                    if (dBetaValue < 1 || dBetaValue > 99)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 527),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Changing a stored beta distribution type is refused when IfBetaProgressRuleExist
                // returns any row (528). The type must also be Normal or Logarithmic, reported as
                // ValueMismatch for "Beta Distribution type".
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iBetaDistributionType);
                    // An old type of -1 means nothing was stored, so a first setting is never
                    // checked against rules.
                    if (iBetaDistributionOldType != -1 && iBetaDistributionType != iBetaDistributionOldType)
                    {
                        lsParam = new List<String>();
                        oDSComments = new DataSet();
                        lsParam.Add(iTaskId.ToString());
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, CSQLManager.QueryID.IfBetaProgressRuleExist);
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                        oDSComments = oDBManager.GetData(arrSQL, false);

                        if (oDSComments != null && oDSComments.Tables.Count > 0 && oDSComments.Tables[0].Rows.Count > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 528),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    if (iBetaDistributionType != (int)Wrench_Shared.CEnumerator.WorkBreakdownStructure.BetaDistributionType.Normal &&
                        iBetaDistributionType != (int)Wrench_Shared.CEnumerator.WorkBreakdownStructure.BetaDistributionType.Logarithmic)
                    {
                        lsMsgParam = new List<string>();
                        lsMsgParam.Add("Beta Distribution type");
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, CMsgManager.MessageID.ValueMismatch, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_INTERVAL"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_INTERVAL"].ToString(), out iBetaLogInterval);
                    // Changing a stored beta interval uses the same rule check (529). The interval
                    // must be Daily or Weekly, reported as ValueMismatch for "Beta interval".
                    if (iBetaLogOldInterval != -1 && iBetaLogInterval != iBetaLogOldInterval)
                    {
                        lsParam = new List<String>();
                        oDSComments = new DataSet();
                        lsParam.Add(iTaskId.ToString());
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, CSQLManager.QueryID.IfBetaProgressRuleExist);
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                        oDSComments = oDBManager.GetData(arrSQL, false);

                        if (oDSComments != null && oDSComments.Tables.Count > 0 && oDSComments.Tables[0].Rows.Count > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 529),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }

                    if (iBetaLogInterval != (int)Wrench_Shared.CEnumerator.WorkBreakdownStructure.BetaInterval.Daily &&
                        iBetaLogInterval != (int)Wrench_Shared.CEnumerator.WorkBreakdownStructure.BetaInterval.Weekly)
                    {
                        lsMsgParam = new List<string>();
                        lsMsgParam.Add("Beta interval");
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, CMsgManager.MessageID.ValueMismatch, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                /***Int status code check***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString().Length > 0)
                {
                    // When the order defines its own internal status codes, a proposed code must
                    // be one of them; otherwise it must exist in INT_STAT_MSTR. Both cases report
                    // 343.
                    oDsSQL = new DataSet();
                    CSQLManager.MakeParm(ref oDsSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("ORDER_INT_STATUS_CODES", "INT_STATUS_CODE", oDsSQL) > 0)
                    {
                        oDsSQL = new DataSet();
                        CSQLManager.MakeParm(ref oDsSQL, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBManager.GetRowCount("ORDER_INT_STATUS_CODES", "INT_STATUS_CODE", oDsSQL) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 343),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    else
                    {
                        oDsSQL = new DataSet();
                        CSQLManager.MakeParm(ref oDsSQL, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBManager.GetRowCount("INT_STAT_MSTR", "INTR_STAT_CODE", oDsSQL) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 343),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    /***Int status code check***/
                }

                // Parent checks use the proposed parent when one was sent.
                if (iParentId > 0)
                {
                    lsParam = new List<string>();
                    lsParam.Add(iParentId.ToString());
                    sCheckInfo = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                       CSQLManager.QueryID.GetWFDetailsByID), "TASK_ID,AREACODE_ID,SYSTEM_ID,PART_GENO_KEY,WF_TEAM_ID,IS_DOCUMENTTASK");
                    arrSQL = new List<SQL>();
                    arrSQL.Add(new SQL() { Query = sCheckInfo, Parameter = lsParam });
                    oDSParentTask = oDBManager.GetData(arrSQL, false);
                    // A null result, no tables or no row all count as an absent parent (49).
                    if (oDSParentTask == null || oDSParentTask.Tables.Count < 1 || oDSParentTask.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 49),
                                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    else
                    {
                        // Proposed SYSTEM_ID and PART_GENO_KEY must equal the parent's, compared
                        // as text, when both sides have a value (159, 160). An empty side skips
                        // the comparison.
                        if (oDSParentTask.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Length > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"].ToString().Length > 0)
                        {
                            if (!oDSParentTask.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Equals(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"].ToString()))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 159),
                                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                        if (oDSParentTask.Tables[0].Rows[0]["PART_GENO_KEY"].ToString().Length > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"].ToString().Length > 0)
                        {
                            if (!oDSParentTask.Tables[0].Rows[0]["PART_GENO_KEY"].ToString().Equals(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"].ToString()))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 160),
                                                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }

                }

                /***Checklist ID check***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CHECKLIST_ID"] != System.DBNull.Value)
                {
                    // A positive CHECKLIST_ID must resolve through GetChecklistId to a CHKL_ID.
                    // GetChecklistDetails must then return a row for that checklist and the task's
                    // geno key; either miss reports 51.
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CHECKLIST_ID"].ToString(), out iChecklistId);
                    if (iChecklistId > 0)
                    {
                        lsParam = new List<string>();
                        lsParam.Add(iChecklistId.ToString());
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.CheckListManager,
                            CSQLManager.QueryID.GetChecklistId);
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                        oDsSQL = oDBManager.GetData(arrSQL, false);
                        
                        if (oDsSQL == null || oDsSQL.Tables.Count < 1 || oDsSQL.Tables[0].Rows.Count < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 51),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        else
                        {
                            int.TryParse(oDsSQL.Tables[0].Rows[0]["CHKL_ID"].ToString(), out iSourceChecklist);
                            // The geno key comes from the merged row, so a proposed key is used.
                            int.TryParse(oDS.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                            oDsSQL = new DataSet();
                            lsParam = new List<string>();
                            lsParam.Add(iGenoKey.ToString());
                            lsParam.Add(iSourceChecklist.ToString());
                            sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CheckListManager,
                                CSQLManager.QueryID.GetChecklistDetails), "CHKL_ID");
                            arrSQL = new List<SQL>();
                            arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                            oDsSQL = oDBManager.GetData(arrSQL, false);

                            if (oDsSQL != null && oDsSQL.Tables.Count > 0 && oDsSQL.Tables[0].Rows.Count < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 51),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                }
                /***Checklist ID check***/

                /***Systen ID and Area code checking***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"] != System.DBNull.Value
                    || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AREACODE_ID"] != System.DBNull.Value)
                {
                    // Runs when SYSTEM_ID or AREACODE_ID is proposed; an unsent or empty one
                    // parses to 0 and is skipped.
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"].ToString(), out iSystemId);
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AREACODE_ID"].ToString(), out iAreaCodeId);

                    // With an order, ids must appear in the order's GetSystemIds or GetAreaCodeIds
                    // lists (52, 54). Without an order, any non-zero id is refused (484, 486).
                    if (iOrderId > 0)
                    {
                        // Any non-zero id, negative ones included, is looked up.
                        if (iSystemId != 0)
                        {
                            oDSSystem = new DataSet();
                            lsParam = new List<String>();
                            lsParam.Add(iOrderId.ToString());
                            sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.OrderSetUp,
                                CSQLManager.QueryID.GetSystemIds), "ORD_SYS_ID");
                            arrSQL = new List<SQL>();
                            arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                            oDSSystem = oDBManager.GetData(arrSQL, false);
                            
                            if (oDSSystem != null && oDSSystem.Tables.Count > 0 && oDSSystem.Tables[0].Rows.Count < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 52),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                            else if (oDSSystem.Tables[0].Select("ORD_SYS_ID=" + iSystemId.ToString()).Length == 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 52),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                        if (iAreaCodeId != 0)
                        {
                            oDsSQL = new DataSet();
                            lsParam = new List<String>();
                            lsParam.Add(iOrderId.ToString());
                            sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.OrderSetUp,
                                CSQLManager.QueryID.GetAreaCodeIds), "ORD_AREA_ID");
                            arrSQL = new List<SQL>();
                            arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                            oDsSQL = oDBManager.GetData(arrSQL, false);
                            
                            if (oDsSQL != null && oDsSQL.Tables.Count > 0 && oDsSQL.Tables[0].Rows.Count < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 54),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                            else if (oDsSQL.Tables[0].Select("ORD_AREA_ID=" + iAreaCodeId.ToString()).Length == 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 54),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                    else
                    {
                        if (iSystemId != 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 484),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                        if (iAreaCodeId != 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 486),
                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                }
                /***Systen ID and Area code checking***/

                /***Checking for origin and orign name***/
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_ORGIN_CODE"] != System.DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ORGIN_NAME_CODE"] != System.DBNull.Value)
                {
                    // Origin checks use the merged row once either origin field is proposed. The
                    // origin code must exist in DOC_ORG_MSTR (65), and a name code without an
                    // origin code fails (70).
                    if (oDS.Tables[0].Rows[0]["DOC_ORGIN_CODE"].ToString().Length > 0)
                    {
                        oDsSQL = null;
                        int.TryParse(oDS.Tables[0].Rows[0]["DOC_ORGIN_CODE"].ToString(), out iDocOriginCode);
                        CSQLManager.MakeParm(ref oDsSQL, "ID", CEnumerator.DBManager.DataTypes.String, iDocOriginCode.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // DOC_ORG_MSTR is matched on ID, passed as a string parameter.
                        if (oDBManager.GetRowCount("DOC_ORG_MSTR", "ID", oDsSQL) > 0)
                        {
                            if (oDS.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString().Length > 0)
                            {
                                // Enum.TryParse accepts any numeric string, even one OriginType
                                // does not define, so an undefined number reaches the default case
                                // and reports 66. Only text that parses to no member returns at
                                // once with InvalidInput.
                                if (Enum.TryParse(oDS.Tables[0].Rows[0]["DOC_ORGIN_CODE"].ToString(), out eOriginType) == false)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.InvalidInput),
                                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                    return eReturn;
                                }

                                // Each origin type looks the name code up in its own master table;
                                // no match reports 66.
                                switch (eOriginType)
                                {
                                    case CEnumerator.Document.OriginType.Client:
                                        oDsSQL = null;
                                        CSQLManager.MakeParm(ref oDsSQL, "CUSTOMER_CODE", CEnumerator.DBManager.DataTypes.String, oDS.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        if (oDBManager.GetRowCount("CUSTOMER_MSTR", "CUSTOMER_CODE", oDsSQL) < 1)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 66),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                            bValidationStatus = false;
                                        }
                                        break;
                                    case CEnumerator.Document.OriginType.Vendor:
                                        oDsSQL = null;
                                        CSQLManager.MakeParm(ref oDsSQL, "VENDOR_CODE", CEnumerator.DBManager.DataTypes.String, oDS.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        if (oDBManager.GetRowCount("VENDOR_HDR_MST", "VENDOR_CODE", oDsSQL) < 1)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 66),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                            bValidationStatus = false;
                                        }
                                        break;
                                    case CEnumerator.Document.OriginType.Office:
                                        oDsSQL = null;
                                        CSQLManager.MakeParm(ref oDsSQL, "OTHER_UNIT_CODE", CEnumerator.DBManager.DataTypes.String, oDS.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        if (oDBManager.GetRowCount("OTHUNIT_HDR_MSTR", "OTHER_UNIT_CODE", oDsSQL) < 1)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 66),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                            bValidationStatus = false;
                                        }
                                        break;
                                    case CEnumerator.Document.OriginType.Discipline:
                                        oDsSQL = null;
                                        CSQLManager.MakeParm(ref oDsSQL, "DISPLN_CODE", CEnumerator.DBManager.DataTypes.String, oDS.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        if (oDBManager.GetRowCount("DISCIPLINE_MSTR", "DISPLN_CODE", oDsSQL) < 1)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 66),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                            bValidationStatus = false;
                                        }
                                        break;
                                    default:
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 66),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                        bValidationStatus = false;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 65),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }
                    }
                    else if (oDS.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString().Length > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 70),
                                                string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // A proposed team is refused when GetObjectWF reports any workflow on the task
                // (107), or otherwise when the task is Completed (240).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"] != System.DBNull.Value && iTaskId > 0)
                {
                    // Any workflow at all blocks here, while the percent rule above tolerates one.
                    if (oWorkflow.GetObjectWF(CEnumerator.Objects.Task, iTaskId, true) > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 107),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    else if (iTaskStatus == (int)CEnumerator.Task.TaskStatus.Completed)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 240),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // A proposed approval-requirement code must exist for the task's order in
                // ORDER_APR_REQ_CODES (215).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"].ToString().Length > 0)
                {
                    oDsSQL = null;
                    CSQLManager.MakeParm(ref oDsSQL, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("ORDER_APR_REQ_CODES", "APR_REQ_CODE", oDsSQL) < 1 && oDBManager.GetRowCount("ORDER_APR_REQ_CODES", "APR_REQ_CODE", oDsSQL) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 215, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Contribution must lie in 0..9999999 inclusive, so -1 or 10000000 fail (217);
                // non-numeric text parses to 0 and passes.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString(), out dContribuitionToPorject);
                    if (dContribuitionToPorject < 0 || dContribuitionToPorject > 9999999)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 217, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Forecast duration uses the same range (410).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_DURATION"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_DURATION"].ToString(), out dForecastDuration);
                    if (dForecastDuration < 0 || dForecastDuration > 9999999)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 410, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Budgeted duration uses the same range (326).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);
                    if (dBudgetedDuration < 0 || dBudgetedDuration > 9999999)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 326, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Actual duration uses the same range (318).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"].ToString(), out dActualdDuration);
                    if (dActualdDuration < 0 || dActualdDuration > 9999999)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 318),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Custom weightage uses the same range (218).
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CUST_WEIGHTAGE"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CUST_WEIGHTAGE"].ToString(), out dCustomWeightage);
                    if (dCustomWeightage < 0 || dCustomWeightage > 9999999)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 218, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                // Priority must be 0, 1 or 2 (216); non-numeric text parses to 0 and passes.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PRIORITY"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PRIORITY"].ToString(), out iPriority);
                    if (iPriority < 0 || iPriority > 2)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 216, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }
                else if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PRIORITY"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PRIORITY"].ToString() == string.Empty)
                {
                    // A proposed empty priority, meaning clear, is refused separately.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.PriorityNotDefinedToAssign, lsMsgParam),
                            string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                    bValidationStatus = false;
                }
                // When resource booking is requested with BOOK_RESOURCE 1,
                // CheckResourceBookingAllowed reports through eBookedlevel where the resource is
                // already booked. ActivityLevel, SummaryAndActivityLevel and BaseLevel each add
                // their own message, and None passes.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOOK_RESOURCE"] != System.DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOOK_RESOURCE"].ToString().Length > 0 && Int32.Parse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOOK_RESOURCE"].ToString()) == 1)
                {
                    CheckResourceBookingAllowed(iTaskId, ref eBookedlevel);
                    if (eBookedlevel == CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.ActivityLevel)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.LoginUserHasNotApprovalRightsFortaskType),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    else if (eBookedlevel == CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.SummaryAndActivityLevel)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.LoginUserHasNotApprovalRightsForSummaryReviewSheetAcrivity),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                    else if (eBookedlevel == CEnumerator.WorkBreakdownStructure.ResourceBookedLevels.BaseLevel)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.LoginUserHasNotApprovalRightsForReviewSheet),
                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                        bValidationStatus = false;
                    }
                }

                // Custom properties are validated unless
                // INPUT_MAIN.SKIP_CUSTOM_PROPERTY_VALIDATION is 1; the column is optional.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY_VALIDATION"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY_VALIDATION"].ToString(), out iSkipCustomPropertyValidate);
                }
                if (iSkipCustomPropertyValidate != 1)
                {
                    // Re-read from the input; DBNull parses to 0, which makes the task, not a new
                    // geno node, the property owner below.
                    int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    // When the request carries CUST-type properties, they go through the save
                    // schema. GetSchemaSaveCustomProperties must return at least two tables,
                    // otherwise InvalidInput is added. One INPUT_MAIN row names the owner, and
                    // this task's properties fill INPUT_PROPERTIES before
                    // ValidateSaveCustomProperties runs.
                    if (oDsInput.Tables["TASK_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0
                        && oDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.WorkBreakdownStructure.AddlnPropertyType.CUST == row.Field<int>("OBJECT_TYPE")))
                    {
                        oCustomProperties = new CCustomProperties(ref this.moBaton);

                        //get custom properties for the selected document from DB
                        oDSCustomProperty = new DataSet();
                        oDSTaskCustomProperty = new DataSet();
                        oDSCustomProperty = oCustomProperties.GetSchemaSaveCustomProperties();
                        if (oDSCustomProperty == null || oDSCustomProperty.Tables.Count < 2)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.InvalidInput, lsParam),
                                      string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                            bValidationStatus = false;
                        }

                        //fill the custom properties entered by the user
                        oDSTaskCustomProperty.Merge(oDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Where(row => ((int)CEnumerator.WorkBreakdownStructure.AddlnPropertyType.CUST == row.Field<int>("OBJECT_TYPE")) && (row.Field<int>("OBJECT_ID") == iTaskId)).CopyToDataTable());

                        //fill the main table
                        dr = null;
                        dr = oDSCustomProperty.Tables[CEnumerator.Supplementary.DataSetTableName.INPUT_MAIN].NewRow();
                        dr["PROCESS_ID"] = oDsInput.Tables[CEnumerator.Supplementary.DataSetTableName.INPUT_MAIN].Rows[0]["PROCESS_ID"];
                        // A moving geno key makes the new geno node the owner, typed as
                        // Objects.Part with revision 0. Otherwise the owner is the task, with the
                        // merged row's revision.
                        if (iOldGenoKey > 0 && iGenoKey > 0 && iGenoKey != iOldGenoKey)
                        {
                            dr["OBJECT_ID"] = iGenoKey;
                            dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Part;
                            dr["OBJECT_REV_NO"] = 0;
                        }
                        else
                        {
                            dr["OBJECT_ID"] = iTaskId;
                            dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;
                            dr["OBJECT_REV_NO"] = oDS.Tables[0].Rows[0]["TASK_REVNO"].ToString();
                        }

                        oDSCustomProperty.Tables[CEnumerator.Supplementary.DataSetTableName.INPUT_MAIN].Rows.Add(dr);

                        //fill the properties table
                        oDSCustomProperty.Tables[CEnumerator.Supplementary.DataSetTableName.INPUT_PROPERTIES].Merge(new DataView(oDSTaskCustomProperty.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                        // The merge above copies only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and
                        // LOV_ID from the task's properties; AcceptChanges then marks the schema
                        // rows unchanged.
                        oDSCustomProperty.AcceptChanges();

                        //validate the input for custom properties
                        if (oCustomProperties.ValidateSaveCustomProperties(ref oDSCustomProperty) == CEnumerator.ReturnCode.Failure)
                            bValidationStatus = false;
                    }
                    else
                    {
                        // Without CUST properties in the request, mandatory properties must
                        // already be filled. If GetAddlnProperties returns fields for the task
                        // type and reference geno key, CheckMandatoryCustomProperties must
                        // succeed. The reference key is the new key when the task is moving, else
                        // the stored one.
                        int.TryParse(oDS.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iTaskRevNo);
                        lsParam = new List<string>();
                        lsParam.Add(((int)CEnumerator.Objects.Task).ToString());
                        if (iGenoKey > 0 && iOldGenoKey > 0 && iOldGenoKey != iGenoKey)
                        {
                            lsParam.Add(iGenoKey.ToString());
                            iReferenceId = iGenoKey;
                        }
                        else
                        {
                            lsParam.Add(iOldGenoKey.ToString());
                            iReferenceId = iOldGenoKey;
                        }
                        sCheckInfo = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Property,
                            CSQLManager.QueryID.GetAddlnProperties), "FIELD_NAME,CHAR_NAME");
                        arrSQL = new List<SQL>();
                        arrSQL.Add(new SQL() { Query = sCheckInfo, Parameter = lsParam });
                        oDSCheckInfo = oDBManager.GetData(arrSQL, false);

                        if (oDSCheckInfo != null && oDSCheckInfo.Tables.Count > 0 && oDSCheckInfo.Tables[0].Rows.Count > 0)
                        {
                            lsParam = new List<string>();
                            lsParam.Add("Task ");
                            oCustomProperties = new CCustomProperties(ref moBaton);
                            if (oCustomProperties.CheckMandatoryCustomProperties(iTaskId, iTaskRevNo, CEnumerator.Objects.Task, iReferenceId) != CEnumerator.ReturnCode.Success)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Property, CMsgManager.MessageID.MandatoryCustomPropertiesNotUpdated),
                                        string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
                                bValidationStatus = false;
                            }
                        }
                    }
                }
                // When DOC_NO is proposed, every row from GetDocumentSheetRevisions must have a
                // distinct SHEET_NO. Three rows with sheets 1, 1 and 2 give two distinct values
                // for three rows, so InvalidDOCNO is added.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"].ToString().Length > 0)
                {
                    oDSTCRCount = new DataSet();
                    lsParam = new List<string>();
                    lsParam.Add(iTaskId.ToString());
                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                        CSQLManager.QueryID.GetDocumentSheetRevisions);
                    arrSQL = new List<SQL>();
                    arrSQL.Add(new SQL() { Query = sQuery, Parameter = lsParam });
                    oDSTCRCount = oDBManager.GetData(arrSQL, false);

                    if (oDSTCRCount != null && oDSTCRCount.Tables.Count > 0 && oDSTCRCount.Tables[0].Rows.Count > 0)
                    {
                        iTotalCount = oDSTCRCount.Tables[0].Rows.Count;
                        tblRevisionCount = new DataTable();
                        // ToTable(true, SHEET_NO) keeps one row per distinct sheet number.
                        tblRevisionCount = oDSTCRCount.Tables[0].DefaultView.ToTable(true, new string[] { "SHEET_NO" });

                        if (tblRevisionCount != null && tblRevisionCount.Rows.Count > 0)
                        {
                            if (tblRevisionCount.Rows.Count != iTotalCount)
                            {
                                bValidationStatus = false;
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                    CMsgManager.MessageID.InvalidDOCNO), string.Empty, -1,
                                    -1, null, (int)CEnumerator.MessageType.Failure);
                            }
                        }
                    }
                }
                /***Billing Action***/
                bUpdateBillingDate = false;

                // A billing update is due when the proposed approval status differs, after
                // trimming, from the stored one, or when nothing is stored.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"] != System.DBNull.Value)
                {
                    if (oDS.Tables[0].Rows[0]["APP_STATUS_CODE"] == System.DBNull.Value ||
                        (oDS.Tables[0].Rows[0]["APP_STATUS_CODE"] != System.DBNull.Value &&
                        oDS.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString().Trim() !=
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"].ToString().Trim()))

                        bUpdateBillingDate = true;
                }

                // The same applies to the receive-back date.
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"] != System.DBNull.Value)
                {
                    if (oDS.Tables[0].Rows[0]["RECIVE_BACK_ON"] == System.DBNull.Value ||
                        (oDS.Tables[0].Rows[0]["RECIVE_BACK_ON"] != System.DBNull.Value &&
                        oDS.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString().Trim() !=
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim()))

                        bUpdateBillingDate = true;
                }
                // A one-row receive-back request is built for CTransmittal and checked with
                // ValidateUpdateCustomerWorkspace. A schema failure returns Failure at once; a
                // validation failure only clears the flag.
                if (bUpdateBillingDate)
                {
                    // Parsed only to compare the proposed and stored receive-back dates to the
                    // minute below.
                    DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString(), out dTimeInput);
                    DateTime.TryParse(oDS.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString(), out dNow);

                    oTransmittal = new CTransmittal(ref this.moBaton);
                    oDsInputForReceiveBack = new DataSet();
                    if (oTransmittal.GetSchemaUpdateCustomerWorkSpace(ref oDsInputForReceiveBack) == CEnumerator.ReturnCode.Failure)
                    {
                        eReturn = CEnumerator.ReturnCode.Failure;
                        return eReturn;
                    }

                    dRow = oDsInputForReceiveBack.Tables[CEnumerator.Supplementary.DataSetTableName.INPUT_MAIN].NewRow();
                    dRow["PROCESS_ID"] = (int)CEnumerator.ProcessId.RECIVEBACKON;
                    dRow["OBJECT_ID"] = iTaskId;
                    dRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;

                    // The request row carries the proposed date when it differs to the minute from
                    // a stored one, or when nothing is stored. It carries DBNull when the dates
                    // match or when no date was proposed, for example when only the approval
                    // status changed.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"] != System.DBNull.Value && !oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim().Equals(string.Empty))
                    {
                        if (oDS.Tables[0].Rows[0]["RECIVE_BACK_ON"] != System.DBNull.Value
                            && !oDS.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString().Trim().Equals(string.Empty))
                        {
                            if (dTimeInput.ToString("dd-MM-yyyy HH:mm") != dNow.ToString("dd-MM-yyyy HH:mm"))
                            {
                                dRow["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString();
                            }
                            else
                            {
                                dRow["RECIVE_BACK_ON"] = System.DBNull.Value;
                            }
                        }
                        else
                        {
                            dRow["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString();
                        }
                    }
                    else
                    {
                        dRow["RECIVE_BACK_ON"] = System.DBNull.Value;
                    }
                    oDsInputForReceiveBack.Tables[CEnumerator.Supplementary.DataSetTableName.INPUT_MAIN].Rows.Add(dRow);
                    oDsInputForReceiveBack.AcceptChanges();
                    if (oTransmittal.ValidateUpdateCustomerWorkspace(oDsInputForReceiveBack) == CEnumerator.ReturnCode.Failure)
                    {
                        bValidationStatus = false;
                    }
                }
                /***Billing Action***/
                if (bValidationStatus && bIsActiveUser)
                {
                    // Success needs both a clean status flag and an editing user; failure messages
                    // were already added along the way.
                    eReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an expected table or column being absent, becomes an
                // ErrorMessage carrying the exception text. eReturn keeps Failure, because Success
                // is only set at the end.
                lsMsgParam = new List<string>();
                lsMsgParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.MessageID.ErrorMessage, lsMsgParam),
                    string.Empty, -1, -1, null, (int)CEnumerator.MessageType.Failure);
            }
            finally
            {
                // Runs on every exit, early returns and exceptions included, ending the diagnosis
                // and dropping the helper references.
                diagNew.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagNew = null;
                oDBManager = null;
                oCustomProperties = null;
                oDSCustomProperty = null;
                oDsSQL = null;
                oDS = null;
                oDSTCRCount = null;
                tblRevisionCount = null;
                dr = null;
                oDSTaskCustomProperty = null;
                oWorkflow = null;
                lsParam = null;
                lsMsgParam = null;
                oDSComments = null;
                oSecurity = null;
                oTools = null;
                oDSWFActions = null;
                oDSChildTasks = null;
                arrSQL = null;
                sQuery = null;
                oTransmittal = null;
                oDsInputForReceiveBack = null;
                dRow = null;
            }
            // Reached after the try or the catch completes; early returns inside the try skip it
            // but still run finally.
            return eReturn;
        }
        #endregion
        #endregion
    }
}
