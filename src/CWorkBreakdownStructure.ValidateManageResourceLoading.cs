/*
 * Validates a request to add, update or remove a resource booking on a work breakdown structure
 * task. It reports the first problem found as a message on moBaton and returns Successful only
 * when every check passes. Only the first row of INPUT_MAIN and of the add, update and remove
 * tables is read. The task is resolved from TASK_ID or from a booking ID, then its order's booking
 * mode, level and date window are read, and unsuitable task types and callers without read-write
 * access are refused. The add and update rule sets then run in turn against the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace PelvaNix 
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Each failing check adds at most one message of its own to moBaton.Messages and returns
        /// straight away, so later checks never run. Helpers called here may add their own
        /// messages. A remove-only request gets only the task, order, type and security checks.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageResourceLoading(DataSet oDsInput)
        {
            // The diagnostics and security helpers are built before the try block and share
            // moBaton by reference. The database manager is built inside the try block, so a
            // failure while creating it is caught and reported like any other exception.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);

            // Starts as UnSuccessful and is set to Successful only at the very end. Every early
            // return and the catch path therefore report failure without touching this variable.
            Wrench_Shared.CEnumerator.ReturnCode oReturns = Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful;
            List<string> arrParam = null;
            List<string> arrAccParam = null;
            DataSet dsParm = null;
            DataSet dsTemp = null;

            // -1 marks an ID or mode not yet read. int.TryParse writes 0, not -1, when the text
            // does not parse, so after a failed parse these hold 0. The checks below test for > 0
            // and so treat 0 and -1 alike.
            int iTaskID = -1;
            int iOrderID = -1;
            int iBookingID = -1;
            int iTimeBookingMode = -1;
            int iTimeBookingLevel = -1;
            int iActivityID = -1;
            int iConfiguredType = -1;

            decimal decDuration = 0;
            decimal decBudgetedDuration = 0;
            decimal decActualDuration = 0;

            // DateTime.MinValue stands for 'no date' throughout. dtProjectStartDate has no
            // initializer: the TryParse in the order branch assigns it, and the only other branch
            // returns, which satisfies definite assignment. A failed DateTime.TryParse also yields
            // MinValue, so an unparseable date behaves like a missing one.
            DateTime dtProjectStartDate;
            DateTime dtProjectFinishDate = DateTime.MinValue;
            DateTime dtPlanStartDate = DateTime.MinValue;
            DateTime dtPlanFinishDate = DateTime.MinValue;
            DateTime dtOldPlanStartDate = DateTime.MinValue;
            DateTime dtOldPlanFinishDate = DateTime.MinValue;
            DateTime dtForecastStartDate = DateTime.MinValue;
            DateTime dtForecastFinishDate = DateTime.MinValue;
            DateTime dtDistributionDate = DateTime.MinValue;

            string strResourceID = string.Empty;
            string sDisciplineCode = string.Empty;

            // These three come only from the update row's value fields. They keep -1 when the
            // column is DBNull and become 0 when the text does not parse.
            int iDistributionInterval = -1;
            int iWeek = -1;
            int iMonthEnd = -1;

            // Used only by the update path. Each flag records that the caller sent a blank string
            // for that date, asking to clear it, as distinct from DBNull, which leaves the stored
            // date in place.
            bool blnClearPlanStartDate = false;
            bool blnClearPlanFinishDate = false;
            bool blnClearForecastStartDate = false;
            bool blnClearForecastFinishDate = false;

            try 
            { 
                // Pairs with the exit diagnosis in the finally block, which also runs on every
                // early return below.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntryPoint);

                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                // The structural guard needs at least four tables and a row in INPUT_MAIN. The
                // exception thrown here is caught by this method's own catch block, so the caller
                // sees message 1 with this message's text as its parameter. The add, update and
                // remove tables are later read by name. If one is absent, the indexer returns null
                // and the resulting exception is reported the same way.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 2));
                }
                else if (ValidateDataManageResourceLoading(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful)
                {
                    return oReturns;
                }
                else
                {
                    // A missing or non-numeric TASK_ID leaves iTaskID at 0, which sends control
                    // into the fallback below.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                    // Fallback when no task ID was supplied. An add has no other way to name its
                    // task, so it is rejected. An update or remove supplies a booking ID from
                    // which the task is found. Update is tried before remove, so when both tables
                    // have rows the update booking wins.
                    if (iTaskID <= 0)
                    {
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 2));
                            return oReturns;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                            int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iBookingID);
                        else if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
                            int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iBookingID);

                        // Without a positive booking ID from the update or remove table the task
                        // cannot be resolved, and the else branch rejects the request with message
                        // 2 of the WSA_WI_CM module.
                        if (iBookingID > 0)
                        {
                            dsTemp = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(iBookingID.ToString());
                            // Query 271 of the WBS module gets the booking ID, and its first row
                            // supplies TASK_ID. When it returns no row, iTaskID keeps its value of
                            // 0 or less and the method carries on with it.
                            dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 271, arrParam), false);
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                                int.TryParse(dsTemp.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                        }
                        else
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 2));
                            return oReturns;
                        }
                    }

                    // Resolves the task's order. The query text from bank entry 267 is passed
                    // through FilterFields with ORDER_ID. The first row's ORDER_ID becomes
                    // iOrderID, which otherwise stays -1 and is used as such in the next query.
                    dsTemp = new DataSet();
                    arrParam = new List<string>();
                    arrParam.Add(iTaskID.ToString());
                    dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 267, arrParam), "ORDER_ID"), false);
                    if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                        int.TryParse(dsTemp.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                    // Reads the order's booking mode, booking level and start and end dates. A
                    // blank END_DATE leaves dtProjectFinishDate at MinValue. Every later
                    // comparison against the project finish first checks for MinValue, so an order
                    // without an end date puts no upper bound on booking dates. An unparseable
                    // START_DATE gives MinValue, which makes every 'before project start' check
                    // pass.
                    dsTemp = new DataSet();
                    arrParam = new List<string>();
                    arrParam.Add(iOrderID.ToString());
                    dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 1, arrParam), "TIME_BOOKING_MODE,START_DATE,END_DATE,TIME_BOOKING_LEVEL"), false);
                    if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsTemp.Tables[0].Rows[0]["TIME_BOOKING_MODE"].ToString(), out iTimeBookingMode);
                        int.TryParse(dsTemp.Tables[0].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out iTimeBookingLevel);
                        DateTime.TryParse(dsTemp.Tables[0].Rows[0]["START_DATE"].ToString(), out dtProjectStartDate);

                        if (dsTemp.Tables[0].Rows[0]["END_DATE"].ToString().Trim().Length > 0)
                            DateTime.TryParse(dsTemp.Tables[0].Rows[0]["END_DATE"].ToString(), out dtProjectFinishDate);
                    }
                    else
                    {
                        // Without an order row there is no mode or date window to check against,
                        // so validation stops here.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 154));
                        return oReturns;
                    }

                    // Bookings are refused outright when the order's time booking level is
                    // EOProject, before task type or security are looked at.
                    if (iTimeBookingLevel == (int)Wrench_Shared.CEnumerator.Project.TimeBookingLevel.EOProject)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 387));
                        return oReturns;
                    }

                    // Query 368 supplies the task's CONFIGURE_TYPE and TASK_NAME. Summary and
                    // milestone tasks are refused, each with its own message that includes the
                    // task name. If the query returns no row, both checks are skipped and
                    // validation continues.
                    dsTemp = new DataSet();
                    arrParam = new List<string>();
                    arrParam.Add(iTaskID.ToString());
                    dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 368, arrParam), false);
                    if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsTemp.Tables[0].Rows[0]["CONFIGURE_TYPE"].ToString(), out iConfiguredType);
                        if (iConfiguredType == (int)Wrench_Shared.CEnumerator.WorkBreakDownStructure.TaskType.Summary)
                        {
                            arrAccParam = new List<string>();
                            arrAccParam.Add(dsTemp.Tables[0].Rows[0]["TASK_NAME"].ToString());
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 615, arrAccParam));
                            return oReturns;
                        }
                        else if (iConfiguredType == (int)Wrench_Shared.CEnumerator.WorkBreakDownStructure.TaskType.Milestone)
                        {
                            arrAccParam = new List<string>();
                            arrAccParam.Add(dsTemp.Tables[0].Rows[0]["TASK_NAME"].ToString());
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 616, arrAccParam));
                            return oReturns;
                        }
                    }

                    // Requires ReadWrite access to the task for the login in moBaton.msLoginName.
                    // Any lower access returns failure with no message added by this method.
                    if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Task.Security>(Wrench_Shared.CEnumerator.Objects.TASK, iTaskID, Wrench_Shared.CEnumerator.Task.Security.TaskLevelMode, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.ReadWrite)
                        return oReturns;
                    
                    #region Validation Add Scenario

                    // Add rules for the first row of INPUT_ADD_RESOURCE_BOOKING. This block and
                    // the update block are independent ifs, so input with rows in both tables is
                    // checked against both rule sets, add first.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // The meaning of RESOURCE_ID depends on the order's booking mode. In
                        // Manhour mode it must be an integer GROUP_CODE present in
                        // USER_GROUP_MSTR. In Mandays mode it must be a LOGIN_NAME listed in
                        // ORDER_RESOURCES for this order. Any other mode skips both the resource
                        // check and the duration check.
                        if (iTimeBookingMode == (int)Wrench_Shared.CEnumerator.Project.TimeBookingMode.Manhour)
                        {
                            dsParm = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "GROUP_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInt, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEqual);
                            if (oDBMgr.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", dsParm) == 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 135));
                                return oReturns;
                            }

                            // An unparseable BUDGETED_DURATION parses to 0 before it is handed to
                            // ValidateResourceBookingDuration. The last argument is -1 here, where
                            // the update path passes the booking being edited.
                            decimal.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), out decBudgetedDuration);
                            if (ValidateResourceBookingDuration(iOrderID, Wrench_Shared.CEnumerator.Project.TimeBookingMode.Manhour, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), decBudgetedDuration, -1) == Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful)
                                return oReturns;
                        }
                        else if (iTimeBookingMode == (int)Wrench_Shared.CEnumerator.Project.TimeBookingMode.Mandays)
                        {
                            dsParm = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEqual);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsParm, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInt, iOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eEqual);
                            if (oDBMgr.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", dsParm) == 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 136));
                                return oReturns;
                            }

                            decimal.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), out decBudgetedDuration);
                            if (ValidateResourceBookingDuration(iOrderID, Wrench_Shared.CEnumerator.Project.TimeBookingMode.Mandays, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), decBudgetedDuration, -1) == Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful)
                                return oReturns;
                        }

                        // The plan start is checked against the project start only when it is
                        // non-blank. Example: with the project starting on day 10, a plan start of
                        // day 9 fails with message 44, while day 10 passes because the comparison
                        // is strict.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), out dtPlanStartDate);
                            if (dtPlanStartDate < dtProjectStartDate)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 44));
                                return oReturns;
                            }
                        }

                        // This order test runs only when a finish is supplied. If only the finish
                        // is given, the start is still MinValue, so the order test passes and the
                        // pair check below rejects the half-filled range instead. A finish that
                        // does not parse becomes MinValue and so fails the order test against any
                        // supplied start.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dtPlanFinishDate);
                            if (dtPlanStartDate > dtPlanFinishDate)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 42));
                                return oReturns;
                            }
                            else if (dtProjectFinishDate != DateTime.MinValue && dtPlanFinishDate > dtProjectFinishDate)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 46));
                                return oReturns;
                            }
                        }

                        // Plan dates must come as a pair. Exactly one of the two being set
                        // triggers message 675, while both missing is allowed.
                        if ((dtPlanStartDate == DateTime.MinValue && dtPlanFinishDate != DateTime.MinValue) || (dtPlanStartDate != DateTime.MinValue && dtPlanFinishDate == DateTime.MinValue))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 675));
                            return oReturns;
                        }

                        // Forecast dates are parsed without checks first. The else-if chain below
                        // stops at the first failing rule: pairing, then start against project
                        // start, then start against finish, then finish against project finish.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtForecastStartDate);
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtForecastFinishDate);

                        if ((dtForecastStartDate == DateTime.MinValue && dtForecastFinishDate != DateTime.MinValue) || (dtForecastStartDate != DateTime.MinValue && dtForecastFinishDate == DateTime.MinValue))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 675));
                            return oReturns;
                        }
                        else if (dtForecastStartDate != DateTime.MinValue && dtForecastStartDate < dtProjectStartDate)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 43));
                            return oReturns;
                        }
                        else if (dtForecastStartDate != DateTime.MinValue && dtForecastFinishDate != DateTime.MinValue && dtForecastStartDate > dtForecastFinishDate)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 38));
                            return oReturns;
                        }
                        else if (dtForecastFinishDate != DateTime.MinValue && dtProjectFinishDate != DateTime.MinValue && dtForecastFinishDate > dtProjectFinishDate)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 45));
                            return oReturns;
                        }

                        // These values feed both the existence lookups and the lookup at the end
                        // of the add block. A missing or non-numeric ACTIVITY_ID gives 0 and skips
                        // the activity lookup. An empty DISCIPLINE_CODE skips the discipline
                        // lookup.
                        int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), out iActivityID);
                        sDisciplineCode = oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString();
                        decimal.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), out decBudgetedDuration);

                        // Activity query 88 must return at least one row for the given ID,
                        // otherwise message 161 of the WSA_WI_CM module is added.
                        if (iActivityID > 0)
                        {
                            dsParm = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(iActivityID.ToString());
                            dsParm = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_ACTIVITY, 88, arrParam), false);
                            if (dsParm == null || dsParm.Tables.Count<= 0 || dsParm.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 161));
                                return oReturns;
                            }
                        }

                        // The discipline code is passed to activity query 89, which must return a
                        // row; otherwise message 162 is added.
                        if (sDisciplineCode.Length > 0)
                        {
                            dsParm = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(sDisciplineCode);
                            dsParm = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_ACTIVITY, 89, arrParam), false);
                            if (dsParm == null || dsParm.Tables.Count <= 0 || dsParm.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 162));
                                return oReturns;
                            }
                        }

                        // The distribution date is checked only when it is non-blank and both plan
                        // dates exist, and it must fall inside the plan range with both ends
                        // included. Example: plan days 1 to 10 accept a distribution date of day
                        // 10 but reject day 11 with message 151.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0 && dtPlanStartDate != DateTime.MinValue && dtPlanFinishDate != DateTime.MinValue)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), out dtDistributionDate);
                            if (dtDistributionDate < dtPlanStartDate || dtDistributionDate > dtPlanFinishDate)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 151));
                                return oReturns;
                            }
                        }

                        // With a full plan range, query 268 gets task, resource, activity,
                        // discipline, both dates and "0". Without one, query 407 gets the same
                        // keys without dates. Any row returned rejects the add, with 676 for the
                        // dated query and 677 for the undated one. Dates are formatted with the
                        // invariant culture so the text does not depend on the thread's culture.
                        if (dtPlanStartDate != DateTime.MinValue && dtPlanFinishDate != DateTime.MinValue)
                        {
                            dsTemp = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(iTaskID.ToString());
                            arrParam.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString());
                            arrParam.Add(iActivityID.ToString());
                            arrParam.Add(sDisciplineCode);
                            arrParam.Add(dtPlanStartDate.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                            arrParam.Add(dtPlanFinishDate.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                            // "0" takes the position where the update path passes its own booking
                            // ID.
                            arrParam.Add("0");
                            dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 268, arrParam), false);
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 676));
                                return oReturns;
                            }
                        }
                        else
                        {
                            dsTemp = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(iTaskID.ToString());
                            arrParam.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString());
                            arrParam.Add(iActivityID.ToString());
                            arrParam.Add(sDisciplineCode);
                            arrParam.Add("0");
                            dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 407, arrParam), false);
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 677));
                                return oReturns;
                            }
                        }
                    }

                    #endregion

                    #region Validation Update Scenario

                    // Update rules for the first row of INPUT_UPDATE_RESOURCE_BOOKING. The stored
                    // booking from query 269 is loaded first and its values become the defaults.
                    // Input fields override them only when they are not DBNull.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iBookingID);
                        dsTemp = new DataSet();
                        arrParam = new List<string>();
                        arrParam.Add(iBookingID.ToString());
                        dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 269, arrParam), false);

                        if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                        {
                            // decDuration and decBudgetedDuration both start as the stored budget.
                            // Only decBudgetedDuration may later be replaced by the input, so
                            // comparing the two shows whether the budget is being changed.
                            decimal.TryParse(dsTemp.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out decActualDuration);
                            decimal.TryParse(dsTemp.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out decBudgetedDuration);
                            decimal.TryParse(dsTemp.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out decDuration);

                            // The four effective dates are reset before the stored values load, so
                            // dates set by the add block do not carry into the update checks. The
                            // stored plan dates are also copied into dtOldPlanStartDate and
                            // dtOldPlanFinishDate, which later guard bookings that already have
                            // actual time.
                            dtPlanStartDate = DateTime.MinValue;
                            dtPlanFinishDate = DateTime.MinValue;
                            dtForecastStartDate = DateTime.MinValue;
                            dtForecastFinishDate = DateTime.MinValue;
                            if (dsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(dsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dtPlanStartDate);
                                DateTime.TryParse(dsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dtOldPlanStartDate);
                            }

                            if (dsTemp.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(dsTemp.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dtPlanFinishDate);
                                DateTime.TryParse(dsTemp.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dtOldPlanFinishDate);
                            }

                            if (dsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                                DateTime.TryParse(dsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out dtForecastStartDate);
                            if (dsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                                DateTime.TryParse(dsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtForecastFinishDate);

                            // Activity, discipline and resource also default to the stored
                            // booking. The resource is never read from the update row, so the
                            // duration checks and the lookups below always use the stored
                            // resource.
                            int.TryParse(dsTemp.Tables[0].Rows[0]["ACTIVITY_ID"].ToString(), out iActivityID);
                            sDisciplineCode = dsTemp.Tables[0].Rows[0]["DISCIPLINE_CODE"].ToString();
                            strResourceID = dsTemp.Tables[0].Rows[0]["RESOURCE_ID"].ToString();
                        }
                        else
                        {
                            // A booking ID with no stored row cannot be updated, so validation
                            // stops.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 2));
                            return oReturns;
                        }

                        #region Date Range Validation

                        // DBNull means "leave unchanged" and keeps the stored date. A blank string
                        // means "clear the date", sets the clear flag and resets the effective
                        // date to MinValue.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
                        {
                            // A non-blank plan start replaces the stored one and must not precede
                            // the project start. It is not compared with the finish here, since
                            // the finish may still change.
                            if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length == 0)
                            {
                                blnClearPlanStartDate = true;
                                dtPlanStartDate = DateTime.MinValue;
                            }
                            else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), out dtPlanStartDate);
                                if (dtPlanStartDate < dtProjectStartDate)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 44));
                                    return oReturns;
                                }
                            }
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                        {
                            // A non-blank plan finish must not pass the project finish when one
                            // exists. Its order against the start is checked only after both dates
                            // are settled.
                            if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length == 0)
                            {
                                blnClearPlanFinishDate = true;
                                dtPlanFinishDate = DateTime.MinValue;
                            }
                            else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dtPlanFinishDate);
                                if (dtProjectFinishDate != DateTime.MinValue && dtPlanFinishDate > dtProjectFinishDate)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 46));
                                    return oReturns;
                                }
                            }
                        }

                        // Both plan dates must be cleared together. Example: a blank
                        // PLAN_START_DATE with a DBNull PLAN_FINISH_DATE sets only the start flag
                        // and fails with 675. Only clear requests are paired, so setting one date
                        // and leaving the other as stored is allowed.
                        if ((blnClearPlanStartDate && !blnClearPlanFinishDate) || (!blnClearPlanStartDate && blnClearPlanFinishDate != false))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 675));
                            return oReturns;
                        }

                        // This compares the effective dates, meaning stored values overridden by
                        // any input. Because both cleared dates are MinValue, clearing both dates
                        // still passes this check.
                        if (dtPlanStartDate > dtPlanFinishDate)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 42));
                            return oReturns;
                        }

                        // Forecast dates follow the same DBNull and blank-string convention as the
                        // plan dates. A supplied forecast start must not precede the project
                        // start.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                        {
                            if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length == 0)
                                blnClearForecastStartDate = true;
                            else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtForecastStartDate);
                                if (dtForecastStartDate < dtProjectStartDate)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 43));
                                    return oReturns;
                                }
                            }
                        }

                        // A supplied forecast finish must not pass the project finish when one
                        // exists.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                        {
                            if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length == 0)
                                blnClearForecastFinishDate = true;
                            else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtForecastFinishDate);
                                if (dtProjectFinishDate != DateTime.MinValue && dtForecastFinishDate > dtProjectFinishDate)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 45));
                                    return oReturns;
                                }
                            }
                        }

                        // As with the plan dates, a forecast clear must name both dates.
                        if ((blnClearForecastStartDate && !blnClearForecastFinishDate) || (!blnClearForecastStartDate && blnClearForecastFinishDate != false))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 675));
                            return oReturns;
                        }

                        // The order check applies only when both effective forecast dates are set.
                        if (dtForecastStartDate != DateTime.MinValue && dtForecastFinishDate != DateTime.MinValue && dtForecastStartDate > dtForecastFinishDate)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 38));
                            return oReturns;
                        }

                        // A supplied ACTIVITY_ID replaces the stored one even when it is 0 or does
                        // not parse, which gives 0. Only a positive ID is looked up via activity
                        // query 88.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"] != DBNull.Value)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), out iActivityID);
                            if (iActivityID > 0)
                            {
                                dsTemp = new DataSet();
                                arrParam = new List<string>();
                                arrParam.Add(iActivityID.ToString());
                                dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_ACTIVITY, 88, arrParam), false);
                                if (dsTemp == null || dsTemp.Tables.Count <= 0 || dsTemp.Tables[0].Rows.Count <= 0)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 161));
                                    return oReturns;
                                }
                            }
                        }

                        // A supplied discipline code replaces the stored one. An empty string is
                        // accepted without lookup and passed as empty to the lookup queries below.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value)
                        {
                            sDisciplineCode = oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString();
                            if (sDisciplineCode.Length > 0)
                            {
                                dsTemp = new DataSet();
                                arrParam = new List<string>();
                                arrParam.Add(sDisciplineCode);
                                dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_ACTIVITY, 89, arrParam), false);
                                if (dsTemp == null || dsTemp.Tables.Count <= 0 || dsTemp.Tables[0].Rows.Count <= 0)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 162));
                                    return oReturns;
                                }
                            }
                        }

                        // The duration rule runs again only when the supplied budget differs from
                        // the stored one, passing the booking ID and the stored resource. Modes
                        // other than Manhour and Mandays skip it.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value)
                        {
                            decimal.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), out decBudgetedDuration);
                            if (decBudgetedDuration != decDuration)
                            {
                                if (iTimeBookingMode == (int)Wrench_Shared.CEnumerator.Project.TimeBookingMode.Manhour)
                                {
                                    if (ValidateResourceBookingDuration(iOrderID, Wrench_Shared.CEnumerator.Project.TimeBookingMode.Manhour, strResourceID, decBudgetedDuration, iBookingID) == Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful)
                                        return oReturns;
                                }
                                else if ((iTimeBookingMode == (int)Wrench_Shared.CEnumerator.Project.TimeBookingMode.Mandays) && (ValidateResourceBookingDuration(iOrderID, Wrench_Shared.CEnumerator.Project.TimeBookingMode.Mandays, strResourceID, decBudgetedDuration, iBookingID) == Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful))
                                    return oReturns;
                            }
                        }

                        // Once a booking has actual time recorded, its plan start, plan finish and
                        // budget are fixed. Because && binds tighter than ||, the condition has
                        // three alternatives: a supplied plan start that differs from the stored
                        // one, a supplied plan finish that differs, or a supplied budget that
                        // differs. Example: stored budget 8, actual 2, input budget 10 fails with
                        // 153, while resending 8 passes. Convert.ToDateTime throws on text it
                        // cannot read, which ends in the catch block.
                        if (decActualDuration > 0)
                        {
                             if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Length > 0 && !Convert.ToDateTime(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString()).Equals(dtOldPlanStartDate) ||
                                (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length > 0 && !Convert.ToDateTime(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString()).Equals(dtOldPlanFinishDate)) ||
                                 ((oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value) && (!decBudgetedDuration.Equals(decDuration))))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 153));
                                return oReturns;
                            }
                        }

                        // With actual time recorded and a stored plan start, blanking either plan
                        // date is also refused with 153. Again, each && pair forms one alternative
                        // of the ||.
                        if (decActualDuration > 0 && dtOldPlanStartDate != DateTime.MinValue)
                        {
                            if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Length ==0 ||
                                (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length == 0)) 
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 153));
                                return oReturns;
                            }
                        }

                        // When the column is DBNull or blank, nothing is parsed here. The monthly
                        // rule below treats a MinValue distribution date as not supplied.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), out dtDistributionDate);
                            // Unlike the add path, this needs only a plan start and then compares
                            // against the effective finish. With a cleared plan, the start is
                            // MinValue, so the window check is skipped.
                            if (dtPlanStartDate != DateTime.MinValue && (dtDistributionDate < dtPlanStartDate || dtDistributionDate > dtPlanFinishDate))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 151));
                                return oReturns;
                            }
                        }

                        // Mirrors the add path's lookup, but passes iBookingID where the add
                        // passes "0" and uses the effective activity, discipline and plan dates.
                        // Query 270 runs with a full plan range and query 407 without one. Any
                        // returned row rejects the update with 676 or 677.
                        if (dtPlanStartDate != DateTime.MinValue && dtPlanFinishDate != DateTime.MinValue)
                        {
                            dsTemp = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(iTaskID.ToString());
                            arrParam.Add(strResourceID);
                            arrParam.Add(iActivityID.ToString());
                            arrParam.Add(sDisciplineCode);
                            arrParam.Add(dtPlanStartDate.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                            arrParam.Add(dtPlanFinishDate.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                            arrParam.Add(iBookingID.ToString());
                            dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 270, arrParam), false);
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 676));
                                return oReturns;
                            }
                        }
                        else
                        {
                            dsTemp = new DataSet();
                            arrParam = new List<string>();
                            arrParam.Add(iTaskID.ToString());
                            arrParam.Add(strResourceID);
                            arrParam.Add(iActivityID.ToString());
                            arrParam.Add(sDisciplineCode);
                            arrParam.Add(iBookingID.ToString());
                            dsTemp = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 407, arrParam), false);
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 677));
                                return oReturns;
                            }
                        }
                        #endregion

                        #region Value Validation

                        // Value fields stay at -1 when DBNull, and text that does not parse gives
                        // 0.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
                            int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), out iMonthEnd);

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
                            int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), out iWeek);


                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
                            int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), out iDistributionInterval);

                        // Weekly distribution needs WEEK between 0 and 6 inclusive, so a missing
                        // WEEK of -1, or a WEEK of 7, fails with 177. Monthly distribution passes
                        // if WEEK is in that range, or MONTH_END is 1, or a distribution date was
                        // supplied; otherwise it fails with 178. Example: monthly, with WEEK and
                        // MONTH_END DBNull and no distribution date, gives -1, -1 and MinValue and
                        // fails. Other intervals, and the add path, get no check here.
                        if (iDistributionInterval == (int)Wrench_Shared.CEnumerator.WorkBreakDownStructure.Distribution.Weekly)
                        {
                            if (iWeek < 0 || iWeek > 6)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 177));
                                return oReturns;
                            }
                        }
                        else if (iDistributionInterval == (int)Wrench_Shared.CEnumerator.WorkBreakDownStructure.Distribution.Monthly)
                        {
                            if (iWeek < 0 || iWeek > 6)
                            {
                                if (iMonthEnd != 1)
                                {
                                    if (dtDistributionDate == DateTime.MinValue)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_CM, 178));
                                        return oReturns;
                                    }
                                }
                            }
                        }
                        #endregion

                    }

                    #endregion

                    // Reached only after every applicable rule passed. A request with only remove
                    // rows gets here once the task, type and security checks pass.
                    oReturns = Wrench_Shared.CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown for malformed input, becomes message 1
                // with the exception text as its parameter, and the result stays UnSuccessful.
                arrAccParam = new List<string>();
                arrAccParam.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WSA_WI_WBS, 1, arrAccParam));
            }
            finally
            {
                // Runs on every exit, including each early return inside the try block, so the
                // exit diagnosis always pairs with the entry one. The references are then dropped,
                // and none of these objects is disposed here.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExitPoint);
                oDiag = null;
                oSecurity = null;

                dsTemp = null;
                dsParm = null;
                arrParam = null;
                oDBMgr = null;
                arrAccParam = null;
            }
            return oReturns;
        }
    }
}
