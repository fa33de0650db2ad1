/*
 * Reads booking split-up data for a resource or role booking, moves successor rule forecasts when
 * a rule's finish date changes, sets a task's auto-schedule flag, gathers task details for a list
 * of ids, and decides whether a task's child summary weightage is ignored. Most methods validate
 * their ids, fetch SQL text from CSQLManager by a BlRdTask key with positional string parameters,
 * and run it through a CDBManager built on the shared moBaton. Every method wraps its work in
 * CDiagnostics entry and exit calls. All but CheckIgnoreChildSummaryWeightage catch exceptions,
 * add the exception text to moBaton's messages as a process error and return a ReturnCode.
 * ReforecastTaskRule reads per-order switches from ORDER_MASTER and makes its changes only by
 * filling a GetSchemaUpdateTask dataset and passing it to UpdateTask.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Application;
using static Wrench_Shared.CEnumerator.BizLogic;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Order;
using static Wrench_Shared.CEnumerator.Task;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <param name="iBookingId"></param>
        /// <param name="oDsResourceActualDurationDetails">returns the booking header table and its split-up detail table</param>
        public CEnumerator.ReturnCode GetResourceActualDurationSplitUpDetails(int iBookingId, ref DataSet oDsResourceActualDurationDetails)
        {
            // Reads the booking header by id, then queries its split-up detail rows using the
            // first header row's order, activity, discipline, resource and task, adding a date
            // window when the header carries start dates. The header is returned as
            // WBS_TASK_RESOURCE_BOOKING_HDR and any detail rows as WBS_TASK_RESOURCE_BOOKING_DTL.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;

            CEnumerator.ReturnCode lReturnCode = ReturnCode.Failure;
            List<string> atrParms = null;
            List<string> atrParmValues = null;
            string srSql = string.Empty;
            string srError = string.Empty;
            DataSet oDsResourceActualDurationDetailsTemp = null;
            DataSet oDsResourceSplitUpInfo = null;
            DataTable oDtTemp = null;
            DateTime loPlanFinishDate = new DateTime();
            DateTime loPlanStartDate = new DateTime();
            DateTime loForecastFinishDate = new DateTime();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids below 1 return Failure with a process error before any database access.
                if (iBookingId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2,
                            null),
                        "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

                    return lReturnCode;
                }

                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
                atrParmValues = new List<string>();
                atrParmValues.Add(iBookingId.ToString());

                srSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogic.BlRdTask.GET_RESOURCE_SPLIT_UP_HDR,
                    atrParmValues);
                oDsResourceActualDurationDetailsTemp = new DataSet();
                oDsResourceActualDurationDetailsTemp = oDBMgr.GetData(srSql);
                if (oDsResourceActualDurationDetailsTemp != null && oDsResourceActualDurationDetailsTemp.Tables.Count > 0 && oDsResourceActualDurationDetailsTemp.Tables[0].Rows.Count > 0)
                {
                    // The ref dataset is replaced only when a header row exists. With no header
                    // row the caller's dataset is left as passed in and Success is still returned,
                    // so callers must inspect the tables rather than the return code.
                    oDsResourceActualDurationDetails = new DataSet();

                    oDtTemp = new DataTable();
                    // Copy detaches the table from the temporary dataset, because a DataTable can
                    // belong to only one DataSet and Tables.Add would otherwise throw.
                    oDtTemp = oDsResourceActualDurationDetailsTemp.Tables[0].Copy();
                    oDtTemp.TableName = "WBS_TASK_RESOURCE_BOOKING_HDR";
                    oDsResourceActualDurationDetails.Tables.Add(oDtTemp);

                    atrParmValues = new List<string>();
                    // Only row 0 of the header is used. The SQL parameters are positional, so the
                    // order here (order, activity, discipline, resource, then dates, then task)
                    // must match the query text.
                    atrParmValues.Add(oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    atrParmValues.Add(oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["ACTIVITY_ID"].ToString());
                    atrParmValues.Add(oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["DISCIPLINE_CODE"].ToString());
                    atrParmValues.Add(oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["RESOURCE"].ToString());

                    // DBNull.ToString() yields an empty string, so the Length checks also cover
                    // nulls. If either start date is present, the dated query is run with seven
                    // values; otherwise the dummy query is run with five.
                    if ((oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"] != System.DBNull.Value && oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        || (oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"] != System.DBNull.Value && oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0))
                    {
                        // The forecast start takes precedence over the plan start. The yyyy/MM/dd
                        // pattern with en-US keeps "/" as the separator, so the text does not
                        // depend on the server's culture.
                        if (oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse((oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString()), out loPlanStartDate);
                            atrParmValues.Add(loPlanStartDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        else if (oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse((oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString()), out loPlanStartDate);
                            atrParmValues.Add(loPlanStartDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }

                        // The finish date uses the forecast finish and otherwise the plan finish.
                        // If the plan finish is also empty, TryParse fails and DateTime.MinValue
                        // is formatted into the parameter.
                        if ((oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()).Length > 0)
                        {
                            DateTime.TryParse((oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()), out loForecastFinishDate);
                            atrParmValues.Add((loForecastFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"))));
                        }
                        else
                        {
                            DateTime.TryParse((oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString()), out loPlanFinishDate);
                            atrParmValues.Add((loPlanFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"))));
                        }
                        // TASK_ID goes last, making seven values for GET_RESOURCE_SPLIT_UP_DTLS.
                        atrParmValues.Add(oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["TASK_ID"].ToString());

                        srSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_RESOURCE_SPLIT_UP_DTLS,
                                    atrParmValues);
                    }
                    else
                    {
                        // Without any start date, the values are order, activity, discipline,
                        // resource and task.
                        atrParmValues.Add(oDsResourceActualDurationDetailsTemp.Tables[0].Rows[0]["TASK_ID"].ToString());

                        srSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_RESOURCE_SPLIT_UP_DTLS_DUMMY,
                            atrParmValues);
                    }

                    oDsResourceSplitUpInfo = new DataSet();
                    oDsResourceSplitUpInfo = oDBMgr.GetData(srSql);
                    // The detail table is added only when it has rows, so the result can hold the
                    // header table alone.
                    if (oDsResourceSplitUpInfo != null && oDsResourceSplitUpInfo.Tables.Count > 0 && oDsResourceSplitUpInfo.Tables[0].Rows.Count > 0)
                    {
                        oDtTemp = new DataTable();
                        oDtTemp = oDsResourceSplitUpInfo.Tables[0].Copy();
                        oDtTemp.TableName = "WBS_TASK_RESOURCE_BOOKING_DTL";
                        oDsResourceActualDurationDetails.Tables.Add(oDtTemp);
                    }
                }
                lReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                atrParms = new List<string>();
                atrParms.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1,
                        atrParms), "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                atrParms = null;

                atrParmValues = null;
                oDBMgr = null;
            }

            return lReturnCode;
        }

        /// <param name="iBookingId"></param>
        /// <param name="oDsRoleActualDurationDetails">returns the booking header table and its split-up detail table</param>
        public CEnumerator.ReturnCode GetRoleActualDurationSplitUpDetails(int iBookingId, ref DataSet oDsRoleActualDurationDetails)
        {
            // Mirrors the resource version with the GET_ROLE_* queries and the
            // WBS_TASK_GROUP_BOOKING_* table names. Both versions share the same parameter order,
            // the same start and finish date precedence, and the same Success result when no
            // header row is found.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;

            CEnumerator.ReturnCode lReturnCode = ReturnCode.Failure;
            List<string> atrParms = null;
            List<string> atrParmValues = null;
            string srSql = string.Empty;
            string srError = string.Empty;
            DataSet oDsRoleActualDurationDetailsTemp = null;
            DataSet oDsRoleSplitUpInfo = null;
            DataTable oDtTemp = null;
            DateTime loPlanFinishDate = new DateTime();
            DateTime loPlanStartDate = new DateTime();
            DateTime loForecastFinishDate = new DateTime();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (iBookingId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2,
                            null),
                        "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

                    return lReturnCode;
                }

                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
                atrParmValues = new List<string>();
                atrParmValues.Add(iBookingId.ToString());

                srSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogic.BlRdTask.GET_ROLE_SPLIT_UP_HDR,
                    atrParmValues);
                oDsRoleActualDurationDetailsTemp = new DataSet();
                oDsRoleActualDurationDetailsTemp = oDBMgr.GetData(srSql);
                if (oDsRoleActualDurationDetailsTemp != null && oDsRoleActualDurationDetailsTemp.Tables.Count > 0 && oDsRoleActualDurationDetailsTemp.Tables[0].Rows.Count > 0)
                {
                    oDsRoleActualDurationDetails = new DataSet();

                    oDtTemp = new DataTable();
                    oDtTemp = oDsRoleActualDurationDetailsTemp.Tables[0].Copy();
                    oDtTemp.TableName = "WBS_TASK_GROUP_BOOKING_HDR";
                    oDsRoleActualDurationDetails.Tables.Add(oDtTemp);

                    atrParmValues = new List<string>();
                    atrParmValues.Add(oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    atrParmValues.Add(oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["ACTIVITY_ID"].ToString());
                    atrParmValues.Add(oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["DISCIPLINE_CODE"].ToString());
                    atrParmValues.Add(oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["RESOURCE"].ToString());

                    if ((oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"] != System.DBNull.Value && oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        || (oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"] != System.DBNull.Value && oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0))
                    {
                        // Forecast start wins over plan start here too, and exactly one start
                        // value is appended because the enclosing condition guarantees that one of
                        // the two is non-empty.
                        if (oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse((oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString()), out loPlanStartDate);
                            atrParmValues.Add(loPlanStartDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        else if (oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse((oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_START_DATE"].ToString()), out loPlanStartDate);
                            atrParmValues.Add(loPlanStartDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }

                        if ((oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()).Length > 0)
                        {
                            DateTime.TryParse((oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()), out loForecastFinishDate);
                            atrParmValues.Add((loForecastFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"))));
                        }
                        else
                        {
                            DateTime.TryParse((oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString()), out loPlanFinishDate);
                            atrParmValues.Add((loPlanFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"))));
                        }

                        atrParmValues.Add(oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["TASK_ID"].ToString());

                        srSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_ROLE_SPLIT_UP_DTLS,
                                    atrParmValues);
                    }
                    else
                    {
                        // The dummy role query also receives five values, ending with the task id.
                        atrParmValues.Add(oDsRoleActualDurationDetailsTemp.Tables[0].Rows[0]["TASK_ID"].ToString());

                        srSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_ROLE_SPLIT_UP_DTLS_DUMMY,
                            atrParmValues);
                    }

                    oDsRoleSplitUpInfo = new DataSet();
                    oDsRoleSplitUpInfo = oDBMgr.GetData(srSql);
                    if (oDsRoleSplitUpInfo != null && oDsRoleSplitUpInfo.Tables.Count > 0 && oDsRoleSplitUpInfo.Tables[0].Rows.Count > 0)
                    {
                        oDtTemp = new DataTable();
                        oDtTemp = oDsRoleSplitUpInfo.Tables[0].Copy();
                        oDtTemp.TableName = "WBS_TASK_GROUP_BOOKING_DTL";
                        oDsRoleActualDurationDetails.Tables.Add(oDtTemp);
                    }
                }
                lReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                atrParms = new List<string>();
                atrParms.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1,
                        atrParms), "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                atrParms = null;

                atrParmValues = null;
                oDBMgr = null;
            }

            return lReturnCode;
        }

        /// <summary>
        /// Reforecasts the successor rules of a task from the actual finish date of the given rule
        /// </summary>
        /// <param name="iTaskId"></param>
        /// <param name="iRuleId"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ReforecastTaskRule(int iTaskId, int iRuleId, String sOldActFinishDate = "")
        {
            // Runs two stages, each gated by an ORDER_MASTER switch for the task's order. Stage
            // one, AUTO_REFORECAST_RULE_FORECAST_DATE, moves the forecast finish of successor
            // rules by a working-day count taken from this rule's dates. Stage two,
            // UPDATE_RULE_ACTUAL_DATE_AS_FORECAST, copies this rule's actual finish into its
            // forecast finish. Any early return in stage one skips stage two.
            CEnumerator.ReturnCode lReturnCode = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> atrParms = null;

            CDBManager oDBMgr = null;
            List<string> atrParmValues = null;
            string sql = string.Empty;
            DataSet oDs = null;
            int lnOrderId = -1;
            int lnProgressValueType = -1;
            DataSet oDsTemp = null;
            DateTime loForecastFinishDate = DateTime.MinValue;
            DateTime loActFinishDate = DateTime.MinValue;
            DateTime loReforecastFinishDate = DateTime.MinValue;
            int lnCalendarId = -1;

            CUtility oUtility = new CUtility(ref moBaton);
            int lnWorkingDay = -1;
            DataSet oDsSchema = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);
                // Zero or negative task or rule ids fail with a process error.
                if (iTaskId <= 0 || iRuleId <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2,
                            null),
                         "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

                    return ReturnCode.Failure;
                }

                atrParmValues = new List<string>();
                atrParmValues.Add(iTaskId.ToString());

                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_PROGRESS_TYPE_FOR_TASK, atrParmValues), "ORDER_ID, PROGRESS_VALUE_TYPE");
                oDsTemp = new DataSet();
                oDsTemp = oDBMgr.GetData(sql);
                // If no row comes back, both values stay -1.
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                {
                    int.TryParse((oDsTemp.Tables[0].Rows[0]["ORDER_ID"]).ToString(), out lnOrderId);
                    int.TryParse((oDsTemp.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"]).ToString(), out lnProgressValueType);
                }

                // Only tasks whose progress is measured in units are reforecast. Any other type,
                // including a missing row, returns Warnings before either stage runs.
                if (lnProgressValueType != (int)TaskProgressType.Units)
                {
                    return ReturnCode.Warnings;
                }
                CSQLManager.MakeParm(ref oDs, "ORDER_ID",
                        CEnumerator.DBManager.DataTypes.Numbers, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                int _isAutoReforecastEnable = -1;
                oDBMgr.GetFieldValue("ORDER_MASTER",
                    "AUTO_REFORECAST_RULE_FORECAST_DATE", ref _isAutoReforecastEnable, oDs);

                // Only the value 1 enables stage one; any other value goes straight to stage two.
                if (_isAutoReforecastEnable == 1)
                {
                    atrParmValues = new List<string>();
                    atrParmValues.Add(iTaskId.ToString());
                    atrParmValues.Add(iRuleId.ToString());
                    sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_PREDECESSOR_RULE_DETAIL, atrParmValues), "FORECAST_FINISH_DATE, ACT_FINISH_DATE");
                    oDsTemp = new DataSet();
                    oDsTemp = oDBMgr.GetData(sql);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        // A blank forecast finish on the rule gives no baseline, so the method
                        // returns Warnings and stage two is skipped.
                        if (oDsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            return ReturnCode.Warnings;
                        }
                        DateTime.TryParse((oDsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()), out loForecastFinishDate);
                        DateTime.TryParse((oDsTemp.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString()), out loActFinishDate);

                        // Without sOldActFinishDate, the baseline is the rule's forecast finish,
                        // and a forecast equal by date to the actual finish means there is nothing
                        // to shift. With it, the old actual becomes the baseline, and an unchanged
                        // actual returns Warnings.
                        if (sOldActFinishDate.Length == 0 && loForecastFinishDate.Date == loActFinishDate.Date)
                        {
                            return ReturnCode.Warnings;
                        }
                        if (sOldActFinishDate.Length > 0)
                        {
                            // DateTime.Parse throws on unparseable text. The catch below then
                            // turns that into Failure with the exception message.
                            if (DateTime.Parse(sOldActFinishDate).Date == loActFinishDate.Date)
                            {
                                return ReturnCode.Warnings;
                            }
                            else
                            {
                                loForecastFinishDate = DateTime.Parse(sOldActFinishDate);
                            }
                        }
                    }

                    //Modify the forecast based on the calendar. 
                    oUtility.GetCalendar(moBaton.msLoginName, lnOrderId, ref lnCalendarId);
                    // GetCalendarDetails fills lnWorkingDay from the calendar for the baseline and
                    // the actual finish. If the predecessor query returned no row, both dates are
                    // still DateTime.MinValue here.
                    oUtility.GetCalendarDetails(lnCalendarId, loForecastFinishDate, loActFinishDate, CEnumerator.Utilities.DurationType.WorkingDays,
                                ref lnWorkingDay);
                    // A zero count leaves the successors unchanged and returns Warnings, which
                    // also skips stage two.
                    if (lnWorkingDay == 0)
                    {
                        return ReturnCode.Warnings;
                    }

                    atrParmValues = new List<string>();
                    atrParmValues.Add(iTaskId.ToString());
                    atrParmValues.Add(iRuleId.ToString());
                    sql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_SUCCESSOR_RULE_TO_REFORECAST, atrParmValues);
                    oDsTemp = new DataSet();
                    oDsTemp = oDBMgr.GetData(sql);
                    // Successors are moved only when all of them lack an actual finish: a single
                    // finished successor blocks the whole batch. With no successor rows, nothing
                    // is updated and control falls through to stage two.
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Select("ACT_FINISH_DATE is not null").Length == 0)
                    {
                        //structure the input dataset
                        oDsSchema = GetSchemaUpdateTask();

                        // SKIP_EDIT_SECURITY is added only if the schema lacks it, since adding an
                        // existing column name would throw.
                        if (!oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oDsSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        DataRow oDrInput = oDsSchema.Tables["INPUT_MAIN"].NewRow();
                        // The same PROCESS_ID value 1 is set on the INPUT_MAIN row and on every
                        // INPUT_RULE_UPDATE row.
                        oDrInput["PROCESS_ID"] = 1;
                        oDrInput["TASK_ID"] = iTaskId;
                        oDrInput["SKIP_EDIT_SECURITY"] = 1;
                        oDsSchema.Tables["INPUT_MAIN"].Rows.Add(oDrInput);

                        for (int ln = 0; ln < oDsTemp.Tables[0].Rows.Count; ln++)
                        {
                            // The reset on each pass means a rule for which no date is produced
                            // stays at MinValue and is skipped, instead of reusing the previous
                            // rule's date.
                            loReforecastFinishDate = DateTime.MinValue;
                            DateTime.TryParse((oDsTemp.Tables[0].Rows[ln]["FORECAST_FINISH_DATE"].ToString()), out loForecastFinishDate);
                            // This overload takes the working-day count and the successor's
                            // current forecast finish, and returns the new date through
                            // loReforecastFinishDate. If the forecast cannot be parsed, it starts
                            // from MinValue.
                            oUtility.GetCalendarDetails(lnCalendarId, loForecastFinishDate, lnWorkingDay, CEnumerator.Utilities.DurationType.WorkingDays,
                                        ref loReforecastFinishDate);

                            if (loReforecastFinishDate != DateTime.MinValue)
                            {
                                oDrInput = oDsSchema.Tables["INPUT_RULE_UPDATE"].NewRow();
                                oDrInput["PROCESS_ID"] = 1;
                                oDrInput["RULE_ID"] = oDsTemp.Tables[0].Rows[ln]["RULE_ID"];
                                oDrInput["FORECAST_FINISH_DATE"] = loReforecastFinishDate;
                                oDsSchema.Tables["INPUT_RULE_UPDATE"].Rows.Add(oDrInput);
                            }
                        }

                        // If UpdateTask does not succeed, lReturnCode is still Failure, so Failure
                        // is returned and stage two never runs.
                        if (UpdateTask(ref oDsSchema) != CEnumerator.ReturnCode.Success)
                        {
                            return lReturnCode;
                        }
                    }
                }

                //19042022_UPDATE_DATE in Task Configuration Option
                oDs = new DataSet();
                // Stage two builds the ORDER_ID filter on a fresh dataset. It is reached only when
                // stage one finished without returning, or was switched off.
                CSQLManager.MakeParm(ref oDs, "ORDER_ID",
                        CEnumerator.DBManager.DataTypes.Numbers, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                int _isUpdateRuleActualDateAsForecast = -1;
                oDBMgr.GetFieldValue("ORDER_MASTER",
                    "UPDATE_RULE_ACTUAL_DATE_AS_FORECAST", ref _isUpdateRuleActualDateAsForecast, oDs);

                if (_isUpdateRuleActualDateAsForecast == 1)
                {
                    atrParmValues = new List<string>();
                    atrParmValues.Add(iTaskId.ToString());
                    atrParmValues.Add(iRuleId.ToString());
                    // The rule is read again, so the dates reflect any UpdateTask call made in
                    // stage one.
                    sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)BlRdTask.GET_PREDECESSOR_RULE_DETAIL, atrParmValues), "FORECAST_FINISH_DATE, ACT_FINISH_DATE");
                    oDsTemp = new DataSet();
                    oDsTemp = oDBMgr.GetData(sql);
                    // Stage two acts only when the rule has a non-blank actual finish. Otherwise
                    // it does nothing and the method returns Success.
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString().Trim().Length > 0)
                    {
                        DateTime.TryParse((oDsTemp.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()), out loForecastFinishDate);
                        DateTime.TryParse((oDsTemp.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString()), out loActFinishDate);

                        // A forecast that already equals the actual finish by date means there is
                        // nothing to write, so Warnings is returned.
                        if (loForecastFinishDate.Date == loActFinishDate.Date)
                        {
                            return ReturnCode.Warnings;
                        }

                        //structure the input dataset
                        oDsSchema = GetSchemaUpdateTask();

                        if (!oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oDsSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        DataRow oDrInput = oDsSchema.Tables["INPUT_MAIN"].NewRow();
                        oDrInput["PROCESS_ID"] = 1;
                        oDrInput["TASK_ID"] = iTaskId;
                        oDrInput["SKIP_EDIT_SECURITY"] = 1;
                        oDsSchema.Tables["INPUT_MAIN"].Rows.Add(oDrInput);

                        // A single rule row for iRuleId is written, with both the forecast and the
                        // actual finish set to the actual finish date.
                        oDrInput = oDsSchema.Tables["INPUT_RULE_UPDATE"].NewRow();
                        oDrInput["PROCESS_ID"] = 1;
                        oDrInput["RULE_ID"] = iRuleId;
                        oDrInput["FORECAST_FINISH_DATE"] = loActFinishDate;
                        oDrInput["ACT_FINISH_DATE"] = loActFinishDate;
                        oDsSchema.Tables["INPUT_RULE_UPDATE"].Rows.Add(oDrInput);


                        if (UpdateTask(ref oDsSchema) != CEnumerator.ReturnCode.Success)
                        {
                            return lReturnCode;
                        }
                    }
                }

                // Success is also reached when neither switch is 1 for the order.
                lReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                atrParms = new List<string>();
                atrParms.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1,
                        atrParms), "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                atrParms = null;
            }

            return lReturnCode;
        }

        public CEnumerator.ReturnCode ManageAutoScheduleMode(int iTaskId, int iEnabled)
        {
            // Writes AUTO_SCHEDULE_ENABLED for one task. GetSetStatement turns the parameter
            // dataset into SET-clause text using the client time zone, and that text is the first
            // positional value for UPDATE_AUTO_SCHEDULE_MODE, followed by the task id.
            CEnumerator.ReturnCode lReturnCode = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> atrParms = null;

            CDBManager oDBMgr = null;
            List<string> atrParmValues = null;
            string srSql = string.Empty;
            DataSet oParmDataSet = null;
            string sColumnSetValues = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);

                // Any non-negative iEnabled passes this check; no upper bound is tested, so a
                // value such as 2 would be written as given.
                if (iTaskId <= 0 || iEnabled < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2,
                            null),
                        "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

                    return ReturnCode.Failure;
                }

                CSQLManager.MakeParm(ref oParmDataSet, "AUTO_SCHEDULE_ENABLED",
                                            DataTypes.Numbers, iEnabled.ToString(), DBOperators.Equals);
                sColumnSetValues = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDataSet);

                atrParmValues = new List<string>();
                atrParmValues.Add(sColumnSetValues);
                atrParmValues.Add(iTaskId.ToString());
                srSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogic.BlRdTask.UPDATE_AUTO_SCHEDULE_MODE, atrParmValues);


                // A failed update adds its own BLTASK message rather than the generic one and
                // returns Failure.
                if (oDBMgr.ExecuteSQL(srSql) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BLTASK, (int)CEnumerator.BizLogic.BlTask.FAILED_TO_SET_TASK_SCHEDULE_TYPE,
                            null),
                        "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

                    return lReturnCode;
                }

                lReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                atrParms = new List<string>();
                atrParms.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1,
                        atrParms), "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                atrParms = null;
                atrParmValues = null;
            }

            return lReturnCode;
        }

        /// <param name="eTaskProperties">Pass the required property from 'Wrench_Shared.CEnumerator.TaskProperties'</param>
        /// <param name="roDsTaskDetails"></param>
        /// <param name="liTaskIds"></param>
        public CEnumerator.ReturnCode GetTaskDetails(List<TaskProperties> eTaskProperties, ref DataSet roDsTaskDetails, List<int> liTaskIds)
        {
            // Fetches each id through the single-id overload, one call per id, and merges the
            // results into roDsTaskDetails. An empty list leaves roDsTaskDetails as passed in and
            // returns Success. A null list throws inside the try and returns Failure.
            CEnumerator.ReturnCode lReturnCode = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> atrParms = null;
            string srSql = string.Empty;
            DataSet oDsTaskDetails = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //For getting duplicates in response dataset, we are implenting loop inside, other wise this function call should be limited to:  < sqlserver - 2000, oracle - length of "in clause parameters">
                //ex: 'where task_id in (1,2,3,4....)'
                //if ordercount and category is sent then that query will also get executed counts number of times to give proper inclause. so responce will have repetative datatable row#
                for (int i = 0; i < liTaskIds.Count; i++)
                {
                    oDsTaskDetails = new DataSet();

                    // Only a Failure from the single-id call aborts. A Warnings result still
                    // merges that id's data and moves on.
                    if (GetTaskDetails(eTaskProperties, ref oDsTaskDetails, liTaskIds[i]) == ReturnCode.Failure)
                    {
                        return lReturnCode;
                    }

                    // The first id's dataset is cloned, which copies its tables and columns
                    // without rows and replaces the caller's dataset. Merge then appends the rows.
                    // For ids 7 and 9, the schema comes from 7, then 7's rows and 9's rows are
                    // merged in turn.
                    if (i == 0)
                        roDsTaskDetails = oDsTaskDetails.Clone();

                    roDsTaskDetails.Merge(oDsTaskDetails);
                }

                lReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                atrParms = new List<string>();
                atrParms.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1,
                        atrParms), "", -1, -1, "", (int)CEnumerator.MessageObject.PROCESS_ERRORS);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                atrParms = null;
            }

            return lReturnCode;
        }






        /// <param name="iTaskId"></param>
        public bool CheckIgnoreChildSummaryWeightage(int iTaskId)
        {
            // This method has no catch block. A failed flag lookup or a database error propagates
            // to the caller after the finally block records the diagnostic exit.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            DataSet oDs = null;
            DataSet oDsTemp = null;
            List<string> atrParmValuesTemp = null;

            bool lbReturn = false;
            int lnIgnoreRuleWeightageFlag = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "TASK_ID", CEnumerator.DBManager.DataTypes.Numbers,
                            iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                oDBMgr = new CDBManager(ref moBaton);

                // A Failure from the WBS_DETAILS flag lookup is raised as a NucleusException
                // rather than returned.
                if (oDBMgr.GetFieldValue("WBS_DETAILS",
                        "IGNORE_CHILD_SUMMARY_WEIGHTAGE", ref lnIgnoreRuleWeightageFlag, oDs)
                        == ReturnCode.Failure)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogic.BlRdTask.ERROR_CHECK_IGNORE_CHILD_SUMMARY_WEIGHTAGE,
                            null));
                }

                //check whether flag is enabled
                if (lnIgnoreRuleWeightageFlag == 1)
                {
                    // A flag of 1 decides the result at once, and the summary-task query is not
                    // run.
                    lbReturn = true;
                    return lbReturn;
                }

                // Otherwise the task counts as ignoring child weightage only if IS_SUMMARIZE_TASK
                // reports it as a summary task.
                atrParmValuesTemp = new List<string>();
                atrParmValuesTemp.Add(iTaskId.ToString());

                oDsTemp = new DataSet();
                oDsTemp = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogic.BlRdTask.IS_SUMMARIZE_TASK,
                    atrParmValuesTemp), false);
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                {

                    // The flag variable is reused for the count. TryParse leaves 0 when CNT cannot
                    // be parsed, so a CNT of 3 gives true, while 0 or unparseable text gives
                    // false.
                    int.TryParse((oDsTemp.Tables[0].Rows[0]["CNT"].ToString()), out lnIgnoreRuleWeightageFlag);

                    //if task id got fetched, then its a summary task.
                    if (lnIgnoreRuleWeightageFlag > 0)
                        lbReturn = true;
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMgr = null;
                atrParmValuesTemp = null;
                oDs = null;
                oDsTemp = null;
            }

            return lbReturn;
        }
    }
}
