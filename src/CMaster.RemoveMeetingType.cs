/*
 * Removes meeting types, reads one meeting type or a filtered list of them, and validates a
 * user-profile change to the personal e-mail address. Each method builds SQL from numbered
 * templates through CSQLManager and runs it with a CDBManager created for that call. Problems are
 * reported as messages in moBaton.Messages. The two read methods also set
 * moBaton.Messages.ProcessStatus to -1 on rejected input and to 1 after the query.
 * RemoveMeetingType reads the type's name before deleting so the log entry can quote it. None of
 * the methods rethrows: exceptions become message 1 with the exception text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Public Methods

        #region RemoveMeetingType
        /// <summary>
        /// LOGIC TO DELETE THE MEETING TYPE
        /// </summary>
        /// <param name="oMeetingType">MEETING TYPE ENTITY</param>
        /// <returns>RETURN CODE</returns>
        public CEnumerator.ReturnCode RemoveMeetingType(Wrench_DataContract.Master.MeetingType oMeetingType)
        {
            // Starts as Failure and becomes Success only after the delete succeeds. A null entity,
            // a failed validation, a failed name lookup or a failed delete all return Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            #region Variable Declaration
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet odsMeetingType = null;
            List<string> olstErrorParameters = null;
            List<string> olstSQLParamValues = null;
            List<string> olstSQLList = null;
            string lsMeetingTypeName = string.Empty;

            #endregion Variable Declaration

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                oDBManager = new CDBManager(ref moBaton);

                #region Validation

                if (oMeetingType == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2)
                        );
                    return eReturnCode;
                }

                // Only an explicit Failure from ValidateRemoveMeetingType stops the removal; any
                // other code lets it continue.
                if (ValidateRemoveMeetingType(oMeetingType) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }
                #endregion Validation

                // The name is read before the delete because the row is gone afterwards. The
                // lookup filters MEETING_TYPE_MASTER on MEETING_TYPE_ID, and a failed lookup ends
                // with message 2.
                odsMeetingType = new DataSet();
                CSQLManager.MakeParm(ref odsMeetingType, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                //Gets the Name of the Meeting Type for writing in the Log
                if (oDBManager.GetFieldValue("MEETING_TYPE_MASTER", "MEETING_TYPE_NAME", ref lsMeetingTypeName, odsMeetingType) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2)
                        );
                    return eReturnCode;
                }

                #region TRANSACTION SQLS
                olstSQLList = new List<string>(); olstSQLParamValues = new List<string>();
                olstSQLParamValues.Add(oMeetingType.MEETING_TYPE_ID.Value.ToString());
                olstSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, CEnumerator.Masters.SQLs.Masters_RemoveMeetingType_DELETE_MEETING_TYPE, olstSQLParamValues)); //0
                #endregion                                                                           

                // A delete that does not return Success leaves Failure without adding a message
                // here. On success the log entry carries the id and a sentence naming the removed
                // type, for example Meeting Type 'Weekly' has been removed.
                if (oDBManager.ExecuteSQL(olstSQLList) == CEnumerator.ReturnCode.Success)
                {
                    LogOperation(CEnumerator.Masters.Operations.MEETING_TYPE, 
                                 118,
                                 oMeetingType.MEETING_TYPE_ID.Value, 
                                 "Meeting Type '" + lsMeetingTypeName + "' has been removed.");
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // The exception text becomes message 1, and the result stays Failure.
                olstErrorParameters = new List<string>();
                olstErrorParameters.Add(oExp.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, olstErrorParameters)
                );
            }
            finally
            {
                // Diagnostics End runs on every exit, including the early returns above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                #region Object Null's
                oDiag = null;
                oDBManager = null;
                odsMeetingType = null;
                olstErrorParameters = null;
                olstSQLParamValues = null;
                olstSQLList = null;
                #endregion Object Null's

            }

           return eReturnCode;
        }

        #endregion RemoveMeetingType

        #region GetMeetingTypeDetails
        /// <summary>
        /// Get Meeting Type Details.
        /// </summary>
        /// <param name="oMeetingTypeDetailsRequest">REQUEST CONTAINER FOR GETTING MEETING TYPE DETAILS</param>
        /// <returns>RESPONSE CONTAINER WITH DATA</returns>
        public DataResponse GetMeetingTypeDetails(DataRequest oMeetingTypeDetailsRequest)
        {
            // Returns null whenever the input is rejected, with ProcessStatus -1. ProcessStatus
            // becomes 1 only after the query has run. An exception adds message 1 and leaves
            // ProcessStatus as it was.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> olstErrorParameters = null;
            List<string> olstParamValues = null;
            Dictionary<string, string> odicSQLList = null;
            DataResponse oMeetingTypeDetails = null;
            long olMeetingTypeId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                oDBManager = new CDBManager(ref moBaton);

                #region Validation
                if (oMeetingTypeDetailsRequest == null || oMeetingTypeDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2)
                    );
                    moBaton.Messages.ProcessStatus = -1;
                    return oMeetingTypeDetails;
                }
                // Takes the first entry named MEETING_TYPE_ID in any letter case whose value is a
                // long; later matches are ignored. With no match the id stays -1, which the next
                // check rejects like any id below 1.
                for (int iParamCounter = 0; iParamCounter < oMeetingTypeDetailsRequest.objectProperties.Count; iParamCounter++)
                {
                    if ((oMeetingTypeDetailsRequest.objectProperties[iParamCounter].PROPERTY is String) && (oMeetingTypeDetailsRequest.objectProperties[iParamCounter].PROPERTY.ToUpper() == "MEETING_TYPE_ID") && (oMeetingTypeDetailsRequest.objectProperties[iParamCounter].PROPERTY_VALUE is long))
                    {
                        olMeetingTypeId = oMeetingTypeDetailsRequest.objectProperties[iParamCounter].PROPERTY_VALUE;
                        break;
                    }

                }
                if (olMeetingTypeId < 1)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2)
                    );
                    moBaton.Messages.ProcessStatus = -1;
                    return oMeetingTypeDetails;
                }
                olstParamValues = new List<string>();
                olstParamValues.Add(olMeetingTypeId.ToString());
                #endregion Validation

                odicSQLList = new Dictionary<string, string>();
                // The result set is keyed MEETING_TYPE_DETAILS in the dictionary passed to
                // GetData, and the id is the template's only parameter.
                odicSQLList.Add("MEETING_TYPE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, CEnumerator.Masters.SQLs.Masters_GetMeetingTypeDetails, olstParamValues));

                oMeetingTypeDetails = new DataResponse();
                oMeetingTypeDetails = oDBManager.GetData(odicSQLList, false);

                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception oExp)
            {
                olstErrorParameters = new List<string>();
                olstErrorParameters.Add(oExp.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, olstErrorParameters)
                );
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                #region Object Null's
                oDiag = null;
                oDBManager = null;
                olstErrorParameters = null;
                olstParamValues = null;
                odicSQLList = null;
                #endregion Object Null's
            }
            return oMeetingTypeDetails;
        }
        #endregion

        #region GetMeetingTypeList
        /// <summary>
        /// It will give the filtered, sorted and paginated data of list meeting types.
        /// </summary>
        /// <param name="getMeetingTypeListRequest">Wrench_DataContract.Utilities.DataRequest</param>
        /// <returns>Wrench_DataContract.Utilities.DataResponse</returns>
        public DataResponse GetMeetingTypeList(DataRequest getMeetingTypeListRequest)
        {
            // A null request returns null with ProcessStatus -1. A null or empty filterCriteria is
            // allowed and gives the unfiltered list.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            List<string> olstErrorParameters = null;
            List<string> olstParamValues = null;
            Dictionary<string, string> odicSQLList = null;
            DataResponse oMeetingTypeList = null;
            string lsFilterCondition = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                oUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                #region Validation
                if (getMeetingTypeListRequest == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2)
                    );
                    moBaton.Messages.ProcessStatus = -1;
                    return oMeetingTypeList;
                }
                #endregion Validation

                #region Get Filter condition
                // A non-empty filter from MakeFilterCondition is wrapped as AND ( ... ) so it can
                // follow a condition the template already has. Example: NAME = 'X' becomes AND (
                // NAME = 'X' ). An empty result adds nothing.
                if (getMeetingTypeListRequest.filterCriteria != null && getMeetingTypeListRequest.filterCriteria.Count > 0)
                {                    
                    // Pass values to CUtility.MakeFilterCondition method
                    // Parameter 1 - Client.filterCriteria
                    lsFilterCondition = oUtility.MakeFilterCondition(getMeetingTypeListRequest.filterCriteria);
                    if (lsFilterCondition.Length > 0)
                    {
                        lsFilterCondition = " AND " + "( " + lsFilterCondition + " )";
                    }
                }
                #endregion Get Filter condition
                odicSQLList = new Dictionary<string, string>();

                // The template always gets exactly one parameter, the empty string when there is
                // no filter, so its placeholder is filled in both cases.
                olstParamValues = new List<string>();

                if (lsFilterCondition.Length > 0)
                {
                    olstParamValues.Add(lsFilterCondition);
                }
                else
                {
                    olstParamValues.Add(string.Empty);
                }

                odicSQLList.Add("MEETING_TYPE", CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, CEnumerator.Masters.SQLs.Masters_GetMeetingTypeList, olstParamValues));

                oMeetingTypeList = new DataResponse();
                oMeetingTypeList = oDBManager.GetData(odicSQLList, false);

                // Status 1 is set only after GetData returns; an exception skips it and adds
                // message 1 instead.
                moBaton.Messages.ProcessStatus = 1; //SUCCESS
            }
            catch (Exception oExp)
            {
                olstErrorParameters = new List<string>();
                olstErrorParameters.Add(oExp.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, olstErrorParameters)
                );
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                #region Object Null's
                oDiag = null;
                oDBManager = null;
                olstErrorParameters = null;
                olstParamValues = null;
                odicSQLList = null;
                oUtility = null;
                #endregion Object Null's
            }
            return oMeetingTypeList;
        }
        #endregion

        #region Validate for ManageUserProfile
        /// <summary>
        /// Validate for ManageUserProfile
        /// </summary>
        /// <param name="oUserProfile">USER PROFILE UDT</param>
        /// <returns>RETURN CODE</returns>
        private CEnumerator.ReturnCode ValidateManageUserProfile(Wrench_DataContract.Master.UserProfile oUserProfile)
        {
            // Succeeds unless the profile is null, no origin row exists for its USER_ID, or the
            // personal e-mail changes while the origin does not allow that.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            #region Variable Declaration
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet odsOrigin = null;
            DataSet odsOriginMaster = null;
            List<string> olstErrorParameters = null;
            List<string> olstSQLParamValues = null;
            string lsPersonalEmailId=string.Empty;
            string lsLoggedInPersonalEmailId=string.Empty;
            string lsUserName=string.Empty;
            string lsOriginCode=string.Empty;
            int lsCanModifyPersonalEmailId=-1;
            #endregion Variable Declaration

            try
            {
                if (oUserProfile == null)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2));
                    return eReturnCode;
                }

                // The profile's USER_ID is the only parameter of the lookup that supplies
                // ORIGIN_CODE and the stored EXT_MAIL_ID. No row gives message 406.
                olstSQLParamValues = new List<string>(); ;
                olstSQLParamValues.Add(Convert.ToString(oUserProfile.USER_ID));

                odsOrigin = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, CEnumerator.Masters.SQLs.Masters_GetDocCorrTypeDetails, olstSQLParamValues), false);
                
                if (odsOrigin == null || odsOrigin.Tables.Count == 0 || odsOrigin.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 406));
                    return eReturnCode;
                }

                lsOriginCode = odsOrigin.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();

                #region Collecting the Personal EmailId of the origin
                // A DBNull EXT_MAIL_ID converts to an empty string and is treated as no stored
                // address.
                if (odsOrigin.Tables[0].Rows[0]["EXT_MAIL_ID"] != null && odsOrigin.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length > 0)
                {
                    lsLoggedInPersonalEmailId = odsOrigin.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString();
                }
                #endregion

                #region Collecting the Personal EmailId of the User to be modified
                // A null EXTERNAL_EMAIL_ID is also treated as empty, so a blank address against a
                // blank stored one is not a change.
                if (oUserProfile.EXTERNAL_EMAIL_ID != null)
                {
                    lsPersonalEmailId = oUserProfile.EXTERNAL_EMAIL_ID.ToString();
                }
                #endregion 

                #region Checking if Personal EmailId has been modified
                // The comparison ignores surrounding spaces but is case-sensitive. Any other text
                // difference triggers the permission lookup in DOC_ORG_MSTR by the origin's CODE.
                if (lsPersonalEmailId.Trim() != lsLoggedInPersonalEmailId.Trim())
                {
                    odsOriginMaster = new DataSet();
                    CSQLManager.MakeParm(ref odsOriginMaster, "CODE", CEnumerator.DBManager.DataTypes.VARCHAR, lsOriginCode, CEnumerator.DBManager.DBOperators.Equals);

                    // A failed read of CAN_MODIFY_PERSONAL_EMAILID gives message 406. A value of
                    // exactly 0 refuses with message 478, and any other value allows the change.
                    if (oDBManager.GetFieldValue("DOC_ORG_MSTR", "CAN_MODIFY_PERSONAL_EMAILID", ref lsCanModifyPersonalEmailId, odsOriginMaster) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 406));
                        return eReturnCode;
                    }

                    if (lsCanModifyPersonalEmailId == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 478));
                        return eReturnCode;
                    }
                }
                #endregion 

                eReturnCode=CEnumerator.ReturnCode.Success;
            }
            catch(Exception oException)
            {
                // Exceptions become message 1 and the Failure result.
                olstErrorParameters = new List<string>();
                olstErrorParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, olstErrorParameters));
            }
            return eReturnCode;
        }
        #endregion Validate for ManageUserProfile

        #endregion Public Methods

    }
}
