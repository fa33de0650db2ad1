using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 18: a project's resources (CProjects.ManageResource).</summary>
    public class ProjectResourceTests
    {
        static DataTable Table(DataSet oInput, string sName, string sColumns)
        {
            DataTable oTable = oInput.Tables.Add(sName);
            foreach (string sColumn in sColumns.Split(','))
            {
                oTable.Columns.Add(sColumn.Trim());
            }
            return oTable;
        }

        /// <summary>
        /// ManageResource reads its order through bank BizLogic #1, which another caller holds as a WBS query, so adding a
        /// user cannot run yet; this shows the refusal before it: an input without the resource tables.
        /// </summary>
        [Fact]
        public void ResourceInputWithoutItsTablesIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(8400);
            int iOrderId = PlanningTests.PutProject(84000, "RES-84000");
            DataSet oInput = new DataSet();
            Table(oInput, "INPUT_MAIN", "PROCESS_ID,ORDER_ID").Rows.Add(1, iOrderId);

            ReturnCode eDone = new CProjects(ref oBaton).ManageResource(oInput);

            Assert.Equal(ReturnCode.Failure, eDone);
            Assert.Contains("The resource input is incomplete", string.Join(" | ", oBaton.Messages));
            Assert.Equal(1, System.Convert.ToInt32(TestSession.Scalar("SELECT COUNT(*) FROM ORDER_RESOURCES WHERE ORDER_ID = {0}", iOrderId.ToString())));
        }
    }
}
