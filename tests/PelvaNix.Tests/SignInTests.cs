using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using SubModules = Wrench_Shared.CEnumerator.SubModules;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 1, sign-in. No licence ships, so Login refuses at the seat; a test opens its session as Login does once
    /// the seat is allotted (TestSession) and goes on from there.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void LoginRefusesWithoutALicenceSeat()
        {
            CBaton oBaton = new CBaton();
            string sToken = null, sLoginId = null;
            int iActionFlag = 0;
            string sPassword = new CCryptography(ref oBaton).EncryptString("Admin@123");
            ReturnCode eResult = new CAccessControl(ref oBaton).Login(1, "ADMIN", sPassword, "127.0.0.1", "tests", ref sToken, ref sLoginId, ref iActionFlag);
            Assert.Equal(ReturnCode.Failure, eResult);
            Assert.True(string.IsNullOrEmpty(sToken));
        }

        [Fact]
        public void OpenSessionTokenIsAcceptedAndFillsTheBaton()
        {
            string sToken = TestSession.Open(9001);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            Assert.Equal("ADMIN", oBaton.msLoginName);
            Assert.Equal(9001, oBaton.miLoginId);
            Assert.True(oBaton.iUserId > 0);
        }

        [Fact]
        public void TokenGuardRefusesBadTokensClosedSessionsAndUnlicensedModules()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin("not-a-token", ref bIdle));
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin("", ref bIdle));

            string sToken = TestSession.Open(9002);
            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle, true, Modules.Cost, SubModules.None));

            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).Logout(sToken));
            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
        }
    }
}
