/*
 * These partial-class methods cover two tasks: saving and reading the logged-in user's profile,
 * and checking and then inserting a meeting type into a parent-child hierarchy. Every method
 * shares the moBaton field. It supplies the user id and login name, and it collects the messages a
 * method adds when it fails. Failures return the SHOW_ERROR_MESSAGE code, or the response as it
 * stands, instead of throwing, because each body is wrapped in a catch that turns exceptions into
 * message 1. CreateMeetingType runs its steps in this order: ValidateCreateMeetingType, reserve an
 * id, work out the level, build and run one batch of SQL, log, then write the id back to the
 * caller's object.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

using WT = Wrench_DataContract.Utilities;
using WMeet = Wrench_DataContract.Meeting;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Update User Profile
        /// 
        /// Updates the user's profile details and external e-mail password
        /// 
        /// </summary>
        /// <param name="oUserProfile"></param>
        /// <returns>CEnumerator.ReturnCode, -1 - Error, 1 - Success</returns>
        public CEnumerator.ReturnCode ManageUserProfile(UserProfile oUserProfile)
        {
            // The diagnosis Start at the top of the try is paired with End in finally, so every
            // exit closes it, including the early returns.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            User oUser = new User();
            List<string> olsMsgParm = null;
            // The result starts as the error code and only becomes SUCCESS after UpdateUser
            // succeeds, so every early return hands back this initial value.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null profile is reported with message 2 before validation is tried.
                if (oUserProfile == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                    return iRetVal;
                }

                // No message is added here when validation fails; any message the user sees comes
                // from ValidateManageUserProfile.
                if (ValidateManageUserProfile(oUserProfile) == CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE)
                {
                    return iRetVal;
                }

                // The profile is copied onto a fresh UserInfo because UpdateUser takes a User.
                // USER_ID comes from moBaton, not from the profile, so the row sent is always the
                // session user's, whatever the profile holds.
                oUser.userInfo = new UserInfo();
                oUser.userInfo.ADDRESS1 = oUserProfile.ADDRESS1;
                oUser.userInfo.ADDRESS2 = oUserProfile.ADDRESS2;
                oUser.userInfo.ADDRESS3 = oUserProfile.ADDRESS3;
                oUser.userInfo.ADDRESS4 = oUserProfile.ADDRESS4;
                oUser.userInfo.CITY = oUserProfile.CITY;
                oUser.userInfo.EXTERNAL_EMAIL_ID = oUserProfile.EXTERNAL_EMAIL_ID;
                oUser.userInfo.EXTERNAL_EMAIL_PASSWORD = oUserProfile.EXTERNAL_EMAIL_PASSWORD;
                oUser.userInfo.FAX = oUserProfile.FAX;
                oUser.userInfo.IMAGE_FILE_ID = oUserProfile.IMAGE_FILE_ID;
                oUser.userInfo.IMAGE_FILE_NAME = oUserProfile.IMAGE_FILE_NAME;
                oUser.userInfo.IMAGE_FILE_URL = oUserProfile.IMAGE_FILE_URL;
                oUser.userInfo.MOBILE_NO = oUserProfile.MOBILE_NO;
                oUser.userInfo.MOBILE_COUNTRY_CODE = oUserProfile.MOBILE_COUNTRY_CODE;
                oUser.userInfo.NATIONALITY = oUserProfile.NATIONALITY;
                oUser.userInfo.PHONE = oUserProfile.PHONE;
                oUser.userInfo.PIN = oUserProfile.PIN;
                oUser.userInfo.USER_ID = moBaton.iUserId;

                oUser.userInfo.SKIP_SECURITY = 1;
                oUser.PROCESS_ID = 1;

                // The external e-mail password travels twice: once on UserInfo and again as the
                // value of config 336 with operation 1. Changing one copy without the other sends
                // different values to UpdateUser.
                oUser.userConfigs = new List<Config>();
                oUser.userConfigs.Add(new Config
                {
                    CONFIG_ID = 336,
                    OPERATION_ID = 1,
                    VALUE = oUserProfile.EXTERNAL_EMAIL_PASSWORD
                });

                // An error from UpdateUser ends the method with the initial error code; this
                // method adds no message of its own.
                if (UpdateUser(oUser) == CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE)
                {
                    return iRetVal;
                }

                iRetVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 with the exception text as its single parameter.
                // iRetVal was not yet set to SUCCESS, so the method returns the error code.
                olsMsgParm = new List<string>();
                olsMsgParm.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olsMsgParm), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // Cleanup   
                moDiag = null;
                olsMsgParm = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Get User Profile
        /// 
        /// Gets the profile of the logged-in user
        /// 
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns>DataResponse</returns>
        public DataResponse GetUserProfile(DataRequest oDataRequest)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            // oResponse starts as an empty DataResponse, so an exception thrown before GetData
            // returns that empty object rather than null.
            DataResponse oResponse = new DataResponse();
            List<string> olsMsgParm = null;
            List<string> olsMsgParmDB = null;
            Dictionary<string, string> odSQL = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CDBManager objCDBManager = new CDBManager(ref moBaton);

                odSQL = new Dictionary<string, string>();

                // The session user's id is the only value put into SQL 284. The query is placed in
                // the request dictionary under the key USER_INFO.
                olsMsgParm = new List<string>();
                olsMsgParm.Add(moBaton.iUserId.ToString());
                odSQL.Add("USER_INFO", CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 284, olsMsgParm));
                oResponse = objCDBManager.GetData(odSQL);

                // A null result from GetData is reported with message 3, and null is returned to
                // the caller.
                if (oResponse == null)
                {
                    olsMsgParmDB = new List<string>();
                    olsMsgParmDB.Add("Server List");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 3, olsMsgParmDB), "", -1, -1, "", 1,
                    null, CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                    return oResponse;
                }

                // ProcessStatus is set to SUCCESS only on the non-null path; the error paths leave
                // it untouched.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // An exception is reported as message 1 of the MASTER module, and whatever
                // oResponse held at that moment is returned.
                olsMsgParm = new List<string>();
                olsMsgParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olsMsgParm), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDiag = null;
                olsMsgParm = null;
                olsMsgParmDB = null;
            }
            return oResponse;
        }

        /// <summary>
        /// Checks a meeting type before it is inserted, in this order: null, input validation,
        /// ADD_MEETING_TYPE permission, name uniqueness, and then the parent's existence and level.
        /// It returns SUCCESS only when every check passes. A failed ValidateInputData or
        /// CheckSecurity returns without a message added here; the other failures add their own
        /// message.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateMeetingType(MeetingType oMeetingType)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE;
            CDBManager objCDBManager = null;
            DataSet odsOrderParameters = null;
            DataSet odsData = null;
            List<string> olsMsgParm = null;
            List<string> olsmsgparmSQL = null;
            int iLevelNumber = -1;
            int iMeetingTypeParentId = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                objCDBManager = new CDBManager(ref moBaton);

                if (oMeetingType == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                    return iRetVal;
                }

                CUtility oCUtility = new CUtility(ref moBaton);

                // A missing OPERATION_ID is set to 0 on the passed object before ValidateInputData
                // sees it, so the object keeps this default afterwards.
                if (oMeetingType.OPERATION_ID == null)
                {
                    oMeetingType.OPERATION_ID = 0;
                }

                if (oCUtility.ValidateInputData<MeetingType>(oMeetingType) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return iRetVal;
                }

                CSecurity oCSecurityMeetingSetting = new CSecurity(ref moBaton);

                // Access needs CheckSecurity to return exactly GRANTED for ADD_MEETING_TYPE under
                // MASTERS, for the login name held in moBaton; any other result ends validation.
                if (oCSecurityMeetingSetting.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTERS, (int)(CEnumerator.Masters.Access.ADD_MEETING_TYPE), CEnumerator.Masters.Security.NULL, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return iRetVal;
                }

                // Only a positive parent id counts. Null, zero or negative leave
                // iMeetingTypeParentId at -1, and the type is checked as top level.
                if (oMeetingType.MEETING_TYPE_PARENT_ID != null && oMeetingType.MEETING_TYPE_PARENT_ID > 0)
                {
                    iMeetingTypeParentId = (int)oMeetingType.MEETING_TYPE_PARENT_ID;
                }

                // With a parent, the duplicate count matches both parent and name, so the same
                // name may sit under different parents (message 450 on a clash). Without a parent,
                // only the name is matched across the whole table (message 443). For example, a
                // child named X under parent 7 blocks a new top-level X, but it does not block
                // another X under parent 9.
                if (iMeetingTypeParentId > 0)
                {
                    odsOrderParameters = new DataSet();
                    CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_PARENT_ID", CEnumerator.DBManager.DataTypes.INT, iMeetingTypeParentId.ToString(), CEnumerator.DBManager.DBOperators.AND);
                    // MEETING_TYPE_NAME.ToString() needs a non-null name; a null name throws here
                    // and ends in the catch block.
                    CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_NAME", CEnumerator.DBManager.DataTypes.STRING, oMeetingType.MEETING_TYPE_NAME.ToString(), CEnumerator.DBManager.DBOperators.AND);
                    if ((objCDBManager.GetRowCount("MEETING_TYPE_MASTER", "MEETING_TYPE_NAME", odsOrderParameters)) > 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 450, null), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                        return iRetVal;
                    }
                }
                else
                {
                    odsOrderParameters = new DataSet();
                    CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_NAME", CEnumerator.DBManager.DataTypes.STRING, oMeetingType.MEETING_TYPE_NAME.ToString(), CEnumerator.DBManager.DBOperators.AND);
                    if ((objCDBManager.GetRowCount("MEETING_TYPE_MASTER", "MEETING_TYPE_NAME", odsOrderParameters)) > 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 443, null), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                        return iRetVal;
                    }
                }

                // SQL 285 loads the parent row by its id. An empty or missing result means no such
                // parent and is reported with message 444.
                if (oMeetingType.MEETING_TYPE_PARENT_ID != null && oMeetingType.MEETING_TYPE_PARENT_ID > 0)
                {
                    olsmsgparmSQL = new List<string>();
                    olsmsgparmSQL.Add(oMeetingType.MEETING_TYPE_PARENT_ID.Value.ToString());
                    odsData = new DataSet();
                    odsData = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 285, olsmsgparmSQL));

                    if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                    {
                        // LEVEL_NUMBER is read as text and parsed. A value that does not parse
                        // leaves iLevelNumber at 0, which passes. A parent at level 0 is accepted,
                        // and its child is later stored at level 1. A parent at level 1 or more is
                        // rejected with message 445, so this path allows at most two levels.
                        int.TryParse(odsData.Tables[0].Rows[0]["LEVEL_NUMBER"].ToString(), out iLevelNumber);

                        if (iLevelNumber >= 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 445, null), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                            return iRetVal;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 444, null), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                        return iRetVal;
                    }
                }

                iRetVal = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                // Unlike the other methods here, the exception text goes into message 1 of the
                // MEETING module, not the MASTER module.
                olsMsgParm = new List<string>();
                olsMsgParm.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, olsMsgParm), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // Cleanup   
                moDiag = null;
                objCDBManager = null;
                olsMsgParm = null;
                odsOrderParameters = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Inserts a new meeting type once ValidateCreateMeetingType passes. It works out the level
        /// from the parent, runs the insert together with queries 1069 and 1070, logs the creation,
        /// and on success writes the new id to MEETING_TYPE_ID on the passed object.
        /// </summary>
        public CEnumerator.ReturnCode CreateMeetingType(MeetingType oMeetingType)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE;
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager objCDBManager = null;
            CTools moTools = null;
            DataSet odsOrderParameters = null;
            List<string> olsMsgParm = null;
            List<string> olsMessageParameter = null;
            List<string> olsMsgParmSQL = null;
            string sSQL = string.Empty;
            int iLevel = -1;

            int iMeetingTypeId = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Null is rejected before validation with the same message 2 that validation
                // itself would add.
                if (oMeetingType == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                    return iRetVal;
                }

                // Validate input data
                if (ValidateCreateMeetingType(oMeetingType) == CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE)
                {
                    return iRetVal;
                }

                CMeeting moMeeting = new CMeeting(ref moBaton);
                // The id is taken from the MEETING_SETTING_ID sequence before anything else is
                // built, because the insert and both follow-up queries need it.
                iMeetingTypeId = moMeeting.GetNextId(CEnumerator.Meeting.Identifiers.MEETING_SETTING_ID, 1);

                objCDBManager = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);
                List<string> olsQueries = null;

                // The level is the parent's LEVEL_NUMBER plus one, or 0 for a top-level type. For
                // example, a parent stored at level 0 gives 0 + 1 = 1. If the parent's level
                // cannot be read, message 177 is added and nothing is inserted.
                if (oMeetingType.MEETING_TYPE_PARENT_ID != null && oMeetingType.MEETING_TYPE_PARENT_ID > 0)
                {
                    odsOrderParameters = new DataSet();
                    CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, oMeetingType.MEETING_TYPE_PARENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AND);

                    if (objCDBManager.GetFieldValue<int>("MEETING_TYPE_MASTER", "LEVEL_NUMBER", ref iLevel, odsOrderParameters) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 177, null), "", -1, -1, "", 1, null,
                           CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
                        return iRetVal;
                    }

                    iLevel = iLevel + 1;
                }
                else
                {
                    iLevel = 0;
                }

                // The column set starts with the reserved id. MEETING_TYPE_PARENT_ID is added only
                // for a positive parent, so a top-level row leaves that column out of the insert.
                odsOrderParameters = new DataSet();
                CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, iMeetingTypeId.ToString(), CEnumerator.DBManager.DBOperators.AND);

                if (oMeetingType.MEETING_TYPE_PARENT_ID != null && oMeetingType.MEETING_TYPE_PARENT_ID > 0)
                {
                    CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_PARENT_ID", CEnumerator.DBManager.DataTypes.INT, oMeetingType.MEETING_TYPE_PARENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AND);
                }

                CSQLManager.MakeParm(ref odsOrderParameters, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.INT, iLevel.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref odsOrderParameters, "MEETING_TYPE_NAME", CEnumerator.DBManager.DataTypes.STRING, oMeetingType.MEETING_TYPE_NAME.ToString(), CEnumerator.DBManager.DBOperators.AND);
                // SL_NO goes into the insert only when it is positive; zero or a negative value
                // leaves the column out.
                if (oMeetingType.SL_NO > 0)
                {
                    CSQLManager.MakeParm(ref odsOrderParameters, "SL_NO", CEnumerator.DBManager.DataTypes.INT, oMeetingType.SL_NO.ToString(), CEnumerator.DBManager.DBOperators.AND);
                }
                // The created and last-edited columns both get the session user and a current
                // timestamp, formatted to the second by GetDate.
                CSQLManager.MakeParm(ref odsOrderParameters, "CREATED_USER_ID ", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref odsOrderParameters, "CREATED_ON ", CEnumerator.DBManager.DataTypes.DATE, moTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false, CEnumerator.Utilities.CustomDateFormat.YYYYMMDD_HHMMSS24), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref odsOrderParameters, "LAST_EDITED_USER_ID ", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref odsOrderParameters, "LAST_EDITED_ON ", CEnumerator.DBManager.DataTypes.DATE, moTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false, CEnumerator.Utilities.CustomDateFormat.YYYYMMDD_HHMMSS24), CEnumerator.DBManager.DBOperators.AND);

                // GetSQL builds the insert from the table name and the parameter set. If it
                // returns an empty string, the whole batch is skipped and the method returns the
                // initial error code without adding a message.
                sSQL = CSQLManager.GetSQL("MEETING_TYPE_MASTER", odsOrderParameters);

                // Queries 1069 and 1070 run in the same batch, after the master row insert, because
                // both take the new id and its level.
                if (!string.IsNullOrEmpty(sSQL))
                {
                    olsMsgParmSQL = new List<string>();
                    olsMsgParmSQL.Add(iMeetingTypeId.ToString());
                    olsMsgParmSQL.Add(iLevel.ToString());
                    olsQueries = new List<string>();
                    olsQueries.Add(sSQL);
                    olsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1069, olsMsgParmSQL));

                    // A new list is built for query 1070 with the same two values, in the same
                    // order (id, then level), as for 1069.
                    olsMsgParmSQL = new List<string>();
                    olsMsgParmSQL.Add(iMeetingTypeId.ToString());
                    olsMsgParmSQL.Add(iLevel.ToString());
                    olsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1070, olsMsgParmSQL));

                    // The master row insert and the follow-up rows run as one batch. A failure
                    // here returns the error code and no log entry is written.
                    if (objCDBManager.ExecuteSQL(olsQueries) == CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE)
                    {
                        return iRetVal;
                    }

                    // The log entry names the new type and records it under ADD_MEETING_TYPE with
                    // the new id; it is written only after the batch has succeeded.
                    LogOperation(CEnumerator.Masters.Operations.None, (int) CEnumerator.Masters.Access.ADD_MEETING_TYPE, iMeetingTypeId, "Meeting type " + oMeetingType.MEETING_TYPE_NAME + " has been created.");                    

                    // The reserved id is written back onto the caller's object only on this
                    // success path; on every failure MEETING_TYPE_ID keeps its earlier value.
                    oMeetingType.MEETING_TYPE_ID =iMeetingTypeId;

                    iRetVal = CEnumerator.ReturnCode.SUCCESS;
                }

            }
            catch (Exception ex)
            {
                // iRetVal becomes SUCCESS only after the logging and the id write-back. An
                // exception from LogOperation therefore returns the error code even though the
                // batch has already run.
                olsMsgParm = new List<string>();
                olsMsgParm.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olsMsgParm), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.ALERT_ERROR, null, CEnumerator.ReturnCode.SHOW_ERROR_MESSAGE, null);
            }
            finally
            {
                // The finally block closes the diagnosis on every path, including the early
                // returns after validation and after a failed batch.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // Cleanup   
                moDiag = null;
                objCDBManager = null;
                moTools = null;
                olsMsgParm = null;
                odsOrderParameters = null;
                olsMessageParameter = null;
                olsMsgParmSQL = null;
            }
            return iRetVal;
        }
    }
}
