using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using SubModules = Wrench_Shared.CEnumerator.SubModules;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 1, sign-in. No licence ships, so Login refuses at the seat; a test opens its session the way Login does once
    /// the seat is allotted (the LOGIN_DETAILS row and GenerateToken) and goes on from there.
    /// </summary>
    public class SignInTests
    {
        private static string OpenSession(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, {2}, {3}, {4})",
                Parameter = new List<string> { iLoginId.ToString(), "ADMIN", "127.0.0.1", "tests", "1" }
            } });
            return new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), "ADMIN", "127.0.0.1", "");
        }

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
            string sToken = OpenSession(9001);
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

            string sToken = OpenSession(9002);
            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle, true, Modules.Cost, SubModules.None));

            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).Logout(sToken));
            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
        }
    }
}
