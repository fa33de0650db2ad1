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
    /// <summary>Job 2, users: the gateway creates a user in an origin and a primary group, and lists and reads it back.</summary>
    public class UserTests
    {
        /// <summary>The origin and user group a new user needs (ids of this class's range).</summary>
        private static void Fixture(int iOriginId, int iGroupCode)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) VALUES ({0}, {1}, 2)", Parameter = new List<string> { iOriginId.ToString(), "Origin " + iOriginId } },
                new SQL { Query = "INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES ({0}, {1})", Parameter = new List<string> { iGroupCode.ToString(), "Group " + iGroupCode } }
            });
        }

        private static User NewUser(string sLoginName, int iOriginId, int iGroupCode)
        {
            return new User
            {
                PROCESS_ID = 1,
                userInfo = new UserInfo { LOGIN_NAME = sLoginName, USER_NAME = "User " + sLoginName, DESIGNATION = "Engineer", ORIGIN_ID = iOriginId, CITY = "Oslo" },
                userGroup = new List<UserGroup> { new UserGroup { GROUP_CODE = iGroupCode, IS_PRIMARY = 1, OPERATION_ID = 0 } }
            };
        }

        private static string Field(List<BaseDataType> oRow, string sName)
        {
            return oRow.First(x => x.FieldName.ToUpperInvariant() == sName).Value?.ToString();
        }

        [Fact]
        public void CreatedUserIsListedAndReadBackInItsDetails()
        {
            Fixture(9100, 9100);
            string sToken = TestSession.Open(9100);
            ProcessResponse oCreated = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser("K.USER.ONE", 9100, 9100) } });
            Assert.True(oCreated.ProcessDetails.Single().ProcessStatus == 1, string.Join(" | ", oCreated.ProcessDetails.Single().Errors));
            int iUserId = oCreated.ObjectInfo.Single().ObjectId;
            Assert.True(iUserId > 0);

            DataResponse oList = new GateWay.CMaster().GetUserList(new DataRequest { Token = sToken });
            Assert.Contains(oList.DataList["USER_LIST"], x => Field(x, "LOGIN_NAME") == "K.USER.ONE" && Field(x, "USER_ID") == iUserId.ToString());

            DataRequest oAsk = new DataRequest { Token = sToken };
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
            int iUsersBefore = new CDBManager(ref oBaton).GetRowCount("USER_MSTR", "USER_ID");

            User oTaken = NewUser("admin", 9101, 9101);
            oTaken.userInfo.USER_ID = 0;
            User oNoGroup = NewUser("K.NO.GROUP", 9101, 9101);
            oNoGroup.userInfo.USER_ID = 0;
            oNoGroup.userGroup = null;
            ProcessResponse oRefused = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { oTaken, oNoGroup } });

            ProcessDetail oDetail = oRefused.ProcessDetails.Single();
            Assert.Equal(-1, oDetail.ProcessStatus);
            Assert.Contains("The login name is already taken by another user.", oDetail.Errors);
            Assert.Contains("Choose at least one user group for the user.", oDetail.Errors);
            Assert.Equal(iUsersBefore, new CDBManager(ref oBaton).GetRowCount("USER_MSTR", "USER_ID"));
        }

        [Fact]
        public void UserJoinsAGroupOnceAndAJoinAgainIsRefused()
        {
            Fixture(9102, 9102);
            Fixture(9103, 9103);
            string sToken = TestSession.Open(9102);
            ProcessResponse oCreated = new GateWay.CMaster().CreateUser(new UserRequest { Token = sToken, oUser = new List<User> { NewUser("K.USER.TWO", 9102, 9102) } });
            int iUserId = oCreated.ObjectInfo.Single().ObjectId;

            GroupUsersRequest oJoin = new GroupUsersRequest
            {
                Token = sToken,
                USER_GROUP = new List<GroupUsersInfo> { new GroupUsersInfo { PROCESS_ID = 1, GROUP_CODE = 9103, groupUsers = new List<GroupUsers> { new GroupUsers { USER_ID = iUserId, OPERATION_ID = 0 } } } }
            };
            ProcessDetail oJoined = new GateWay.CMaster().ManageUsersInGroup(oJoin).ProcessDetails.Single();
            Assert.True(oJoined.ProcessStatus == 1, string.Join(" | ", oJoined.Errors));

            ProcessDetail oAgain = new GateWay.CMaster().ManageUsersInGroup(oJoin).ProcessDetails.Single();
            Assert.Equal(-1, oAgain.ProcessStatus);
            Assert.Contains("The users User K.USER.TWO are already in the group.", oAgain.Errors);

            CBaton oBaton = new CBaton();
            DataSet oMember = new DataSet();
            CSQLManager.MakeParm(ref oMember, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer, "9103");
            CSQLManager.MakeParm(ref oMember, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, iUserId.ToString());
            Assert.Equal(1, new CDBManager(ref oBaton).GetRowCount("USERS_IN_GROUP", "USER_ID", oMember));
        }
    }
}
