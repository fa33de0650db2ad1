/*
 * Checks a distribution list request before it is created, records each problem as an error
 * message on the shared baton, and returns Success only when no check failed. Generic input
 * validation runs first, then an ownership or permission check, then header checks on the
 * description and on lists that already exist with that description. After that, new users, user
 * groups and external e-mail entries are checked against the database and against each other, and
 * only entries with OPERATION_ID 0 take part. Most checks add a message and carry on, so one call
 * can report several faults, but a few return at once.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Data;
using Wrench_MessageBank;
using System.Linq;
using Wrench_FileManager;
using Wrench_DataContract.Master;
using System.Text.RegularExpressions;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Distribution List

        /// <summary>
        /// This function will Validate the Distribution List.
        /// </summary>
        /// <param name="oDistributionList">It should Model or COntrol the Data</param>
        /// <returns>It return the Return code</returns>        
        private CEnumerator.ReturnCode ValidateCreateDistributionList(DistributonList oDistributionList)
        {

            // Starts as GeneralFailure and is set to Success only at the end, so every early
            // return and every caught exception reports failure.
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.GeneralFailure;
            CDiagnostics oDbg = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oCBLSecurity = new CSecurity(ref moBaton);
            DataSet oLoginDS = new DataSet();
            DataSet oExistLoginDS = new DataSet();
            DataSet oUserDs = new DataSet();
            List<string> oErrParms = null;
            List<string> oParms = null;
            System.Collections.Generic.List<CMessage> oBatonMsg = new System.Collections.Generic.List<CMessage>();
            bool bReturnValue = true;
            string sValidUsersList = string.Empty;
            List<string> userValidationList = null;
            CProjects oCProjects = null;

            try
            {
                // The Method diagnosis logged here is paired with the MethodEnd logged in the
                // finally block, which runs on every path.
                oDbg.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);

                // Generic validation runs before anything else; on failure its messages are copied
                // to the baton and no other check runs.
                if (!oTools.ValidateInputData<DistributonList>(oDistributionList, ref oBatonMsg))
                {
                    if (oBatonMsg != null && oBatonMsg.Count > 0)
                    {
                        moBaton.Messages.AddRange(oBatonMsg); 
                    }
                    return iReturnValue;
                }


                // These conditions also test for null, so a null list or header passes through
                // both branches and is caught by the check below.
                if (oDistributionList != null && oDistributionList.dlHeader != null && oDistributionList.dlHeader.OBJECT_TYPE == (int)CEnumerator.SecurityEunm.Project)
                {
                    // For a project-type header, an OBJECT_ID that is set and differs from the
                    // caller's user id is rejected at once with the invalid-data message.
                    if (oDistributionList.dlHeader.OBJECT_ID != null && oDistributionList.dlHeader.OBJECT_ID != moBaton.iUserId)
                    {
                        bReturnValue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.INVALIDDATA_MSG), "", -1, -1, "", 1,
                               null, CEnumerator.MessageType.Error, null);
                        return iReturnValue;
                    }
                }
                else if(oDistributionList != null && oDistributionList.dlHeader != null && oDistributionList.dlHeader.OBJECT_ID != null && !(moBaton.msLoginName.ToUpper().Equals("ADMIN")))
                {
                    // Any other header with an OBJECT_ID needs Add rights on that project object.
                    if (oCBLSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, (int)oDistributionList.dlHeader.OBJECT_ID,
                        CEnumerator.Project.Security.Add, moBaton.msLoginName) !=  CEnumerator.SecurityAccess.Allowed)
                    {
                        // A denied permission returns without adding a message here; any message
                        // comes from CheckSecurity.
                        bReturnValue = false;
                        return iReturnValue;
                    }

                }
                    

                // Without a header no later check can run, so this branch returns early with the
                // invalid-data message.
                if (oDistributionList == null || oDistributionList.dlHeader == null)
                {
                    bReturnValue = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.INVALIDDATA_MSG), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error, null);
                    return iReturnValue;
                }

                // Required always for Master/Project
                if (oDistributionList.dlHeader.DL_DESC == null || oDistributionList.dlHeader.DL_DESC.ToString().Trim().Length == 0)
                {
                    // Because of the Trim, a description of only spaces also fails; this check
                    // does not return, so the checks after it still run.
                    bReturnValue = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.MsgDL_DESC_Required), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error, null);
                }


                // Required only for Project/Master 
                if (oDistributionList.dlHeader.DL_TYPE == null || oDistributionList.dlHeader.DL_TYPE == ((int)CEnumerator.DistributionListType.Manual))
                {
                    // For a manual list, or one with no DL_TYPE, a list already counts as a
                    // duplicate when it has the same description, object type, object id and the
                    // manual type. For example, a second manual list named "Site team" on the same
                    // object is rejected.
                    oLoginDS = new DataSet();
                    CSQLManager.MakeParm(ref oLoginDS, "DL_DESC", CEnumerator.DBManager.DataTypes.Text, oDistributionList.dlHeader.DL_DESC, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDistributionList.dlHeader.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Numeric, oDistributionList.dlHeader.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "DL_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.DistributionListType.Manual).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("DISTRIBUTION_LIST", "DL_ID", oLoginDS) > 0)
                    {
                        bReturnValue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.MsgDisList_Already_Exist), "", -1, -1, "", 1,
                                null, CEnumerator.MessageType.Error, null);
                    }
                }                

                // Required only Project
                if (oDistributionList.dlHeader.DL_TYPE == ((int)CEnumerator.DistributionListType.Default) && oDistributionList.dlHeader.OBJECT_TYPE == ((int)CEnumerator.SecurityEunm.Project))
                {
                    // A default list on a project is matched on description, the project object
                    // type and the default type, with no OBJECT_ID parameter. So a default list
                    // with the same description under any project blocks this one.
                    oLoginDS = new DataSet();
                    CSQLManager.MakeParm(ref oLoginDS, "DL_DESC", CEnumerator.DBManager.DataTypes.Text, oDistributionList.dlHeader.DL_DESC.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.SecurityEunm.Project).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "DL_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.DistributionListType.Default).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("DISTRIBUTION_LIST", "DL_ID", oLoginDS) > 0)
                    {
                        bReturnValue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.MsgDefaultDisList_Already_Exist), "", -1, -1, "", 1,
                                   null, CEnumerator.MessageType.Error, null);
                    }
                }
               
                // Required only Master
                if (oDistributionList.dlHeader.OBJECT_TYPE == ((int)CEnumerator.SecurityEunm.Master))
                {
                    // A master-type header runs a count with these parameters and reports the same
                    // default-list-exists message.
                    oLoginDS = new DataSet();
                    CSQLManager.MakeParm(ref oLoginDS, "DL_DESC", CEnumerator.DBManager.DataTypes.Text, oDistributionList.dlHeader.DL_DESC, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.SecurityEunm.Project).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oLoginDS, "DL_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.DistributionListType.Default).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("DISTRIBUTION_LIST", "DL_ID", oLoginDS) > 0)
                    {
                        bReturnValue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.MsgDefaultDisList_Already_Exist), "", -1, -1, "", 1,
                                null, CEnumerator.MessageType.Error, null);
                    }
                }


              
                // User validation
                if (oDistributionList.dlUsers != null)
                {
                    // Only user ids of entries with OPERATION_ID 0 are used, with duplicates
                    // removed and the ids joined with commas, for example "4,11". If none are new,
                    // the string is empty and the query is skipped.
                    sValidUsersList = string.Join(",", oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Select(x => x.USER_ID.ToString())
                        .Distinct().ToList<string>());
                    if (sValidUsersList.Length > 0)
                    {
                        oErrParms = new List<string>();
                        oErrParms.Add(sValidUsersList);
                        // The whole comma list is passed as one parameter to the stored SQL. Each
                        // row it returns carries an id in the "item" column, and each row fails
                        // the check.
                        oExistLoginDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DistributonList, CEnumerator.SQLStatements.DL_READ_CHECK_EXISTING_USERS_LIST, oErrParms), false);
                        if (oExistLoginDS != null && oExistLoginDS.Tables.Count > 0 && oExistLoginDS.Tables[0].Rows.Count > 0)
                        {
                            bReturnValue = false;
                            oParms = new System.Collections.Generic.List<string>();
                            // The returned ids are joined into one bracketed string for the
                            // message, for example "(4,11)". The "item" column is read as int, so
                            // any other column type throws and ends in the catch block.
                            oParms.Add("(" + string.Join(",", oExistLoginDS.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.MsgUser_Does_Not_Exist_MasterData, oParms), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error, null);
                        }
                    }
                }

                //Duplicate User validation
                if (oDistributionList.dlUsers != null)
                {
                    // The grouping key holds OPERATION_ID as well, which is always 0 after the
                    // filter, so a group larger than one means the same user was entered twice in
                    // this request.
                    if ((from x in
                          oDistributionList.dlUsers
                      where x.OPERATION_ID == 0
                     group x by new
                     {
                         x.USER_ID,
                         x.OPERATION_ID
                     }
                         into g
                     where g.Count() > 1
                     select g.Key).Count() > 0)
                    {
                        bReturnValue = false;
                        oParms = new List<string>();
                        // The grouping query runs again to list the repeated ids; for example,
                        // user 5 entered twice gives "User (5)".
                        oParms.Add("User (" + string.Join(",", (from x in
                        oDistributionList.dlUsers
                    where x.OPERATION_ID == 0
                       group x by new
                       {
                           x.USER_ID,
                           x.OPERATION_ID
                       }
                           into g
                       where g.Count() > 1
                       select g.Key).Select(a => a.USER_ID.ToString()).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.Msg_Duplicate_Value, oParms), "", -1, -1, "", 1,
                                      null, CEnumerator.MessageType.Error, null);
                    }

                }

                if (oDistributionList.dlGroups != null)
                {
                    // New group codes are handled like the new user ids above, with the codes used
                    // as text, for example "3,9".
                    if (oDistributionList.dlGroups.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        sValidUsersList = string.Join(",", oDistributionList.dlGroups.Where(x => x.OPERATION_ID == 0).Select(x => x.GROUP_CODE.ToString())
                        .Distinct().ToList<string>());
                        if (sValidUsersList.Length > 0)
                        {
                            // validate User group
                            oErrParms = new List<string>();
                            oErrParms.Add(sValidUsersList);
                            // Any group code that the query returns in its "item" column fails
                            // validation and is listed in the message in the same bracketed form.
                            oExistLoginDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DistributonList, CEnumerator.SQLStatements.DL_READ_CHECK_EXISTING_USER_GROUP, oErrParms), false);
                            if (oExistLoginDS != null && oExistLoginDS.Tables.Count > 0 && oExistLoginDS.Tables[0].Rows.Count > 0)
                            {
                                bReturnValue = false;
                                oParms = new System.Collections.Generic.List<string>();
                                oParms.Add("(" + string.Join(",", oExistLoginDS.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.MsgUsergroup_Does_Not_Exist, oParms), "", -1, -1, "", 1,
                                        null, CEnumerator.MessageType.Error, null);
                            }

                        }
                    }
                }

                //Duplicate User Group validation
                if (oDistributionList.dlGroups != null)
                {
                    // A group code entered more than once among the new entries is reported under
                    // the shared duplicate-value message with the prefix "User Group".
                    if ((from x in
                          oDistributionList.dlGroups
                      where x.OPERATION_ID == 0
                     group x by new
                     {
                         x.GROUP_CODE,
                         x.OPERATION_ID
                     }
                         into g
                     where g.Count() > 1
                     select g.Key).Count() > 0)
                    {
                        bReturnValue = false;
                        oParms = new List<string>();
                        oParms.Add("User Group (" + string.Join(",", (from x in
                        oDistributionList.dlGroups
                    where x.OPERATION_ID == 0
                       group x by new
                       {
                           x.GROUP_CODE,
                           x.OPERATION_ID
                       }
                           into g
                       where g.Count() > 1
                       select g.Key).Select(a => a.GROUP_CODE.ToString()).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.Msg_Duplicate_Value, oParms), "", -1, -1, "", 1,
                                       null, CEnumerator.MessageType.Error, null);
                    }

                }

                if (oDistributionList.dlExternalUsers != null)
                {

                    //Duplicate Email ID validation
                    if ((from x in
                          oDistributionList.dlExternalUsers
                      where x.OPERATION_ID == 0
                     group x by new
                     {
                         x.EMAIL_ID,
                         x.OPERATION_ID
                     }
                         into g
                     where g.Count() > 1
                     select g.Key).Count() > 0)
                    {
                        bReturnValue = false;
                        oParms = new List<string>();
                        oParms.Add("Email id (" + string.Join(",", (from x in
                        oDistributionList.dlExternalUsers
                    where x.OPERATION_ID == 0
                       group x by new
                       {
                           x.EMAIL_ID,
                           x.OPERATION_ID
                       }
                           into g
                       where g.Count() > 1
                       select g.Key).Select(a => a.EMAIL_ID.ToString()).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.Msg_Duplicate_Value, oParms), "", -1, -1, "", 1,
                                       null, CEnumerator.MessageType.Error, null);
                    }

                }


                // This login-name lookup runs whenever new users exist, whatever the result of the
                // earlier checks.
                if (oDistributionList.dlUsers != null && oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Count() > 0)
                {
                    userValidationList = new List<string>();
                    // This id list is not de-duplicated, so a user entered twice appears twice in
                    // the query parameter.
                    sValidUsersList = string.Join(",", oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Select(c => c.USER_ID.ToString()).ToArray<string>());
                    oErrParms = new List<string>();
                    oErrParms.Add(sValidUsersList);
                    oUserDs = new DataSet();
                    oUserDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DistributonList, CEnumerator.SQLStatements.DL_READ_USER_CHECK_USER_NAME, oErrParms), false);

                    // If the query returns no rows, the user_Exisit message is added and the
                    // method returns at once, without checking the later conditions.
                    if (oUserDs == null || oUserDs.Tables.Count == 0 || oUserDs.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.user_Exisit), "", -1, -1, "", 1,
                                 null, CEnumerator.MessageType.Error, null);
                        return iReturnValue;
                    }
                    // This loop collects the distinct login names of the returned rows, for use in
                    // the resource check below.
                    for (int i = 0; i < oUserDs.Tables[0].Rows.Count; i++)
                    {
                        if (!userValidationList.Contains(oUserDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString()))
                        {
                            userValidationList.Add(oUserDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString());
                        }
                    }

                    // For a master-type header whose OBJECT_ID is set and greater than zero, every
                    // collected login name must pass IsProjectResource for that id.
                    if(oDistributionList.dlHeader.OBJECT_TYPE == (int)CEnumerator.SecurityEunm.Master)
                    {
                        oCProjects = new CProjects(ref moBaton);
                        if (userValidationList != null && userValidationList.Count > 0)
                        {
                            if (oDistributionList.dlHeader.OBJECT_ID != null)
                            {
                                if (oDistributionList.dlHeader.OBJECT_ID > 0)
                                {
                                    if (!oCProjects.IsProjectResource(userValidationList, (int)oDistributionList.dlHeader.OBJECT_ID))
                                    {
                                        // If the resource check fails, the most recent baton
                                        // message is removed and the resources-required message is
                                        // added in its place, and the method returns at once.
                                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, CEnumerator.MessageCode.MsgAllValidResources_Required), "", -1, -1, "", 1,
                                                null, CEnumerator.MessageType.Error, null);
                                        return iReturnValue;
                                    }
                                }
                            }
                        }
                    }
                }


                // This is reached only when no early return was taken, and it gives Success only
                // if no check above cleared bReturnValue.
                if (bReturnValue)
                    iReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception is reported through ExceptionError with the exception text as its
                // parameter, and the return value stays GeneralFailure.
                oErrParms = new List<string>();
                oErrParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DistributonList, CEnumerator.MessageCode.ExceptionError, oErrParms), "", -1, -1, "", 1,
                                  null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // This runs on every path, including early returns, so MethodEnd is always logged
                // after the Method entry.
                oDbg.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDbg = null; oDBManager = null; oTools = null; oErrParms = null; oCBLSecurity = null; oLoginDS = null; oExistLoginDS = null; oUserDs = null;
            }

            return iReturnValue;
        }
        #endregion
    }
}
