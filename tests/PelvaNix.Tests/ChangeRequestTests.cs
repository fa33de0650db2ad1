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

        [Fact]
        public void ChangeRequestsAreCreatedPastTheirCustomPropertyCheck()
        {
            CBaton oBaton = ProjectTests.SignedIn(64500);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(64500, oBaton), TestSession.Unique("P44"));
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) SELECT 64599, {0}::int, 1, 'CR', 'Change requests', '64599' WHERE NOT EXISTS (SELECT 1 FROM GENEALOGY WHERE GENO_KEY = 64599)", ((int)Wrench_Shared.CEnumerator.Objects.CR).ToString());
            TestSession.Query("INSERT INTO CR_CATEGORY_MSTR (CATEGORY_ID, CATEGORY_NAME) VALUES (64500, 'Design') ON CONFLICT DO NOTHING");
            CChangeManagement oChange = new CChangeManagement(ref oBaton);
            foreach (string sRefNo in new[] { TestSession.Unique("CR1"), TestSession.Unique("CR2") })
            {
                DataSet oInput = oChange.GetSchemaCreateCR();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, sRefNo, 0, 64500, iOrderId, "Remarks");
                Assert.Equal(ReturnCode.Success, oChange.CreateCR(oInput));
            }
            Assert.Equal("2", TestSession.Scalar("SELECT count(*) FROM CR_MST WHERE ORDER_ID = {0}::int AND CR_CATEGORY = 64500", iOrderId.ToString()).ToString());
            long iCrId = System.Convert.ToInt64(TestSession.Scalar("SELECT max(CR_ID) FROM CR_MST WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            Assert.Equal(ReturnCode.Success, oChange.GetCRDetails(TestSession.Request(null, ("CR_ID", iCrId), ("CR_PROPERTIES", 0L)), ref oResponse));
            Assert.Single(oResponse.DataList["CR_HDR"]);
        }
    }
}
