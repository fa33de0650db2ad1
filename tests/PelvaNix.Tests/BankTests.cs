using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using TaskOperations = Wrench_Shared.CEnumerator.Task.Operations;

namespace PelvaNix.Tests
{
    /// <summary>
    /// The banks: a number that callers read as different queries or texts answers each calling class (or file) with its own.
    /// </summary>
    public class BankTests
    {
        private static void Execute(string sQuery, params string[] asValues)
        {
            CBaton oBaton = new CBaton();
            Assert.Equal(ReturnCode.Success, new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query = sQuery, Parameter = asValues.ToList() } }));
        }

        [Fact]
        public void BizLogicQueryOneIsTheProjectForCProjectsAndTheWBSForManageTask()
        {
            CBaton oBaton = ProjectTests.SignedIn(12001);

            // CProjects.ManageDocTemplates reads the project row by its order id: a closed project refuses the change.
            int iClosed = PlanningTests.PutProject(120010, "BNK-120010");
            Execute("UPDATE ORDER_MASTER SET ORDER_STATUS = 1, PROJECT_ENQUIRY = 0 WHERE ORDER_ID = {0}", iClosed.ToString());
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oTemplates = oProjects.GetSchemaManageDocTemplates();
            oTemplates.Tables["INPUT_MAIN"].Rows.Add(1, iClosed);
            oProjects.ManageDocTemplates(oTemplates);
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The project is closed: it cannot be changed.");

            // ManageTask reads the WBS by its id with the status of its project: a blocked project refuses a task.
            int iBlocked = PlanningTests.PutProject(120020, "BNK-120020");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            int iWBSId = PlanningTests.CreateWBS(oWBS, iBlocked);
            Execute("UPDATE ORDER_MASTER SET STATUS = 2 WHERE ORDER_ID = {0}", iBlocked.ToString());
            DataSet oTask = null;
            oWBS.GetInputSchemaManageTask(TaskOperations.Create, ref oTask);
            oTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
            DataRow oRow = oTask.Tables["INPUT_MAIN"].NewRow();
            oRow["SKIP_EDIT_SECURITY"] = 1;
            oRow["PROCESS_ID"] = 1;
            oRow["WBS_ID"] = iWBSId;
            oRow["TASK_NAME"] = "Blocked";
            oRow["TASK_REVNO"] = 0;
            oRow["GENO_KEY"] = 1;
            oRow["IS_DOCUMENTTASK"] = 0;
            oTask.Tables["INPUT_MAIN"].Rows.Add(oRow);

            Assert.Equal(ReturnCode.Failure, oWBS.ManageTask(ref oTask, TaskOperations.Create));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m == "The project of the WBS is blocked: its tasks cannot be changed.");
            // A create refused before its transaction began has nothing to roll back.
            Assert.DoesNotContain(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("Rollback Failed"));
        }

        [Fact]
        public void AnExceptionReachesTheUserAsTheRequestFailedAndSignInKeepsItsOwnText()
        {
            CBaton oBaton = ProjectTests.SignedIn(12002);
            // Too few tables: ManageDocTemplates throws its input refusal and its catch reports BizLogic message 1.
            new CProjects(ref oBaton).ManageDocTemplates(new DataSet());
            string sMessages = string.Join(" | ", oBaton.Messages);
            Assert.Contains("The request failed: The input is missing or not valid.", sMessages);
            Assert.DoesNotContain("session token", sMessages);

            CBaton oSignIn = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oSignIn).ManageLogin("", ref bIdle));
            Assert.Contains("The session token is missing.", string.Join(" | ", oSignIn.Messages));
        }
    }
}
