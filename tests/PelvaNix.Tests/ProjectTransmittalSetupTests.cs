using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 20, project transmittal set-up: a group-wise transmittal type for a type the project has not set up is refused.</summary>
    public class ProjectTransmittalSetupTests
    {
        [Fact]
        public void GroupWiseTransmittalTypeNotSetUpForTheProjectIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(8450);
            int iOrderId = PlanningTests.PutProject(84500, "TRN-84500");
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query = "INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE) VALUES ({0}, 'TRA')", Parameter = new List<string> { iOrderId.ToString() } } });
            CProjects oProjects = new CProjects(ref oBaton);

            DataSet oInput = oProjects.GetSchemaManageGroupWiseTransmittalTypeForProject();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Add(1, "TRX", 1);
            ReturnCode eResult = oProjects.ManageGroupWiseTransmittalTypeForProject(oInput);

            string sMessages = string.Join(" | ", oBaton.Messages);
            Assert.True(eResult == ReturnCode.Failure, sMessages);
            Assert.Contains("The transmittal type TRX is not set up for the project.", sMessages);
        }
    }
}
