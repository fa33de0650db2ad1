/*
 * Checks a request to change a group's membership before it is applied, and returns SUCCESS only
 * when every check passes, otherwise INIT_FAIL. Each failed check adds an error message to
 * moBaton.Messages and clears a shared pass flag, so most checks still run and several errors can
 * be reported together. Only an all-null request or any UPDATE operation stops validation early.
 * Callers who are neither the ADMIN login nor an admin user face extra rules on admin users, group
 * security and group access. Membership facts are read through CDBManager row counts, field
 * lookups and named SQL scripts, and any row returned by a script is treated as a failure.
 */
#region Directives

using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System;
using System.Reflection;
using System.Collections.Generic;

using System.Data;
using System.Linq;
using static Wrench_Shared.CEnumerator;

#endregion

namespace PelvaNix
{
    #region Class: CMaster

    public partial class CMaster
    {
        #region Missing Remote Validations
        //******************************************************
        /// <summary>
        /// Description : API to validate all the manage users in group fields.
        /// </summary>

        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageUsersInGroup(Wrench_DataContract.Master.GroupUsersInfo oUSER_GROUPS_INFO)
        {
            // Local Members

            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.INIT_FAIL;
            // The helper objects all share moBaton, the per-call context whose login name, user id
            // and message list the checks read and append to.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManSv = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);
            DataSet odsQueryParm = new DataSet();    
            DataSet ods = new DataSet();
            DataSet gdsResults = new DataSet();
            List<string> asMessageParms = null;
            List<string> asQueryParms = null;
            List<string> asBuildParms = new List<string>();
            string sValues = string.Empty;
            // One-way pass flag: every failing check sets it to false and nothing sets it back, so
            // a single failure anywhere makes the method return INIT_FAIL.
            bool bValidForsv = true;
            // Filled only by the ADMIN lookup in the group code 1 delete check; -1 is its starting
            // value.
            int iAdminUserID = -1;
           
            try
            {
                // Entry trace; the matching FUNCTION_EXIT call sits in the finally block, so it is
                // written on every return path, including the early returns and the catch.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_ENTER);

                //Check whether the user is an admin user or not. 
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN") && !oTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Reached only for callers who are neither the ADMIN login (compared after
                    // upper-casing, so any letter case matches) nor an admin user per IsAdminUser.
                    // Such a caller sending any admin users fails here, but the admin-user checks
                    // further down still run and may add more messages.
                    if (oUSER_GROUPS_INFO.groupAdminUsers != null && oUSER_GROUPS_INFO.groupAdminUsers.Count > 0)
                    {
                        bValidForsv = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.ONLY_ADMIN_CAN_ADD_EDIT_ADMIN_USERS,
                            null, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                    }

                    // Failing the security check clears the flag without adding a message of its
                    // own, so the caller may get INIT_FAIL with no message from this step.
                    if (oSec.CheckSecurity(CEnumerator.Objects.ADD_EDIT_GROUP_USERS, 88,
                               CEnumerator.Masters.Security.ADD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Authorized)
                    {
                        bValidForsv = false;
                    }

                    // A fresh DataSet is built before each count because successive MakeParm calls
                    // on the same set accumulate parameters; reusing it would carry earlier
                    // parameters into the next count.
                    odsQueryParm = new DataSet();
                    CSQLManager.MakeParm(ref odsQueryParm, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INTEGER, oUSER_GROUPS_INFO.GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EXACTMATCH);
                    CSQLManager.MakeParm(ref odsQueryParm, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EXACTMATCH);
                    // Counts access rows matching both this group and the calling user; fewer than
                    // one means the caller has no access row for the group.
                    if (oDBManSv.GetRowCount("USER_GROUP_ACCESS", "GROUP_CODE", odsQueryParm) < 1) // SVs group ID.
                    {
                        // Recounts with the group code alone: if the group has access rows but
                        // none for the caller, the caller is refused with the admin-only message,
                        // while a group with no access rows at all passes. Example: rows (group 4,
                        // user 9) only, caller 12 editing group 4 gives counts 0 then 1, so it
                        // fails.
                        odsQueryParm = new DataSet();
                        CSQLManager.MakeParm(ref odsQueryParm, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INTEGER, oUSER_GROUPS_INFO.GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EXACTMATCH);
                        if (oDBManSv.GetRowCount("USER_GROUP_ACCESS", "GROUP_CODE", odsQueryParm) > 0)
                        {
                            bValidForsv = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.ONLY_ADMIN_CAN_ADD_EDIT_ADMIN_USERS,
                            null, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }
                }


                // Non-null but empty lists pass this test; only when all three members are null
                // does it stop at once with INIT_FAIL and skip every later check.
                if (oUSER_GROUPS_INFO.removeAllUsersFromGroup is null && oUSER_GROUPS_INFO.groupUsers == null && oUSER_GROUPS_INFO.groupAdminUsers == null)
                {
                    bValidForsv = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, 
                        MessageId.USERS_COLLECTION_EMPTY,
                        null, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                    return ReturnCode;
                }

                // Check that no update operation is given.

                if (oUSER_GROUPS_INFO.groupUsers != null && oUSER_GROUPS_INFO.groupUsers.Count > 0)
                {

                    // Any UPDATE operation in the user list ends validation immediately, before
                    // the duplicate and database checks run; the later steps look only at ADD and
                    // DELETE entries.
                    if (oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DBManager.DBOperations.UPDATE).Count() > 0)
                    {
                        bValidForsv = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.USERS_COLLECTION_EMPTY,
                            null, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        return ReturnCode;
                    }

                    //To verity whether duplicate user_id exists with different operations in the same group
                    var gdupUsers = from i in oUSER_GROUPS_INFO.groupUsers
                                    group i by new { i.USER_ID } into g
                                    where g.Count() > 1
                                    select g.Key;

                    // The grouping finds user IDs that occur more than once, whatever their
                    // operations. Example: entries (5 ADD, 5 DELETE, 7 ADD) give the parameter
                    // "User ID (5)". The query is deferred, so it is evaluated for the count and
                    // again for the message.
                    if (gdupUsers != null && gdupUsers.Count() > 0)
                    {
                        bValidForsv = false;
                        asMessageParms = new List<string>();
                        asMessageParms.Add("User ID (" + string.Join(",", gdupUsers.Select(a => a.USER_ID).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.INVALID_USER_ID,
                        asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                    }


                    //Check if user id already exist and operationId add exists
                    sValues = string.Join(",", oUSER_GROUPS_INFO.groupUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                    // sValues is a comma list of the distinct IDs across all operations, such as
                    // "5,7" for the example above; it is the only parameter of the script, and any
                    // returned row fails the request, listing each row's item column in
                    // parentheses.
                    if (sValues.Length > 0)
                    {
                        asQueryParms = new List<string>();
                        asQueryParms.Add(sValues);
                        gdsResults = oDBManSv.GetData(CSQLManager.GetSQL(Modules.PARAMETER_VALIDATIONS, ScriptIds.LOAD_USERNAME_ASSOCIATED_WITH_USERID, asQueryParms));
                        // Each query result counts as a failure only when it has a first table
                        // with at least one row; a null or empty result passes.
                        if (gdsResults != null && gdsResults.Tables.Count > 0 && gdsResults.Tables[0].Rows.Count > 0) 
                        {
                            bValidForsv = false;
                            asMessageParms = new List<string>();
                            asMessageParms.Add("(" + string.Join(",", gdsResults.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.USER_ARE_ALREADY_EXISTS_WITH_SAME_GROUPCODE,
                           asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }


                    // Check whether users given for add are already in the group

                    sValues = string.Join(",", oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DBManager.DBOperations.ADD).Select(x => x.USER_ID.ToString()).Distinct().ToList());
                    
                    // Only ADD entries are listed here, and the group code is the second script
                    // parameter; returned rows are reported by USER_NAME. When no entry is an ADD
                    // the list is empty and the query is skipped.
                    if (sValues.Length > 0)
                    {
                        asQueryParms = new List<string>();
                        asQueryParms.Add(sValues);
                        asQueryParms.Add(oUSER_GROUPS_INFO.GROUP_CODE.ToString());
                        gdsResults = oDBManSv.GetData(CSQLManager.GetSQL(Modules.PARAMETER_VALIDATIONS, ScriptIds.LOAD_USERNAMES_ASSOCIATED_WITH_USERID_GROUPID, asQueryParms));
                        if (gdsResults != null && gdsResults.Tables.Count > 0 && gdsResults.Tables[0].Rows.Count > 0)
                        {
                            bValidForsv = false;
                            asMessageParms = new List<string>();
                            asMessageParms.Add(string.Join(",", gdsResults.Tables[0].AsEnumerable().Select(s => s.Field<string>("USER_NAME").ToString()).ToArray()));
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.DELETE_OPERATION_NOT_PERMITTED,
                               asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }

                    // Group code 1 gets an extra rule on deletes, checked only when at least one
                    // DELETE entry exists.
                    if (oUSER_GROUPS_INFO.GROUP_CODE == 1)  //SVs group code.
                    {

                        if (oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DBManager.DBOperations.DELETE).Count() > 0)
                        {
                            //Admin user cannot be deleted.
                            odsQueryParm = new DataSet();
                            // The ADMIN account's USER_ID is read from USER_MSTR by exact login
                            // match; if the read does not return SUCCESS the request fails with a
                            // login-criteria message.
                            CSQLManager.MakeParm(ref odsQueryParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, "ADMIN", CEnumerator.DBManager.DBOperators.EXACTMATCH);
                            if (oDBManSv.GetFieldValue("USER_MSTR", "USER_ID", ref iAdminUserID, odsQueryParm) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                bValidForsv = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.INVALID_USER_LOGIN_CRITERIA,
                              null, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                            }

                            // The message names the ADMIN login.
                            if (oUSER_GROUPS_INFO.GROUP_CODE == 1 && oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DBManager.DBOperations.DELETE && x.USER_ID == iAdminUserID).Count() > 0) //SVs group code.
                            {
                                // Deleting the account found by the lookup from group 1 is
                                // refused. If the lookup failed, the comparison uses whatever
                                // value iAdminUserID then holds, starting from -1.
                                bValidForsv = false;
                                asMessageParms = new List<string>();
                                asMessageParms.Add("ADMIN");
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.INVLAID_USER_ID_WITH_GROUP_CODE,
                                   asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                            }
                        }
                    }

                    // DELETE entries are checked against the group with their own script, taking
                    // the ID list and the group code; for example, deleting users 5 and 7 from
                    // group 4 sends "5,7" and "4". Any returned USER_NAME rows fail the request.
                    sValues = string.Join(",", oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DBManager.DBOperations.DELETE).Select(x => x.USER_ID.ToString()).Distinct().ToList());
                    if (sValues.Length > 0)
                    {
                        asQueryParms = new List<string>();
                        asQueryParms.Add(sValues);
                        asQueryParms.Add(oUSER_GROUPS_INFO.GROUP_CODE.ToString());
                        gdsResults = oDBManSv.GetData(CSQLManager.GetSQL(Modules.PARAMETER_VALIDATIONS, ScriptIds.LOAD_USERNAMES_NOT_ASSOCIATED_WITH_USERID_GROUPID, asQueryParms));
                        if (gdsResults != null && gdsResults.Tables.Count > 0 && gdsResults.Tables[0].Rows.Count > 0)
                        {
                            bValidForsv = false;
                            asMessageParms = new List<string>();
                            asMessageParms.Add(string.Join(",", gdsResults.Tables[0].AsEnumerable().Select(s => s.Field<string>("USER_NAME").ToString()).ToArray()));
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.INVLAID_USER_ID_WITH_GROUP_CODE,
                               asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }
                }

                // Remove all users from group.
                if (oUSER_GROUPS_INFO.removeAllUsersFromGroup != null)
                {
                    // Only the value 1 triggers this check; any other non-null value passes
                    // through without a query. The script takes just the group code, and any
                    // returned rows fail the request with their user names.
                    if (oUSER_GROUPS_INFO.removeAllUsersFromGroup == 1)
                    {
                        asQueryParms = new List<string>();
                        asQueryParms.Add(oUSER_GROUPS_INFO.GROUP_CODE.ToString());
                        gdsResults = oDBManSv.GetData(CSQLManager.GetSQL(Modules.PARAMETER_VALIDATIONS, ScriptIds.LOAD_USERNAMES_ASSOCIATED_WITH_USERIDS_AND_GROUPCODE, asQueryParms));
                        if (gdsResults != null && gdsResults.Tables.Count > 0 && gdsResults.Tables[0].Rows.Count > 0) 
                        {
                            bValidForsv = false;
                            asMessageParms = new List<string>();
                            asMessageParms.Add(string.Join(",", gdsResults.Tables[0].AsEnumerable().Select(s => s.Field<string>("USER_NAME").ToString()).ToArray()));
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.INVLAID_USER_ID_WITH_GROUP_CODE,
                               asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }
                }

                // Check whether an admin user is already associated with another program. For this one, Admin data will come as an input.

                if (oUSER_GROUPS_INFO.groupAdminUsers != null && oUSER_GROUPS_INFO.groupAdminUsers.Count > 0)
                {
                    //To verity whether duplicate user_id exists in two admin credentials
                    var gdupAdUsers = from i in oUSER_GROUPS_INFO.groupAdminUsers
                                      group i by new { i.USER_ID } into g
                                      where g.Count() > 1
                                      select g.Key;

                    // Admin users get the same duplicate test as the user list, but the parameter
                    // is only the parenthesised IDs, such as "(5)", without the User ID prefix.
                    if (gdupAdUsers != null && gdupAdUsers.Count() > 0)
                    {
                        bValidForsv = false;
                        asMessageParms = new List<string>(); 
                        asMessageParms.Add("(" + string.Join(",", gdupAdUsers.Select(a => a.USER_ID).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.INVALID_USER_ID,
                        asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                    }
                    // Same script and message as the user-list check, run over the distinct admin
                    // IDs.
                    sValues = string.Join(",", oUSER_GROUPS_INFO.groupAdminUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                    if (sValues.Length > 0)
                    {
                        asQueryParms = new List<string>();
                        asQueryParms.Add(sValues);
                        gdsResults = oDBManSv.GetData(CSQLManager.GetSQL(Modules.PARAMETER_VALIDATIONS, ScriptIds.LOAD_USERNAME_ASSOCIATED_WITH_USERID, asQueryParms));
                        if (gdsResults != null && gdsResults.Tables.Count > 0 && gdsResults.Tables[0].Rows.Count > 0)
                        {
                            bValidForsv = false;
                            asMessageParms = new List<string>();
                            asMessageParms.Add("(" + string.Join(",", gdsResults.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.USER_ARE_ALREADY_EXISTS_WITH_SAME_GROUPCODE,
                            asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }

                    // The same ID list is built again and passed to a different script; returned
                    // rows are named in a USERNAME_NOT_EXISTS message.
                    sValues = string.Join(",", oUSER_GROUPS_INFO.groupAdminUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                    if (sValues.Length > 0)
                    {
                        asQueryParms = new List<string>();
                        asQueryParms.Add(sValues);
                        gdsResults = oDBManSv.GetData(CSQLManager.GetSQL(Modules.PARAMETER_VALIDATIONS, ScriptIds.LOAD_USERNAMES_NOT_ASSOCIATED_WITH_USERIDS, asQueryParms));
                        if (gdsResults != null && gdsResults.Tables.Count > 0 && gdsResults.Tables[0].Rows.Count > 0) 
                        {
                            bValidForsv = false;
                            asMessageParms = new List<string>();
                            asMessageParms.Add(string.Join(",", gdsResults.Tables[0].AsEnumerable().Select(s => s.Field<string>("USER_NAME").ToString()).ToArray()));
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.USERNAME_NOT_EXISTS,
                            asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                        }
                    }
                }

                // Reached only when no early return or exception happened; the flag decides
                // between SUCCESS and the INIT_FAIL set at the start.
                if (bValidForsv)
                    ReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oEx)
            {
                // Any exception from the checks or database calls becomes a message carrying its
                // text and returns INIT_FAIL, so callers see failures only through the return code
                // and moBaton.Messages.
                asMessageParms = new List<string>();
                asMessageParms.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PARAMETER_VALIDATIONS, MessageId.CATCH_EXCEPTION_BLOCK_MSG,
                    asMessageParms, (int)MessageType.ERROR), string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERROR);
                return ReturnCode;
            }
            finally
            {
                // Exit trace paired with the entry trace; the assignments that follow only drop
                // local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_EXIT);
                oDiag = null;
                oDBManSv = null;
                oTools = null;
                asMessageParms = null;
                odsQueryParm = null;
                asBuildParms = null;
                gdsResults = null;
                oSec = null;
            }
            return ReturnCode;
        }
        //******************************************************
        #endregion

    }
    #endregion
}
