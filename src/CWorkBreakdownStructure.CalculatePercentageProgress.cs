/*
 * Recomputes a task's progress in the database and prepares rule rows for it, all through SQL
 * templates fetched from CSQLManager and run by CDBManager. CalculatePercentageProgress checks the
 * task id, calls ValidateCalculatePercentageProgress, reads the task's progress type, budget,
 * contribution flag and parent id, and deletes its manual balance. It then queues a batch of SQL
 * chosen by the progress type, runs the batch, and clears the client override last. FindParentRule
 * works separately on a caller's input DataSet: for Output tasks it fills in a missing parent rule
 * id and creates unique rule descriptions in place. All three methods share moBaton for messages
 * and diagnostics, bracket their work with StartRoutine and EndRoutine diagnosis, and turn any
 * exception into message 1 carrying the exception text.
 */
using System;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Data;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        /// <summary>
        /// Returns SUCCESS after the batch and the override clear both run, FAILURE on a bad id,
        /// failed validation, failed statement or exception, and NO_DATA_FOUND when nothing was
        /// queued. bReCalculateParent adds the clear-before-rollup steps, and sActFinishDate, if
        /// not blank, narrows the Output balance query.
        /// </summary>
        private CEnumerator.ReturnCode CalculatePercentageProgress(int iTaskId, bool bReCalculateParent = false, string sActFinishDate = "")
        {
            // Created before the try, so the finally block can always close the diagnosis,
            // including after the early returns.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Starts as FAILURE, so every early return and the catch path report failure unless a
            // branch sets another code.
            CEnumerator.ReturnCode riReturn = CEnumerator.ReturnCode.FAILURE;


            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartRoutine);

                DataSet loDs = null;
                DataSet loDsParent = null;
                List<string> loParm = null;
                List<string> loSqlParm = null;
                int iContributionTowards = 0;
                int iProgressValType = -1;
                int iParentId = 0;
                int iChildCount = 0;
                decimal dBudgetedQty = 0.0m;


                List<SQL> loLstSql = null;
                string gsSql = string.Empty;



                #region Error-Handling

                // Zero and negative ids are rejected before any database call, and message 2 is
                // added to moBaton.
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return riReturn;
                }

                // Validation adds its own message, so none is added here.
                if (ValidateCalculatePercentageProgress(iTaskId) == CEnumerator.ReturnCode.FAILURE)
                {
                    return riReturn;
                }

                #endregion Error-Handling

                CDBManager loActMgr = new CDBManager(ref moBaton);

                // The child count is checked only when the caller did not already ask for parent
                // recalculation. For example, a CNT of 3 switches the flag on, so the Output,
                // Duration and UserInput branches below queue their clear steps. A CNT of 0 or a
                // missing row leaves the flag false.
                if (!bReCalculateParent)
                {
                    loDsParent = new DataSet();
                    loParm = new List<string>();

                    loParm.Add(iTaskId.ToString());

                    gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_BALANCE_RETRIEVAL.GET_PARENT_COUNT);

                    loLstSql = new List<SQL>();
                    loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                    loDsParent = loActMgr.GetData(loLstSql);

                    if (loDsParent != null && loDsParent.Tables.Count > 0 && loDsParent.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDsParent.Tables[0].Rows[0]["CNT"].ToString(), out iChildCount);
                        if (iChildCount > 0)
                        {
                            bReCalculateParent = true;
                        }
                    }
                }

                loDs = new DataSet();
                loParm = new List<string>();

                loParm.Add(iTaskId.ToString());

                // FilterFields trims the task-detail query to the four columns read below.
                gsSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_BALANCE_RETRIEVAL.GET_TASK_DETAILS),
                                                            "PROGRESS_VALUE_TYPE,BUDGETED_QUANTITY,CONTRIBUTION_TOWARDS,WBS_ID");
                
                loLstSql = new List<SQL>();
                loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                loDs = loActMgr.GetData(loLstSql);
                loLstSql = null;


                // Only the row count of the first table is checked. If the result has no tables,
                // the index throws, and the catch returns FAILURE with message 1.
                if (loDs != null && loDs.Tables[0].Rows.Count > 0)
                {
                    // TryParse writes 0 whenever it fails, so an empty or null column becomes 0
                    // rather than keeping the -1 or 0 set above.
                    int.TryParse(loDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValType);
                    int.TryParse(loDs.Tables[0].Rows[0]["CONTRIBUTION_TOWARDS"].ToString(), out iContributionTowards);
                    decimal.TryParse(loDs.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgetedQty);
                    int.TryParse(loDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out iParentId);

                    loParm = new List<string>();
                    loParm.Add(iTaskId.ToString());

                    // This delete is run at once, outside the batch built below. It has already
                    // taken effect when a later step fails, and also when the type matches no
                    // branch.
                    gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.DELETE_MANUAL_BALANCE, loParm);
                    if (loActMgr.ExecuteSQL(gsSql) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        riReturn = CEnumerator.ReturnCode.FAILURE;
                        return riReturn;
                    }

                    // Output tasks get the longest batch. It can clear the previous figures,
                    // recompute the balance from output, insert the percentage and balance, then
                    // compute the budgeted, PV, EV and AC values. The queries are queued in that
                    // order and run together later.
                    if (iProgressValType == (int)CEnumerator.ProgressValueType.Output)
                    {
                        loSqlParm = new List<string>();
                        // A fresh list is built, so the queries in this branch take the task id
                        // first and the finish-date filter slot second.
                        loParm = new List<string>();

                        loParm.Add(iTaskId.ToString());

                        loLstSql = new List<SQL>();

                        // These clears run ahead of the balance query only when the task was found
                        // to have children or the caller asked for it.
                        if (bReCalculateParent)
                        {
                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.CLEAR_BALANCE_BEFORE_ROLLUP);                            
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.CLEAR_PERCENTAGE_BEFORE_ROLLUP);                            
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });
                        }


                        // A non-blank date is parsed with Convert.ToDateTime under the current
                        // culture and written back in the invariant yyyy/MM/dd HH:mm:ss.fff form.
                        // An unparseable date throws and ends in the catch.
                        if (sActFinishDate.Trim().Length > 0)
                        {
                            loParm.Add(@" AND TR_U.ACT_FINISH_DATE >= N*_NCS_SINGLE_QUOTES_*" + Convert.ToDateTime(sActFinishDate.Trim()).ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*");
                        }
                        else
                        {
                            // The empty string keeps the second parameter slot present when no
                            // date filter applies.
                            loParm.Add("");
                        }

                        // This GetSQL call passes loParm, so the task id and the optional date
                        // clause go into the template here, and not only through the Parameter
                        // property.
                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.GET_OUTPUT_BALANCE_FORSINGLETASK, loParm);
                        loLstSql.Add(new SQL { Query = gsSql });
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.INSERT_PERCENTAGE_FORSINGLETASK);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        // The balance row is inserted only for a task that contributes to balance
                        // and has a positive budget. A budgeted quantity of 0, or a value that
                        // failed to parse and became 0, skips it.
                        if (iContributionTowards != (int)CEnumerator.BalanceContribution.DoesnotcontributetowardsBalance 
                            && dBudgetedQty > 0.0m)
                        {
                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.INSERT_BALANCE_FORSINGLETASK);
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });
                        }

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.POPULATE_ACT_PERCENT_PROGRESS);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.COMPUTE_BUDGETED_VALUE);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.COMPUTE_PV_VALUE);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.COMPUTE_EV_VALUE);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.COMPUTE_AC_VALUE);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1211);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1212);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });
                    }

                    else if (iProgressValType == (int)CEnumerator.ProgressValueType.Duration)
                    {
                        loSqlParm = new List<string>();
                        loLstSql = new List<SQL>();

                        loParm.Add(iTaskId.ToString());

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.GET_REMAINING_DURATION);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        if (bReCalculateParent)
                        {
                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.CLEAR_BALANCE_BEFORE_ROLLUP);
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.RE_CALC_DURTN_PERCENT_PROG_BEFORE_ROLLUP);
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });
                        }

                        // The duration balance and the remaining-duration rows are cleared only
                        // when the task contributes to balance. The budget is not checked here.
                        if (iContributionTowards != (int)CEnumerator.BalanceContribution.DoesnotcontributetowardsBalance)
                        {
                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.CLEAR_DURATION_BALANCE_BEFORECAL);
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.DELETE_REMAINING_DURATION);
                            loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });
                        }

                        // The lists are rebuilt. The inner list gives the task id to the
                        // created-at date fragment, and the outer list holds the parent WBS id and
                        // that fragment, so the final query is scoped by parent and dates.
                        loSqlParm = new List<string>();
                        loParm = new List<string>();
                        loSqlParm.Add(iTaskId.ToString());
                        loParm.Add(iParentId.ToString());
                        loParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.GET_CREATED_AT_WHEREDATES, loSqlParm));

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.POPULATE_REMAINING_DURATION, loParm);
                        // No Parameter is set because GetSQL has already put the parent id and the
                        // fragment into the query text.
                        loLstSql.Add(new SQL { Query = gsSql });
                    }

                    else if (iProgressValType == (int)CEnumerator.ProgressValueType.Weightage)
                    {
                        // Weightage tasks use only the parent id and the created-at fragment.
                        // Query 1029 is added only when the task contributes to balance.
                        loLstSql = new List<SQL>();

                        loSqlParm = new List<string>();
                        loParm = new List<string>();
                        loSqlParm.Add(iTaskId.ToString());
                        loParm.Add(iParentId.ToString());
                        loParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.GET_CREATED_AT_WHEREDATES, loSqlParm));

                        if (iContributionTowards != (int)CEnumerator.BalanceContribution.DoesnotcontributetowardsBalance)
                        {
                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1029, loParm);
                            loLstSql.Add(new SQL { Query = gsSql });
                        }

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.POPULATE_REMAINING_DURATION, loParm);
                        loLstSql.Add(new SQL { Query = gsSql });
                    }
                    else if (iProgressValType == (int)CEnumerator.ProgressValueType.UserInput)
                    {
                        loLstSql = new List<SQL>();
                        loSqlParm = new List<string>();

                        loParm = new List<string>();
                        loParm.Add(iTaskId.ToString());

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.CLEAR_BALANCE_BEFORE_ROLLUP);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        // Query 1156 takes the parent id and the date fragment put into its text.
                        // Queries 1159 and 1157 each get their own one-item list with the task id.
                        loSqlParm = new List<string>();
                        loParm = new List<string>();
                        loSqlParm.Add(iTaskId.ToString());
                        loParm.Add(iParentId.ToString());
                        loParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.GET_CREATED_AT_WHEREDATES, loSqlParm));

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1156, loParm);
                        loLstSql.Add(new SQL { Query = gsSql });

                        loParm = new List<string>();
                        loParm.Add(iTaskId.ToString());

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1159);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        loParm = new List<string>();
                        loParm.Add(iTaskId.ToString());

                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1157);
                        loLstSql.Add(new SQL { Query = gsSql, Parameter = loParm });

                        if (iContributionTowards != (int)CEnumerator.BalanceContribution.DoesnotcontributetowardsBalance
                            && dBudgetedQty > 0.0m)
                        {
                            loSqlParm = new List<string>();
                            loParm = new List<string>();
                            loSqlParm.Add(iTaskId.ToString());
                            loParm.Add(iParentId.ToString());
                            loParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.GET_CREATED_AT_WHEREDATES, loSqlParm));

                            gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1158, loParm);
                            loLstSql.Add(new SQL { Query = gsSql });
                        }
                    }

                }

                // loLstSql stays null when the task row was not found or the type matches no
                // branch, which leads to NO_DATA_FOUND below.
                if (loLstSql != null && loLstSql.Count > 0)
                {
                    // The whole queued list goes to ExecuteSQL in one call. A failure there
                    // returns FAILURE before the client override is touched.
                    if (loActMgr.ExecuteSQL(loLstSql) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        loParm = new List<string>();

                        loParm.Add(iTaskId.ToString());

                        // The override is cleared only after the batch succeeds. A failure here
                        // still returns FAILURE, although the batch has already run.
                        gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_ROLLUP_PERCENTAGE.CLEAR_CLIENT_OVERRIDE, loParm);
                        if (loActMgr.ExecuteSQL(gsSql) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            riReturn = CEnumerator.ReturnCode.FAILURE;
                            return riReturn;
                        }
                        riReturn = CEnumerator.ReturnCode.SUCCESS;
                        return riReturn;
                    }
                    riReturn = CEnumerator.ReturnCode.FAILURE;
                    return riReturn;
                }
                // Reached only when nothing was queued, for example an unknown type or a missing
                // task row, and after the manual-balance delete if the row existed.
                riReturn = CEnumerator.ReturnCode.NO_DATA_FOUND;
            }
            catch (Exception ex)
            {
                // The exception text goes into message 1, and riReturn is still FAILURE because
                // every success path has already returned.
                List<string> loParms = new List<string>();
                loParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, loParms));
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndRoutine);
                loDiag = null;
            }

            return riReturn;
        }

        /// <summary>
        /// Works on oDsInput in place: it needs the INPUT_MAIN and INPUT_RULE_CREATE tables and
        /// writes PARENT_RULE_ID and RULE_DESCRIPTION back into the rows. It returns SUCCESS when
        /// the task row exists, whether or not any row changed. Tasks of any type other than Output
        /// are left as they are.
        /// </summary>
        private CEnumerator.ReturnCode FindParentRule(DataSet oDsInput)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton); CDBManager loDB = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode riReturn = CEnumerator.ReturnCode.FAILURE; DataSet loDs = null; DataSet loDsTemp = null;
            bool bCanRun = true; List<string> loParm = null; int iTaskId = -1; int iProgType = -1;
            int iPreviousParentRuleId = -1; int iParentRuleId = -1;

            List<SQL> loLstSql = null;
            string gsSql = string.Empty;
            string sDescription = string.Empty;
            string sTempDescription = string.Empty;
            string sTReportIdKeywrd = string.Empty;
            int iRuleCount = 0; bool bRecFound = false;
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartRoutine);

                #region Error-Handling

                //Return Failure
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));                    
                    return riReturn;
                }

                #endregion Error-Handling

                // Only the first INPUT_MAIN row is read. A TASK_ID that fails to parse becomes 0
                // and then finds no task, giving message 26.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                loDB = new CDBManager(ref moBaton);
                loParm = new List<string>();
                loParm.Add(iTaskId.ToString());
                gsSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_TASK_COMPLETION.GET_TASK_DETAIL, loParm), 
                                                                        "PROGRESS_VALUE_TYPE");

                loDs = loDB.GetData(gsSql, false);

                if (loDs == null || loDs.Tables.Count < 1 || loDs.Tables[0].Rows.Count < 1)
                {
                    bCanRun = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBSTASKRULES, 26/*Task details not found*/));
                    return riReturn;
                }

                // Parsing only non-empty text keeps iProgType at -1 for an empty column, where
                // TryParse would otherwise set 0.
                if (loDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                {
                    int.TryParse(loDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgType);
                }

                if (iProgType == (int)CEnumerator.ProgressValueType.Output)
                {
                    // iPreviousParentRuleId carries over from row to row, so rows that share a
                    // parent rule in sequence share one counter.
                    for (int i = 0; i < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; i++)
                    {

                        iParentRuleId = 0;
                        sDescription = string.Empty;
                        sTReportIdKeywrd = string.Empty;
                        sTempDescription = string.Empty;
                        bRecFound = false;
                        int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString(), out iParentRuleId);

                        // Rows without an actual finish date are left unchanged, but their parsed
                        // parent id still updates iPreviousParentRuleId at the end of the loop.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Trim().Length > 0)
                        {                            
                            // With no parent given, the rule matching the task and this finish
                            // date becomes the parent, and its description seeds the new one. If
                            // no rule matches, the parent id stays 0 and the description stays
                            // empty.
                            if (iParentRuleId <= 0)
                            {
                                loDsTemp = new DataSet();
                                loParm = new List<string>();
                                loParm.Add(iTaskId.ToString()); 
                                loParm.Add(Convert.ToDateTime(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));

                                gsSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_TASK_COMPLETION.GET_RULE_WITH_ACT_FIN_DT);
                                List<SQL> loLstSqlTemp = new List<SQL>();
                                loLstSqlTemp.Add(new SQL { Query = gsSql, Parameter = loParm });
                                loDsTemp = loDB.GetData(loLstSqlTemp);

                                if (loDsTemp != null && loDsTemp.Tables.Count > 0 && loDsTemp.Tables[0].Rows.Count > 0)
                                {                                    
                                    int.TryParse(loDsTemp.Tables[0].Rows[0]["RULE_ID"].ToString(), out iParentRuleId);

                                    oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"] = loDsTemp.Tables[0].Rows[0]["RULE_ID"];                                    
                                    sDescription = loDsTemp.Tables[0].Rows[0]["RULE_DESCRIPTION"].ToString();
                                }
                            }
                            else if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"].ToString().Trim().Length == 0)
                            {
                                loDsTemp = new DataSet();
                                CSQLManager.MakeParm(ref loDsTemp, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref loDsTemp, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, iParentRuleId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                loDB.GetFieldValue<string>("WBS_TASK_RULES", "RULE_DESCRIPTION", ref sDescription, loDsTemp);
                            }

                            // Only rows with a blank RULE_DESCRIPTION get a generated description,
                            // so a description supplied by the caller is kept.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"].ToString().Trim().Length == 0)
                            {
                                sTReportIdKeywrd = (string)CMsgManager.GetMessage(CEnumerator.Modules.WBS, 464);
                                // The counter restarts when the parent rule changes from the
                                // previous row. Otherwise it continues from where the previous
                                // row's search left off.
                                if (iPreviousParentRuleId != iParentRuleId)
                                {
                                    iRuleCount = 0;
                                }

                                // The first number tried is the stored count for this task, parent
                                // and keyword, plus one. For example, a CNT of 2 starts the search
                                // at 3. With no result row, the search starts at 0.
                                if (iRuleCount == 0)
                                {
                                    loParm = new List<string>();
                                    loParm.Add(iTaskId.ToString()); loParm.Add(iParentRuleId.ToString());
                                    loParm.Add(sTReportIdKeywrd.ToString());

                                    loLstSql = new List<SQL>();
                                    loLstSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_TASK_COMPLETION.GET_RULE_COUNT_FORKEYWORD, loParm) });
                                    loDsTemp = new DataSet();
                                    loDsTemp = loDB.GetData(loLstSql);

                                    if (loDsTemp != null && loDsTemp.Tables.Count > 0 && loDsTemp.Tables[0].Rows.Count > 0)
                                    {
                                        int.TryParse(loDsTemp.Tables[0].Rows[0]["CNT"].ToString(), out iRuleCount);
                                        iRuleCount ++;
                                    }                                
                                }                                
                                // The loop tries descriptions until none exists for this task.
                                // With a seed of Base and the keyword text K, it tries "Base -
                                // K3", then "Base - K4", and so on. Without a seed it tries "K3".
                                // On exit the counter is one past the number used.
                                while (bRecFound == false)
                                {
                                    if(sDescription != null && sDescription.Trim().Length > 0)
                                    {
                                        sTempDescription = (sDescription + " - " + sTReportIdKeywrd + iRuleCount);
                                    }
                                    else  
                                    { sTempDescription = (sTReportIdKeywrd + iRuleCount) ; }
                                    // loDsTemp is reset to null so the filter is built fresh from
                                    // the task id and the candidate description only.
                                    loDsTemp = null;
                                    CSQLManager.MakeParm(ref loDsTemp, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    CSQLManager.MakeParm(ref loDsTemp, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sTempDescription, CEnumerator.DBManager.DBOperators.EQUAL);
                                    if (loDB.GetRowCount("WBS_TASK_RULES", "RULE_ID", loDsTemp) == 0)
                                    {
                                        bRecFound = true;
                                    }

                                    iRuleCount++;
                                    
                                }
                                // Only the row in the input set is updated. No rule is inserted
                                // here, so two rows with different parents can both receive a
                                // description that is free at this moment.
                                oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"] = sTempDescription;

                            }
                        }

                        iPreviousParentRuleId = iParentRuleId;
                    }
                }

                if (bCanRun)
                {
                    riReturn = CEnumerator.ReturnCode.SUCCESS;
                }


            }
            catch (Exception ex)
            {
                List<string> loParms = new List<string>();
                loParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, loParms));                
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndRoutine);
                loDiag = null; loDB = null;
            }

            return riReturn;
        }

        /// <summary>
        /// Fails only when the configuration does not let actual quantity exceed planned quantity,
        /// the task is of Output type, and its cumulative earned value is greater than the budgeted
        /// quantity. In every other case it succeeds.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCalculatePercentageProgress(int iTaskId)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode riReturn = CEnumerator.ReturnCode.FAILURE;
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartRoutine);
                DataSet loDs = null;
                List<string> loParm = null;
                List<string> loSqlExcp = null;
                int iProgType = -1;
                decimal dBudgQty = 0.0m; decimal dCumQty = 0.0m;
                

                List<SQL> loLstSql = null;

                #region Error-Handling

                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return riReturn;
                }

                #endregion Error-Handling




                CDBManager loActMgr = new CDBManager(ref moBaton);

                int iActQtyCanExceedPlannedQty = 0;
                // A configuration value other than 0 skips the whole check and returns SUCCESS.
                loActMgr.GetFieldValue("CONFIG_WBS", "ACT_QTY_CAN_EXCEED_PLANNED_QTY", ref iActQtyCanExceedPlannedQty);

                if (iActQtyCanExceedPlannedQty == 0)
                {
                    loDs = new DataSet();                    
                    loParm = new List<string>();
                    loSqlExcp = new List<string>();

                    loParm.Add(iTaskId.ToString());

                    loLstSql = new List<SQL>();
                    // Both queries go in one GetData call. The task details come back as table 0
                    // and the cumulative performance quantity as table 1.
                    loLstSql.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_BALANCE_RETRIEVAL.GET_TASK_DETAILS), 
                                                                        "PROGRESS_VALUE_TYPE,BUDGETED_QUANTITY"), Parameter = loParm });
                    loLstSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, SQL_BALANCE_RETRIEVAL.GET_CUMULATIVE_PERFORMANCE_QTY), Parameter = loParm });


                    loDs = loActMgr.GetData(loLstSql, false);
                  
                    if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgType);
                        // A budget that fails to parse is treated as 0, so any positive earned
                        // value then fails the check.
                        decimal.TryParse(loDs.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dBudgQty);
                    }

                    if (iProgType == (int)CEnumerator.ProgressValueType.Output)
                    {
                        // A missing performance row leaves the cumulative quantity at 0, which
                        // always passes.
                        if (loDs.Tables.Count > 1 && loDs.Tables[1].Rows.Count > 0)
                        {
                            decimal.TryParse(loDs.Tables[1].Rows[0]["EARNED_VALUE"].ToString(), out dCumQty);
                        }

                        // The comparison is strict. With a budget of 100, an earned value of 100
                        // passes and 120 fails with message 317.
                        if (dCumQty > dBudgQty)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 317)/*Cumulative Quantity exceeds Planned Quantity.             Please update Quantity before calculating progress*/);
                            return riReturn;
                        }
                    }
                }

                // Reached when the check is switched off, the type is not Output, or the quantity
                // is within the budget.
                riReturn = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                List<string> loParms = new List<string>();
                loParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, loParms));
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndRoutine);
                loDiag = null;
            }

            return riReturn;
        }
    }
}
