using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WrenchXchange;
using Wrench_Shared;
using Xunit;
using static PelvaNix.Tests.TestSession;

namespace PelvaNix.Tests
{
    /// <summary>Job 69: this system enrols in Xchange with the one-time password mailed to its organisation.</summary>
    public class XchangeTests
    {
        [Fact]
        public void SystemEnrolsWithItsOneTimePasswordAndReadsItsStateBack()
        {
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            Query("UPDATE SYS_CONFIG SET ORGANISATION_NAME = 'Tests', ORG_EMAIL = 'xchange@localhost', WRENCH_XCHANGE_ENABLED = 0 RETURNING SYSTEM_ID");
            string sToken = Open(17101);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            CWrenchXchange oXchange = new CWrenchXchange(ref oBaton);

            Assert.True(oXchange.GetEnrollWrenchXchangeOTP() == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            string sOTP = Scalar("SELECT OTP FROM WRENCH_OTP WHERE AUTHENTICATION_ID = 'xchange@localhost' ORDER BY OTP_ID DESC LIMIT 1").ToString();

            Assert.NotEqual(CEnumerator.ReturnCode.Success, oXchange.EnrollWrenchXchange(new EnrollWrenchXchange { OTP = sOTP + "9" }));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("one-time password"));
            oBaton.Messages.Clear();

            Assert.True(oXchange.EnrollWrenchXchange(new EnrollWrenchXchange { OTP = sOTP }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataResponse oRead = new DataResponse();
            Assert.True(oXchange.GetWrenchXchangeDetails(new DataRequest(), ref oRead) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(((int)CEnumerator.State.STATUS_WRENCH_XCHANGE_APPROVED).ToString(), Field(oRead.DataList["WRENCH_XCHANGE_DETAILS"].Single(), "WRENCH_XCHANGE_ENABLED").ToString());
        }
    }
}
