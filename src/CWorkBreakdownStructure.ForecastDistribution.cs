/*
 * Builds S-curve distribution rows for a task and appends them to a caller-supplied DataSet,
 * either as a plan curve or as a forecast curve. PlanDistribution spreads the budgeted quantity
 * over the task's plan start and finish dates. ForecastDistribution first runs
 * ValidateForecastDistribution, then spreads the quantity still to do from the latest recorded
 * progress point to the forecast finish date. Both paths read the task row with SQL id 4 and pick
 * a monthly, weekly or utilization criterion from the same columns. Both pass everything to
 * CUtility.BetaDistribution and copy its output into the INPUT_MAIN and
 * INPUT_BETA_DISTRIBUTION_DTL tables. Problems are reported through moBaton.Messages, and callers
 * receive CEnumerator.ReturnCode.Unidentified.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using EWSCore = Microsoft.Exchange.WebServices.Data;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Global Variables
        #endregion Global Variables

        #region Methods

        /// <summary>
        /// To calculate the breakdown
        /// </summary>
        /// <param name="iTaskId">The task id</param>
        /// <param name="oDsManageBetaDistribution">Contains the scurve values</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode PlanDistribution(int iTaskId, ref DataSet oDsManageBetaDistribution)
        {
            // Starts from Unidentified and becomes Successful only after the task row has been
            // read and any curve rows have been added. Every early return therefore reports
            // failure. The caller's DataSet must already contain INPUT_MAIN and
            // INPUT_BETA_DISTRIBUTION_DTL with the columns written below, or the row assignments
            // throw and end in the catch block.
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Unidentified;
            DataSet oDSOutData = null;
            DataTable oDtBetaDistribution = null;
            DataRow oDataRow = null;
            DateTime dtPlanStartDate = new DateTime();
            DateTime dtPlanFinishDate = new DateTime();
            decimal decBudgetedQuantity = 0;
            double dblAlpha, dblBeta = 0;
            int iDistributionType = 0;
            int iDistributionInterval = 0;
            int iProgressValueType = -1;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sSql = string.Empty;
            List<string> lstSqlFields = null;
            List<string> lstSqlIds = null;
            CDBManager oDBManager;
            // -1 means "not set". WEEK keeps -1 when the column is DBNull, which makes the weekly
            // criterion test below fail.
            int iMonthEnd = -1;
            int iWeek = -1;
            DateTime dtDistributionDate = DateTime.MinValue;
            Wrench_Shared.CEnumerator.Task.BetaDistributionCriteria enBetaDistributionCriteria = 0;
            try
            {
                // Paired with the MethodOut call in the finally block, which also runs on the
                // early returns inside this try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodIn);
                oDBManager = new CDBManager(ref moBaton);
                // A non-positive id is rejected with message 2 before any validation or database
                // work takes place.
                if (iTaskId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 2, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                    return oReturn;
                }
                // Only an Unidentified result from ValidatePlanDistribution stops the calculation;
                // any other return code lets it continue.
                if (ValidatePlanDistribution(iTaskId) == CEnumerator.ReturnCode.Unidentified)
                {
                    return oReturn;
                }
                oDSOutData = new DataSet();
                lstSqlIds = new List<string>();
                lstSqlIds.Add(iTaskId.ToString());
                // SQL id 4 is also the first query in both other methods, so all three read the
                // same task-row columns such as ALPHA_VALUE, BETA_VALUE, MONTH_END and WEEK.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 4, lstSqlIds);
                oDSOutData = oDBManager.GetData(sSql);
                // When the task query returns no row, nothing is added, yet control still reaches
                // the Successful assignment below.
                if (oDSOutData != null && oDSOutData.Tables.Count > 0 && oDSOutData.Tables[0].Rows.Count > 0)
                {
                    //Retrieve parameters
                    double.TryParse(oDSOutData.Tables[0].Rows[0]["ALPHA_VALUE"].ToString(), out dblAlpha);
                    // Each TryParse leaves its target at 0, or at DateTime.MinValue for dates,
                    // when the column is null or unparsable. A missing parameter therefore becomes
                    // a zero value and raises no error.
                    double.TryParse(oDSOutData.Tables[0].Rows[0]["BETA_VALUE"].ToString(), out dblBeta);
                    int.TryParse(oDSOutData.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iDistributionType);
                    int.TryParse(oDSOutData.Tables[0].Rows[0]["BETA_INTERVAL"].ToString(), out iDistributionInterval);
                    decimal.TryParse(oDSOutData.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString(), out decBudgetedQuantity);
                    DateTime.TryParse(oDSOutData.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dtPlanStartDate);
                    DateTime.TryParse(oDSOutData.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dtPlanFinishDate);
                    int.TryParse(oDSOutData.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);

                    // A PROGRESS_VALUE_TYPE of 0 replaces the budgeted quantity with 100, so the
                    // curve is spread over 100 units instead.
                    if (iProgressValueType == 0)
                    {
                        decBudgetedQuantity = 100;
                    }
                    int.TryParse(oDSOutData.Tables[0].Rows[0]["MONTH_END"].ToString(), out iMonthEnd);
                    // Unlike the TryParse calls, Convert.ToDateTime on the next line throws for a
                    // non-blank, unparsable DISTRIBUTION_DATE, and that exception lands in the
                    // catch block with message 1.
                    if (oDSOutData.Tables[0].Rows[0]["WEEK"] != System.DBNull.Value) int.TryParse(oDSOutData.Tables[0].Rows[0]["WEEK"].ToString(), out iWeek);
                    if (oDSOutData.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0) dtDistributionDate = Convert.ToDateTime(oDSOutData.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString());
                    // The checks run in a fixed order: monthly wins over weekly, and weekly wins
                    // over utilization. For example, MONTH_END 0, WEEK 0 and a distribution date
                    // present gives Weekly. If none of the three match, the criterion stays at the
                    // enum's zero value.
                    if (iMonthEnd == 1)
                    {
                        enBetaDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.Monthly;
                    }
                    else if (iWeek >= 0) //this will be 0 for mon
                    {
                        enBetaDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.Weekly;
                    }
                    else if (dtDistributionDate != DateTime.MinValue)
                    {
                        enBetaDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.Utilization;
                    }
                    //Format date -> Truncate the time from the hh:mm:ss
                    DateTime.TryParse(dtPlanStartDate.ToString("yyyy/MM/dd"), out dtPlanStartDate);
                    // Formatting as yyyy/MM/dd and parsing back drops the time part, so a start at
                    // 14:30 becomes midnight of the same day before the curve is computed.
                    DateTime.TryParse(dtPlanFinishDate.ToString("yyyy/MM/dd"), out dtPlanFinishDate);
                    
                    oDtBetaDistribution = new DataTable();
                    // BetaDistribution fills oDtBetaDistribution with SL_NO, PERCENTAGE, VALUE and
                    // DATE rows. The plan curve passes 0 as the second-last argument, where
                    // ForecastDistribution passes the actual value already reached.
                    CUtility oUtility = new CUtility(ref moBaton);
                    //Calculate the scurve
                    if (oUtility.BetaDistribution(dblAlpha, dblBeta, dtPlanStartDate, dtPlanFinishDate, (CEnumerator.Task.BetaDistibutionType)iDistributionType,
                       (CEnumerator.Task.BetaTimeInterval)iDistributionInterval, enBetaDistributionCriteria, iWeek, dtDistributionDate, decBudgetedQuantity, 0, ref oDtBetaDistribution) != CEnumerator.ReturnCode.Successful)
                    {
                        return oReturn;
                    }
                    // An empty curve adds neither a header nor detail rows, but the method still
                    // returns Successful.
                    if (oDtBetaDistribution != null && oDtBetaDistribution.Rows.Count > 0)
                    {
                        //Sets the scurve values to the Dataset
                        oDataRow = oDsManageBetaDistribution.Tables["INPUT_MAIN"].NewRow();
                        oDataRow["PROCESS_ID"] = iTaskId;
                        oDataRow["TASK_ID"] = iTaskId;
                        // 0 marks this header as a plan distribution; ForecastDistribution writes
                        // 1 in the same column.
                        oDataRow["FORECAST_DISTRIBUTION"] = 0;
                        oDsManageBetaDistribution.Tables["INPUT_MAIN"].Rows.Add(oDataRow);  
                        // Each curve row becomes one detail row, linked to the header through
                        // PROCESS_ID, which is set to the task id in both tables.
                        for (int iIndex = 0; iIndex < oDtBetaDistribution.Rows.Count; iIndex++)
                        {
                            oDataRow = oDsManageBetaDistribution.Tables["INPUT_BETA_DISTRIBUTION_DTL"].NewRow();
                            oDataRow["PROCESS_ID"] = iTaskId;
                            oDataRow["SL_NO"] = oDtBetaDistribution.Rows[iIndex]["SL_NO"];
                            oDataRow["PERCENTAGE"] = oDtBetaDistribution.Rows[iIndex]["PERCENTAGE"];
                            oDataRow["VALUE"] = oDtBetaDistribution.Rows[iIndex]["VALUE"];
                            oDataRow["DATE"] = oDtBetaDistribution.Rows[iIndex]["DATE"];
                            oDsManageBetaDistribution.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Add(oDataRow);
                        }
                    }
                }
                oReturn = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oExc)
            {
                // Any exception is turned into message 1 carrying the exception text, and the
                // method returns the still-Unidentified code.
                lstSqlFields = new List<string>();
                lstSqlFields.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 1, lstSqlFields, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodOut);
                
                oDBManager = null;
                oDSOutData = null;
                oDtBetaDistribution = null;
                oDataRow = null;                
                lstSqlIds = null;
                lstSqlFields = null;
                oDiagnostics = null;

            }
            return oReturn;
        }


        /// <summary>
        /// To validate the forecast distribution of milestone
        /// </summary>
        /// <param name="iTaskId"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateForecastDistribution(int iTaskId)
        {
            // Returns Successful only when the task has a forecast finish date, has rule rows, and
            // passes every date check below. Checks 434 and 435 both run and add their messages
            // before failing together through blnCheck; every other check returns at once.
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Unidentified;
            DataSet oDSOutData = null;
            DataRow[] dtArrdrRow = null;
            bool blnCheck = true;
            List<string> lstSqlFields = null;
            List<string> lstSqlIds = null;
            List<string> lstSqlList = null;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DateTime dtPlanFinishDate = DateTime.MinValue;
            DateTime dtTaskFinishDate = DateTime.MinValue;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodIn);
                // Same id guard and message 2 as in PlanDistribution.
                if (iTaskId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 2, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                    return oReturn;
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDSOutData = new DataSet();
                lstSqlIds = new List<string>();
                lstSqlIds.Add(iTaskId.ToString());
                lstSqlList = new List<string>();
                // GetData is given both queries. The code relies on table 0 being the task row
                // from SQL 4 and table 1 being the rule rows from SQL 310.
                lstSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 4, lstSqlIds));
                lstSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 310, lstSqlIds));
                oDSOutData = oDBManager.GetData(lstSqlList);
                if (oDSOutData != null && oDSOutData.Tables.Count > 0 && oDSOutData.Tables[0].Rows.Count > 0)
                {
                    oDSOutData.Tables[0].TableName = "TASK_DETAILS";
                    // Without a forecast finish date on the task there is nothing to compare the
                    // rule dates against, so message 433 ends validation.
                    if (oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 433, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                        return oReturn;
                    }
                    // A task with no rule rows is rejected through the else branch with message
                    // 658.
                    if (oDSOutData.Tables.Count > 1 && oDSOutData.Tables[1].Rows.Count > 0)
                    {
                        oDSOutData.Tables[1].TableName = "RULE_DETAILS";
                        if (oDSOutData.Tables[1].Rows.Count > 0)
                        {
                            // At least one rule row must carry a plan finish date; otherwise
                            // message 437 is reported.
                            if (oDSOutData.Tables[1].Select("PLAN_FINISH_DATE IS NOT NULL").Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 437, null, 1),
                                             "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                                return oReturn;
                            }
                        }
                        dtArrdrRow = null;
                        // Looks for completed rule rows, meaning ACT_FINISH_DATE is set, whose
                        // forecast finish is on or after the task's forecast finish. The task date
                        // is embedded as a quoted literal that the filter compares against the
                        // column. A match reports 434 but lets the 435 check still run.
                        dtArrdrRow = oDSOutData.Tables["RULE_DETAILS"].Select(@"ACT_FINISH_DATE IS NOT NULL AND FORECAST_FINISH_DATE 
                                                    >= '" + oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString() + @"'");
                        if (dtArrdrRow != null && dtArrdrRow.Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 434, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                            blnCheck = false;
                        }
                        dtArrdrRow = null;
                        // The same test is applied to the plan finish of completed rule rows and
                        // reports 435.
                        dtArrdrRow = oDSOutData.Tables["RULE_DETAILS"].Select(@"ACT_FINISH_DATE IS NOT NULL AND PLAN_FINISH_DATE 
                                     >= '" + oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString() + "'");
                        if (dtArrdrRow != null && dtArrdrRow.Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 435, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                            blnCheck = false;
                        }
                        dtArrdrRow = null;
                        dtArrdrRow = oDSOutData.Tables["RULE_DETAILS"].Select(@"ACT_FINISH_DATE IS NOT NULL ");
                        if (dtArrdrRow != null && dtArrdrRow.Length != 0)
                        {
                            dtArrdrRow = null;
                            dtArrdrRow = oDSOutData.Tables["RULE_DETAILS"].Select(@"ACT_FINISH_DATE = MAX(ACT_FINISH_DATE) AND 
                                                    ACTUAL_VALUE = MAX(ACTUAL_VALUE)");
                        }
                        dtArrdrRow = null;
                        // The MAX aggregates are taken over the whole table, so a row matches only
                        // if it has both the latest actual finish and the largest actual value.
                        // For example, rows (earlier date, 40) and (later date, 30) give no match,
                        // and dtPlanFinishDate stays DateTime.MinValue.
                        dtArrdrRow = oDSOutData.Tables["RULE_DETAILS"].Select(@"ACT_FINISH_DATE = MAX(ACT_FINISH_DATE) AND ACTUAL_VALUE = MAX(ACTUAL_VALUE)");
                        if (dtArrdrRow != null && dtArrdrRow.Length != 0)
                        {
                            // The matched row's forecast finish is preferred over its plan finish.
                            // If both are blank, validation returns Unidentified without adding a
                            // message.
                            if (dtArrdrRow[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(dtArrdrRow[0]["FORECAST_FINISH_DATE"].ToString(), out dtPlanFinishDate);
                            }
                            else if (dtArrdrRow[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(dtArrdrRow[0]["PLAN_FINISH_DATE"].ToString(), out dtPlanFinishDate);
                            }
                            else
                            {
                                return oReturn;
                            }
                        }
                        // Only the date parts are compared. A last progress date on the same day
                        // as the task's forecast finish leaves no span to forecast over, so
                        // message 439 is reported.
                        DateTime.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtTaskFinishDate);
                        if (DateTime.Compare(dtPlanFinishDate.Date, dtTaskFinishDate.Date) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 439, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                            return oReturn;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 658, null, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                        return oReturn;
                    }
                }
                else
                {
                    // No task row at all is reported with message 88.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 88, null, 1),
                                  "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                    return oReturn;
                }
                // A false blnCheck means message 434 or 435 was added, so the result stays
                // Unidentified.
                if (blnCheck)
                {
                    oReturn = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception oExc)
            {
                // Exceptions are reported the same way as in PlanDistribution, with message 1 and
                // the exception text.
                lstSqlFields = new List<string>();
                lstSqlFields.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 1, lstSqlFields, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodOut);
                oDSOutData = null;
                lstSqlFields = null;
                lstSqlIds = null;
                lstSqlList = null;
                oDiagnostics = null;
            }
            return oReturn;
        }


        /// <summary>
        /// To calculate the forecast distribution of milestone
        /// </summary>
        /// <param name="iTaskId"></param>
        /// <param name="oDsManageBetaDistribution"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ForecastDistribution(int iTaskId, ref DataSet oDsManageBetaDistribution)
        {
            // Builds the forecast curve from the latest progress point to the task's forecast
            // finish date, for the quantity still outstanding. Header and detail rows are then
            // appended exactly as in PlanDistribution, except that the header is flagged with 1.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Unidentified;
            DataSet oDSOutData = null;
            DataTable oDtBetaDistribution = null;
            DataRow[] dtArrdrRow = null;
            DataRow dtRow = null;
            int iDistributionType = 0;
            int iInterval = 0;
            DateTime dtForecastFinishDate = DateTime.Now;
            DateTime dtForecastStartDate = DateTime.Now;
            decimal decForecastQuantity = 0;
            decimal decActualValue = 0;
            decimal decActualValue2 = 0;
            double dblAlpha, dblBeta = 0;
            List<string> lstSqlFields = null;
            List<string> lstSqlIds = null;
            List<string> lstSqlList = null;
            CDBManager oDBManager;
            int iMonthEnd = -1;
            int iWeek = -1;
            DateTime dtDistributionDate = DateTime.MinValue;
            Wrench_Shared.CEnumerator.Task.BetaDistributionCriteria enBetaDistributionCriteria = 0;
            int iProgressValueType = -1;
            DateTime dtDistributeFrom = DateTime.Now;
            DateTime dtFSD = DateTime.Now;
            DateTime dtNow = DateTime.Now;
            bool blnFSD = false;
            bool blnDistFrom = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodIn);
                oDBManager = new CDBManager(ref moBaton);
                // Validation reports its own messages, so an Unidentified result here returns
                // without adding another one.
                if (ValidateForecastDistribution(iTaskId) == CEnumerator.ReturnCode.Unidentified)
                {
                    return oReturn;
                }
                oDSOutData = new DataSet();
                lstSqlIds = new List<string>();
                lstSqlIds.Add(iTaskId.ToString());
                lstSqlList = new List<string>();
                // Table indexes follow this list: 0 is the task row (SQL 4), 1 is the rule rows
                // (SQL 310), 2 is the result of SQL 311 and 3 is the result of SQL 388. Later code
                // reads tables 1 to 3 by index.
                lstSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 4, lstSqlIds));
                lstSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 310, lstSqlIds));
                lstSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 311, lstSqlIds));
                lstSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogicProject, 388, lstSqlIds));
                oDSOutData = oDBManager.GetData(lstSqlList);
                // With no task row the method returns Unidentified, because the Successful
                // assignment sits inside this block.
                if (oDSOutData != null && oDSOutData.Tables.Count > 0 && oDSOutData.Tables[0].Rows.Count > 0)
                {
                    oDSOutData.Tables[0].TableName = "TASK_DETAILS";
                    //Retrieve Parameters
                    if (oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString().Trim().Length > 0)
                    {
                        // FORECAST_QUANTITY takes precedence. BUDGETED_QUANTITY is used only when
                        // the forecast quantity column is blank.
                        decimal.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString(), out decForecastQuantity);
                    }
                    else if (oDSOutData.Tables["TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString().Trim().Length > 0 && decForecastQuantity <= 0)
                    {
                        decimal.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString(), out decForecastQuantity);
                    }
                   

                    // blnFSD records whether FORECAST_START_DATE parsed, so the later clamps skip
                    // a missing date rather than using a default value.
                    if (DateTime.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtFSD))
                    {
                        blnFSD = true;
                    }
                    // blnDistFrom plays the same role for FORECAST_DISTRIBUTE_FROM.
                    if (DateTime.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString(), out dtDistributeFrom))
                    {
                        blnDistFrom = true;
                    }

                    if (oDSOutData.Tables[1].Rows.Count > 0)
                    {
                        oDSOutData.Tables[1].TableName = "RULE_DETAILS";
                        dtArrdrRow = null;
                        // The row holding both the latest actual finish and the largest actual
                        // value supplies the starting point. Its forecast finish, or else its plan
                        // finish, becomes the start date, and its ACTUAL_VALUE becomes the
                        // quantity already done. If no row matches, the start stays at
                        // DateTime.Now.
                        dtArrdrRow = oDSOutData.Tables["RULE_DETAILS"].Select(@"ACT_FINISH_DATE = MAX(ACT_FINISH_DATE) AND 
                                                    ACTUAL_VALUE = MAX(ACTUAL_VALUE)");
                        if (dtArrdrRow != null && dtArrdrRow.Length != 0)
                        {

                            if (dtArrdrRow[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(dtArrdrRow[0]["FORECAST_FINISH_DATE"].ToString(), out dtForecastStartDate); //Forecast finish date
                            }
                            else if (dtArrdrRow[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(dtArrdrRow[0]["PLAN_FINISH_DATE"].ToString(), out dtForecastStartDate);
                            }
                            else
                            {
                                // Both finish dates are blank, so there is no starting point and
                                // the method returns Unidentified without a message.
                                return oReturn;
                            }
                            if (dtArrdrRow[0]["ACTUAL_VALUE"].ToString().Trim().Length > 0)
                            {
                                decimal.TryParse(dtArrdrRow[0]["ACTUAL_VALUE"].ToString(), out decActualValue);
                            }
                        }
                        // Table 3 is checked with the same MAX filter. A larger actual value there
                        // replaces the rule value and moves the start to that row's actual finish
                        // date. For example, a rule actual of 120 and a table-3 actual of 150
                        // gives an actual of 150, with the start taken from table 3.
                        if (oDSOutData.Tables[3].Rows.Count > 0)
                        {
                            dtArrdrRow = null;
                            dtArrdrRow = oDSOutData.Tables[3].Select(@"ACT_FINISH_DATE = MAX(ACT_FINISH_DATE) AND ACTUAL_VALUE = MAX(ACTUAL_VALUE)");

                            if (dtArrdrRow != null && dtArrdrRow.Length != 0)
                            {
                                if (dtArrdrRow[0]["ACTUAL_VALUE"].ToString().Trim().Length > 0)
                                {
                                    decimal.TryParse(dtArrdrRow[0]["ACTUAL_VALUE"].ToString(), out decActualValue2);
                                }
                                if (decActualValue2 > decActualValue)
                                {
                                    decActualValue = decActualValue2;
                                    DateTime.TryParse(dtArrdrRow[0]["ACT_FINISH_DATE"].ToString(), out dtForecastStartDate);
                                }
                            }
                        }
                        // The remaining quantity is computed only when the task's budgeted
                        // quantity column is non-blank. For example, a forecast quantity of 500
                        // less an actual of 150 leaves 350 to distribute.
                        if(oDSOutData.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString().Trim().Length>0)
                        {
                            decForecastQuantity = decForecastQuantity - decActualValue;
                        }
                        }
                    // When SQL 311 returns no rows and a forecast start date exists, that date
                    // replaces the start taken from the progress rows.
                    if (oDSOutData.Tables[2].Rows.Count == 0 && blnFSD)
                    {
                        DateTime.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtForecastStartDate);
                    }

                    // The start is then pushed forward, never back, to the later of itself, the
                    // forecast start date and the distribute-from date. For example, a progress
                    // start on day 10 with a forecast start on day 12 and distribute-from on day
                    // 15 begins the curve on day 15.
                    if (blnFSD)
                    {
                        if (dtFSD > dtForecastStartDate)
                        {
                            dtForecastStartDate = dtFSD;
                        }
                    }

                    if (blnDistFrom)
                    {
                        if (dtDistributeFrom > dtForecastStartDate)
                        {
                            dtForecastStartDate = dtDistributeFrom;
                        }
                    }

                    double.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["ALPHA_VALUE"].ToString(), out dblAlpha);
                    double.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["BETA_VALUE"].ToString(), out dblBeta);
                    int.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iDistributionType);
                    int.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["BETA_INTERVAL"].ToString(), out iInterval);
                    // The curve always ends on the task's forecast finish date, which validation
                    // has already required to be present.
                    DateTime.TryParse(oDSOutData.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtForecastFinishDate);

                    int.TryParse(oDSOutData.Tables[0].Rows[0]["MONTH_END"].ToString(), out iMonthEnd);
                    if (oDSOutData.Tables[0].Rows[0]["WEEK"] != System.DBNull.Value) int.TryParse(oDSOutData.Tables[0].Rows[0]["WEEK"].ToString(), out iWeek);
                    if (oDSOutData.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0) dtDistributionDate = Convert.ToDateTime(oDSOutData.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString());
                    int.TryParse(oDSOutData.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);

                    // This runs after the subtraction above, so a progress value type of 0 sets
                    // the quantity to 100 regardless of the actual value already reached.
                    if (iProgressValueType == 0)
                    {
                        decForecastQuantity = 100;
                    }
                    if (iMonthEnd == 1)
                    {
                        enBetaDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.Monthly;
                    }
                    else if (iWeek >= 0) //this will be 0 for mon
                    {
                        enBetaDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.Weekly;
                    }
                    else if (dtDistributionDate != DateTime.MinValue)
                    {
                        enBetaDistributionCriteria = CEnumerator.Task.BetaDistributionCriteria.Utilization;
                    }
                    //Format date -> Truncate the time from the hh:mm:ss
                    DateTime.TryParse(dtForecastStartDate.ToString("yyyy/MM/dd"), out dtForecastStartDate);
                    // Both dates lose their time part before the comparison. A start later than
                    // the finish reports message 620 instead of calling BetaDistribution.
                    DateTime.TryParse(dtForecastFinishDate.ToString("yyyy/MM/dd"), out dtForecastFinishDate);
                    if (dtForecastStartDate > dtForecastFinishDate)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 620, null, 1),
                                              "", -1, -1, "", (int)CEnumerator.MessageTo.User);
                        return oReturn;
                    }
                    oDtBetaDistribution = new DataTable();
                    CUtility oUtility = new CUtility(ref moBaton);
                    // Unlike the plan call, decActualValue is passed alongside the remaining
                    // quantity.
                    if (oUtility.BetaDistribution(dblAlpha, dblBeta, dtForecastStartDate, dtForecastFinishDate, (CEnumerator.Task.BetaDistibutionType)iDistributionType,
                        (CEnumerator.Task.BetaTimeInterval)iInterval, enBetaDistributionCriteria, iWeek, dtDistributionDate, decForecastQuantity, decActualValue, ref oDtBetaDistribution) != CEnumerator.ReturnCode.Successful)
                    {
                        return oReturn;
                    }
                    if (oDtBetaDistribution != null && oDtBetaDistribution.Rows.Count > 0)
                    {
                        dtRow = oDsManageBetaDistribution.Tables["INPUT_MAIN"].NewRow();
                        dtRow["PROCESS_ID"] = iTaskId;
                        dtRow["TASK_ID"] = iTaskId;
                        // 1 marks this header as a forecast distribution, as opposed to the 0
                        // written by PlanDistribution.
                        dtRow["FORECAST_DISTRIBUTION"] = 1;
                        oDsManageBetaDistribution.Tables["INPUT_MAIN"].Rows.Add(dtRow);
                        for (int iIndex = 0; iIndex < oDtBetaDistribution.Rows.Count; iIndex++)
                        {
                            dtRow = oDsManageBetaDistribution.Tables["INPUT_BETA_DISTRIBUTION_DTL"].NewRow();
                            dtRow["PROCESS_ID"] = iTaskId;
                            dtRow["SL_NO"] = oDtBetaDistribution.Rows[iIndex]["SL_NO"];
                            dtRow["PERCENTAGE"] = oDtBetaDistribution.Rows[iIndex]["PERCENTAGE"];
                            dtRow["VALUE"] = oDtBetaDistribution.Rows[iIndex]["VALUE"];
                            dtRow["DATE"] = oDtBetaDistribution.Rows[iIndex]["DATE"];
                            oDsManageBetaDistribution.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Add(dtRow);
                        }
                    }
                    // Also reached when BetaDistribution returns no rows, in which case nothing
                    // was appended.
                    oReturn = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception oExc)
            {
                lstSqlFields = new List<string>();
                lstSqlFields.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicProject, 1, lstSqlFields, 1),
                                        "", -1, -1, "", (int)CEnumerator.MessageTo.User);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the MethodIn and
                // MethodOut diagnostics always come in pairs.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodOut);
                oDiagnostics = null;
                oDBManager = null;
                oDSOutData = null;
                lstSqlIds = null;
                lstSqlList = null;
                lstSqlFields = null;
            }
            return oReturn;
        }
        #endregion Methods
    }
}
