/*
 * Checks sign-in and the session guard of CAccessControl. Most tests start from a token made by
 * TestSession.Open and check what ManageLogin does with it: fill the baton with login name, login
 * id and user id, or refuse a malformed, empty, logged-out or module-restricted token. Others
 * cover login prerequisites, the one-time code a guest registration signs in with, and the
 * refusals Windows, SAML and SMS sign-in give. A fresh CBaton is built wherever messages are
 * checked, so only that call's messages are seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Sign-in. No licence ships, so Login refuses at the seat; a test opens its session as Login does once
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
            // The password goes to Login encrypted with CCryptography.
            string sPassword = new CCryptography(ref oBaton).EncryptString("Admin@123");
            // Token, login id and action flag come back through the ref parameters.
            ReturnCode eResult = new CAccessControl(ref oBaton).Login(1, "ADMIN", sPassword, "127.0.0.1", "tests", ref sToken, ref sLoginId, ref iActionFlag);
            Assert.Equal(ReturnCode.Failure, eResult);
            // The refusal must not issue a token.
            Assert.True(string.IsNullOrEmpty(sToken));
        }

        [Fact]
        public void LoginPrerequisitesOfAUserAreReadAndTheSystemLoginIsRefused()
        {
            CBaton oBaton = new CBaton();
            // An empty token asks for ADMIN's prerequisites; USER_DTL must hold exactly one row
            // with that login name.
            DataResponse oRead = new CAccessControl(ref oBaton).GetLoginPrerequisites(TestSession.Request("", ("LOGIN_NAME", "ADMIN")));
            Assert.Equal("ADMIN", TestSession.Field(Assert.Single(oRead.DataList["USER_DTL"]), "LOGIN_NAME"));

            oBaton = new CBaton();
            // Asking for 'system' in lowercase still hits the refusal, whose message names SYSTEM,
            // and the reader returns null instead of a response.
            oRead = new CAccessControl(ref oBaton).GetLoginPrerequisites(TestSession.Request("", ("LOGIN_NAME", "system")));
            Assert.Null(oRead);
            Assert.Contains("SYSTEM is the login of the system itself and cannot sign in.", oBaton.Messages.Select(m => m.Message));
        }

        [Fact]
        public void OpenSessionTokenIsAcceptedAndFillsTheBaton()
        {
            string sToken = TestSession.Open(9001);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // ManageLogin resolves the token to ADMIN, to the login id 9001 it was opened with,
            // and to a positive user id.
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
            // A string that is no token and an empty string are both refused.
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin("not-a-token", ref bIdle));
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin("", ref bIdle));

            string sToken = TestSession.Open(9002);
            oBaton = new CBaton();
            // The session itself is valid, yet the call that also names the Cost module is
            // refused.
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle, true, Modules.Cost, SubModules.None));

            oBaton = new CBaton();
            // After Logout the same token is refused, so a closed session cannot be reused.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).Logout(sToken));
            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
        }

        [Fact]
        public void GuestSignsInOnceWithTheCodeOfTheirRegistration()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // A signed-in session is needed to generate the code; the registration code is unique
            // per run, with spaces replaced by dashes.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(15000), ref bIdle));
            string sCode = TestSession.Unique("REG").Replace(" ", "-"), sOTP = null;
            // The code is tied to the registration code as AUTHENTICATION_ID and is six characters
            // long.
            WrenchOTP oAsk = new WrenchOTP { AUTHENTICATION_ID = sCode, AUTHENTICATION_TYPE = 1, OBJECT_TYPE = 7, OBJECT_ID = 15000, OTP_TYPE = 1, OTP_LENGTH = 6 };
            Assert.Equal(ReturnCode.Success, new CUtility(ref oBaton).GenerateOTP(oAsk, ref sOTP));

            CBaton oGuest = new CBaton();
            CAccessControl oAccess = new CAccessControl(ref oGuest);
            // GetOTP needs no token: the guest's baton reads the code stored for the registration,
            // which must equal the generated one.
            List<BaseDataType> oCode = oAccess.GetOTP(TestSession.Request(null, ("REGISTRATION_CODE", sCode))).DataList["OTP"].Single();
            Assert.Equal(sOTP, TestSession.Field(oCode, "OTP"));

            GuestLoginRequest oLogin = new GuestLoginRequest { AUTHENTICATION_ID = sCode, AUTHENTICATION_KEY = sOTP, AUTHENTICATION_TYPE = 1 };
            // The token is the single field of the first LOGIN row.
            string sToken = (string)oAccess.GuestLogin(oLogin).DataList["LOGIN"][0].Single().Value;
            CBaton oSession = new CBaton();
            // Called with its final flag true, ManageLogin accepts the guest token, and the baton
            // shows a guest login and the registration code it came from.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oSession).ManageLogin(sToken, ref bIdle, true, Modules.None, SubModules.None, true));
            Assert.True(oSession.bIsGuestLogin);
            Assert.Equal(sCode, oSession.sGuestAuthenticationId);

            // A second sign-in with the same code gives an empty LOGIN row and an already-used
            // message: the code works once.
            Assert.Empty(oAccess.GuestLogin(oLogin).DataList["LOGIN"][0]);
            Assert.Contains(oGuest.Messages, m => m.ToString().Contains("already been used"));
            // A sign-in without its request is refused with its message (WORK_SHEET 2@CAccessControl.GetLoginPrerequisites, which had no text).
            Assert.Empty(oAccess.GuestLogin(null).DataList["LOGIN"][0]);
            Assert.Contains(oGuest.Messages, m => m.ToString() == "The guest sign-in request is missing.");
        }

        /// <summary>A user of a fixed id with the password Pass@123 and an e-mail address, no mobile number; its login name.</summary>
        private static string UserWithPassword(int iUserId, CCryptography oCrypto)
        {
            // Spaces are removed from the unique name, which becomes both login and user name.
            string sLogin = TestSession.Unique("U" + iUserId).Replace(" ", "");
            // Placeholders are filled from the arguments in order; the id goes in as text and is
            // cast to int in SQL, and the e-mail is built from the login name with no mobile
            // number set.
            TestSession.Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, PASSWORD, EXT_MAIL_ID) VALUES ({3}::int, {0}, {0}, {1}, {2}) RETURNING USER_ID", sLogin, oCrypto.EncryptString("Pass@123"), sLogin + "@example.org", iUserId.ToString());
            return sLogin;
        }

        [Fact]
        public void SignInOneTimePasswordBySmsIsRefusedToAUserWithoutAMobileNumber()
        {
            // GenerateOTP reads the source as CMaster.ValidateUpdateUser numbers MULTI_FACTOR_AUTH_OTP_SOURCE: 2 is the mobile (SMS), 0 the e-mail.
            CBaton oBaton = new CBaton();
            CCryptography oCrypto = new CCryptography(ref oBaton);
            string sLogin = UserWithPassword(71784, oCrypto);
            string sMasked = null;
            // With the correct password, the missing mobile number is what the request can fail
            // on.
            WrenchOTP oAsk = new WrenchOTP { AUTHENTICATION_ID = sLogin, AUTHENTICATION_PASSWORD = oCrypto.EncryptString("Pass@123"), OTP_SOURCE = 2 };
            Assert.NotEqual(ReturnCode.Success, new CAccessControl(ref oBaton).GenerateOTP(oAsk, ref sMasked));
            // The refusal leaves exactly one message, this one.
            Assert.Equal("The user has no mobile number to send the one-time password to.", oBaton.Messages.Single().ToString());
        }

        [Fact]
        public void WindowsAndSamlSignInAreRefusedAtTheLicenceSeat()
        {
            CBaton oBaton = new CBaton();
            CCryptography oCrypto = new CCryptography(ref oBaton);
            string sLogin = UserWithPassword(71785, oCrypto);
            // Links the user to a Windows user name equal to the login name in domain CORP, which
            // the handshake must match.
            TestSession.Query("INSERT INTO USER_AUTHENTICATION_DETAILS (USER_ID, LOGIN_NAME, WINDOWS_USER_NAME, DOMAIN_MACID) SELECT USER_ID, LOGIN_NAME, LOGIN_NAME, 'CORP' FROM USER_MSTR WHERE LOGIN_NAME = {0} RETURNING USER_ID", sLogin);
            // Each request's handshake is the encrypted, comma-separated domain, user and a UTC
            // time ten seconds ago; only the user part varies.
            Func<string, WindowsLoginRequest> fnWindows = s => new WindowsLoginRequest
            {
                SERVER_ID = 1, WORKSTATION_ID = "127.0.0.1", WORKSTATION_NAME = "tests", DOMAIN = "CORP", DOMAIN_USER = sLogin,
                HAND_SHAKE_CODE = oCrypto.EncryptString("CORP," + s + "," + DateTime.UtcNow.AddSeconds(-10).ToString("yyyy-MM-dd HH:mm:ss"))
            };
            CAccessControl oAccess = new CAccessControl(ref oBaton);
            // The privacy policy is accepted first for this Windows identity.
            Assert.Equal(ReturnCode.Success, oAccess.AcceptPrivacyPolicy(fnWindows(sLogin)));

            // A handshake naming a user other than DOMAIN_USER is refused with no data and a
            // handshake message.
            Assert.Empty(oAccess.WindowsLogin(fnWindows("someone-else")).DataList);
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("handshake code"));
            oBaton.Messages.Clear();
            // With a matching handshake the request stops only at the licence: the LOGIN row
            // carries an empty TOKEN and exactly one message.
            Assert.Equal("", TestSession.Field(oAccess.WindowsLogin(fnWindows(sLogin)).DataList["LOGIN"][0], "TOKEN"));
            Assert.Equal("No licence is available.", oBaton.Messages.Single().ToString());
            oBaton.Messages.Clear();
            // The SAML handshake is the encrypted token string, and the identity is the user's
            // stored e-mail.
            SAMLLoginRequest oSaml = new SAMLLoginRequest { SERVER_ID = 1, WORKSTATION_ID = "127.0.0.1", WORKSTATION_NAME = "tests", TOKEN = "idp-token", HAND_SHAKE_CODE = oCrypto.EncryptString("idp-token"), IDENTITY = sLogin + "@example.org", IDENTITY_TYPE = 2 };
            Assert.Equal("", TestSession.Field(oAccess.SAMLLogin(oSaml).DataList["LOGIN"][0], "TOKEN"));
            Assert.Equal("No licence is available.", oBaton.Messages.Single().ToString());
            // Neither refused sign-in leaves a LOGIN_DETAILS row for the user.
            Assert.Equal(0, Convert.ToInt32(TestSession.Scalar("SELECT COUNT(*) FROM LOGIN_DETAILS WHERE LOGIN_NAME = {0}", sLogin)));
        }
    }
}
