using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Task rules: the rule sets and rules of a project, the rules of its tasks taken from them, and the gateway's
    /// rule list of a WBS that reads them back.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// RefreshTaskRule checks the planner's edit right on the WBS of the project (CheckSecurity on
        /// CEnumerator.WorkbreakdownStructure.Security, an object type of that spelling) and takes a WBS row of the project;
        /// a task row is refused with its message.
        /// </summary>
        [Fact]
        public void TaskRulesOfAWBSAreRefreshedAndATaskRowIsRefused()
        {
            CBaton oBaton = PlanningTests.SignedInAs(62740, out string sUser);
            int iWBSId = PlanningTests.WBSForTasks(oBaton, sUser, 62741, 62740, "RFR");
            int iOrderId = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()));
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iTaskId = PlanningTests.CreateScheduledTask(oWBS, oBaton, iWBSId, "Dig", 62750, 0);
            foreach (int iObjectType in new[] { (int)CEnumerator.Objects.WorkBreakDownStructure, (int)CEnumerator.Objects.TASK })
            {
                DataSet oInput = oWBS.GetSchemaRefreshTaskRule();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId, 1, 1, 1, 1, 1);
                oInput.Tables["INPUT_OBJECT_DTL"].Rows.Add(1, iObjectType, iObjectType == (int)CEnumerator.Objects.TASK ? iTaskId : iWBSId);
                int iMessages = oBaton.Messages.Count;
                Assert.True((oWBS.RefreshTaskRule(oInput) == Wrench_Shared.CEnumerator.ReturnCode.Success) == (iObjectType != (int)CEnumerator.Objects.TASK), string.Join(" | ", oBaton.Messages));
                Assert.Equal(iObjectType == (int)CEnumerator.Objects.TASK ? new[] { "The object must be a WBS or a task." } : new string[0], oBaton.Messages.Cast<object>().Skip(iMessages).Select(m => m.ToString()));
            }
        }

        /// <summary>
        /// ManageTaskRuleLinking on a stage-based task (progress value type 1): the daily muster links each closed
        /// milestone to the first stage not closed before it, read back by the gateway's rule list; a pack-repro unlinks
        /// them, and a second pack-repro, with nothing linked, is refused.
        /// </summary>
        [Fact]
        public void ClosedMilestonesOfATaskAreLinkedToTheirStages()
        {
            CBaton oBaton = PlanningTests.SignedInAs(67521, out string sUser);
            int iWBSId = PlanningTests.WBSForTasks(oBaton, sUser, 67522, 67520, "LNK");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iTaskId = PlanningTests.CreateScheduledTask(oWBS, oBaton, iWBSId, "Frame", 67530, 0, r => r["PROGRESS_VALUE_TYPE"] = 1);
            foreach ((int iRuleId, int iType, string sRule, string sClosed) in new[] { (67521, 0, "Design", "2026-03-03"), (67522, 0, "Build", null), (67523, 1, "Drawings", "2026-03-02"), (67524, 1, "Slab poured", "2026-03-05") })
            {
                TestSession.Query("INSERT INTO WBS_TASK_RULES (WBS_TASK_RULE_ID, TASK_ID, TASK_REV_NO, RULE_ID, RULE_TYPE, RULE_DESCRIPTION, SL_NO, ACT_FINISH_DATE) VALUES ({0}::int, {1}::int, 0, {0}::int, {2}::int, {3}, {0}::int, {4}::timestamp) RETURNING RULE_ID",
                    iRuleId.ToString(), iTaskId.ToString(), iType.ToString(), sRule, sClosed);
            }
            Wrench_DataContract.WorkBreakdownStructure.Tasks oLink = new Wrench_DataContract.WorkBreakdownStructure.Tasks { taskDetail = new Wrench_DataContract.WorkBreakdownStructure.TaskDetail { TASK_ID = iTaskId, OPERATION_ID = (int)CEnumerator.WrenchSLTCreationStages.DAILY_MUSTER } };
            Func<string[]> oLinks = () => new GateWay.CWorkBreakdownStructure().GetWBSTaskRuleList(TestSession.Request(oBaton.msToken, ("WBS_ID", iWBSId))).DataList["WBS_TASK_RULES"]
                .Select(r => TestSession.Field(r, "RULE_DESCRIPTION") + " " + (object)r.FirstOrDefault(f => f.FieldName == "PARENT_RULE_ID")?.Value).OrderBy(s => s).ToArray();

            Assert.True(oWBS.ManageTaskRuleLinking(oLink) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(new[] { "Build ", "Design ", "Drawings 67521", "Slab poured 67522" }, oLinks());

            oLink.taskDetail.OPERATION_ID = (int)CEnumerator.WrenchSLTCreationStages.PACK_REPRO;
            Assert.True(oWBS.ManageTaskRuleLinking(oLink) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(new[] { "Build ", "Design ", "Drawings ", "Slab poured " }, oLinks());
            Assert.Equal(ReturnCode.Failure, oWBS.ManageTaskRuleLinking(oLink));
            Assert.Equal("The task has no milestones linked to its stages.", oBaton.Messages.Cast<object>().Last().ToString());
        }

        /// <summary>
        /// On a project that reforecasts rules (AUTO_REFORECAST_RULE_FORECAST_DATE), ReforecastTaskRule moves the forecasts of the
        /// open rules after a rule of a units task that finished late by its slip in working days (Tuesday 10 March to Thursday 12 March: two),
        /// through the task's rule update; a task id of 0 is refused.
        /// </summary>
        [Fact]
        public void RuleFinishedLateMovesTheForecastsOfTheRulesAfterIt()
        {
            CBaton oBaton = PlanningTests.SignedInAs(71907, out string sUser, true);
            int iWBSId = PlanningTests.WBSForTasks(oBaton, sUser, 71908, 71930, "RFC");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iTaskId = PlanningTests.CreateScheduledTask(oWBS, oBaton, iWBSId, "Pour", 71940, 0, r => r["PROGRESS_VALUE_TYPE"] = (int)CEnumerator.TaskProgressType.Units);
            TestSession.Query("UPDATE ORDER_MASTER SET AUTO_REFORECAST_RULE_FORECAST_DATE = 1 WHERE ORDER_ID = (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int) RETURNING ORDER_ID", iWBSId.ToString());
            foreach ((int iRuleId, string sRule, string sForecast, string sDone) in new[] { (71931, "Poured", "2026-03-10", "2026-03-12"), (71932, "Cured", "2026-03-16", null), (71933, "Stripped", "2026-03-18", null) })
            {
                TestSession.Query("INSERT INTO WBS_TASK_RULES (WBS_TASK_RULE_ID, TASK_ID, TASK_REV_NO, RULE_ID, RULE_TYPE, RULE_DESCRIPTION, SL_NO, FORECAST_FINISH_DATE, ACT_FINISH_DATE) VALUES ({0}::int, {1}::int, 0, {0}::int, 0, {2}, {0}::int, {3}::timestamp, {4}::timestamp) RETURNING RULE_ID",
                    iRuleId.ToString(), iTaskId.ToString(), sRule, sForecast, sDone);
            }

            Assert.True(oWBS.ReforecastTaskRule(iTaskId, 71931) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // AutoCorrectSchedules' failures read as failures, not as CheckResourceBookingAllowed's task-type text (WBS 1/2@CWorkBreakdownStructure.CheckResourceBookingAllowed).
            Assert.DoesNotContain(oBaton.Messages.Cast<object>(), m => m.ToString().Contains("takes no role or resource bookings"));
            Assert.Equal("2026-03-10 2026-03-18 2026-03-20", TestSession.Scalar("SELECT string_agg(to_char(FORECAST_FINISH_DATE, 'YYYY-MM-DD'), ' ' ORDER BY SL_NO) FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int", iTaskId.ToString()));
            Assert.Equal(ReturnCode.Failure, oWBS.ReforecastTaskRule(0, 71931));
            Assert.Equal("The input is missing or not valid.", oBaton.Messages.Cast<object>().Last().ToString());
        }

        [Fact]
        public void TaskRuleListOfAWBSReadsItsRules()
        {
            string sToken = TestSession.Open(8500);
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> {
                new SQL { Query = "INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, TASK_REVNO) VALUES ({0}, {1}, {2}, 0)", Parameter = new List<string> { "98501", "98500", "Rule task" } },
                new SQL { Query = "INSERT INTO WBS_TASK_RULES (WBS_TASK_RULE_ID, TASK_ID, TASK_REV_NO, RULE_TYPE, RULE_DESCRIPTION) VALUES ({0}, {1}, 0, 1, {2})", Parameter = new List<string> { "98502", "98501", "Finish by Friday" } } });

            DataResponse oList = new GateWay.CWorkBreakdownStructure().GetWBSTaskRuleList(TestSession.Request(sToken, ("WBS_ID", 98500)));

            Assert.True(oList.DataList.ContainsKey("WBS_TASK_RULES"), string.Join(" | ", oList.ProcessDetails.SelectMany(d => d.Errors)));
            List<BaseDataType> oRule = oList.DataList["WBS_TASK_RULES"].Single();
            Assert.Equal("Finish by Friday", TestSession.Field(oRule, "RULE_DESCRIPTION").ToString());
            Assert.Equal("98501", TestSession.Field(oRule, "TASK_ID").ToString());
        }

        /// <summary>
        /// A project made by CreateProject gets a rule set with two rules (ManageRuleSet), a third rule and a user group's
        /// access to it (ManageRule, ManageRuleAccess); a task of its WBS takes the rules of the set (CreateTaskRuleSet,
        /// CreateTaskRule), which the gateway's rule list reads back and ProcessTaskRules processes. A second rule set of
        /// the same name is refused. The rule set gets date criteria and is copied. The task row is put in place directly.
        /// </summary>
        [Fact]
        public void RulesOfARuleSetBecomeTheRulesOfATaskAndAreListed()
        {
            CBaton oBaton = PlanningTests.SignedInAs(21100, out string sUser);
            int iWBSId = PlanningTests.CreateProjectWithWBS(oBaton, sUser, 21101, 21100, TestSession.Unique("RUL"), CEnumerator.Project.Security.Edit);
            int iOrderId = Convert.ToInt32(TestSession.Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString()));
            int iTaskId = Convert.ToInt32(TestSession.Scalar("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, TASK_REVNO, SLNO, TASK_LEVEL, GENO_KEY, BUDGETED_DURATION, PROGRESS_VALUE_TYPE) VALUES (21100, {0}::int, 'Design', 0, 1, 1, 21100, 10, 1) RETURNING TASK_ID", iWBSId.ToString()));
            CProjects oProjects = new CProjects(ref oBaton);

            string sRuleSet = TestSession.Unique("Gates");
            DataSet oRuleSet = oProjects.GetSchemaManageRuleSet();
            oRuleSet.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oRuleSet.Tables["ADD_RULE_SET"].Rows.Add(1, sRuleSet, null, null, (int)CEnumerator.ProgressValueType.PERCENTAGE, null, 1);
            DataTable oRules = oRuleSet.Tables["ADD_RULE_WITH_RULESET"];
            foreach ((string sRule, double dPercent) in new[] { ("Drawings issued", 40.0), ("Design approved", 100.0) })
            {
                DataRow oRule = oRules.NewRow();
                oRule["PROCESS_ID"] = 1;
                oRule["RULE_DESCRIPTION"] = oRule["RULE_TEXT"] = sRule;
                oRule["COMPLETION_PERCENTAGE_RULE"] = dPercent;
                oRule["RULE_SET_SL_NO"] = 1;
                oRules.Rows.Add(oRule);
            }
            Assert.True(oProjects.ManageRuleSet(oRuleSet) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            int iRuleSetId = Convert.ToInt32(TestSession.Scalar("SELECT RULE_SET_ID FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0}::int", iOrderId.ToString()));

            DataSet oRule3 = oProjects.GetSchemaManageRule();
            oRule3.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            DataRow oAdd = oRule3.Tables["ADD_RULE"].NewRow();
            oAdd["PROCESS_ID"] = 1;
            oAdd["RULE_SET_ID"] = iRuleSetId;
            oAdd["RULE_DESCRIPTION"] = oAdd["RULE_TEXT"] = "Handed over";
            oAdd["COMPLETION_PERCENTAGE_RULE"] = 100;
            oRule3.Tables["ADD_RULE"].Rows.Add(oAdd);
            Assert.True(oProjects.ManageRule(oRule3) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataTable oStored = TestSession.Query("SELECT RULE_ID, RULE_DESCRIPTION, SL_NO FROM ORDER_RULE WHERE RULE_SET_ID = {0}::int ORDER BY SL_NO", iRuleSetId.ToString());
            Assert.Equal(new[] { "1 Drawings issued", "2 Design approved", "3 Handed over" }, oStored.Rows.Cast<DataRow>().Select(r => r["SL_NO"] + " " + r["RULE_DESCRIPTION"]));

            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (21100, 'Planners 21100') ON CONFLICT DO NOTHING RETURNING GROUP_CODE");
            DataSet oAccess = oProjects.GetSchemaManageRuleAccess();
            oAccess.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oAccess.Tables["ADD_RULE_ACCESS"].Rows.Add(1, oStored.Rows[2]["RULE_ID"], 52, 21100);
            Assert.True(oProjects.ManageRuleAccess(oAccess) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(21100, Convert.ToInt32(TestSession.Scalar("SELECT GROUP_ID FROM ORDER_RULE_ACCESS_USER_GROUP WHERE RULE_ID = {0}::int", oStored.Rows[2]["RULE_ID"].ToString())));

            // The task takes the first rule of the set by hand, and the rest through CreateTaskRuleSet.
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            DataSet oTaskRules = new DataSet();
            oTaskRules.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("PROCESS_ID", typeof(int)), new DataColumn("TASK_ID", typeof(int)) });
            oTaskRules.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId);
            oTaskRules.Tables.Add("INPUT_RULE_SET_CREATE").Columns.AddRange(new[] { new DataColumn("PROCESS_ID", typeof(int)), new DataColumn("RULE_SET_ID", typeof(int)) });
            oTaskRules.Tables["INPUT_RULE_SET_CREATE"].Rows.Add(1, iRuleSetId);
            DataTable oCreate = oTaskRules.Tables.Add("INPUT_RULE_CREATE");
            foreach (string sColumn in "PROCESS_ID,RULE_TYPE,RULE_ID,SL_NO,PARENT_RULE_ID".Split(','))
                oCreate.Columns.Add(sColumn, typeof(int));
            foreach (string sColumn in "RULE_DESCRIPTION,SCHEDULE_CODE,REMARKS".Split(','))
                oCreate.Columns.Add(sColumn, typeof(string));
            foreach (string sColumn in "COMPLETION_PERCENTAGE,EARNED_VALUE,PLANNED_VALUE,FORECASTED_VALUE,CUST_PLANNED_VALUE,PREVIOUS_ACTUAL_VALUE".Split(','))
                oCreate.Columns.Add(sColumn, typeof(decimal));
            foreach (string sColumn in "FORECAST_FINISH_DATE,PLAN_FINISH_DATE,ACT_FINISH_DATE,LATE_FINISH_DATE,EARLY_FINISH_DATE".Split(','))
                oCreate.Columns.Add(sColumn, typeof(DateTime));
            DataRow oFirst = oCreate.NewRow();
            oFirst["PROCESS_ID"] = 1;
            oFirst["RULE_TYPE"] = (int)CEnumerator.TaskRuleType.Rule;
            oFirst["RULE_ID"] = oStored.Rows[0]["RULE_ID"];
            oFirst["SL_NO"] = 1;
            oFirst["COMPLETION_PERCENTAGE"] = 40;
            oCreate.Rows.Add(oFirst);
            oTaskRules.Tables.Add(new CTools(ref oBaton).CreateTableProcessDetails());
            Assert.True(oWBS.CreateTaskRuleSet(oTaskRules) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(3, oCreate.Rows.Count);
            // A rule row of the set's type (RULE_TYPE 0) naming a rule that does not exist is refused (ValidateCreateTaskRule's rule count).
            DataRow oUnknown = oCreate.Rows.Add(1, (int)CEnumerator.TaskRuleType.Rule, 72680, 4);
            Assert.Equal(ReturnCode.Failure, oWBS.CreateTaskRule(oTaskRules));
            Assert.Contains("Some of the rules do not exist.", oBaton.Messages.Select(m => m.ToString()));
            oCreate.Rows.Remove(oUnknown);
            Assert.True(oWBS.CreateTaskRule(oTaskRules) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oWBS.ProcessTaskRules(iWBSId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // The task's own date criteria (CWorkBreakdownStructure.ManageRuleCriteria, checked against the task edit right of the task
            // object type): a second save replaces the first, read back by GetTaskRuleDateCriteriaDetails; a rule not of the set is refused.
            TestSession.GrantOnMasterItem(ProjectTests.SignedIn(68340), (int)CEnumerator.Objects.Task, sUser, (int)CEnumerator.Masters.Security.Edit);
            foreach ((object oRule, int iDays) in new[] { (oStored.Rows[0]["RULE_ID"], 5), (oStored.Rows[0]["RULE_ID"], 7), (68341, 9) })
            {
                DataSet oTaskCriteria = oWBS.GetSchemaManageRuleCriteria();
                oTaskCriteria.Tables["INPUT_MAIN"].Rows.Add(1, iTaskId, iRuleSetId, 1, 0);
                oTaskCriteria.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Add(1, oRule, (int)CEnumerator.Project.RuleCriteriaRefType.WorkingParameter, oStored.Rows[1]["RULE_ID"],
                    (int)CEnumerator.Project.RuleCriteriaRefDateType.Current, "+", iDays);
                Assert.True((oWBS.ManageRuleCriteria(oTaskCriteria) == ReturnCode.Success) == (iDays != 9), string.Join(" | ", oBaton.Messages));
            }
            Assert.Equal("A rule of the date criteria is missing or not in the rule set.", oBaton.Messages.Cast<object>().Last().ToString());
            DataRow oTaskCriterion = oWBS.GetTaskRuleDateCriteriaDetails(iTaskId).Tables["RULE_CRITERIA_DTL"].Rows.Cast<DataRow>().Single();
            Assert.Equal("Drawings issued + 7 after " + oStored.Rows[1]["RULE_ID"] + " of " + iRuleSetId, oTaskCriterion["RULE_DESCRIPTION"] + " " + oTaskCriterion["CRITERIA_OPERATOR"] + " " + Convert.ToInt32(oTaskCriterion["DURATION"]) + " after " + oTaskCriterion["REF_ID"] + " of " + oTaskCriterion["RULE_SET_ID"]);

            DataResponse oList = new GateWay.CWorkBreakdownStructure().GetWBSTaskRuleList(TestSession.Request(oBaton.msToken, ("WBS_ID", iWBSId)));
            Assert.True(oList.DataList.ContainsKey("WBS_TASK_RULES"), string.Join(" | ", oList.ProcessDetails.SelectMany(d => d.Errors)));
            Assert.Equal(new[] { "Design approved", "Drawings issued", "Handed over" }, oList.DataList["WBS_TASK_RULES"].Select(r => TestSession.Field(r, "RULE_DESCRIPTION").ToString()).OrderBy(d => d));
            Assert.All(oList.DataList["WBS_TASK_RULES"], r => Assert.Equal(iTaskId.ToString(), TestSession.Field(r, "TASK_ID").ToString()));

            // The rule set's second rule is renamed and its share changed (ManageRule); RefreshRulesetTask carries that into the task's rule.
            TestSession.Query("UPDATE ORDER_RULE SET RULE_DESCRIPTION = 'Design signed off', COMPLETION_PERCENTAGE_RULE = 90 WHERE RULE_ID = {0}::int RETURNING RULE_ID", oStored.Rows[1]["RULE_ID"].ToString());
            Assert.True(oProjects.RefreshRulesetTask(iOrderId, 1, 1, 1, 1, iTaskId) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oList = new GateWay.CWorkBreakdownStructure().GetWBSTaskRuleList(TestSession.Request(oBaton.msToken, ("WBS_ID", iWBSId)));
            Assert.Equal(new[] { "Design signed off", "Drawings issued", "Handed over" }, oList.DataList["WBS_TASK_RULES"].Select(r => TestSession.Field(r, "RULE_DESCRIPTION").ToString()).OrderBy(d => d));
            Assert.Equal(90m, Convert.ToDecimal(TestSession.Scalar("SELECT COMPLETION_PERCENTAGE FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND RULE_DESCRIPTION = 'Design signed off'", iTaskId.ToString())));
            // A task that takes no rule set of the project has nothing to refresh, and says so.
            Assert.NotEqual(ReturnCode.Success, oProjects.RefreshRulesetTask(iOrderId, 1, 1, 1, 1, iTaskId + 1));
            Assert.Equal("The task takes the rules of no rule set of the project: there is nothing to refresh.", oBaton.Messages.Cast<object>().Last().ToString());
            // RefreshRulesetWBS does the same for every task of the project's WBS (the WBS percentage, last flag, is UpdateWBSPercentage's);
            // the completion of a rule set of progress type 1 (slider) stays the task's own.
            TestSession.Query("UPDATE ORDER_RULE SET RULE_DESCRIPTION = 'Design accepted', COMPLETION_PERCENTAGE_RULE = 80 WHERE RULE_ID = {0}::int RETURNING RULE_ID", oStored.Rows[1]["RULE_ID"].ToString());
            Assert.True(oProjects.RefreshRulesetWBS(iOrderId, 1, 1, 1, 1, 0) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(90m, Convert.ToDecimal(TestSession.Scalar("SELECT COMPLETION_PERCENTAGE FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND RULE_DESCRIPTION = 'Design accepted'", iTaskId.ToString())));

            // A rule given its actual date through the task update (UpdateTaskRule) starts the task on that date; the task is not finished while other rules are open.
            DataSet oUpdate = null;
            Assert.Equal(ReturnCode.Success, oWBS.GetInputSchemaManageTask(CEnumerator.Task.Operations.TK_UPDATE, ref oUpdate));
            oUpdate.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
            DataRow oMain = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oMain["PROCESS_ID"] = 1;
            oMain["TASK_ID"] = iTaskId;
            oMain["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oMain);
            DataRow oDone = oUpdate.Tables["INPUT_RULE_UPDATE"].NewRow();
            oDone["PROCESS_ID"] = 1;
            oDone["RULE_ID"] = oStored.Rows[0]["RULE_ID"];
            oDone["RULE_TYPE"] = (int)CEnumerator.TaskRuleType.Rule;
            oDone["ACT_FINISH_DATE"] = new DateTime(2026, 3, 2, 10, 0, 0);
            oUpdate.Tables["INPUT_RULE_UPDATE"].Rows.Add(oDone);
            Assert.True(oWBS.ManageTask(ref oUpdate, CEnumerator.Task.Operations.TK_UPDATE) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataRow oTaskDates = TestSession.Query("SELECT ACT_START_DATE, ACT_FINISH_DATE FROM WBS_DETAILS WHERE TASK_ID = {0}::int", iTaskId.ToString()).Rows[0];
            Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0), Convert.ToDateTime(oTaskDates["ACT_START_DATE"]));
            Assert.Equal(DBNull.Value, oTaskDates["ACT_FINISH_DATE"]);

            // Date criteria: the first rule finishes 5 days after the planned finish of the second (ManageRuleCriteria), read back by
            // GetOrderRuleDateCriteriaDetails; a criterion that refers to a rule that does not exist is refused. The set is copied (CopyPasteProjectRule), a second copy of the same name refused.
            foreach ((object oRefRule, bool bKnown) in new[] { (oStored.Rows[1]["RULE_ID"], true), (21199, false) })
            {
                DataSet oCriteria = oProjects.GetSchemaManageRuleCriteria();
                oCriteria.Tables["INPUT_MAIN"].Rows.Add(1, iRuleSetId, 1, 0);
                DataRow oCriterion = oCriteria.Tables["INPUT_RULE_CRITERIA_DTL"].NewRow();
                oCriterion["PROCESS_ID"] = 1;
                oCriterion["RULE_ID"] = oStored.Rows[0]["RULE_ID"];
                oCriterion["REF_TYPE"] = (int)CEnumerator.Project.RuleCriteriaRefType.Project;
                oCriterion["REF_ID"] = oRefRule;
                oCriterion["REF_CRITERIA_DATE_TYPE"] = (int)CEnumerator.Project.RuleCriteriaRefDateType.Planned;
                oCriterion["CRITERIA_OPERATOR"] = "+";
                oCriterion["DURATION"] = 5;
                oCriteria.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Add(oCriterion);
                Assert.True((oProjects.ManageRuleCriteria(oCriteria) == ReturnCode.Success) == bKnown, string.Join(" | ", oBaton.Messages));
            }
            Assert.Contains("The reference rule of a date criterion is missing or does not exist.", oBaton.Messages.Select(m => m.ToString()));
            DataRow oStoredCriterion = oProjects.GetOrderRuleDateCriteriaDetails(iRuleSetId).Tables["RULE_CRITERIA_DTL"].Rows.Cast<DataRow>().Single();
            Assert.Equal("Drawings issued + 5 after " + oStored.Rows[1]["RULE_ID"], oStoredCriterion["RULE_DESCRIPTION"] + " " + oStoredCriterion["CRITERIA_OPERATOR"] + " " + Convert.ToInt32(oStoredCriterion["DURATION"]) + " after " + oStoredCriterion["REF_ID"]);
            DataSet oCopy = oProjects.GetSchemaCopyPasteProjectRule();
            oCopy.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId, iRuleSetId, sRuleSet + " copy");
            Assert.True(oProjects.CopyPasteProjectRule(oCopy) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(3, Convert.ToInt32(TestSession.Scalar("SELECT count(*) FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.RULE_SET_NAME = {0}", sRuleSet + " copy")));
            DataSet oAgain = oProjects.GetSchemaCopyPasteProjectRule();
            oAgain.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId, iRuleSetId, sRuleSet + " copy");
            Assert.NotEqual(ReturnCode.Success, oProjects.CopyPasteProjectRule(oAgain));
            Assert.Contains("A rule set of this name already exists in the project.", oBaton.Messages.Select(m => m.ToString()));

            oRuleSet.Tables["ADD_RULE_WITH_RULESET"].Rows.Clear();
            oRuleSet.Tables["ADD_RULE_SET"].Rows[0]["RULE_SET_ID"] = DBNull.Value;
            Assert.Equal(ReturnCode.Failure, oProjects.ManageRuleSet(oRuleSet));
            Assert.Contains("A rule set with this name exists already in the project.", oBaton.Messages.Select(m => m.ToString()));

            // A milestone given no description and no parent rule: refused on a lump task (TASKMANAGER 406); on a percentage task named
            // after the task's highest rule serial number (ManageRuleDescription, #204), before the task's completion check stops (WBS #8).
            oCreate.Rows.Clear();
            oCreate.Rows.Add(1, (int)CEnumerator.TaskRuleType.Milestone, null, 4);
            Assert.Equal(ReturnCode.Failure, oWBS.CreateTaskRule(oTaskRules));
            Assert.Contains("A task measured as a lump sum takes a measurement item only under a parent rule.", oBaton.Messages.Select(m => m.ToString()));
            TestSession.Query("UPDATE WBS_DETAILS SET PROGRESS_VALUE_TYPE = 2 WHERE TASK_ID = {0}::int RETURNING TASK_ID", iTaskId.ToString());
            oWBS.CreateTaskRule(oTaskRules);
            Assert.Equal(4, Convert.ToInt32(TestSession.Scalar("SELECT SL_NO FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND RULE_DESCRIPTION = 'Rule4'", iTaskId.ToString())));
            // Milestones under a parent rule: refused on a percentage task (TASKMANAGER 281); on a quantity task they take
            // the serial numbers after the parent's others (#171).
            foreach ((string sStep, int iType) in new[] { ("Pour A", 2), ("Pour A", 3), ("Pour B", 3) })
            {
                TestSession.Query("UPDATE WBS_DETAILS SET PROGRESS_VALUE_TYPE = {1}::int WHERE TASK_ID = {0}::int RETURNING TASK_ID", iTaskId.ToString(), iType.ToString());
                oCreate.Rows.Clear();
                oCreate.Rows.Add(1, (int)CEnumerator.TaskRuleType.Milestone, null, 9, oStored.Rows[0]["RULE_ID"], sStep);
                oWBS.CreateTaskRule(oTaskRules);
            }
            Assert.Contains("A task measured in percentage takes no measurement items under a parent rule: 'Pour A'.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal("1 Pour A,2 Pour B", TestSession.Scalar("SELECT string_agg(SL_NO || ' ' || RULE_DESCRIPTION, ',' ORDER BY SL_NO) FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND PARENT_RULE_ID = {1}::int", iTaskId.ToString(), oStored.Rows[0]["RULE_ID"].ToString()));
            // One given no description is named after the parent, its set's progress type and the next serial number (#203/#212/#60), and
            // takes the parent's date as its actual finish (#205), which fits the task's stored readings (TASKMANAGER #3-#5).
            oCreate.Rows.Clear();
            oCreate.Rows.Add(1, (int)CEnumerator.TaskRuleType.Milestone, null, 9, oStored.Rows[0]["RULE_ID"]);
            Assert.True(oWBS.CreateTaskRule(oTaskRules) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1 Pour A,2 Pour B,3 Drawings issued - Earned Percentage 3", TestSession.Scalar("SELECT string_agg(SL_NO || ' ' || RULE_DESCRIPTION, ',' ORDER BY SL_NO) FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND PARENT_RULE_ID = {1}::int", iTaskId.ToString(), oStored.Rows[0]["RULE_ID"].ToString()));
            // As a fixed rule with an actual date it is marked overridden by the user (OverrideRuleCriteria, WBS #6/#5), and the task has started.
            Assert.Equal(sUser + " 1", TestSession.Scalar("SELECT R.OVERRIDDEN_BY || ' ' || count(D.ACT_START_DATE) FROM WBS_TASK_RULES R JOIN WBS_DETAILS D ON D.TASK_ID = R.TASK_ID WHERE R.TASK_ID = {0}::int AND R.SL_NO = 3 AND R.PARENT_RULE_ID IS NOT NULL GROUP BY R.OVERRIDDEN_BY", iTaskId.ToString()));
            // A reading given with an actual date must lie between the task's stored readings: not below the highest actual before
            // that date (Pour A, 50), and with its earned value and those after it not over the next reading (Pour B's 60).
            TestSession.Query("UPDATE WBS_TASK_RULES SET ACT_FINISH_DATE = CASE RULE_DESCRIPTION WHEN 'Pour A' THEN '2026-01-05'::timestamp ELSE '2026-01-20'::timestamp END, ACTUAL_VALUE = CASE RULE_DESCRIPTION WHEN 'Pour A' THEN 50 END, PREVIOUS_ACTUAL_VALUE = CASE RULE_DESCRIPTION WHEN 'Pour B' THEN 60 END WHERE TASK_ID = {0}::int AND RULE_DESCRIPTION IN ('Pour A', 'Pour B') RETURNING TASK_ID", iTaskId.ToString());
            foreach ((decimal dPrevious, string sRefusal) in new[] { (40m, "The previous actual value of 'Pour D' is below the actual value already recorded before it by 'Pour A'."), (55m, "The actual value with the earned values recorded after it goes over the next reading of the task.") })
            {
                oCreate.Rows.Clear();
                DataRow oReading = oCreate.Rows.Add(1, (int)CEnumerator.TaskRuleType.Milestone, null, 9, oStored.Rows[0]["RULE_ID"], "Pour D");
                oReading["ACT_FINISH_DATE"] = new DateTime(2026, 1, 10);
                oReading["PREVIOUS_ACTUAL_VALUE"] = dPrevious;
                oReading["EARNED_VALUE"] = 10;
                Assert.NotEqual(ReturnCode.Success, oWBS.CreateTaskRule(oTaskRules));
                Assert.Contains(sRefusal, oBaton.Messages.Select(m => m.ToString()));
            }
            // A mandatory custom property of the level's rule template (object type TASK_RULE, whose table pair is the task-rule one) refuses
            // a rule given without it, as the level checks every rule (VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE 0).
            TestSession.Query("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, FIELD_SIZE, LOV_TYPE) VALUES (21100, 'Inspector', 'CHAR_21100', 1, 50, 0) RETURNING CHAR_ID");
            TestSession.Query("INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID, IS_MANDATORY) VALUES (21100, 21100, 1) RETURNING CLASS_ID");
            TestSession.Query("INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE_ID, OBJ_TYPE, CLASS_ID) VALUES (21100, {0}::int, 21100) RETURNING CLASS_ID", ((int)CEnumerator.Objects.TASK_RULE).ToString());
            oCreate.Rows.Clear();
            oCreate.Rows.Add(1, (int)CEnumerator.TaskRuleType.Milestone, null, 12, null, "Pour C");
            Assert.Equal(ReturnCode.Failure, oWBS.CreateTaskRule(oTaskRules));
            Assert.Contains("The rule cannot be saved until its mandatory custom properties are given: Inspector.", oBaton.Messages.Select(m => m.ToString()));
            Assert.Equal("0", TestSession.Scalar("SELECT count(*) FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND RULE_DESCRIPTION = 'Pour C'", iTaskId.ToString()).ToString());
        }
    }
}
