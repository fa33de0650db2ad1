using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The groups of the users (USER_GROUP: a user in a group, one group the user's primary one).</summary>
    public class CUserGroup : CDBoc
    {
        #region Read

        /// <summary>One page (pageNo from 1) of the groups of a user, with IS_PRIMARY; the key is the count of all of them.</summary>
        public KeyValuePair<int, List<UserGroup>> GetUserGroups(AdminUser oAdminUser, int recordPerPage, int pageNo)
        {
            DataSet oData = Read(Sql("SELECT G.GROUP_CODE, G.GROUP_NAME, UG.USER_ID, UG.IS_PRIMARY FROM USER_GROUP UG JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = UG.GROUP_CODE WHERE UG.USER_ID = {0} " +
                    "ORDER BY G.GROUP_NAME LIMIT {1} OFFSET {2}", oAdminUser.USER_ID, recordPerPage, (pageNo - 1) * recordPerPage),
                Sql("SELECT COUNT(*) FROM USER_GROUP WHERE USER_ID = {0}", oAdminUser.USER_ID));
            return new KeyValuePair<int, List<UserGroup>>(System.Convert.ToInt32(oData.Tables[1].Rows[0][0]), ToList<UserGroup>(oData.Tables[0]));
        }

        /// <summary>The users of a group.</summary>
        public DataSet GetGroupUserPermission(int iGroupCode)
        {
            return Read("SELECT UG.USER_ID, U.LOGIN_NAME, U.USER_NAME, UG.IS_PRIMARY, UG.IS_ADMIN FROM USER_GROUP UG JOIN USER_MSTR U ON U.USER_ID = UG.USER_ID WHERE UG.GROUP_CODE = {0} ORDER BY U.USER_NAME", iGroupCode);
        }

        /// <summary>The administrator of a group (its member with IS_ADMIN), or null.</summary>
        public AdminUser GetAdminUserForGroupUserPermission(int iGroupCode)
        {
            return ToObject<AdminUser>(Read("SELECT U.USER_ID, U.LOGIN_NAME, U.USER_NAME, UG.GROUP_CODE FROM USER_GROUP UG JOIN USER_MSTR U ON U.USER_ID = UG.USER_ID " +
                "WHERE UG.GROUP_CODE = {0} AND UG.IS_ADMIN = 1 ORDER BY U.USER_ID LIMIT 1", iGroupCode).Tables[0]);
        }

        /// <summary>The primary group of a user (0 when none).</summary>
        public int GetUserPrimaryGroup(int iUserID)
        {
            return Scalar("SELECT GROUP_CODE FROM USER_GROUP WHERE USER_ID = {0} AND IS_PRIMARY = 1 LIMIT 1", iUserID);
        }

        #endregion

        #region Save

        /// <summary>
        /// Takes users out of groups (OPERATION_ID Delete) or puts them in, a group marked IS_PRIMARY
        /// becoming the user's only primary one. 1, or -1.
        /// </summary>
        public int AddUserGroup(List<UserGroup> oUserGroups)
        {
            List<SQL> oStatements = new List<SQL>();
            foreach (UserGroup o in oUserGroups)
            {
                oStatements.Add(Sql("DELETE FROM USER_GROUP WHERE USER_ID = {0} AND GROUP_CODE = {1}", o.USER_ID, o.GROUP_CODE));
                if (o.OPERATION_ID != (int)CEnumerator.Action.DELETE)
                {
                    if (o.IS_PRIMARY == 1)
                    {
                        oStatements.Add(Sql("UPDATE USER_GROUP SET IS_PRIMARY = 0 WHERE USER_ID = {0}", o.USER_ID));
                    }
                    oStatements.Add(Sql("INSERT INTO USER_GROUP (USER_ID, GROUP_CODE, IS_PRIMARY) VALUES ({0}, {1}, COALESCE({2}::int, 0))", o.USER_ID, o.GROUP_CODE, o.IS_PRIMARY));
                }
            }
            return Execute(oStatements);
        }

        /// <summary>Takes the listed users out of a group (OPERATION_ID Delete) or puts them in it (kept as they are when in it already). 1, or -1.</summary>
        public int AddGroupUserPermission(int iGroupCode, List<GroupUsers> oGroupUsers)
        {
            return Execute(oGroupUsers.Select(o => o.OPERATION_ID == (int)CEnumerator.Action.DELETE
                ? Sql("DELETE FROM USER_GROUP WHERE USER_ID = {0} AND GROUP_CODE = {1}", o.USER_ID, iGroupCode)
                : Sql("INSERT INTO USER_GROUP (USER_ID, GROUP_CODE, IS_PRIMARY) SELECT {0}::int, {1}::int, 0 WHERE NOT EXISTS (SELECT 1 FROM USER_GROUP WHERE USER_ID = {0}::int AND GROUP_CODE = {1}::int)", o.USER_ID, iGroupCode))
                .ToList());
        }

        #endregion
    }
}
