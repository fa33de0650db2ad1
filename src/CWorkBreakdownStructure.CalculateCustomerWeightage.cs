/*
 * Three task-progress routines for a work breakdown structure, each built from numbered SQL
 * statements fetched through CSQLManager.GetSQL and run through CDBManager, with problems reported
 * by adding entries to moBaton.Messages and a CEnumerator.ReturnCode returned.
 * InheritRulesetToTask finds the one ruleset whose link criteria match a task and passes that
 * ruleset's criteria to UpdateTask as new rule rows. CalculateCustomerWeightage resets and
 * recomputes weightage for a WBS, either on a package-based path or a level-by-level path. It runs
 * some statements at once and queues the rest for one ordered run at the end.
 * UpdateWBSActualPercentage makes four passes over the WBS tasks, updating percentages and status
 * and queuing a scheduled process request for each task it touches. Every method calls
 * WrenchDiagnosis with BEGIN on entry and END in its finally block, and an exception leaves the
 * result at Failure with the message recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Finds the ruleset whose link criteria match this task and passes that ruleset's criteria
        /// to UpdateTask. The candidate ruleset rows come from SQL 141, and each candidate is
        /// tested with SQL 142. The matches from all candidates are merged into one table, and
        /// exactly one match is required. The criteria of that ruleset (TRR SQL 100) become
        /// INPUT_RULE_CREATE rows under a single INPUT_MAIN row. The method returns Warning when
        /// nothing can be inherited, Failure with the WBS 26 message when a query returns no
        /// tables, and Success otherwise, including when the matched ruleset id is not positive.
        /// </summary>
        public CEnumerator.ReturnCode InheritRulesetToTask(int iTaskID)
        {
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;
            DataSet dsRuleConfig = null;
            DataSet dsRuleConfigData = null;
            DataSet dsRuleCriteria = null;
            DataRow dr;
            DataSet dsRuleData = null;
            List<string> errorIn;
            int taskrulesetId = -1;
            int iRuleID = -1;
            DataSet dsTaskRuleDataMain = null;
            List<string> ahere = new List<string>();
            int iWBSId = 0;
            List<string> argcol = new List<string>();
            string sCustcompPercentage = string.Empty;
            CDiagnostics oMyDiag = new CDiagnostics(ref moBaton);
            new CTools(ref moBaton);
            CDBManager oDbMgr;

            try
            {
                oMyDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                errorIn = new List<string>();
                ahere = new List<string>();
                argcol = new List<string>();
                // Create an instance of the database manager object
                oDbMgr = new CDBManager(ref moBaton);

                ahere.Add(iTaskID.ToString());
                // Setup fields
                argcol.Add("ORDER_ID");
                argcol.Add("TASK_LINK_CRITERIA");
                argcol.Add("RULE_SET_ID");
                // Both statements take the task id and go to the database in one GetData call. The
                // code reads table 0 as the SQL 141 result, holding ORDER_ID, TASK_LINK_CRITERIA
                // and RULE_SET_ID per candidate. It reads table 1 as the SQL 100 result, holding
                // RULE_SET_ID.
                errorIn.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 141, ahere), string.Join(",", argcol)));
                errorIn.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 100, ahere), "RULE_SET_ID"));
                dsRuleConfig = new DataSet();
                dsRuleConfig = oDbMgr.GetData(errorIn, false);
                // With no result at all, the method adds the WBS 26 message and returns Failure,
                // the initial value of rc.
                if (dsRuleConfig == null || dsRuleConfig.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26));
                    return (rc);
                }
                else
                {
                    // A task with no candidate rulesets returns Warning and adds no message.
                    if (dsRuleConfig.Tables[0].Rows.Count == 0)
                    {
                        return (CEnumerator.ReturnCode.Warning);
                    }
                    else
                    {
                        // When the second result holds exactly one row, the method returns Warning
                        // before testing any candidate. Zero rows, or two or more rows, let the
                        // method continue.
                        if (dsRuleConfig.Tables[1].Rows.Count == 1)
                        {
                            return (CEnumerator.ReturnCode.Warning);
                        }
                    }
                }

                // The order id is read from the first candidate row only and is reused in every
                // SQL 142 statement. int.TryParse leaves 0 when the value does not parse.
                int.TryParse(dsRuleConfig.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iWBSId);
                errorIn = new List<string>();
                ahere = new List<string>();
                // Builds one SQL 142 statement per candidate row. The arguments go in this order:
                // ruleset id, criteria text, order id, task id.
                for (int i4 = 0; i4 < dsRuleConfig.Tables[0].Rows.Count; i4++)
                {
                    sCustcompPercentage = string.Empty;
                    ahere = new List<string>();
                    // A RULE_SET_ID that does not parse becomes 0 here, and that 0 is still sent
                    // as the ruleset argument.
                    int.TryParse(dsRuleConfig.Tables[0].Rows[i4]["RULE_SET_ID"].ToString(), out taskrulesetId);
                    sCustcompPercentage = dsRuleConfig.Tables[0].Rows[i4]["TASK_LINK_CRITERIA"].ToString();
                    if (sCustcompPercentage.Length > 0)
                    {
                        // Each single quote in the criteria text is replaced with the marker token
                        // before the text is placed into the SQL statement.
                        sCustcompPercentage = sCustcompPercentage.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                    }

                    ahere.Add(taskrulesetId.ToString());
                    ahere.Add(sCustcompPercentage.ToString());
                    ahere.Add(iWBSId.ToString());
                    ahere.Add(iTaskID.ToString());
                    errorIn.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 142, ahere));
                }
                if (errorIn.Count > 0)
                {
                    dsRuleConfigData = new DataSet();
                    // All candidate statements run in one batch, so the result can hold one table
                    // per candidate, in the order the statements were added.
                    dsRuleConfigData = oDbMgr.GetData(errorIn, false);
                    if (dsRuleConfigData == null || dsRuleConfigData.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26));
                        return (rc);
                    }
                    dsRuleData = new DataSet();
                    // Clone copies the table structure without rows. All result tables are then
                    // merged into table 0, which gathers every candidate's matches in one place.
                    // For example, with three candidates of which only the second matches, table 0
                    // ends with that single row.
                    dsRuleData = dsRuleConfigData.Clone();
                    for (int i7 = 0; i7 < dsRuleConfigData.Tables.Count; i7++)
                    {
                        dsRuleData.Tables[0].Merge(dsRuleConfigData.Tables[i7]);
                    }
                }
                // Exactly one matching row is required. No match, or two or more matches (for
                // example, two rulesets whose criteria both fit the task), returns Warning and
                // inherits nothing.
                if (dsRuleData == null || dsRuleData.Tables.Count == 0 || dsRuleData.Tables[0].Rows.Count == 0 || dsRuleData.Tables[0].Rows.Count > 1)
                {
                    rc = CEnumerator.ReturnCode.Warning;
                    return (rc);
                }
                int.TryParse(dsRuleData.Tables[0].Rows[0]["RULE_SET_ID"].ToString(), out iRuleID);
                // A RULE_SET_ID of 0 or less, including one that did not parse, skips inheritance
                // and falls through to Success.
                if (iRuleID > 0)
                {
                    errorIn = new List<string>();
                    ahere = new List<string>();
                    ahere.Add(iRuleID.ToString());
                    errorIn.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRR, 100, ahere));

                    dsRuleCriteria = new DataSet();
                    dsRuleCriteria = oDbMgr.GetData(errorIn, false);
                    if (dsRuleCriteria == null || dsRuleCriteria.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26));
                        return (rc);
                    }
                    dsTaskRuleDataMain = new DataSet();

                    // GetSchemaUpdateTask supplies the UpdateTask input tables. The
                    // SKIP_TASK_RULE_CUSTOM_PROPERTY column is added only when that schema lacks
                    // it, so adding it never fails as a duplicate column.
                    dsTaskRuleDataMain = GetSchemaUpdateTask();
                    if (!dsTaskRuleDataMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
                        dsTaskRuleDataMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
                    dr = dsTaskRuleDataMain.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID carries the same task id that each INPUT_RULE_CREATE row below
                    // receives.
                    dr["PROCESS_ID"] = iTaskID;
                    dr["TASK_ID"] = iTaskID;
                    dr["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
                    dsTaskRuleDataMain.Tables["INPUT_MAIN"].Rows.Add(dr);
                    // AcceptChanges marks the main row as unchanged before any rule rows exist.
                    // The rule rows added after this call stay in the Added state.
                    dsTaskRuleDataMain.AcceptChanges();

                    // Adds one rule row per criterion row of the ruleset, keeping the query's row
                    // order.
                    for (int i8 = 0; i8 < dsRuleCriteria.Tables[0].Rows.Count; i8++)
                    {
                        dr = dsTaskRuleDataMain.Tables["INPUT_RULE_CREATE"].NewRow();
                        dr["PROCESS_ID"] = iTaskID;
                        dr["RULE_ID"] = dsRuleCriteria.Tables[0].Rows[i8]["RULE_ID"];
                        dr["SL_NO"] = dsRuleCriteria.Tables[0].Rows[i8]["SL_NO"];

                        // Every inherited rule gets RULE_TYPE 0, whatever it had in the ruleset.
                        dr["RULE_TYPE"] = 0;

                        dr["RULE_DESCRIPTION"] = dsRuleCriteria.Tables[0].Rows[i8]["RULE_DESCRIPTION"].ToString();
                        // The source columns differ in name from the targets.
                        // COMPLETION_PERCENTAGE_RULE feeds COMPLETION_PERCENTAGE, and
                        // COMPLETION_CUST_PERCENTAGE_RULE feeds CUST_PLANNED_VALUE.
                        dr["COMPLETION_PERCENTAGE"] = dsRuleCriteria.Tables[0].Rows[i8]["COMPLETION_PERCENTAGE_RULE"];
                        dr["FORECAST_FINISH_DATE"] = dsRuleCriteria.Tables[0].Rows[i8]["FORECAST_FINISH_DATE"];
                        dr["PLAN_FINISH_DATE"] = dsRuleCriteria.Tables[0].Rows[i8]["PLAN_FINISH_DATE"];
                        dr["CUST_PLANNED_VALUE"] = dsRuleCriteria.Tables[0].Rows[i8]["COMPLETION_CUST_PERCENTAGE_RULE"];

                        dsTaskRuleDataMain.Tables["INPUT_RULE_CREATE"].Rows.Add(dr);
                    }

                    //call update task
                    if (dsTaskRuleDataMain.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                    {
                        // UpdateTask is called only when the ruleset has at least one criterion.
                        // Any result other than Success is returned unchanged. A ruleset with no
                        // criteria ends in Success with no update.
                        rc = UpdateTask(ref dsTaskRuleDataMain);
                        if (rc != CEnumerator.ReturnCode.Success)
                        {
                            return (rc);
                        }
                    }
                }
                rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The raw exception text is added without a message template. rc is never set to
                // Success before any call that can throw, so it stays at Failure here.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // The finally block also runs on every early return, so each BEGIN diagnosis is
                // paired with an END.
                oMyDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oMyDiag = null;
                oDbMgr = null;
                errorIn = null;
                dsRuleData = null;
                dr = null;                
                ahere = null;
                dsRuleCriteria = null;
                dsRuleConfig = null;
                dsRuleConfigData = null;
                dsTaskRuleDataMain = null;
            }
        
            return (rc);
        }

        /// <summary>
        /// Method to calculate customer weightage of tasks
        /// </summary>
        /// <param name="iWBSId"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CalculateCustomerWeightage(int iWBSId)
        {
            // Statements are kept in two lists. StatementsB is executed as soon as it is built
            // inside the level-based branch. StatementsA collects statements in the order of the
            // code and runs them all at the end. Either path therefore updates the database in a
            // fixed sequence.
            CDiagnostics oMyDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;
            DataSet dsQueryResult = null;
            DataSet dsTaskGenericParm = null;
            List<string> aErrorMessage = null;
            List<string> arr = null;
            string sSQL = string.Empty;
            string sParm = string.Empty;
            List<string> StatementsB = new List<string>();
            List<string> StatementsA = new List<string>();
            int iWBSLevel = -1;
            int taskId = -1;
            int iWBSTLevel = 0;
            int iWBSGlobal = 0;
            int iIsPackageBasedProgress = 0;
            try
            {
                oMyDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                // A negative id is rejected with the BLR 2 message. Zero is accepted.
                if (iWBSId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLR, 2));
                    return rc;
                }

                // Setup fields
                arr = new List<string>();
                arr.Add(iWBSId.ToString());
                // Only three fields of the WBS row from SQL 1 are kept: IS_PACKAGE_BASED_PROGRESS,
                // AREA_RELEASED and ROLLUP_WBS_WEIGHTAGE.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1, arr), "IS_PACKAGE_BASED_PROGRESS,AREA_RELEASED,ROLLUP_WBS_WEIGHTAGE");

                //Create a new instance of the database access layer
                oDbMgr = new CDBManager(ref moBaton);

                //Initialize dataset
                dsQueryResult = new DataSet();
                dsQueryResult = oDbMgr.GetData(sSQL, false);
                // A missing WBS row adds the BLR 561 message and returns Failure.
                if (dsQueryResult == null || dsQueryResult.Tables.Count < 1 || dsQueryResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLR, 561));
                    return rc;
                }

                int.TryParse(dsQueryResult.Tables[0].Rows[0]["IS_PACKAGE_BASED_PROGRESS"].ToString(), out iIsPackageBasedProgress);
                // ROLLUP_WBS_WEIGHTAGE is read into iWBSTLevel. On the level-based path, a value
                // of 1 runs SQL 1196 for each level before the weights are reset.
                int.TryParse(dsQueryResult.Tables[0].Rows[0]["ROLLUP_WBS_WEIGHTAGE"].ToString(), out iWBSTLevel);
                // The USE_SUM_OF_WEIGHTAGE setting of CONFIG_WBS is read into iWBSGlobal. A value
                // of 1 selects SQL 1114, 1134 and 1136. Any other value selects SQL 1084, 1135 and
                // 1137.
                oDbMgr.GetFieldValue("CONFIG_WBS", "USE_SUM_OF_WEIGHTAGE", ref iWBSGlobal, null);

                if (iIsPackageBasedProgress == 1)
                {
                    bool bAreaReleased = false;
                    int iAreaRelease = 0;

                    // DBNull.ToString() returns an empty string, so both tests are false only for
                    // DBNull, and bAreaReleased is false only then. AREA_RELEASED "0" or "abc"
                    // parses to 0 and is rejected with the BLR 248 message. A DBNull value passes
                    // on to the resets.
                    if (!dsQueryResult.Tables[0].Rows[0]["AREA_RELEASED"].ToString().Equals(string.Empty) || dsQueryResult.Tables[0].Rows[0]["AREA_RELEASED"] != System.DBNull.Value)
                    {
                        bAreaReleased = true;
                    }
                    int.TryParse(dsQueryResult.Tables[0].Rows[0]["AREA_RELEASED"].ToString(), out iAreaRelease);

                    if (bAreaReleased && iAreaRelease <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLR, 248));
                        return rc;
                    }

                    dsTaskGenericParm = new DataSet();
                    // CONTRIBUTION_TO_PROJECT and CUST_WEIGHTAGE are set to 0 through SQL 1132,
                    // which becomes the first statement of StatementsA and so runs first.
                    CSQLManager.MakeParm(ref dsTaskGenericParm, "CONTRIBUTION_TO_PROJECT", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.EqualsTo);
                    CSQLManager.MakeParm(ref dsTaskGenericParm, "CUST_WEIGHTAGE", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.EqualsTo);
                    sParm = string.Empty;
                    sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTaskGenericParm);

                    // Add to statements
                    arr = new List<string>();
                    arr.Add(sParm);
                    arr.Add(iWBSId.ToString());
                    StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1132, arr));

                    // Setup arguments and get statement to get leaf tasks
                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    // The WBS id and "2" are the two arguments of the leaf-task statement chosen
                    // just below.
                    arr.Add("2");
                    if (iWBSGlobal == 1)
                    {
                        StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1114, arr));
                    }
                    else
                    {
                        StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1084, arr));
                    }
                }

                // Setup arguments for the Sql to get the tasks in the WBS
                arr = new List<string>();
                arr.Add(iWBSId.ToString());
                // Get statement and check for failure
                StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1090, arr));

                if (iIsPackageBasedProgress == 1)
                {
                    // Setup arguments for the Sql to update task 
                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    // The package path ends its queue with SQL 1091 and then SQL 1086. No
                    // statements are run until the final loop.
                    StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1091, arr));

                    // Setup the Sql to Validate filter criteria for Task Rules
                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1086, arr));

                }
                else
                {
                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    // SQL 36 supplies TASK_LEVEL. If that query returns no row, iWBSLevel stays -1
                    // and every per-level loop below runs zero times. For example, with TASK_LEVEL
                    // 2, SQL 1196 runs for levels 2, 1 and 0; SQL 1134 or 1135 is queued for
                    // levels 0, 1 and 2; and SQL 1138 and 1167 are queued for levels 2 and 1.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 36, arr);

                    //Create a new instance of the database access layer
                    oDbMgr = new CDBManager(ref moBaton);

                    //Initialize dataset
                    dsQueryResult = new DataSet();
                    dsQueryResult = oDbMgr.GetData(sSQL, false);
                    if (dsQueryResult != null && dsQueryResult.Tables.Count > 0 && dsQueryResult.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsQueryResult.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iWBSLevel);
                    }

                    if (iWBSTLevel == 1)
                    {
                        StatementsB = new List<string>();
                        // The rollup statements are built from the deepest level up to level 0.
                        for (int j = iWBSLevel; j >= 0; j--)
                        {
                            arr = new List<string>();
                            arr.Add(iWBSId.ToString());
                            arr.Add(j.ToString());
                            StatementsB.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1196, arr));
                        }

                        if (StatementsB.Count > 0)
                        {
                            // These run immediately, before anything in StatementsA. The first
                            // failure returns Failure without adding a message.
                            for (int j2 = 0; j2 < StatementsB.Count; j2++)
                            {
                                //Check for failure
                                if (oDbMgr.ExecuteSQL(StatementsB[j2]) != CEnumerator.ReturnCode.Success)
                                {
                                    return (rc);
                                }
                            }
                        }
                    }

                    // StatementsB is replaced with an empty list so that the rollup statements
                    // already executed are not run again with the weight resets.
                    StatementsB = new List<string>();

                    // Setup arguments for the Sql to get the tasks in the WBS
                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 246, arr);

                    //Create a new instance of the database access layer
                    oDbMgr = new CDBManager(ref moBaton);

                    //Initialize dataset
                    dsQueryResult = new DataSet();
                    dsQueryResult = oDbMgr.GetData(sSQL, false);
                    if (dsQueryResult != null && dsQueryResult.Tables.Count > 0 && dsQueryResult.Tables[0].Rows.Count > 0)
                    {
                        for (int i3 = 0; i3 < dsQueryResult.Tables[0].Rows.Count; i3++)
                        {
                            int.TryParse(dsQueryResult.Tables[0].Rows[i3]["TASK_ID"].ToString(), out taskId);
                            // Tasks for which CheckIgnoreChildSummaryWeightage returns true keep
                            // their WEIGHTAGE. Every other task from SQL 246 gets WEIGHTAGE set to
                            // 0 through SQL 1003.
                            if (!CheckIgnoreChildSummaryWeightage(taskId))
                            {
                                dsTaskGenericParm = new DataSet();
                                CSQLManager.MakeParm(ref dsTaskGenericParm, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.EqualsTo);
                                sParm = string.Empty;
                                sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTaskGenericParm);

                                // Add to statements
                                arr = new List<string>();
                                arr.Add(sParm);
                                arr.Add(taskId.ToString());
                                StatementsB.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1003, arr));
                            }
                        }
                    }
                    // To calculate the effective planned percentage


                    // Setup arguments for the Sql to get the leaf tasks in the WBS
                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    // SQL 1142 is appended after all the per-task resets, so it runs last in this
                    // batch, after every weight has been cleared.
                    StatementsB.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1142, arr));

                    if (StatementsB.Count > 0)
                    {
                        // The first failure in this batch stops the method with Failure.
                        for (int k = 0; k < StatementsB.Count; k++)
                        {
                            // Each of these statements commits before StatementsA is touched, so a
                            // failure here returns without having run any queued statement.
                            if (oDbMgr.ExecuteSQL(StatementsB[k]) != CEnumerator.ReturnCode.Success)
                            {
                                return (CEnumerator.ReturnCode.Failure);
                            }
                        }
                    }


                    // Queues one statement per level, from level 0 up to iWBSLevel.
                    for (int l = 0; l <= iWBSLevel; l++)
                    {
                        arr = new List<string>();
                        arr.Add(iWBSId.ToString());
                        arr.Add(l.ToString());
                        if (iWBSGlobal == 1)
                        {
                            StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1134, arr));
                        }
                        else
                        {
                            StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1135, arr));
                        }
                    }

                    arr = new List<string>();
                    arr.Add(iWBSId.ToString());
                    if (iWBSGlobal == 1)
                    {
                        StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1136, arr));
                    }
                    else
                    {
                        StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1137, arr));
                    }

                    // Runs from the deepest level down to 1 and leaves out level 0. For each level
                    // it queues two statements, SQL 1138 before SQL 1167.
                    for (int i4 = iWBSLevel; i4 > 0; i4--)
                    {
                        arr = new List<string>();
                        arr.Add(iWBSId.ToString());
                        arr.Add(i4.ToString());
                        StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1138, arr));
                        StatementsA.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1167, arr));
                    }
                }

                // The first failed statement stops the method with Failure. rc is Success only
                // when every statement succeeded.
                if (StatementsA.Count > 0)
                {
                    // The queue runs in insertion order. The first statement that does not succeed
                    // returns Failure without adding a message, and the statements before it are
                    // not undone here.
                    for (int i5 = 0; i5 < StatementsA.Count; i5++)
                    {
                        if (oDbMgr.ExecuteSQL(StatementsA[i5]) != CEnumerator.ReturnCode.Success)
                        {
                            return (CEnumerator.ReturnCode.Failure);
                        }
                    }
                    rc = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                aErrorMessage = new List<string>();
                aErrorMessage.Add(ex.Message);
                // The exception text is wrapped in the BLR 1 message, and rc stays at Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLR, 1, aErrorMessage));
            }
            finally
            {
                // Also runs on each early return, closing the diagnosis opened at entry.
                oMyDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oMyDiag = null;
                oDbMgr = null;
                dsQueryResult = null;
                aErrorMessage = null;
                arr = null;
                StatementsA = null;
                StatementsB = null;

            }
            return rc;
        }


        /// <summary>
        /// Method to Update Task Actual Percentages
        /// </summary>
        /// <param name="iWBSId"></param> 
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateWBSActualPercentage(int iWBSId)
        {
            // Works in four passes over the WBS, and each task changed in a pass gets a scheduled
            // process request. SQL 184 tasks are set to 100 percent. SQL 183 tasks are moved
            // toward their rule percentage. SQL 344 tasks are set to status 4 and 100 percent. SQL
            // 345 tasks only get a request. The first failed update adds the WBS 26 message and
            // returns Failure, without undoing earlier passes here.
            CDiagnostics oMyDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;
            List<string> dsWhere = null;
            List<string> aErrorMessage = null;
            DataSet dsQueryResult = new DataSet();
            string sSQL = string.Empty;
            string sParm = string.Empty;
            int taskId = -1;
            int iStatus = -1;
            DataSet dsGeneric = new DataSet();
            DataSet dsTaskRuleDataMain = new DataSet();
            DataRow[] oResults;
            DataRow dr;
            CUtility cUtility = new CUtility(ref moBaton);

            try
            {
                oMyDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                // A negative id is rejected with the BLR 2 message. Zero is accepted.
                if (iWBSId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLR, 2));
                    return rc;
                }

                //Create a new instance of the database access layer
                oDbMgr = new CDBManager(ref moBaton);



                dsWhere = new List<string>();
                dsWhere.Add(iWBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 184, dsWhere);
                dsQueryResult = oDbMgr.GetData(sSQL, false);

                if (dsQueryResult != null && dsQueryResult.Tables.Count > 0 && dsQueryResult.Tables[0].Rows.Count > 0)
                {
                    for (int i10 = 0; i10 < dsQueryResult.Tables[0].Rows.Count; i10++)
                    {
                        int.TryParse(dsQueryResult.Tables[0].Rows[i10]["TASK_ID"].ToString(), out taskId);
                        // Each task starts from a null parameter set, which MakeParm receives by
                        // ref. This keeps one task's SET clause out of the next task's.
                        dsGeneric = null;

                        CSQLManager.MakeParm(ref dsGeneric, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Number, "100", CEnumerator.DBManager.DBOperators.EqualsTo);
                        sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsGeneric);
                        dsWhere = new List<string>();
                        dsWhere.Add(sParm);
                        dsWhere.Add(taskId.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1003, dsWhere);
                        //Check for failure
                        if (oDbMgr.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26));
                            return (rc);
                        }

                        // The request is queued only after the update succeeds, because a failed
                        // update returns before this line.
                        cUtility.ScheduledProcessRequest(taskId, CEnumerator.Objects.Task, 1, 0);
                    }
                }

                //Update tasks actual percentage based on rule
                dsWhere = new List<string>();
                dsWhere.Add(iWBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 183, dsWhere);
                dsQueryResult = oDbMgr.GetData(sSQL, false);

                if (dsQueryResult != null && dsQueryResult.Tables.Count > 0 && dsQueryResult.Tables[0].Rows.Count > 0)
                {
                    // Selects rows whose rule percentage is ahead of the task percentage, with
                    // PROGRESS_VALUE_TYPE 0. For example, RULE_PERCENTAGE 60 and TASK_PERCENTAGE
                    // 40 set PERCENT_COMPLETED to 60 directly. Rows with equal values fall into
                    // neither this set nor the next one.
                    oResults = dsQueryResult.Tables[0].Select("RULE_PERCENTAGE > TASK_PERCENTAGE AND PROGRESS_VALUE_TYPE = 0");
                    if (oResults != null && oResults.Length > 0)
                    {
                        for (int i11 = 0; i11 < oResults.Length; i11++)
                        {
                            int.TryParse(oResults[i11]["TASK_ID"].ToString(), out taskId);
                            dsGeneric = null;
                            CSQLManager.MakeParm(ref dsGeneric, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Number, oResults[i11]["RULE_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsGeneric);
                            dsWhere = new List<string>();
                            dsWhere.Add(sParm);
                            dsWhere.Add(taskId.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1003, dsWhere);
                            //Check for failure
                            if (oDbMgr.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26));
                                return (rc);
                            }

                            cUtility.ScheduledProcessRequest(taskId, CEnumerator.Objects.Task, 1, 0);

                        }
                    }

                    // Selects rows whose rule percentage is below the task percentage, for example
                    // rule 30 against task 50. These tasks are not lowered with a direct SET. They
                    // go through NeedAutoManualTaskRule and UpdateTask instead.
                    oResults = dsQueryResult.Tables[0].Select("RULE_PERCENTAGE < TASK_PERCENTAGE AND PROGRESS_VALUE_TYPE = 0");
                    if (oResults != null && oResults.Length > 0)
                    {
                        for (int i12 = 0; i12 < oResults.Length; i12++)
                        {
                            int.TryParse(oResults[i12]["TASK_ID"].ToString(), out taskId);
                            int.TryParse(oResults[i12]["STATUS"].ToString(), out iStatus);
                            // A fresh schema is built for each task, so main and rule rows do not
                            // pile up from one task to the next.
                            dsTaskRuleDataMain = GetSchemaUpdateTask();
                            if (!dsTaskRuleDataMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
                                dsTaskRuleDataMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
                            dr = dsTaskRuleDataMain.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = taskId;
                            dr["TASK_ID"] = taskId;
                            dr["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
                            dsTaskRuleDataMain.Tables["INPUT_MAIN"].Rows.Add(dr);
                            // NeedAutoManualTaskRule receives the dataset holding only the main
                            // row. The closed-task check below reads INPUT_RULE_CREATE as it
                            // stands after this call.
                            NeedAutoManualTaskRule(dsTaskRuleDataMain);

                            //if it is CLOSED task, then need to update finish date
                            if (iStatus == 4 && oResults[i12]["CLOSED_ON"] != System.DBNull.Value && dsTaskRuleDataMain.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                            {
                                dsTaskRuleDataMain.Tables["INPUT_RULE_CREATE"].Rows[0]["ACT_FINISH_DATE"] = oResults[i12]["CLOSED_ON"];
                            }

                            //call update task
                            if (UpdateTask(ref dsTaskRuleDataMain) != CEnumerator.ReturnCode.Success)
                            {
                                return (rc);
                            }

                        }
                    }
                }

                //Update tasks actual percentage to closed tasks to 100%
                // Setup arguments and get statement to update closed tasks to 100%
                dsWhere = new List<string>();
                dsWhere.Add(iWBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 344, dsWhere);
                dsQueryResult = oDbMgr.GetData(sSQL, false);
                if (dsQueryResult != null && dsQueryResult.Tables.Count > 0 && dsQueryResult.Tables[0].Rows.Count > 0)
                {
                    for (int i13 = 0; i13 < dsQueryResult.Tables[0].Rows.Count; i13++)
                    {
                        int.TryParse(dsQueryResult.Tables[0].Rows[i13]["TASK_ID"].ToString(), out taskId);
                        dsGeneric = null;

                        // STATUS is sent as the text "4" and PERCENT_COMPLETED as 100, both in one
                        // SET clause for SQL 1003.
                        CSQLManager.MakeParm(ref dsGeneric, "STATUS", CEnumerator.DBManager.DataTypes.AlphaNumeric, "4", CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref dsGeneric, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Number, "100", CEnumerator.DBManager.DBOperators.EqualsTo);
                        sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsGeneric);
                        dsWhere = new List<string>();
                        dsWhere.Add(sParm);
                        dsWhere.Add(taskId.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 1003, dsWhere);
                        //Check for failure
                        if (oDbMgr.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26));
                            return (rc);
                        }

                        cUtility.ScheduledProcessRequest(taskId, CEnumerator.Objects.Task, 1, 0);
                    }
                }

                dsWhere = new List<string>();
                dsWhere.Add(iWBSId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BLR, 345, dsWhere);
                dsQueryResult = oDbMgr.GetData(sSQL, false);
                if (dsQueryResult != null && dsQueryResult.Tables.Count > 0 && dsQueryResult.Tables[0].Rows.Count > 0)
                {
                    for (int i14 = 0; i14 < dsQueryResult.Tables[0].Rows.Count; i14++)
                    {
                        int.TryParse(dsQueryResult.Tables[0].Rows[i14]["TASK_ID"].ToString(), out taskId);
                        // Tasks from SQL 345 are not updated here. Each one only gets a scheduled
                        // process request.
                        cUtility.ScheduledProcessRequest(taskId, CEnumerator.Objects.Task, 1, 0);
                    }
                }


                // Success is set only after all four passes have finished without an early return.
                rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                aErrorMessage = new List<string>();
                aErrorMessage.Add(ex.Message);
                // The exception text is wrapped in the BLR 1 message, and rc stays at Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLR, 1, aErrorMessage));
            }
            finally
            {
                // Also runs on each early return, closing the diagnosis opened at entry.
                oMyDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oMyDiag = null;
                oDbMgr = null;
                dsWhere = null;
                dsQueryResult = null;
                aErrorMessage = null;
                dsGeneric = null;
                dsTaskRuleDataMain = null;
            }
            return rc;
        }
    }
}
