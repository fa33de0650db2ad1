/*
 * Validates and inserts a new user group row into USER_GROUP_MSTR, then publishes that group into
 * each folder returned by a seed query. CreateUserGroupMaster rejects null input, calls
 * ValidateCreateUserGroupMaster, reserves an identifier, builds a column/value DataSet, turns it
 * into SQL and executes it. Only after a successful insert does it write the new code back to the
 * caller's object, log the creation and send one publish request per folder row. Both methods
 * report problems as messages added to the shared moBaton rather than by throwing, and return a
 * ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_MessageBank;
using PelvaNix;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// This Function will Add the User Group to USER_GROUP_MSTR table
        /// </summary>
        public CEnumerator.ReturnCode CreateUserGroupMaster(Wrench_DataContract.Master.UserGroupMaster oUserGroup)
        {
            // Each helper receives moBaton by reference, so messages and login details they use or
            // add are those the caller later reads.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Fail so every early return and the catch path report failure unless the
            // insert succeeds.
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Fail;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDataSet = null;
            List<string> oStringList = null;
            List<string> oSQLInsert = null;
            int nGroupID = -1;
            string sCalendarID = string.Empty;
            string sSQL = string.Empty;

            Wrench_DataContract.PersonalFolder.PersonalFolder oPersonalFolder = null;

            DataSet oDataSetFolders = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oUserGroup == null)
                {
                    // Required information is missing
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.MISSING_USERGROUP));
                    return (CEnumerator.ReturnCode)nRetVal;
                }

                // The validator adds its own messages to moBaton, so none is added here on
                // failure.
                if(ValidateCreateUserGroupMaster(oUserGroup) == CEnumerator.ReturnCode.Fail)
                {
                    return (CEnumerator.ReturnCode)nRetVal;
                }

                // The identifier is reserved before the insert so the same value serves as the
                // GROUP_CODE column, the log entry and the published OBJECT_ID.
                nGroupID = GetNextId(CEnumerator.Masters.Identifiers.USER_GROUP, 1);

                oDataSet = new DataSet();
                // Each MakeParm call appends a column/value pair to oDataSet; GetSQL later turns
                // the whole set into one insert statement for the named table.
                CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(nGroupID), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "GROUP_DESC", CEnumerator.DBManager.DataTypes.String, Convert.ToString(oUserGroup.GROUP_DESC), CEnumerator.DBManager.DBOperators.EqualTo);
                // Optional flags are added only when set, so an unset flag is left out of the
                // insert instead of being written as a value.
                if (oUserGroup.IS_VEND != null)
                    CSQLManager.MakeParm(ref oDataSet, "IS_VEND", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.IS_VEND), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oUserGroup.IS_PM != null)
                    CSQLManager.MakeParm(ref oDataSet, "IS_PM", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.IS_PM), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oUserGroup.IS_CUST != null)
                    CSQLManager.MakeParm(ref oDataSet, "IS_CUST", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.IS_CUST), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oUserGroup.IS_OU != null)
                    CSQLManager.MakeParm(ref oDataSet, "IS_OU", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.IS_OU), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "SRV_ID", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oTools.GetNativeServerID()), CEnumerator.DBManager.DBOperators.EqualTo);
                // int.MinValue is treated like null here, the same rule the validator uses before
                // checking CALENDAR_MASTER.
                if (oUserGroup.CALENDAR_ID != null && oUserGroup.CALENDAR_ID != int.MinValue)
                    CSQLManager.MakeParm(ref oDataSet, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.CALENDAR_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oUserGroup.ENABLE_SELF_REGISTRATION != null)
                    CSQLManager.MakeParm(ref oDataSet, "ENABLE_SELF_REGISTRATION", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.ENABLE_SELF_REGISTRATION), CEnumerator.DBManager.DBOperators.EqualTo);
                // Audit columns take the baton's login name and the current time to full seconds
                // in year-month-date form.
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, Convert.ToString(moBaton.msLoginName), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.FullSeconds, false, CEnumerator.Utilities.CustomDateFormat.YearMonthDate), CEnumerator.DBManager.DBOperators.EqualTo);

                oSQLInsert = new List<string>();
                oSQLInsert.Add(CSQLManager.GetSQL("USER_GROUP_MSTR", oDataSet));

                // The list always holds exactly one statement at this point, so ExecuteSQL runs
                // just that insert.
                if (oSQLInsert.Count > 0)
                    nRetVal = oDBManager.ExecuteSQL(oSQLInsert);

                // Follow-up work runs only when the insert reported Success.
                if (nRetVal == CEnumerator.ReturnCode.Success)
                {
                    // Written back onto the caller's object so the caller can read the generated
                    // code.
                    oUserGroup.GROUP_CODE = nGroupID;
                    LogOperation(CEnumerator.Masters.Operations.__Create, (int)CEnumerator.Modules.Master, nGroupID, "User Group " + oUserGroup.GROUP_DESC + " has been created");
                  
                    oDataSetFolders = new DataSet();
                    oSQLInsert = new List<string>()
                                                       {
                                                           CSQLManager.GetSQL(CEnumerator.Modules.Project,  (int) CEnumerator.Masters.Seed.TM_GUEST_USER_GROUPS)
                                                       };
                    // The seed query TM_GUEST_USER_GROUPS returns folder rows; each row's
                    // FOLDER_ID is a folder that the new group is published to.
                    oDataSetFolders = oDBManager.GetData(oSQLInsert, false);
                    // This check fires only when a first table exists and has no rows; it adds a
                    // message and skips the publish loop.
                    if (oDataSetFolders != null && oDataSetFolders.Tables.Count > 0 && oDataSetFolders.Tables[0].Rows.Count <= 0)
                    {
                        // Required information is missing
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.ProjectMsg.MISSING_EXECUTION_SEQUENCE));
                        return (CEnumerator.ReturnCode)nRetVal;
                    }

                    // One publish request per folder row; for example, three rows give three
                    // PersonalFoldePublish calls, each carrying nGroupID.
                    for (int nRowCount = 0; nRowCount < oDataSetFolders.Tables[0].Rows.Count; nRowCount++)
                    {
                        // A new handler is made for each row, all sharing the same baton.
                        CPersonalFolder oPersonalFolderHandler = new CPersonalFolder(ref moBaton);

                        oPersonalFolder = new Wrench_DataContract.PersonalFolder.PersonalFolder();
                        oSQLInsert = new List<string>();
                        oPersonalFolder.PROCESS_ID =1 ;
                        // FOLDER_ID is parsed from the column's string form, so a non-numeric
                        // value throws and is reported through the catch block.
                        oPersonalFolder.personalFolderHeader = new Wrench_DataContract.PersonalFolder.PersonalFolderHeader()
                        {
                            OPERATION_ID = (int)CEnumerator.Masters.Operations.__Publish_User_Group,
                            FOLDER_ID = Convert.ToInt32(oDataSetFolders.Tables[0].Rows[nRowCount]["FOLDER_ID"].ToString()),
                            SKIP_VALIDATION = 1
                        };

                        // Each request holds a single entry: the UserGroup object type, the new
                        // group's id and one GROUP_RIGHT_ID property whose value is 0.
                        oPersonalFolder.personalFolderPublish = new List<Wrench_DataContract.PersonalFolder.PersonalFolderPublish>()
                    {
                        new Wrench_DataContract.PersonalFolder.PersonalFolderPublish()
                        {
                              OBJECT_TYPE = (int)CEnumerator.Masters.Object.UserGroup,
                              OBJECT_ID = nGroupID,
                              objectProperties = new List<Wrench_DataContract.Utilities.ObjectProperty>()
                              {
                                  new Wrench_DataContract.Utilities.ObjectProperty()
                                  {
                                        PROPERTY_VALUE = Convert.ToInt64(0),
                                        PROPERTY = Convert.ToInt64(CEnumerator.Masters.OUUserGroupRights.GROUP_RIGHT_ID)
                                  }
                              }
                        }
                    };

                        // The call's return value is not read, so the method's result depends only
                        // on the insert; any messages the handler adds go to moBaton.
                        oPersonalFolderHandler.PersonalFoldePublish(oPersonalFolder,false);
                    }

                    nRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exp)
            {
                // The exception text becomes the only argument of the EXCEPTION message; nothing
                // is rethrown to the caller.
                oStringList = new List<string>();
                oStringList.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.EXCEPTION, oStringList));
            }
            finally
            {
                // The finally block runs on every return, including the early ones, so each Entry
                // diagnosis is paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                oStringList = null;
                oSQLInsert = null;
                oTools = null;
            }
            return nRetVal;
        }

        /// <summary>
        /// This function will validate whether the User Group CreateInput is Valid or Not
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateUserGroupMaster(Wrench_DataContract.Master.UserGroupMaster oUserGroup)
        {
            // Stays Fail unless every check leaves bReturn true.
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            List<Wrench_Shared.CMessage> oMsgList = new List<Wrench_Shared.CMessage>();
            List<string> oStringList = null;
            DataSet oDataSet = new DataSet();
            var bReturn = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The generic input check fills its own message list, which is merged into the
                // baton only when it holds entries.
                if (!oTools.ValidateInputData(oUserGroup, ref oMsgList))
                {
                    if (oMsgList != null && oMsgList.Count > 0)
                        moBaton.Messages.AddRange(oMsgList);

                    return (CEnumerator.ReturnCode)nRetVal;
                }

                // 1. Is the Requested User Admin?
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Permission Denied
                    oStringList = new List<string>();
                    // Only admin users get past this point; the two strings fill the placeholders
                    // of the permission-denied message, and the method then returns at once.
                    oStringList.Add("create");
                    oStringList.Add("user group");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.CommonMsg.TM_USER_DOES_NOT_HAVE_PERMISSION, oStringList));
                    return (CEnumerator.ReturnCode)nRetVal;
                }

                // 2. Is oUserGroup NULL?
                if (oUserGroup == null)
                {
                    // A null group returns at once because the later checks read its members.
                    bReturn = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.INVALID_CONTENT));
                    return (CEnumerator.ReturnCode)nRetVal;
                }

                // 3. Is GROUP_DESC NULL or Empty?
                if ((oUserGroup.GROUP_DESC == null || oUserGroup.GROUP_DESC.ToString().Length == 0))
                {
                    // Steps 3 to 5 do not return; each failing check clears bReturn and adds its
                    // message, so the caller receives every problem found in one call.
                    bReturn = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.USER_GROUP_NAME_NULL));
                }

                // 4. Does the GROUP_DESC already exist
                oDataSet = new DataSet();
                // Any existing row with the same GROUP_DESC counts as a duplicate; a row count of
                // 1 or more fails the check.
                CSQLManager.MakeParm(ref oDataSet, "GROUP_DESC", CEnumerator.DBManager.DataTypes.String, Convert.ToString(oUserGroup.GROUP_DESC), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_DESC", oDataSet) > 0)
                {
                    bReturn = false;
                    oStringList = new List<string>();
                    // The group name, with a trailing space, is passed as the message argument.
                    oStringList.Add("Group Name " + Convert.ToString(oUserGroup.GROUP_DESC) + " ");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.TaskNameAlreadyExists, oStringList));
                }

                // 5. Does the CALENDAR_ID exist?
                oDataSet = new DataSet();
                // The parameter is always built, but it is only used when a calendar id is
                // actually set.
                CSQLManager.MakeParm(ref oDataSet, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oUserGroup.CALENDAR_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oUserGroup.CALENDAR_ID != null && oUserGroup.CALENDAR_ID != int.MinValue)
                {
                    // A given calendar id must match at least one CALENDAR_MASTER row; a count of
                    // zero fails.
                    if (oDBManager.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID = ", oDataSet) == 0)
                    {
                        bReturn = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.INVALID_CALENDAR_INFORMATION));
                    }
                }

                // This is the only path by which the method returns Success.
                if (bReturn)
                {
                    nRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exp)
            {
                oStringList = new List<string>();
                oStringList.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicMsg.EXCEPTION, oStringList));
            }
            finally
            {
                // Runs on every exit, including early returns, so the Exit diagnosis always
                // follows the Entry call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oStringList = null;
                oMsgList = null;
                oDataSet = null;
            }

            return nRetVal;
        }
    }
}
