using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 19, project document-control settings: a project's ageing days for a genealogy node added, then removed, through ManageAgeingDays and read back from the table.</summary>
    public class ProjectSettingsTests
    {
        private static DataTable AgeingRows(int iOrderId)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT GENO_KEY, AGEING_DAYS_LOW, AGEING_DAYS_MEDIUM, AGEING_DAYS_HIGH FROM ORDER_GENO_AGEING_DAYS WHERE ORDER_ID = {0}", Parameter = new List<string> { iOrderId.ToString() } } }, false);
            return oFound.Tables[0];
        }

        [Fact]
        public void AgeingDaysAddedForAProjectAreReadBackAndRemoved()
        {
            CBaton oBaton = ProjectTests.SignedIn(8300);
            int iOrderId = PlanningTests.PutProject(83000, "SET-83000");
            CProjects oProjects = new CProjects(ref oBaton);

            DataSet oInput = oProjects.GetSchemaManageAgeingDays();
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            oInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Add("1", 1, "5", "10", "20");
            ReturnCode eResult = oProjects.ManageAgeingDays(oInput);
            Assert.True(eResult == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataTable oRows = AgeingRows(iOrderId);
            Assert.Single(oRows.Rows);
            Assert.Equal("1|5|10|20", string.Join("|", oRows.Rows[0].ItemArray));

            oInput = oProjects.GetSchemaManageAgeingDays();
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", iOrderId.ToString());
            oInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Add("1", "1");
            eResult = oProjects.ManageAgeingDays(oInput);
            Assert.True(eResult == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Empty(AgeingRows(iOrderId).Rows);
        }
    }
}
