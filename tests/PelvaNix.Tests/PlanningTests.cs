using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using TaskOperations = Wrench_Shared.CEnumerator.Task.Operations;
using WBSOperations = Wrench_Shared.CEnumerator.WorkBreakdownStructure.Operations;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Jobs 23 and 24, planning: a work breakdown structure made for a project and read back, and its tasks.
    /// The project row and its manager's team row are put in place directly, as CreateProject writes them (CreateProject stops at its security check, see ProjectTests).
    /// </summary>
    public class PlanningTests
    {
        internal static int PutProject(int iOrderId, string sOrderNo)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY, PROJECT_MANAGER) VALUES ({0}, {1}, {2}, 1, 'ADMIN')",
                Parameter = new List<string> { iOrderId.ToString(), sOrderNo, "Project " + sOrderNo }
            }, new SQL
            {
                Query = "INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME, EDIT_WBS, EDIT_PROJECT) VALUES ({0}, 'ADMIN', 1, 1)",
                Parameter = new List<string> { iOrderId.ToString() }
            } });
            return iOrderId;
        }

        internal static int CreateWBS(CWorkBreakdownStructure oWBS, int iOrderId)
        {
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oWBS.GetInputSchemaManageWBS(WBSOperations.CREATE, ref oInput));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["ORDER_ID"] = iOrderId;
            oRow["REMARKS"] = "Plan of " + iOrderId;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            oInput.AcceptChanges();
            Assert.Equal(ReturnCode.Success, oWBS.ManageWBS(WBSOperations.CREATE, ref oInput));
            return Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"]);
        }

        [Fact]
        public void WBSCreatedForAProjectIsReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(9410);
            int iOrderId = PutProject(94100, "PLN-94100");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);

            int iWBSId = CreateWBS(oWBS, iOrderId);
            Assert.True(iWBSId > 0);

            DataSet oDetails = null;
            ReturnCode eRead = oWBS.GetWBSDetails(new List<CEnumerator.WorkBreakdownStructure.WBSProperties> { CEnumerator.WorkBreakdownStructure.WBSProperties.Header }, iWBSId, null, null, false, ref oDetails, null);
            Assert.True(eRead == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(iOrderId.ToString(), oDetails.Tables["HEADER"].Rows[0]["ORDER_ID"].ToString());
            Assert.Equal("PLN-94100", oDetails.Tables["HEADER"].Rows[0]["ORDER_NO"].ToString());
        }

        internal static int WBSCount(int iOrderId)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT WBS_ID FROM WBS_HEADER WHERE ORDER_ID = {0}", Parameter = new List<string> { iOrderId.ToString() } } }, false);
            return oFound.Tables[0].Rows.Count;
        }

        [Fact]
        public void SecondWBSForAProjectAndWBSForNoProjectAreRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(9411);
            int iOrderId = PutProject(94110, "PLN-94110");
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            CreateWBS(oWBS, iOrderId);

            foreach (int iOrder in new[] { iOrderId, 94119 })
            {
                DataSet oInput = null;
                oWBS.GetInputSchemaManageWBS(WBSOperations.CREATE, ref oInput);
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrder, "Again");
                Assert.Equal(ReturnCode.Failure, oWBS.ManageWBS(WBSOperations.CREATE, ref oInput));
            }
            Assert.Equal(1, WBSCount(iOrderId));
            Assert.Equal(0, WBSCount(94119));
        }

        [Fact]
        public void TaskInAWBSThatDoesNotExistIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(9421);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            DataSet oInput = null;
            oWBS.GetInputSchemaManageTask(TaskOperations.Create, ref oInput);
            oInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["SKIP_EDIT_SECURITY"] = 1;
            oRow["PROCESS_ID"] = 1;
            oRow["WBS_ID"] = 94219;
            oRow["TASK_NAME"] = "Nowhere";
            oRow["TASK_REVNO"] = 0;
            oRow["GENO_KEY"] = 1;
            oRow["IS_DOCUMENTTASK"] = 0;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);

            Assert.Equal(ReturnCode.Failure, oWBS.ManageTask(ref oInput, TaskOperations.Create));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("work breakdown structure of the task does not exist"));
            CBaton oReader = new CBaton();
            Assert.Empty(new CDBManager(ref oReader).GetData(new List<SQL> { new SQL { Query = "SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0}", Parameter = new List<string> { "94219" } } }, false).Tables[0].Rows);
        }
    }
}
