/*
 * Marks a workflow team as deleted in the database, fills a workflow design with its stages and
 * links, and looks up a user's login name. Every method shares moBaton, which holds the message
 * list, the login name and the client time zone. Each method logs a DescendingCall diagnosis on
 * entry and an AscendingCall diagnosis in its finally block. ObsoleteWFTeamMaster first runs
 * ValidateObsoleteWFTeamMaster, which checks the model, the caller's deletion right, the team ID
 * and the team's current status. Only then does it read the ID, build a SET clause from fresh
 * parameters and run one update. Failures are reported through BIZLOGIC messages added to
 * moBaton.Messages, not through exceptions, except in GetUserLoginName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Team Master

        /// <summary>
        /// Function to Obsolete a WorkFlow Team Master
        /// </summary>
        /// <param name="oWFTeamMaster">WorkFlow Team Master as Data Contract Input</param>
        /// <returns>ReturnCode 1 - Success; -1 - Failure</returns>
        public CEnumerator.ReturnCode ObsoleteWFTeamMaster(WorkFlowTeamMaster oWFTeamMaster)
        {
            #region Variables
            // The descending diagnosis at the start of the try block is paired with the ascending
            // one in finally, so early returns and the catch path are both traced.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Starts as Failed, so every early return and the catch path report failure. It
            // changes only when ExecuteSQL returns its result.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Failed;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oResultDataSet = null;
            List<string> oStrLstOutputDetails = null;
            List<string> oStrLstSQLs = null;
            List<string> oQueryParms = null;
            int iWFTeamID = -1;
            string sWFTeamName = string.Empty;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.DescendingCall);

                #region ValidateInput

                // A null input gets BIZLOGIC message 2 here. The validator adds that same message
                // when the ID is missing or too small.
                if (oWFTeamMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "");
                    return iRetCode;
                }

                //ValidateData
                if (ValidateObsoleteWFTeamMaster(oWFTeamMaster) == CEnumerator.ReturnCode.Failed)
                {
                    // The validator has already added its own messages to moBaton.Messages, so
                    // none is added here.
                    return iRetCode;
                }
                // Validation has already ensured that WF_TEAM_ID is set, so the .Value access
                // cannot fail on a missing value.
                iWFTeamID = oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value;

                //Getting the WFTeamName
                oResultDataSet = new DataSet();
                // The single EQUALS parameter on WF_TEAM_ID is the condition GetFieldValue uses to
                // pick the team row whose name is read.
                CSQLManager.MakeParm(ref oResultDataSet, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                oDBManager.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref sWFTeamName, oResultDataSet);
                // The name is written back onto the caller's object, so the caller sees it after
                // the call. It is also used in the log text below.
                oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME = sWFTeamName;

                oStrLstOutputDetails = new List<string>();
                oStrLstSQLs = new List<string>();

                // A new DataSet is used here, so the WF_TEAM_ID parameter from the name lookup is
                // not carried into the SET clause built below.
                oResultDataSet = new DataSet();
                // The row is not removed: its STATUS is set to Deleted, the editor and edit time
                // are stamped, and the lock columns are passed as null.
                CSQLManager.MakeParm(ref oResultDataSet, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Masters.WFTeamMaster.AvailableStatuses.Deleted).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oResultDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The edit time comes from GetDate with seconds accuracy and no custom format.
                CSQLManager.MakeParm(ref oResultDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME, oTools.GetDate(CEnumerator.TimeAccuracy.TimeWithSecs, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oResultDataSet, "LOCKED_BY", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oResultDataSet, "LOCKED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME, null, CEnumerator.DBManager.DBOperators.EQUALS);

                oQueryParms = new List<string>();
                // The query parameters are positional: the SET clause comes first and the team ID
                // second. They fill SQL template 1041 in that order, so swapping them would change
                // the statement.
                oQueryParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oResultDataSet));
                oQueryParms.Add(iWFTeamID.ToString());

                oStrLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1041, oQueryParms));

                if (oStrLstSQLs.Count > 0)
                {
                    // iRetCode takes whatever ExecuteSQL reports. If that is not Pass, no log
                    // entry is written and that code is returned.
                    iRetCode = oDBManager.ExecuteSQL(oStrLstSQLs);
                }

                if (iRetCode == CEnumerator.ReturnCode.Pass)
                {
                    oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID = iWFTeamID;
                    // Records the obsolete operation under code 107 against the team ID, using the
                    // name fetched before the update.
                    LogOperation(CEnumerator.Masters.Operations.Obsolete, 107, iWFTeamID, "Workflow Team " + oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME + " has been Obsoleted.");
                    iRetCode = CEnumerator.ReturnCode.Pass;
                }

                #endregion
            }
            catch (Exception oException)
            {
                // The exception text becomes a detail of BIZLOGIC message 1. If the exception is
                // thrown by LogOperation after a passing update, iRetCode already holds Pass and
                // is returned as Pass.
                oStrLstOutputDetails = new List<string>();
                oStrLstOutputDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oStrLstOutputDetails, 1), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try.
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.AscendingCall);
                oDiagnostics = null;
                oDBManager = null;
                oResultDataSet = null;
                oStrLstOutputDetails = null;
                oStrLstSQLs = null;
                oTools = null;
            }
            return iRetCode;
        }

        #region ObsoleteWFTeamMaster

        /// <summary>
        /// Function to Validate ObsoleteWFTeamMaster Method
        /// </summary>
        /// <param name="oWFTeamMaster">WorkFlow Team Master as Data Contract Input</param>
        /// <returns>ReturnCode 1 - Success; -1 - Failure</returns>
        private CEnumerator.ReturnCode ValidateObsoleteWFTeamMaster(WorkFlowTeamMaster oWFTeamMaster)
        {
            #region Variables
            // Stays Failed unless every check below passes and bValidateData is still true at the
            // end.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oResultDataSet = new DataSet();
            DataSet oResultDataSetTeamMst = new DataSet();
            DataSet oResultDataSetWFSts = new DataSet();
            List<string> oStrLstOutputDetails = null;
            List<string> oQueryParms = null;
            List<CMessage> oMessages = new List<CMessage>();
            bool bValidateData = true;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.DescendingCall);

                #region ValidateInput

                //ValidateDataModel
                if (!oTools.ValidateInputData<WorkFlowTeamMaster>(oWFTeamMaster, ref oMessages))
                {
                    // Model validation messages are copied to moBaton only when the list is
                    // non-null and non-empty. An invalid model can therefore fail without a
                    // message.
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }
                    return iRetCode;
                }

                //Check Security
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // The current login must hold the Deletion right on CONFIG_WF_TEAM. Any result
                // other than AllowedWithPermission fails without a message being added here.
                if (oCSecurity.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.CONFIG_WF_TEAM, -1, CEnumerator.Workflow.Security.Deletion, moBaton.msLoginName) != CEnumerator.SecurityAccess.AllowedWithPermission)
                {
                    return iRetCode;
                }

                // Must have ID
                if ((oWFTeamMaster == null) || (oWFTeamMaster.wfTeamMasterInfo == null) || (oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID == null || oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID < 2))
                {
                    // A null object, null info, null ID or an ID below 2 is rejected. For example,
                    // IDs 0 and 1 fail just as null does.
                    bValidateData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "");
                    return iRetCode;
                }

                oQueryParms = new List<string>();
                // The team ID, as text, is the only positional parameter of SQL template 181,
                // which is used to check that the team exists.
                oQueryParms.Add(oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value.ToString());

                //Check if the WorkFlow Team already exists
                oResultDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 181, oQueryParms));

                // A null result, a result with no tables, or an empty first table means the team
                // was not found, so BIZLOGIC message 3 is added and the method returns.
                if (oResultDataSet == null || oResultDataSet.Tables.Count == 0 || oResultDataSet.Tables[0].Rows.Count == 0)
                {
                    //If WF Team is not Exists then return warning message.
                    bValidateData = false;
                    oStrLstOutputDetails = new List<string>();
                    oStrLstOutputDetails.Add("Workflow");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 3), "", -1, -1, "");
                    return iRetCode;
                }

                //If WFTeam is not Active then Show warning message.
                if (Convert.ToInt32(oResultDataSet.Tables[0].Rows[0]["STATUS"].ToString()) != (int)CEnumerator.Masters.WFTeamMaster.AvailableStatuses.Active)
                {
                    // STATUS is read from the first row through ToString and Convert.ToInt32. Any
                    // value other than Active, such as an already Deleted team, fails with message
                    // 139, so a team cannot be obsoleted twice. A DBNull STATUS becomes an empty
                    // string, which makes Convert.ToInt32 throw, and the catch block reports that
                    // as message 1.
                    bValidateData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 139), "", -1, -1, "");
                }


                // Reached with bValidateData still true only when the team exists and is Active.
                if (bValidateData == true)
                {
                    iRetCode = CEnumerator.ReturnCode.Pass;
                }

                #endregion
            }
            catch (Exception oException)
            {
                // Exceptions from the lookups are reported as BIZLOGIC message 1 with the
                // exception text, and Failed is returned.
                oStrLstOutputDetails = new List<string>();
                oStrLstOutputDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oStrLstOutputDetails, 1), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.AscendingCall);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oStrLstOutputDetails = null;
                oResultDataSet = null;
                oMessages = null;
            }
            return iRetCode;
        }

        #endregion

        #region FillWFDesignDetails

        /// <summary>
        /// Function to Fill and get Details about the WF Design
        /// </summary>
        /// <param name="oWFD">WorkFlowDesignMaster as DataContract Object</param>
        /// <returns>ReturnCode 1 - Success; -1 - Failure</returns>
        private CEnumerator.ReturnCode FillWFDesignDetails(WorkFlowDesignMaster oWFD)
        {
            #region Variables
            // Stays Failed unless the design is found and both lists are filled without an
            // exception.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oResultDataSet = new DataSet();
            List<string> oStrLstOutputDetails = null;
            List<string> oSQLParms = null;
            List<string> oQueryParms = null;
            List<CMessage> oMessages = new List<CMessage>();
            bool bValidateData = true;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.DescendingCall);

                #region InputDataValidation

                //ValidateDataModel
                if (!oTools.ValidateInputData<WorkFlowDesignMaster>(oWFD, ref oMessages))
                {
                    // As in the team validator, model validation messages are added only when
                    // there are some.
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }
                    return iRetCode;
                }

                // Must have atleast WF - WF Design ID
                if ((oWFD == null) || (oWFD.wfMasterInfo == null) || (oWFD.wfMasterInfo.WF_ID == null || oWFD.wfMasterInfo.WF_ID < 2))
                {
                    // The design needs a WF_ID of at least 2. A null ID, or 0 or 1, gets message
                    // 2.
                    bValidateData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "");
                    return iRetCode;
                }
                #endregion


                oSQLParms = new List<string>();
                oQueryParms = new List<string>();
                // The same WF_ID parameter fills all three SQL templates: 172, 173 and 174.
                oQueryParms.Add(oWFD.wfMasterInfo.WF_ID.Value.ToString());

                oSQLParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 172, oQueryParms));
                oSQLParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 173, oQueryParms));
                oSQLParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 174, oQueryParms));

                // The three statements are sent in one GetData call. The code below relies on the
                // tables coming back in list order: table 0 for the existence check, table 1 for
                // the stages and table 2 for the links.
                oResultDataSet = oDBManager.GetData(oSQLParms);

                // Only table 0 is checked. If it has rows but table 1 or 2 is absent, the indexer
                // below throws, and the catch block reports it.
                if (oResultDataSet == null || oResultDataSet.Tables.Count == 0 || oResultDataSet.Tables[0].Rows.Count == 0)
                {
                    //If does not exists then return warning message.
                    bValidateData = false;
                    oStrLstOutputDetails = new List<string>();
                    oStrLstOutputDetails.Add("Workflow");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 3), "", -1, -1, "");
                    return iRetCode;
                }

                // Field<int> and Field<decimal> throw on DBNull, so every integer and decimal
                // column must be non-null for the mapping to succeed. String columns may be null.
                // OPERATION_ID is not read from the row; it is set to READ.
                var wfStageDetails = oResultDataSet.Tables[1].AsEnumerable().Select(dr => new WorkFlowDesignStageDetails
                {
                    ACCEPTED_TEXT = dr.Field<string>("ACCEPTED_TEXT"),
                    ALERT_DAYS_BEFORE_PLAN_FINISH = dr.Field<int>("ALERT_DAYS_BEFORE_PLAN_FINISH"),
                    ALERT_DAYS_AFTER_PLAN_FINISH = dr.Field<int>("ALERT_DAYS_AFTER_PLAN_FINISH"),
                    RECURRING_ALERT_REQD_AFTER_PLAN_FINISH = dr.Field<int>("RECURRING_ALERT_REQD_AFTER_PLAN_FINISH"),
                    ALLOW_SINGLE_RES_ONLY = dr.Field<int>("ALLOW_SINGLE_RES_ONLY"),
                    APPROVAL_OF_PARALLEL_STAGES = dr.Field<int>("APPROVAL_OF_PARALLEL_STAGES"),
                    APPROVAL_OF_STAGE = dr.Field<int>("APPROVAL_OF_STAGE"),
                    AUTO_ROUTE = dr.Field<int>("AUTO_ROUTE"),
                    DEF_MAIL_INTIMATE = dr.Field<int>("DEF_MAIL_INTIMATE"),
                    IS_COND = dr.Field<int>("IS_COND"),
                    IS_RECEIPT_STAGE = dr.Field<int>("IS_RECEIPT_STAGE"),
                    LEAD_TIME_ALLOT = dr.Field<int>("LEAD_TIME_ALLOT"),
                    MOREINFO_TEXT = dr.Field<string>("MOREINFO_TEXT"),
                    OPERATION_ID = (int)CSystemEnumerator.OperationType.READ,
                    PERCENT_COMP = dr.Field<decimal>("PERCENT_COMP"),
                    REJECTED_TEXT = dr.Field<string>("REJECTED_TEXT"),
                    STAGE_ID = dr.Field<int>("STAGE_ID"),
                    STAGE_NAME = dr.Field<string>("STAGE_NAME"),
                    STAGE_TYPE = dr.Field<int>("STAGE_TYPE"),
                    TRANSMITTAL_NEEDED = dr.Field<int>("TRANSMITTAL_NEEDED")
                }).ToList();
                // Any stage list already on the object is replaced, not appended to.
                oWFD.wfStageDetails = new List<WorkFlowDesignStageDetails>();
                oWFD.wfStageDetails.AddRange(wfStageDetails);

                // Link rows are mapped the same way. SOURCE_STAGE_ID and DESTINATION_STAGE_ID
                // refer to the STAGE_ID values loaded above.
                var wfStageLinkDetails = oResultDataSet.Tables[2].AsEnumerable().Select(dr => new WorkFlowDesignStageLinkDetails
                {
                    SOURCE_STAGE_ID = dr.Field<int>("SOURCE_STAGE_ID"),
                    OPERATION_ID = (int)CSystemEnumerator.OperationType.READ,
                    DESTINATION_STAGE_ID = dr.Field<int>("DESTINATION_STAGE_ID"),
                    DROP_PERCENTAGE = dr.Field<decimal>("DROP_PERCENTAGE"),
                    LINK_ID = dr.Field<int>("LINK_ID"),
                    LINK_TEXT = dr.Field<string>("LINK_TEXT"),
                    LINK_TYPE = dr.Field<int>("LINK_TYPE"),
                }).ToList();
                // Any existing link list is replaced as well.
                oWFD.wfStageLinkDetails = new List<WorkFlowDesignStageLinkDetails>();
                oWFD.wfStageLinkDetails.AddRange(wfStageLinkDetails);

                // Every path that clears bValidateData returns earlier, so reaching this line
                // without an exception yields Pass.
                if (bValidateData == true)
                {
                    iRetCode = CEnumerator.ReturnCode.Pass;
                }
            }
            catch (Exception oException)
            {
                // A failure in the queries or in the row mapping is reported as message 1, and the
                // object may be left with only some of its lists replaced.
                oStrLstOutputDetails = new List<string>();
                oStrLstOutputDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oStrLstOutputDetails, 1), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.AscendingCall);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oResultDataSet = null;
                oStrLstOutputDetails = null;
                oMessages = null;
            }
            return iRetCode;
        }
        #endregion
        
        /// <summary>
        /// Function to Get User LoginName based on user id.
        /// </summary>
        /// <param name="iUserID">user id</param>
        /// <returns>LogIn Nname as String.</returns>
        public String GetUserLoginName(int iUserID)
        {
            #region Variables
            // There is no catch block, so exceptions from the lookup reach the caller after the
            // finally block logs the ascending diagnosis.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oResultDataSet = null;
            // Starts as an empty string and is changed only through the ref argument of
            // GetFieldValue.
            string sUserLoginName = string.Empty;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.DescendingCall);

                oResultDataSet = new DataSet();
                // The USER_ID EQUALS parameter is the condition used to read LOGIN_NAME from
                // USER_MSTR.
                CSQLManager.MakeParm(ref oResultDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iUserID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                oDBManager.GetFieldValue<string>("USER_MSTR", "LOGIN_NAME", ref sUserLoginName, oResultDataSet);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CDiagnostics.DiagnosisTrigger.AscendingCall);
                oDBManager = null;
                oResultDataSet = null;
                oDiagnostics = null;
            }

            return sUserLoginName;
        }
        #endregion
     }
}
