/*
 * Rebuilds the forecast rules of one task from a per-date distribution, and works out a flag from
 * the workflow state of a task and an object linked to it. ForecastDistribution reads the task and
 * its rules and picks a base date from the latest actual or forecast. It then sorts the rules into
 * ones to remove, ones to clear and ones to keep, and sends them through UpdateTask inside one
 * database transaction. Next it reloads the remaining rules and writes each row of
 * INPUT_BETA_DISTRIBUTION_DTL onto an existing rule or onto a new "Week n"/"Month n" rule,
 * committing at the end or rolling back in finally. ValidateLinkedObjectWorkflow combines a
 * workflow check on the object with a lookup of workflow runs on the task and returns false only
 * when both are found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// This method updates the task for the date distribution of task forecast
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ForecastDistribution(ref DataSet oDsInput)
        {
            // The result is KO on every early exit and becomes OK only after both UpdateTask calls
            // succeed and the transaction commits; problems are reported through moBaton.Messages
            // rather than thrown.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.KO;

            // Tracks the transaction: NONE before Begin and after a commit, OK while a transaction
            // is open; finally reads it to decide whether a rollback is needed.
            CEnumerator.ReturnCode eTransactionCode = CEnumerator.ReturnCode.NONE;

            CTools oTools = new CTools(ref moBaton);
            CDBManager oDb = new CDBManager(ref moBaton);

            DataSet oDsTaskDetails = null;
            DataSet oDsUpdatedTask = null;
            DataSet oDsTemp = null;
            DataSet oDsParams = null;

            DataRow[] oDrArray = null;
            DataRow[] oDrPastDateRulesArray = null;
            DataRow[] oDrWithoutDateRulesAfterForecastArray = null;
            DataRow[] oDrWithDateRulesAfterForecastArray = null;
            DataRow oNewRow = null;

            List<string> oSql = null;
            List<string> oParams = null;
            List<string> oArgs = null;
            string strHindrance = string.Empty;
            string strExcludedRuleid = string.Empty;


            // mActualValue ends up holding the larger of the two actual values found in the rule
            // tables; mActualValue1 is the candidate taken from the third query result.
            decimal mActualValue = decimal.Zero;
            decimal mActualValue1 = decimal.Zero;

            int iTaskId = 0;
            int iCounter = 1;
            int iWeekCounter = 0;
            int iMonthCounter = 0;
            // Set from BETA_INTERVAL: 0 names new rules "Week n", 1 names them "Month n", any
            // other value leaves the name empty. TryParse overwrites the -1, so a failed parse
            // gives 0 and week naming.
            int iStartCycle = -1;
            // Next SL_NO to give a created rule; it is raised after each creation.
            int iSLNumber = 1;
            // Stays true when the base date comes from RULE_DETAILS, so that rule is later
            // rewritten as the forecast start; it becomes false when the third table holds a
            // larger actual.
            bool bIsStartWithIA = true;
            DateTime dTempDate = DateTime.Now;
            DateTime dForecastStartDate = DateTime.Now;
            DateTime dForecastDistFrom = DateTime.Now;
            bool bIsForecastStartDateExists = false;
            bool bIsForecastDistFromExists = false;

            # region   Main

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterFunction);

                // A failed parse leaves iTaskId at 0, so an unparsable TASK_ID returns KO here,
                // before any transaction is opened.
                if (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId) && iTaskId < 1)
                {
                    return eRtnCode;
                }

                #region (1) Take the Task and rule details

                oSql = new List<string>();

                oDsTaskDetails = new DataSet();

                oParams = new List<string>();
                oParams.Add(iTaskId.ToString());

                // The three queries return, in order, the task row, its rules (RULE_DETAILS) and a
                // second rule set whose actuals are compared further down.
                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 4, oParams));

                oParams = new List<string>();
                oParams.Add(iTaskId.ToString());

                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 179, oParams));
                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 388, oParams));

                oDsTaskDetails = oDb.GetData(oSql, false);

                #endregion

                // Needs the task row and at least two result tables; otherwise message 515 is
                // added and KO is returned.
                if (oDsTaskDetails != null && oDsTaskDetails.Tables.Count > 1 && oDsTaskDetails.Tables[0].Rows.Count > 0)
                {
                    oDsTaskDetails.Tables[0].TableName = "TASK_DETAILS";
                    Int32.TryParse(oDsTaskDetails.Tables[0].Rows[0]["BETA_INTERVAL"].ToString(), out iStartCycle);

                    // A failed parse sets the matching flag to false, and the date is then not
                    // used in the adjustments below.
                    if (DateTime.TryParse(oDsTaskDetails.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString(), out dForecastStartDate))
                    {
                        bIsForecastStartDateExists = true;
                    }

                    if (DateTime.TryParse(oDsTaskDetails.Tables["TASK_DETAILS"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString(), out dForecastDistFrom))
                    {
                        bIsForecastDistFromExists = true;
                    }

                    if (oDsTaskDetails.Tables[1].Rows.Count > 0)
                    {
                        oDsTaskDetails.Tables[1].TableName = "RULE_DETAILS";

                        //filtering the rule details having max finish date
                        oDrArray = null;
                        // DataTable.Select works out each MAX over the whole table, so one row
                        // must hold both the latest ACT_FINISH_DATE and the largest ACTUAL_VALUE.
                        // Example: rows (day 10, 5) and (day 12, 3) give no match, leaving
                        // dTempDate at the call time and mActualValue at zero.
                        oDrArray = oDsTaskDetails.Tables["RULE_DETAILS"].Select("ACT_FINISH_DATE = MAX(ACT_FINISH_DATE) AND ACTUAL_VALUE = MAX(ACTUAL_VALUE)");

                        if (oDrArray != null && oDrArray.Length != 0)
                        {
                            // The base date prefers the forecast finish of the chosen rule, then
                            // its plan finish; with neither, KO is returned before the transaction
                            // starts.
                            if (oDrArray[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(oDrArray[0]["FORECAST_FINISH_DATE"].ToString(), out dTempDate);
                            }
                            else if (oDrArray[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                            {
                                DateTime.TryParse(oDrArray[0]["PLAN_FINISH_DATE"].ToString(), out dTempDate);
                            }
                            else
                            {
                                return eRtnCode;
                            }

                            if (oDrArray[0]["ACTUAL_VALUE"].ToString().Trim().Length > 0)
                            {
                                Decimal.TryParse(oDrArray[0]["ACTUAL_VALUE"].ToString(), out mActualValue);
                            }

                            // The description of the chosen rule is kept so its week or month
                            // number can be read when new rules are named.
                            strHindrance = oDrArray[0]["RULE_DESCRIPTION"].ToString();
                        }

                        if (oDsTaskDetails.Tables[2].Rows.Count > 0)
                        {
                            //filtering the rule details having max ACT_FINISH_DATE and Actual Value
                            DataRow[] oDrActualArray = null;
                            // The same latest-and-largest pick, applied to the third query result.
                            oDrActualArray = oDsTaskDetails.Tables[2].Select("ACT_FINISH_DATE = MAX(ACT_FINISH_DATE) AND ACTUAL_VALUE = MAX(ACTUAL_VALUE)");

                            if (oDrActualArray != null && oDrActualArray.Length != 0)
                            {
                                if (oDrActualArray[0]["ACTUAL_VALUE"].ToString().Trim().Length > 0)
                                {
                                    Decimal.TryParse(oDrActualArray[0]["ACTUAL_VALUE"].ToString(), out mActualValue1);
                                }

                                // Example: RULE_DETAILS gives actual 40 and this table gives 55,
                                // so the actual becomes 55 and the base date becomes that row's
                                // ACT_FINISH_DATE. bIsStartWithIA turns false, so the chosen
                                // RULE_DETAILS row is not rewritten later.
                                if (mActualValue1 > mActualValue)
                                {
                                    mActualValue = mActualValue1;
                                    DateTime.TryParse(oDrActualArray[0]["ACT_FINISH_DATE"].ToString(), out dTempDate);
                                    bIsStartWithIA = false;
                                }

                            }

                        }

                        // With no actual value found, a non-empty forecast start date of the task
                        // becomes the base date.
                        if (mActualValue == Decimal.Zero && oDsTaskDetails.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsTaskDetails.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString(), out dTempDate);
                        }

                        //filtering the rule details having forecast finish date > finish date found above and PLAN_FINISH_DATE is null
                        //and PLANNED_VALUE is null and ACT_FINISH_DATE is null
                        oDrWithoutDateRulesAfterForecastArray = oDsTaskDetails.Tables["RULE_DETAILS"].Select("FORECAST_FINISH_DATE >= '" + dTempDate + "' AND ACT_FINISH_DATE IS NULL AND " +
                                                                        "PLAN_FINISH_DATE IS NULL AND PLANNED_VALUE IS NULL");

                        //filtering the rule details having forecast finish date > finish date found above and PLAN_FINISH_DATE is not null or
                        //PLANNED_VALUE is not null and ACT_FINISH_DATE is null
                        oDrWithDateRulesAfterForecastArray = oDsTaskDetails.Tables["RULE_DETAILS"].Select("FORECAST_FINISH_DATE >= '" + dTempDate + "' AND ACT_FINISH_DATE IS NULL AND " +
                                                                                                          "(PLAN_FINISH_DATE IS NOT NULL OR PLANNED_VALUE IS NOT NULL)");

                        //convert the rows to 'array of string' format for array of RULE_IDs inside
                        var sDrs = oDrWithDateRulesAfterForecastArray.AsEnumerable()
                                   .Select(row => "" + row.Field<Int32>("RULE_ID") + "")
                                   .ToArray();

                        // The two filters above split the unfinished rules whose forecast falls on
                        // or after the base date by whether they carry plan data. The ids of those
                        // with plan data are joined here, e.g. "12,15", so the next filter can
                        // leave them out of the past rules.
                        strExcludedRuleid = String.Join(",", sDrs);

                        if (strExcludedRuleid.Trim().Length == 0)
                        {
                            // An empty id list would make "NOT IN ()" an invalid filter
                            // expression, so a single placeholder id is used instead.
                            strExcludedRuleid = "-999";
                        }

                        //filtering the rule details having (not in above found RULE_IDs) and ACT_FINISH_DATE is not null or
                        //PLAN_FINISH_DATE is not null or PLANNED_VALUE is not null or FORECAST_FINISH_DATE <= finish date taken above
                        oDrPastDateRulesArray = oDsTaskDetails.Tables["RULE_DETAILS"].Select("RULE_ID NOT IN (" + strExcludedRuleid + ") AND (ACT_FINISH_DATE IS NOT NULL OR PLAN_FINISH_DATE IS NOT NULL " +
                                                                                         "OR PLANNED_VALUE IS NOT NULL OR FORECAST_FINISH_DATE <= '" + dTempDate + "')");

                        //In the beginning if there is nothing to plan to forecast we will take the latest start date as forecast finish date
                        //if not taking the latest finish date as forecast finish date
                        if (bIsForecastStartDateExists && dForecastStartDate > dTempDate)
                        {
                            // The three filters above compared against the base date before this
                            // step. From here on dTempDate is the latest of the base date, the
                            // forecast start and the distribute-from date; for example day 1, day
                            // 5 and day 3 give day 5.
                            dTempDate = dForecastStartDate;
                        }

                        if (bIsForecastDistFromExists && dForecastDistFrom > dTempDate)
                        {
                            dTempDate = dForecastDistFrom;
                        }

                        #region (2) Delete the rules which has finish date higher than Latest Actual finish date or Planned Start date which falls before the finish date of the last actual

                        // Supplies the INPUT_MAIN, INPUT_RULE_REMOVE, INPUT_RULE_UPDATE and
                        // INPUT_RULE_CREATE tables that UpdateTask reads. The flag column is added
                        // when the schema lacks it so it can be set below.
                        oDsUpdatedTask = GetSchemaUpdateTask();

                        if (!oDsUpdatedTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
                        {
                            // Add additional column explicitly.
                            oDsUpdatedTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(Int32));
                        }

                        oNewRow = oDsUpdatedTask.Tables["INPUT_MAIN"].NewRow();

                        // PROCESS_ID ties the rule rows to this main row; the task id serves as
                        // both values.
                        oNewRow["PROCESS_ID"] = iTaskId;
                        oNewRow["TASK_ID"] = iTaskId;
                        oNewRow["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;

                        oDsUpdatedTask.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                        //filling rules id to be deleted into the dataset
                        if (oDrWithoutDateRulesAfterForecastArray.Length != 0)
                        {
                            for (int i = 0; i < oDrWithoutDateRulesAfterForecastArray.Length; i++)
                            {
                                // Rules that have only forecast data on or after the base date are
                                // removed outright.
                                oNewRow = oDsUpdatedTask.Tables["INPUT_RULE_REMOVE"].NewRow();

                                oNewRow["PROCESS_ID"] = iTaskId;
                                oNewRow["RULE_ID"] = oDrWithoutDateRulesAfterForecastArray[i]["RULE_ID"];

                                oDsUpdatedTask.Tables["INPUT_RULE_REMOVE"].Rows.Add(oNewRow);
                            }
                        }

                        //filling rules with PLAN_FINISH_DATE in the date distribution period into dataset for updation
                        if (oDrWithDateRulesAfterForecastArray.Length != 0)
                        {
                            for (int i = 0; i < oDrWithDateRulesAfterForecastArray.Length; i++)
                            {
                                oNewRow = oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].NewRow();

                                oNewRow["PROCESS_ID"] = iTaskId;
                                oNewRow["RULE_ID"] = oDrWithDateRulesAfterForecastArray[i]["RULE_ID"];
                                oNewRow["RULE_DESCRIPTION"] = oDrWithDateRulesAfterForecastArray[i]["RULE_DESCRIPTION"];
                                // Rules with plan data are kept, but their forecast date and value
                                // are cleared with empty strings.
                                oNewRow["FORECAST_FINISH_DATE"] = "";
                                oNewRow["FORECASTED_VALUE"] = "";

                                oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].Rows.Add(oNewRow);
                            }
                        }

                        //filling rules which had finished earlier to forecast started date into dataset for updation with empty FORECASTED_VALUE
                        if (oDrPastDateRulesArray.Length != 0)
                        {
                            for (int i = 0; i < oDrPastDateRulesArray.Length; i++)
                            {
                                oNewRow = oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].NewRow();

                                oNewRow["PROCESS_ID"] = iTaskId;
                                oNewRow["RULE_ID"] = oDrPastDateRulesArray[i]["RULE_ID"];
                                oNewRow["RULE_DESCRIPTION"] = oDrPastDateRulesArray[i]["RULE_DESCRIPTION"];
                                // For past rules only FORECASTED_VALUE is cleared;
                                // FORECAST_FINISH_DATE is left unset in the row.
                                oNewRow["FORECASTED_VALUE"] = "";

                                oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].Rows.Add(oNewRow);
                            }
                        }

                        #endregion

                        #region (3) Updation the RULE_TYPE cycles in the task

                        //Create a transaction to remove the rules and update the SKIP_TASK_RULE_CUSTOM_PROPERTY
                        eTransactionCode = oDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                        // If Begin fails, eTransactionCode is KO, so finally skips the rollback
                        // and KO is returned.
                        if (eTransactionCode == CEnumerator.ReturnCode.KO)
                        {
                            return eRtnCode;
                        }

                        oSql = new List<string>();
                        oParams = new List<string>();

                        oParams.Add(iTaskId.ToString());

                        // SQL 3013 runs inside the transaction before the removals. On failure,
                        // message Radar 26 is added and finally rolls back.
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 3013, oParams));

                        if (oDb.ExecuteSQL(oSql) != CEnumerator.ReturnCode.OK)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Radar, 26));
                            return eRtnCode;
                        }
                        //execute stored procedure to delete the rule from the task and update the SKIP_TASK_RULE_CUSTOM_PROPERTY
                        if (UpdateTask(ref oDsUpdatedTask) != CEnumerator.ReturnCode.OK)
                        {
                            // The first UpdateTask applies the removals and clearings; a failure
                            // returns KO and finally rolls back.
                            return eRtnCode;
                        }

                        //Fetching the details of existing rules after the deletion

                        oSql = new List<string>();
                        oParams = new List<string>();

                        oParams.Add(iTaskId.ToString());
                        // SQL 180 gets the adjusted base date in the invariant "yyyy/MM/dd
                        // HH:mm:ss" form, so the text does not depend on the current culture.
                        oParams.Add(dTempDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 180, oParams));

                        oParams = new List<string>();

                        oParams.Add(iTaskId.ToString());

                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 181, oParams));

                        // Table 0 lists the rules left to reuse, in query order; table 1 supplies
                        // the SL_NO used to number new rules.
                        oDsTemp = oDb.GetData(oSql, false);

                        if (oDsTemp != null && oDsTemp.Tables.Count > 0)
                        {
                            if (oDsTemp.Tables[0].Rows.Count > 0)
                            {
                                oDsTemp.Tables[0].TableName = "RULE_DETAILS";
                            }

                            if (oDsTemp.Tables.Count > 1 && oDsTemp.Tables[1].Rows.Count > 0)
                            {
                                // The next number is the fetched SL_NO plus one, e.g. 7 gives 8.
                                // With no row it stays 1, and a failed parse gives 0 and then 1.
                                Int32.TryParse(oDsTemp.Tables[1].Rows[0]["SL_NO"].ToString(), out iSLNumber);
                                iSLNumber++;
                            }
                        }

                        // A fresh dataset, so the second UpdateTask does not resend the removals
                        // and clearings already applied.
                        oDsUpdatedTask = GetSchemaUpdateTask();

                        if (!oDsUpdatedTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
                        {
                            // Add additional column explicitly.
                            oDsUpdatedTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(Int32));
                        }

                        oNewRow = oDsUpdatedTask.Tables["INPUT_MAIN"].NewRow();

                        oNewRow["PROCESS_ID"] = iTaskId;
                        oNewRow["TASK_ID"] = iTaskId;
                        oNewRow["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;

                        oDsUpdatedTask.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                        //Add column of FORECAST_FINISH_DATE adn FORECASTED_VALUE to the dataset to insert it in the last available rule
                        //if is start with initial actual FORECAST_FINISH_DATE or FORECASTED_VALUE is last available rule once it is modified
                        if (oDrArray.Length != 0 && bIsStartWithIA)
                        {
                            // The chosen rule becomes the starting point of the forecast, with the
                            // adjusted base date and the actual value; for example an actual of 40
                            // is stored as "40".
                            oNewRow = oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].NewRow();

                            oNewRow["PROCESS_ID"] = iTaskId;
                            oNewRow["RULE_ID"] = oDrArray[0]["RULE_ID"];
                            oNewRow["RULE_DESCRIPTION"] = oDrArray[0]["RULE_DESCRIPTION"];
                            oNewRow["FORECAST_FINISH_DATE"] = dTempDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                            oNewRow["FORECASTED_VALUE"] = mActualValue.ToString();

                            oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].Rows.Add(oNewRow);
                        }

                        // Without distribution rows, the second UpdateTask carries only the main
                        // row and possibly the starting-point rule.
                        if (oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Count > 0)
                        {
                            if (strHindrance.ToUpper().Contains("WEEK"))
                            {
                                // Drops the first four characters: "Week 7" leaves " 7", which
                                // TryParse reads as 7 because leading spaces are allowed. Text
                                // that does not parse gives 0.
                                strHindrance = strHindrance.Substring(4, strHindrance.Length - 4);
                                Int32.TryParse(strHindrance, out iWeekCounter);
                            }
                            else if (strHindrance.ToUpper().Contains("MONTH"))
                            {
                                // The same for months: "Month 3" leaves " 3", read as 3.
                                strHindrance = strHindrance.Substring(5, strHindrance.Length - 5);
                                Int32.TryParse(strHindrance, out iMonthCounter);
                            }

                            //updating each day's plan start date and planned value
                            for (int i = 0; i < oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Count; i++)
                            {
                                // Reset on every row, so a created rule gets an empty description
                                // when iStartCycle is neither 0 nor 1.
                                strHindrance = "";

                                //if the rules are not exhausted updating rule_type = 0 with plan start date and planned value
                                //Hindrance = null (as it is EC)
                                if (oDsTemp.Tables[0].Rows.Count > i)
                                {
                                    // Distribution row i goes onto the i-th remaining rule while
                                    // such rules last. With 3 rules and 5 rows, rows 0–2 update
                                    // rules and rows 3–4 create new ones.
                                    oNewRow = oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].NewRow();

                                    oNewRow["PROCESS_ID"] = iTaskId;
                                    oNewRow["RULE_ID"] = oDsTemp.Tables[0].Rows[i]["RULE_ID"];
                                    oNewRow["RULE_DESCRIPTION"] = oDsTemp.Tables[0].Rows[i]["RULE_DESCRIPTION"];
                                    // Convert.ToDateTime throws on a null or non-date DATE; the
                                    // catch below turns that into message 1 and a rollback.
                                    oNewRow["FORECAST_FINISH_DATE"] = Convert.ToDateTime(oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["DATE"]).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                                    oNewRow["FORECASTED_VALUE"] = oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["VALUE"].ToString();

                                    oDsUpdatedTask.Tables["INPUT_RULE_UPDATE"].Rows.Add(oNewRow);
                                }
                                else	//if the rules are exausted creating a new rule under rule_type = 0 with plan start date...
                                {
                                    // A new rule carries RULE_ID 0, RULE_TYPE 1 and the next
                                    // SL_NO.
                                    oNewRow = oDsUpdatedTask.Tables["INPUT_RULE_CREATE"].NewRow();

                                    oNewRow["PROCESS_ID"] = iTaskId;
                                    oNewRow["RULE_ID"] = 0;
                                    oNewRow["RULE_TYPE"] = 1;
                                    oNewRow["SL_NO"] = iSLNumber;

                                    //Hindrance name is not null if the interval is WEEK or MONTH
                                    if (iStartCycle == 0)
                                    {
                                        iCounter = 1;

                                        // Raises the week number until no WBS_TASK_RULES row of
                                        // this task has that description. The counter carries over
                                        // between rows: after "Week 7", with "Week 8" taken, the
                                        // next rule is "Week 9", then "Week 10" if that name is
                                        // free.
                                        while (iCounter > 0)
                                        {
                                            iWeekCounter++;
                                            oDsParams = null;
                                            CSQLManager.MakeParm(ref oDsParams, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                            CSQLManager.MakeParm(ref oDsParams, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, "Week " + iWeekCounter.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                            iCounter = oDb.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDsParams);
                                        }

                                        strHindrance = "Week " + iWeekCounter;
                                    }
                                    else if (iStartCycle == 1)
                                    {
                                        // The same search for the next unused "Month n" name.
                                        iCounter = 1;

                                        while (iCounter > 0)
                                        {
                                            iMonthCounter++;
                                            oDsParams = null;
                                            CSQLManager.MakeParm(ref oDsParams, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                            CSQLManager.MakeParm(ref oDsParams, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, "Month " + iMonthCounter.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                            iCounter = oDb.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDsParams);
                                        }

                                        strHindrance = "Month " + iMonthCounter;
                                    }

                                    //Rule Description is Week (n)/Month (n) or empty
                                    oNewRow["RULE_DESCRIPTION"] = strHindrance;
                                    // Created rules receive DATE as it is, while updated rules get
                                    // the formatted string.
                                    oNewRow["FORECAST_FINISH_DATE"] = oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["DATE"];
                                    oNewRow["FORECASTED_VALUE"] = oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["VALUE"].ToString();

                                    oDsUpdatedTask.Tables["INPUT_RULE_CREATE"].Rows.Add(oNewRow);

                                    //updating the SL number
                                    iSLNumber++;
                                }
                            }
                        }

                        //execute stored procedure to update and create the rules of the task
                        if (UpdateTask(ref oDsUpdatedTask) != CEnumerator.ReturnCode.OK)
                        {
                            // A failure of the second UpdateTask returns KO, and finally rolls
                            // back both phases together.
                            return eRtnCode;
                        }

                        // The marker is reset before the commit, so finally neither commits again
                        // nor rolls back. If the commit fails, KO is returned with the marker
                        // already NONE.
                        if (eTransactionCode == CEnumerator.ReturnCode.OK)
                        {
                            eTransactionCode = CEnumerator.ReturnCode.NONE;

                            // COMMIT this transaction
                            if (oDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                            {
                                oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Commit Failed");
                                return CEnumerator.ReturnCode.KO;
                            }
                        }

                        #endregion

                        // Set only after the commit, so finally takes the success branch only for
                        // a fully applied task.
                        eRtnCode = CEnumerator.ReturnCode.OK;
                    }
                    else
                    {
                        // No rule rows: message 566 is added and KO is returned, with no
                        // transaction begun.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus, 566));
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus, 515));
                }
            }

            #endregion

            #region Exception Handling 
            //Exception Handling 
            catch (Exception oEx)
            {
                // The exception text is passed as the argument of message 1. eRtnCode stays KO, so
                // finally rolls back any open transaction.
                oArgs = new List<string>();
                oArgs.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus, 1, oArgs));
            }
            #endregion

            # region  Finally

            finally
            {
                // A return inside try fixes the returned value before finally runs, so the KO
                // assignments here only change the result when control falls through to the final
                // return, that is after the catch or after normal completion.
                if (eRtnCode == CEnumerator.ReturnCode.OK)
                {
                    if (eTransactionCode == CEnumerator.ReturnCode.OK)
                    {
                        eTransactionCode = CEnumerator.ReturnCode.NONE;

                        // COMMIT this transaction
                        if (oDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : AttachRelatedItem" + "\t" + " Transaction Commit Failed");
                            eRtnCode = CEnumerator.ReturnCode.KO;
                        }
                    }
                }
                else
                {
                    // Any KO path taken after Begin succeeded reaches this rollback.
                    if (eTransactionCode == CEnumerator.ReturnCode.OK)
                    {
                        eTransactionCode = CEnumerator.ReturnCode.NONE;

                        // Roll Back this transaction
                        if (oDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : AttachRelatedItem" + "\t" + " Transaction Rollback Failed");
                            eRtnCode = CEnumerator.ReturnCode.KO;
                        }
                    }
                }

                // Exit is logged on every path, including early returns and caught exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);

                oDiag = null;
                oDb = null;
                oSql = null;
                oParams = null;
                oDsTaskDetails = null;
                oArgs = null;
            }
            #endregion
            return eRtnCode;

        }

        /// <summary>
        /// This method validates the linked object workflow
        /// </summary>
        /// <param name="iTaskId"></param>
        /// <param name="iObjectId"></param>
        /// <param name="eObjectType"></param>
        /// <returns></returns>
        private bool ValidateLinkedObjectWorkflow(int iTaskId, int iObjectId, CEnumerator.Objects eObjectType)
        {
            // Returns false only when the object has a direct or indirect workflow and a workflow
            // run exists for the task; otherwise it returns true. There is no catch, so exceptions
            // reach the caller once finally has run.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = null;
            DataSet oDsWorkflowData = null;
            DataSet oDsWorkflow = null;
            List<string> oArgs = null;
            string strSql = string.Empty;
            bool bDelete = false;
            bool bPresent = false;
            bool bHasItemWorkFlow = false;
            int iRunId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterFunction);

                // Either id below 1 throws with message 2 before any lookup.
                if (iTaskId < 1 || iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus, 2));
                }
                CWorkflow oWorkflow = new CWorkflow(ref moBaton);
                oDb = new CDBManager(ref moBaton);
                // The workflow check is made on the linked object and its type, not on the task.
                if (oWorkflow.HasDirectOrIndirectWF(iObjectId, eObjectType))
                {
                    bHasItemWorkFlow = true;
                }

                // The run lookup is keyed on the task: OBJECT_ID is the task id and OBJECT_TYPE is
                // the code of a WBS task.
                CSQLManager.MakeParm(ref oDsWorkflowData, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDsWorkflowData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.WBS), CEnumerator.DBManager.DBOperators.EQUAL);
                oDb.GetFieldValue("WF_RUN", "RUN_ID", ref iRunId, oDsWorkflowData);
                // A RUN_ID above zero counts as a run; otherwise SQL 81 is tried as a second
                // source.
                if (iRunId > 0)
                {
                    bPresent = true;
                }
                else
                {
                    oArgs = new List<string>();
                    oArgs.Add(iTaskId.ToString());
                    oArgs.Add(1.ToString());
                    // SQL 81 receives the task id and the text "1" as its two arguments.
                    strSql = CSQLManager.GetSQL(CEnumerator.Modules.Nucleus, 81, oArgs);
                    oDsWorkflow = oDb.GetData(strSql, false);
                    //Checks existance of data
                    if (oDsWorkflow == null || oDsWorkflow.Tables.Count < 1)
                    {
                        // A missing result set throws with message 567 instead of treating the
                        // task as having no run.
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus, 567));
                    }

                    //Check for existence of workflow run for the WBS task
                    if (oDsWorkflow.Tables[0].Select("RUN_ID > 0").Length != 0)
                    {
                        // Any row with RUN_ID above zero counts as a run.
                        bPresent = true;
                    }
                }

                //Decision making
                if (bPresent && bHasItemWorkFlow)
                {
                    // Only this pairing gives false: a run without an object workflow, an object
                    // workflow without a run, or neither, all give true.
                    bDelete = false;
                }
                else
                {
                    bDelete = true;
                }
            }
            finally
            {
                // Exit is logged even when an exception is leaving the method.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiag = null;
                oDb = null;
                oDsWorkflowData = null;
                oDsWorkflow = null;
                oArgs = null;
            }
            return bDelete;
        }
    }
}
