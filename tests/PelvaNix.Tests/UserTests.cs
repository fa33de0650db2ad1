/*
 * Drives the user-administration gateway end to end against a live database and checks both the
 * texts in each ProcessResponse and the rows left in the tables. Most tests seed their own origin
 * and user group through Fixture and open a session token with TestSession. They then build users
 * with NewUser and read list and detail rows by column name through Field. The cases cover
 * creation, refusing a batch of bad users with nothing written, one-time-password rules taken from
 * the origin or from SYS_CONFIG, group membership, the group master, updates, password reset,
 * disabling and removal. The test that changes SYS_CONFIG puts it back in a finally block.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>Users: the gateway creates a user in an origin and a primary group, and lists and reads it back.</summary>
    public class UserTests
    {
        /// <summary>The origin and user group a new user needs (ids of this class's range).</summary>
        private static void Fixture(int iOriginId, int iGroupCode)
        {
            // The two inserts go through one ExecuteSQL call, and each Parameter list fills {0}
            // and {1} in order. The origin's third column is fixed at 2, and one test later sets
            // it to 3 to switch which setting applies. The same id serves as origin id and group
            // code, so Fixture(9100, 9100) yields origin "Origin 9100" and group "Group 9100".
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) VALUES ({0}, {1}, 2)", Parameter = new List<string> { iOriginId.ToString(), "Origin " + iOriginId } },
                new SQL { Query = "INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES ({0}, {1})", Parameter = new List<string> { iGroupCode.ToString(), "Group " + iGroupCode } }
            });
        }

        private static User NewUser(string sLoginName, int iOriginId, int iGroupCode)
        {
            // PROCESS_ID 1 ties the user to a process detail, and the only group is marked
            // IS_PRIMARY. For example, NewUser("K.USER.ONE", 9100, 9100) gives USER_NAME "User
            // K.USER.ONE", and GetUserDetails later reports "Group 9100" as its
            // PRIMARY_USER_GROUP.
            return new User
            {
                PROCESS_ID = 1,
                userInfo = new UserInfo { LOGIN_NAME = sLoginName, USER_NAME = "User " + sLoginName, DESIGNATION = "Engineer", ORIGIN_ID = iOriginId, CITY = "Oslo" },
                userGroup = new List<UserGroup> { new UserGroup { GROUP_CODE = iGroupCode, IS_PRIMARY = 1, OPERATION_ID = 0 } }
            };
        }

        private static string Field(List<BaseDataType> oRow, string sName)
        {
            // The column name is upper-cased before the compare, so sName must be passed in upper
            // case, and a row column "login_name" matches "LOGIN_NAME". First throws when no
            // column matches, and a null Value yields null instead of text.
            return oRow.First(x => x.FieldName.ToUpperInvariant() == sName).Value?.ToString();
        }

        [Fact]
        public void CreatedUserIsListedAndReadBackInItsDetails()
        {
            Fixture(9100, 9100);
            string sToken = TestSession.Open(9100);
            // One user goes in one request, and the single ProcessDetail describes the whole
            // request.
            ProcessResponse oCreated = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser("K.USER.ONE", 9100, 9100) } });
            // The assert message joins the errors, so a failed create shows the gateway's reasons.
            Assert.True(oCreated.ProcessDetails.Single().ProcessStatus == 1, string.Join(" | ", oCreated.ProcessDetails.Single().Errors));
            // ObjectInfo holds the created user, and its ObjectId is the new USER_ID.
            int iUserId = oCreated.ObjectInfo.Single().ObjectId;
            Assert.True(iUserId > 0);

            DataResponse oList = new GateWay.CMaster().GetUserList(new DataRequest { Token = sToken });
            // The list row must match both the login and the new id, each compared as text.
            Assert.Contains(oList.DataList["USER_LIST"], x => Field(x, "LOGIN_NAME") == "K.USER.ONE" && Field(x, "USER_ID") == iUserId.ToString());

            DataRequest oAsk = new DataRequest { Token = sToken };
            // GetUserDetails takes the user id as an object property named USER_ID, with its value
            // given as a string.
            oAsk.objectProperties.Add(new ObjectProperty { PROPERTY = "USER_ID", PROPERTY_VALUE = iUserId.ToString() });
            DataResponse oDetails = new GateWay.CMaster().GetUserDetails(oAsk);
            List<BaseDataType> oInfo = oDetails.DataList["USER_INFO"].Single();
            Assert.Equal("User K.USER.ONE", Field(oInfo, "USER_NAME"));
            Assert.Equal("Group 9100", Field(oInfo, "PRIMARY_USER_GROUP"));
        }

        [Fact]
        public void LoginNameTakenOrNoGroupIsRefusedAndNothingIsWritten()
        {
            Fixture(9101, 9101);
            string sToken = TestSession.Open(9101);
            CBaton oBaton = new CBaton();
            // This is the row count before the request; the count after the refused request must
            // equal it.
            int iUsersBefore = new CDBManager(ref oBaton).GetRowCount("USER_MSTR", "USER_ID");

            // "admin" is relied on as a login that already exists, so this user draws the "already
            // taken" error.
            User oTaken = NewUser("admin", 9101, 9101);
            // Every user but the last gets USER_ID 0, which keeps it in the validation loop so its
            // error is collected.
            oTaken.userInfo.USER_ID = 0;
            User oNoGroup = NewUser("K.NO.GROUP", 9101, 9101);
            oNoGroup.userInfo.USER_ID = 0;
            // A null group list, not an empty one, draws "Choose at least one user group".
            oNoGroup.userGroup = null;
            User oNoPlant = NewUser("K.NO.PLANT", 9101, 9101);
            oNoPlant.userInfo.USER_ID = 0;
            // The plant id is one that no fixture inserts.
            oNoPlant.userPlants = new List<UserPlants> { new UserPlants { PLANT_ID = 71789, IS_DEFAULT = 1, OPERATION_ID = 0 } };
            User oBadName = NewUser("K;BAD", 9101, 9101);
            oBadName.userInfo.USER_ID = 0;
            // One user draws two errors: the ';' in its login and the '+' at the start of its
            // mobile number.
            oBadName.userInfo.MOBILE_NO = "+4712345678";
            // Last: with no USER_ID the gateway's read of it throws (ErrorHanding 1) and ends the loop.
            User oNoOrigin = NewUser("K.NO.ORIGIN", 9101, 9101);
            oNoOrigin.userInfo.ORIGIN_ID = null;
            // All five users go in one request, and their errors come back together in one detail.
            ProcessResponse oRefused = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { oTaken, oNoGroup, oNoPlant, oBadName, oNoOrigin } });

            ProcessDetail oDetail = oRefused.ProcessDetails.Single();
            // A refused request reports status -1.
            Assert.Equal(-1, oDetail.ProcessStatus);
            Assert.Contains("The login name is already taken by another user.", oDetail.Errors);
            Assert.Contains("Choose at least one user group for the user.", oDetail.Errors);
            Assert.Contains("A plant given to the user does not exist.", oDetail.Errors);
            Assert.Contains("A login name cannot contain @, \\, ' or ;.", oDetail.Errors);
            Assert.Contains("Give the mobile number without its country code (\"+\"); the code goes in the mobile country code.", oDetail.Errors);
            // No origin: Utilities #20036 is read with an empty id, and the gateway's catch has its text.
            Assert.DoesNotContain(oDetail.Errors, x => x.Contains("syntax error") || x.StartsWith("Message "));
            // The unchanged USER_MSTR count shows that the refused batch wrote no user at all,
            // including the users that had only some faults.
            Assert.Equal(iUsersBefore, new CDBManager(ref oBaton).GetRowCount("USER_MSTR", "USER_ID"));

            // The directory's user list without the administrator's password is refused with its message.
            DataRequest oAsk = TestSession.Request(sToken, ("ADMIN_USER_NAME", "administrator"), ("DOMAIN_NAME", "corp.example"));
            // The request gives the administrator name and domain but no password. Errors from all
            // details are joined with " | " and must equal the single message exactly, so any
            // other error also fails the test.
            DataResponse oList = new GateWay.CUtility().GetWindowsActiveDirectoryUserList(oAsk);
            Assert.Equal("The directory administrator's name, password and domain name are required.", string.Join(" | ", oList.ProcessDetails.SelectMany(d => d.Errors)));
        }

        [Fact]
        public void OriginAskingAnOneTimePasswordByMailOrMobileRefusesAUserWithoutThem()
        {
            // ValidateCreateUser reads the origin's two-factor OTP setting as CMaster.ValidateUpdateUser does: method 0, mode 2, source 0 (mail) or 2 (mobile), not to be overridden.
            Fixture(71780, 71780);
            // There are two origins, because the CASE below gives 71780 OTP source 0 (mail) and
            // 71781 source 2 (mobile).
            Fixture(71781, 71781);
            TestSession.Scalar("UPDATE ORIGIN SET AUTHENTICATION_METHOD = 0, AUTHENTICATION_MODE = 2, MULTI_FACTOR_AUTH_OTP_SOURCE = CASE ORIGIN_ID WHEN 71780 THEN 0 ELSE 2 END, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE = 0 WHERE ORIGIN_ID IN (71780, 71781) RETURNING 1");
            // The token belongs to origin 71780, yet the user of origin 71781 is still checked
            // against its own origin's setting.
            string sToken = TestSession.Open(71780);
            User oNoMail = NewUser("K.OTP.MAIL", 71780, 71780);
            oNoMail.userInfo.USER_ID = 0;
            User oNoMobile = NewUser("K.OTP.MOBILE", 71781, 71781);
            oNoMobile.userInfo.USER_ID = 0;
            // Neither user has an address or a mobile number, so each draws the message for its
            // own origin's source.
            ProcessResponse oRefused = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { oNoMail, oNoMobile } });

            ProcessDetail oDetail = oRefused.ProcessDetails.Single();
            Assert.Equal(-1, oDetail.ProcessStatus);
            Assert.Contains("The origin signs its users in with a one-time password by e-mail: give the user's e-mail address.", oDetail.Errors);
            Assert.Contains("The origin signs its users in with a one-time password by SMS: give the user's mobile number and its country code.", oDetail.Errors);
            // Both refusals leave no USER_MSTR row for either login.
            Assert.Equal(0, System.Convert.ToInt32(TestSession.Scalar("SELECT COUNT(*) FROM USER_MSTR WHERE LOGIN_NAME IN ('K.OTP.MAIL', 'K.OTP.MOBILE')")));

            // A user given the address of another active user is refused (MASTER #20029).
            TestSession.Scalar("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, EXT_MAIL_ID) VALUES (71780, 'K.OTP.MAIL', 'K.OTP.MAIL', 'k.otp.mail@example.com') RETURNING USER_ID");
            // The user to create gets the same address as the row inserted directly above.
            User oMailed = NewUser("K.OTP.MAIL2", 71780, 71780);
            oMailed.userInfo.USER_ID = 0;
            oMailed.userInfo.EXTERNAL_EMAIL_ID = "k.otp.mail@example.com";
            // A single create yields both the origin's refusal and the system's, so validation
            // keeps collecting errors after the first one.
            ProcessDetail oTaken = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { oMailed } }).ProcessDetails.Single();
            Assert.Equal(-1, oTaken.ProcessStatus);
            Assert.Contains("The e-mail address is another user's: a one-time password by e-mail needs an address of the user's own.", oTaken.Errors);
            // The system's own setting asks for a second factor too (SYS_CONFIG method 0, Utilities #9102), so the address is refused as the system's.
            Assert.Contains("The external e-mail address is already another active user's, and the system signs users in with a second factor.", oTaken.Errors);
        }

        [Fact]
        public void SystemAskingAnOneTimePasswordByMailRefusesAUserOfItsOwnOriginWithoutAnAddressUnlessTheSourceMayBeOverridden()
        {
            // ValidateCreateUser and ValidateUpdateUser read a user of origin type 3 against the system's setting (Utilities #9101, SECURITY #329@CMaster.ValidateUpdateUser), the others against their origin's.
            Fixture(71862, 71862);
            // Origin type 3 makes users of this origin follow SYS_CONFIG instead of their origin's
            // own columns.
            TestSession.Query("UPDATE ORIGIN SET ORIGIN = 3 WHERE ORIGIN_ID = 71862 RETURNING ORIGIN_ID");
            // The login is unique per run, with spaces removed.
            string sToken = TestSession.Open(71862), sLogin = TestSession.Unique("K.SYS").Replace(" ", "");
            // The user is created before SYS_CONFIG changes, so this create passes under the
            // system's usual setting.
            int iUserId = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser(sLogin, 71862, 71862) } }).ObjectInfo.Single().ObjectId;
            // Each update sends an empty EXTERNAL_EMAIL_ID and only varies the city, so the city
            // read back shows whether the update was applied.
            System.Func<string, ProcessDetail> fnUpdate = sCity => new GateWay.CMaster().UpdateUser(new UserRequest { Token = sToken, oUser = new List<User> { new User { PROCESS_ID = 1, userInfo = new UserInfo { USER_ID = iUserId, EXTERNAL_EMAIL_ID = "", IS_USER_DISABLED = 0, CITY = sCity } } } }).ProcessDetails.Single();
            // The try makes sure the finally restores SYS_CONFIG even when an assert fails.
            try
            {
                // The system now asks for an OTP by mail, and the source may not be overridden.
                TestSession.Query("UPDATE SYS_CONFIG SET AUTHENTICATION_MODE = 2, MULTI_FACTOR_AUTH_OTP_SOURCE = 0, AUTHENTICATION_METHOD = 0, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE = 0 RETURNING 1");
                ProcessDetail oRefused = fnUpdate("Narvik");
                Assert.Equal(-1, oRefused.ProcessStatus);
                Assert.Contains("The user signs in with a one-time password by e-mail: give the user's e-mail address.", oRefused.Errors);
                User oNew = NewUser(sLogin + "2", 71862, 71862);
                oNew.userInfo.USER_ID = 0;
                // A new user of this origin is refused as well, with the origin-worded message,
                // although the rule comes from SYS_CONFIG.
                ProcessDetail oNotCreated = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { oNew } }).ProcessDetails.Single();
                Assert.Contains("The origin signs its users in with a one-time password by e-mail: give the user's e-mail address.", oNotCreated.Errors);
                // Allowing the source to be overridden lifts the refusal for the same address-less
                // update.
                TestSession.Query("UPDATE SYS_CONFIG SET CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE = 1 RETURNING 1");
                ProcessDetail oUpdated = fnUpdate("Bodø");
                Assert.True(oUpdated.ProcessStatus == 1, string.Join(" | ", oUpdated.Errors));
                // "Bodø" in USER_MSTR confirms that the second update was written.
                Assert.Equal("Bodø", TestSession.Scalar("SELECT CITY FROM USER_MSTR WHERE USER_ID = {0}", iUserId.ToString()));
            }
            finally
            {
                // This update has no WHERE clause, so it sets every SYS_CONFIG row back to mode 0,
                // method 0, source 0 and no override.
                TestSession.Query("UPDATE SYS_CONFIG SET AUTHENTICATION_MODE = 0, MULTI_FACTOR_AUTH_OTP_SOURCE = 0, AUTHENTICATION_METHOD = 0, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE = 0 RETURNING 1");
            }
        }

        [Fact]
        public void UserJoinsAGroupOnceAndAJoinAgainIsRefused()
        {
            Fixture(9102, 9102);
            // The second fixture supplies group 9103 for the user to join; its origin is not used.
            Fixture(9103, 9103);
            string sToken = TestSession.Open(9102);
            ProcessResponse oCreated = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser("K.USER.TWO", 9102, 9102) } });
            int iUserId = oCreated.ObjectInfo.Single().ObjectId;

            // The same request object is sent twice, so the second call repeats the first join
            // exactly.
            GroupUsersRequest oJoin = new GroupUsersRequest
            {
                Token = sToken,
                USER_GROUP = new List<GroupUsersInfo> { new GroupUsersInfo { PROCESS_ID = 1, GROUP_CODE = 9103, groupUsers = new List<GroupUsers> { new GroupUsers { USER_ID = iUserId, OPERATION_ID = 0 } } } }
            };
            ProcessDetail oJoined = new GateWay.CMaster().ManageUsersInGroup(oJoin).ProcessDetails.Single();
            Assert.True(oJoined.ProcessStatus == 1, string.Join(" | ", oJoined.Errors));

            // The repeat is refused, and the message names the user by USER_NAME ("User
            // K.USER.TWO"), not by login.
            ProcessDetail oAgain = new GateWay.CMaster().ManageUsersInGroup(oJoin).ProcessDetails.Single();
            Assert.Equal(-1, oAgain.ProcessStatus);
            Assert.Contains("The users User K.USER.TWO are already in the group.", oAgain.Errors);

            CBaton oBaton = new CBaton();
            DataSet oMember = new DataSet();
            // Both parameters filter the count, and exactly one row proves that the refused repeat
            // added no duplicate.
            CSQLManager.MakeParm(ref oMember, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer, "9103");
            CSQLManager.MakeParm(ref oMember, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, iUserId.ToString());
            Assert.Equal(1, new CDBManager(ref oBaton).GetRowCount("USERS_IN_GROUP", "USER_ID", oMember));
        }

        /// <summary>A user created with a project is made a resource of that project under its login name (CMaster.CreateUser.cs).</summary>
        [Fact]
        public void UserCreatedWithAProjectIsAResourceOfIt()
        {
            Fixture(8843, 8843);
            // ProjectTests signs in and returns a baton whose msToken serves as the session for
            // CreateUser.
            CBaton oAdmin = ProjectTests.SignedIn(8843);
            int iOrderId = ProjectTests.CreatedProject(oAdmin, ProjectTests.ProjectNode(8843, oAdmin), TestSession.Unique("P8843"));
            User oUser = NewUser("K.USER.P8843", 8843, 8843);
            // The project link carries the ORDER_ID of the project just created.
            oUser.userProjects = new List<UserProject> { new UserProject { OPERATION_ID = 0, ORDER_ID = iOrderId } };
            ProcessDetail oCreated = new GateWay.CMaster().CreateUser(new UserRequest { Token = oAdmin.msToken, oUser = new List<User> { oUser } }).ProcessDetails.Single();
            Assert.True(oCreated.ProcessStatus == 1, string.Join(" | ", oCreated.Errors));
            // The ::int cast is needed because the id is passed as text, and the resource row is
            // found by the new user's login name.
            Assert.Equal(1L, System.Convert.ToInt64(TestSession.Scalar("SELECT COUNT(*) FROM ORDER_RESOURCES WHERE ORDER_ID = {0}::int AND LOGIN_NAME = 'K.USER.P8843'", iOrderId.ToString())));
        }

        /// <summary>A session of another user than the administrator, opened as TestSession.Open does (ids of this area's range).</summary>
        internal static string OpenAs(int iLoginId, string sLoginName)
        {
            // A LOGIN_DETAILS row with this id and name must exist before GenerateToken issues a
            // token for it.
            TestSession.Query("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, '127.0.0.1', 'tests', 1) RETURNING LOGIN_ID",
                              iLoginId.ToString(), sLoginName);
            CBaton oBaton = new CBaton();
            return new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), sLoginName, "127.0.0.1", "");
        }

        private static ProcessDetail Groups(System.Func<GateWay.CMaster, UserGroupMasterRequest, ProcessResponse> fnCall, string sToken, UserGroupMaster oGroup)
        {
            // PROCESS_ID is set here, so callers pass only the group fields; fnCall picks which
            // gateway method receives the one-group request.
            oGroup.PROCESS_ID = 1;
            return fnCall(new GateWay.CMaster(), new UserGroupMasterRequest { Token = sToken, userGroupMaster = new List<UserGroupMaster> { oGroup } }).ProcessDetails.Single();
        }

        [Fact]
        public void UserGroupsAreMadeRenamedListedAndRemoved()
        {
            // No Fixture is used here, and the unique names let the list lookups below use Single
            // safely.
            string sToken = TestSession.Open(15100), sFirst = TestSession.Unique("Team"), sSecond = TestSession.Unique("Team");
            Assert.Equal(1, Groups((g, r) => g.CreateUserGroupMaster(r), sToken, new UserGroupMaster { GROUP_DESC = sFirst }).ProcessStatus);
            Assert.Equal(1, Groups((g, r) => g.CreateUserGroupMaster(r), sToken, new UserGroupMaster { GROUP_DESC = sSecond, IS_VEND = "1" }).ProcessStatus);
            // An empty GROUP_DESC is refused and creates no group.
            ProcessDetail oEmpty = Groups((g, r) => g.CreateUserGroupMaster(r), sToken, new UserGroupMaster { GROUP_DESC = "" });
            Assert.Equal(-1, oEmpty.ProcessStatus);
            Assert.Contains("Give the name of the user group.", oEmpty.Errors);

            // fnList fetches again on every call, so each read sees the changes made before it.
            System.Func<List<List<BaseDataType>>> fnList = () => new GateWay.CMaster().GetUserGroupMasterList(new DataRequest { Token = sToken }).DataList["UserGroupMaster"];
            // GROUP_CODE is assigned on creation and is only known by reading it back from the
            // list.
            int iFirst = int.Parse(Field(fnList().Single(x => Field(x, "GROUP_DESC") == sFirst), "GROUP_CODE"));
            int iSecond = int.Parse(Field(fnList().Single(x => Field(x, "GROUP_DESC") == sSecond), "GROUP_CODE"));
            // The IS_VEND value given at creation comes back as the text "1".
            Assert.Equal("1", Field(fnList().Single(x => Field(x, "GROUP_CODE") == iSecond.ToString()), "IS_VEND"));

            Assert.Equal(1, Groups((g, r) => g.UpdateUserGroupMaster(r), sToken, new UserGroupMaster { GROUP_CODE = iFirst, GROUP_DESC = sFirst + " renamed" }).ProcessStatus);
            // TestSession.Request builds the detail request with GROUP_CODE as its property.
            DataResponse oDetails = new GateWay.CMaster().GetUserGroupDetails(TestSession.Request(sToken, ("GROUP_CODE", iFirst)));
            Assert.Equal(sFirst + " renamed", Field(oDetails.DataList["UserGroupMaster"].Single(), "GROUP_DESC"));

            Assert.Equal(1, Groups((g, r) => g.RemoveUserGroupMaster(r), sToken, new UserGroupMaster { GROUP_CODE = iSecond }).ProcessStatus);
            Assert.DoesNotContain(fnList(), x => Field(x, "GROUP_CODE") == iSecond.ToString());
            // Removing the same code a second time is refused because the group is already gone.
            Assert.Contains("The user group does not exist.", Groups((g, r) => g.RemoveUserGroupMaster(r), sToken, new UserGroupMaster { GROUP_CODE = iSecond }).Errors);
        }

        [Fact]
        public void UserIsUpdatedGivenANewPasswordDisabledAndRemoved()
        {
            Fixture(15101, 15101);
            string sToken = TestSession.Open(15101), sLogin = TestSession.Unique("K.U").Replace(" ", "");
            User oUser = NewUser(sLogin, 15101, 15101);
            int iUserId = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { oUser } }).ObjectInfo.Single().ObjectId;
            // The second user exists only to be removed at the end of the test.
            int iOtherId = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser(sLogin + "2", 15101, 15101) } }).ObjectInfo.Single().ObjectId;

            // Only the id, city and designation are given, and the check on the row below shows
            // that the city and designation were stored.
            User oChange = new User { PROCESS_ID = 1, userInfo = new UserInfo { USER_ID = iUserId, CITY = "Bergen", DESIGNATION = "Lead" } };
            Assert.Equal(1, new GateWay.CMaster().UpdateUser(new UserRequest { Token = sToken, oUser = new List<User> { oChange } }).ProcessDetails.Single().ProcessStatus);
            // "55x0123" contains a letter, and oNoId has no USER_ID. Both go in one request, whose
            // single detail must not report success.
            User oBad = new User { PROCESS_ID = 1, userInfo = new UserInfo { USER_ID = iUserId, MOBILE_NO = "55x0123", CITY = "Oslo" } };
            User oNoId = new User { PROCESS_ID = 1, userInfo = new UserInfo { CITY = "Oslo" } };
            ProcessDetail oRefused = new GateWay.CMaster().UpdateUser(new UserRequest { Token = sToken, oUser = new List<User> { oBad, oNoId } }).ProcessDetails.Single();
            Assert.NotEqual(1, oRefused.ProcessStatus);
            Assert.Contains("The mobile number of the user is not valid.", oRefused.Errors);
            // No USER_ID: MASTER #114 is read with an empty id.
            Assert.Contains("The user does not exist.", oRefused.Errors);
            CBaton oBaton = new CBaton();
            // The new password is encrypted before it is sent, and the PASSWORD column must then
            // hold exactly this encrypted string.
            string sPassword = new CCryptography(ref oBaton).EncryptString("Other@Pass1");
            ProcessDetail oReset = new GateWay.CMaster().ResetPassword(new UserPasswordRequest { Token = sToken, UserPasswords = new List<UserPassword> { new UserPassword { PROCESS_ID = 1, USER_ID = iUserId, NEW_PASSWORD = sPassword, PASSWORD_TYPE = 0 } } }).ProcessDetails.Single();
            // The reset is still carried out, because the row below holds the new password; the
            // message only notes that NewUser gave no e-mail address.
            Assert.Contains("The password was reset, but the user has no e-mail address to send it to.", oReset.Errors);
            DataRow oRow = TestSession.Query("SELECT CITY, DESIGNATION, PASSWORD FROM USER_MSTR WHERE USER_ID = {0}", iUserId.ToString()).Rows[0];
            // The city is still "Bergen", so the refused oBad update did not write its "Oslo".
            Assert.Equal(new object[] { "Bergen", "Lead", sPassword }, oRow.ItemArray);

            // This opens a session for the user itself, under its own login name and login id
            // 15102.
            string sSelf = OpenAs(15102, sLogin);
            oBaton = new CBaton();
            bool bIdle = false;
            // ManageLogin binds the baton to the user's token, so ManageUserProfile runs as that
            // user.
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sSelf, ref bIdle));
            Assert.Equal(CEnumerator.ReturnCode.Success, new CMaster(ref oBaton).ManageUserProfile(new UserProfile { USER_ID = iUserId, PHONE = "5550123", CITY = "Tromsø" }));

            CBaton oAdmin = new CBaton();
            // A separate baton is bound to the administrator's token for DisableUser, reusing
            // bIdle.
            new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle);
            Assert.Equal(CEnumerator.ReturnCode.Success, new CMaster(ref oAdmin).DisableUser(new DisableUser { PROCESS_ID = 1, USER_ID = iUserId, CLEAR_PERSONAL_DATA = false }));
            // With CLEAR_PERSONAL_DATA false, the phone and city set through the profile stay
            // after USERDISABLED becomes 1.
            Assert.Equal(new object[] { "5550123", "Tromsø", 1 }, TestSession.Query("SELECT PHONE, CITY, USERDISABLED FROM USER_MSTR WHERE USER_ID = {0}", iUserId.ToString()).Rows[0].ItemArray);
            // A USER_ID of 0 does not disable anyone and returns something other than Success.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, new CMaster(ref oAdmin).DisableUser(new DisableUser { PROCESS_ID = 1, USER_ID = 0 }));

            // The gateway's own MASTER 27 (GateWay/CMaster.Users), not the business piece's of the same file name.
            Assert.Contains("The process id of a user to remove is missing.", new GateWay.CMaster().RemoveUser(new UserRequest { Token = sToken, oUser = new List<User> { new User { userInfo = new UserInfo { USER_ID = iOtherId } } } }).ProcessDetails.Single().Errors);
            // The same removal with PROCESS_ID 1 succeeds, and the Scalar below returning null
            // shows that the row is gone.
            Assert.Equal(1, new GateWay.CMaster().RemoveUser(new UserRequest { Token = sToken, oUser = new List<User> { new User { PROCESS_ID = 1, userInfo = new UserInfo { USER_ID = iOtherId } } } }).ProcessDetails.Single().ProcessStatus);
            Assert.Null(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE USER_ID = {0}", iOtherId.ToString()));
        }

        [Fact]
        public void GroupIsAddedToAUserOnceAndAGroupGivenOnlyByOthersIsRefusedToANonAdministrator()
        {
            Fixture(67360, 67360);
            // Group 67361 is granted through USER_GROUP_ACCESS to USER_ID 1 only, so the second
            // user created below has no grant for it.
            TestSession.Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES (67361, 'Group 67361') RETURNING GROUP_CODE");
            TestSession.Query("INSERT INTO USER_GROUP_ACCESS (GROUP_CODE, USER_ID) VALUES (67361, 1) RETURNING GROUP_CODE");
            string sToken = TestSession.Open(67360), sLogin = TestSession.Unique("K.G").Replace(" ", "");
            int iUserId = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser(sLogin, 67360, 67360) } }).ObjectInfo.Single().ObjectId;
            // This second user is not checked here; its session is opened further down to act as a
            // non-administrator.
            new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser(sLogin + "N", 67360, 67360) } });
            // fnGive takes the acting token, the group, the OPERATION_ID and the SKIP_SECURITY
            // value, and sends them as one group change on the first user.
            System.Func<string, int, int, int?, ProcessDetail> fnGive = (sBy, iGroup, iOperation, iSkip) => new GateWay.CMaster().UpdateUser(new UserRequest { Token = sBy, oUser = new List<User> { new User { PROCESS_ID = 1,
                userInfo = new UserInfo { USER_ID = iUserId, SKIP_SECURITY = iSkip }, userGroup = new List<UserGroup> { new UserGroup { GROUP_CODE = iGroup, OPERATION_ID = iOperation } } } } }).ProcessDetails.Single();

            // The administrator's add is accepted, leaving the user in its primary group and in
            // 67361.
            Assert.Equal(1, fnGive(sToken, 67361, 0, null).ProcessStatus);
            // string_agg lists the codes in ascending order, so "67360 67361" holds exactly these
            // two memberships.
            Assert.Equal("67360 67361", TestSession.Scalar("SELECT string_agg(GROUP_CODE::text, ' ' ORDER BY GROUP_CODE) FROM USERS_IN_GROUP WHERE USER_ID = {0}", iUserId.ToString()));
            // A second add of the same group is refused, and the message names the group by its
            // description.
            Assert.Contains("The user already belongs to the user group Group 67361.", fnGive(sToken, 67361, 0, null).Errors);
            // The second user's session is refused the group even with OPERATION_ID 1 and
            // SKIP_SECURITY 1.
            Assert.Contains("You are not authorized to give users this user group.", fnGive(OpenAs(67361, sLogin + "N"), 67361, 1, 1).Errors);
        }
    }
}
