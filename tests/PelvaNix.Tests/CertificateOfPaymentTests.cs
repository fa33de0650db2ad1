using System.Linq;
using Wrench_DataContract.CertificateOfPayment;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 60: certificates of payment (business class on a baton after ManageLogin).</summary>
    public class CertificateOfPaymentTests
    {
        /// <summary>
        /// The rights check of CreateCOP (CertificateOfPayment right on the project) refuses every login that no role
        /// grants, so the test shows the refusal before it: a certificate on a project that does not exist.
        /// </summary>
        [Fact]
        public void Job60_COPOnUnknownProjectIsRefused()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(8550), ref bIdle));

            COP oCOP = new COP { copDetails = new COPDetails { ORDER_ID = 855099, COMMITMENT_ID = 855099, COP_REF_NO = TestSession.Unique("COP"), CLAIMED_AMOUNT = 1250.5m } };
            ReturnCode eCreated = new CCertificateOfPayment(ref oBaton).CreateCOP(oCOP);

            Assert.NotEqual(ReturnCode.Success, eCreated);
            Assert.Null(oCOP.copDetails.COP_ID);
            Assert.Contains(oBaton.Messages, m => m.Message == "The project of the certificate of payment was not found.");
        }
    }
}
