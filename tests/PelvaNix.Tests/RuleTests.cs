using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 21, task rules: the gateway's rule list of a WBS. The task and its rule rows are put in place directly.
    /// </summary>
    public class RuleTests
    {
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
    }
}
