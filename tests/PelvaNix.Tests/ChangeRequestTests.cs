using System.Data;
using Wrench_DataContract.ChangeManagement;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 44: change requests, CChangeManagement on a session (no gateway entry). CreateCR runs its checks (reference number
    /// against CR_MST, category, the ChangeProposal create right, CONFIG_CR) and stops in the custom-property check of the change
    /// request's genealogy node (README): the test shows the refusals made on the way.
    /// </summary>
    public class ChangeRequestTests
    {
        [Fact]
        public void ChangeRequestWithAnUnknownCategoryOrIdIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(24000);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(24000, oBaton), TestSession.Unique("P44"));
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            DataSet oInput = oChange.GetSchemaCreateCR();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, TestSession.Unique("CR"), 0, 24999, iOrderId, "Remarks");

            Assert.Equal(ReturnCode.Failure, oChange.CreateCR(oInput));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request category does not exist.");

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oChange.UpdateCR(new CR { PROCESS_ID = 1, cRHeader = new CRHeader { CR_ID = 24999, REMARKS = "Revised" } }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The change request does not exist.");
        }
    }
}
