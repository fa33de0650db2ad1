using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 44: change requests, CChangeManagement on a baton after ManageLogin. CreateCR checks its rights
    /// (CSecurity, ChangeProposal CRCreation, the object-type check) inside ValidateCreateCR, which no login is known to
    /// pass yet (README: the create paths stop there); the test shows the
    /// refusal ValidateCreateCR makes before it.
    /// </summary>
    public class ChangeRequestTests
    {
        [Fact]
        public void Job44_CreateCRWithoutItsRequestTablesIsRefused()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(8250), ref bIdle));
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            DataSet oInput = oChange.GetSchemaCreateCR();
            oInput.Tables.Remove("INPUT_CR_REQUESTS");
            oInput.Tables.Remove("CR_CUSTOM_PROPERTY");
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["CR_REF_NO"] = TestSession.Unique("CR");
            oRow["CR_MODE"] = 1;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);

            Assert.NotEqual(ReturnCode.Success, oChange.CreateCR(oInput));
            Assert.Contains(oBaton.Messages, m => m.Message.StartsWith("The change request could not be created"));
        }
    }
}
