/*
 * Deletes or releases a workflow team master record, checking each request first and reporting
 * every problem through moBaton.Messages. RemoveWFteamMaster runs ValidateRemoveWFTeamMaster, then
 * deletes all rows keyed by the team id in one ExecuteSQL call and logs the delete.
 * ReleaseWFTeamMaster runs ValidateReleaseWFTeamMaster, then updates the team row's status and
 * clears its lock, and logs the release. Each public method must call its validator before
 * touching data, since the validator is the only place where security, existence and dependency
 * checks happen. Every method starts at ReturnCode.Failed and becomes Success only at the end of a
 * fully passing path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.Masters;
namespace PelvaNix
{
    public partial class CMaster
    {
        #region WorkFlow Team Master
        #region Delete WorkFlow Team Master

        /// <summary>
        /// Deletes one workflow team and its dependent rows, returning Success only when validation
        /// passes and ExecuteSQL reports Success; on any failure the reason is queued on
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode RemoveWFteamMaster(Wrench_DataContract.Master.WorkFlowTeamMaster oWFTeamMaster)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager DBManager = new CDBManager(ref moBaton);
            CUtility Util = new CUtility(ref moBaton);
            CTools Tools = new CTools(ref moBaton);
            List<string> slMessageParam = null;
            List<string> oSQLs = null;
            List<string> sqlParam = null;
            int recWFTeamMasterId = -1;
            string sWFTeamName = string.Empty, teramsName = string.Empty;

            try
            {
                // Paired with the End trigger in finally, which also runs on each early return
                // inside the try, so every Start has a matching End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Checked here as well as in the validator because a null argument must not reach
                // the field reads below; it queues the generic unexpected-error message.
                if (oWFTeamMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CSharedMessages.UNEXPECTED_ERROR, null));
                    return enReturnCode;
                }

                //Check if All fields are valid.
                if (ValidateRemoveWFTeamMaster(oWFTeamMaster) != CEnumerator.ReturnCode.Success)
                    return enReturnCode;

                // The explicit cast of the nullable id succeeds because the validator has already
                // rejected a null WF_TEAM_ID.
                recWFTeamMasterId = (int)oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID;
                oSQLs = new List<string>();

                sqlParam = new List<string>();
                // The same one-item parameter list, holding only the team id, is used for every
                // delete statement below.
                sqlParam.Add(recWFTeamMasterId.ToString());

                // Rows that hang off the team (email recipients, assignees, panel actions, WBS
                // configuration, view users, panels, buttons, field details, settings, options,
                // scheduler, levels, attributes, visibility) are deleted first, in this order.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_TEAM_EMAIL_RECEPIENTS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_TEAM_EMAIL_RECEPIENTS_MAIN_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_TEAM_MEMBERS_WORK_ASSIGNEES_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_TEAM_MEMBERS_PANEL_ACTIONS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WBS_CONFIGURATIONS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WORKFLOW_VIEW_USERS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_PANELS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_ACTION_BTNS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_FIELD_DETAILS_AND_USERS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_SETTINGS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_OPTIONS_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_SCHEDULER_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_PPS_LEVEL_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WBS_CONSOLIDATED_ATTRIBUTES_BY_WF_TEAM_ID, sqlParam));
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WBS_USER_VISIBILITY_BY_WF_TEAM_ID, sqlParam));
                // The team row itself is deleted last, after every statement keyed by its id.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.REMOVE_WF_TEAM_BY_WF_TEAM_ID, sqlParam));

                if (oSQLs.Count > 0)
                {
                    // All sixteen statements go to ExecuteSQL as one list, and its return code
                    // becomes the method's result.
                    enReturnCode = DBManager.ExecuteSQL(oSQLs);
                }

                if (enReturnCode == CEnumerator.ReturnCode.Success)
                {
                    // The log text uses WF_TEAM_NAME as supplied by the caller, not a value read
                    // back from the database.
                    LogOperation(CEnumerator.Masters.Operations.DELETE, 107, recWFTeamMasterId, "Workflow Team " + oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME + " has been removed");
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception queues WF_TEAM_ERROR carrying the exception text. If LogOperation
                // throws after ExecuteSQL succeeded, enReturnCode is already Success and is
                // returned with that error message queued.
                slMessageParam = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WF_TEAM_ERROR, slMessageParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                DBManager = null;
                slMessageParam = null;
                oSQLs = null;
            }

            return enReturnCode;
        }

        /// <summary>
        /// Approves a delete only when the input is valid, the caller is admin-authenticated for
        /// DELETE, the team exists for the current server, and neither the run table nor
        /// WBS_DETAILS has rows for the team id.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveWFTeamMaster(Wrench_DataContract.Master.WorkFlowTeamMaster oWFTeamMaster)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity Security = new CSecurity(ref moBaton);
            DataSet dsWFTeams = new DataSet();
            DataSet dsData = new DataSet();
            DataSet dsMMCWBS = new DataSet();

            List<string> slMessageParam = null;
            List<string> slSql = null;
            List<CMessage> messages = new List<CMessage>();

            bool blnValidParameters = true;

            string sTargetSeverGrpName = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);


                //validate Input Parameters
                if (!oTools.ValidateInputData(oWFTeamMaster, ref messages))
                {
                    // Messages gathered by ValidateInputData are passed on to the shared message
                    // list, so the caller sees each field error.
                    if (messages != null && messages.Count > 0)
                    {
                        moBaton.Messages.AddRange(messages);
                    }
                    return enReturnCode;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The object id is given as -1, so access is checked for workflow teams in general
                // and not for this one team.
                CEnumerator.SecurityAccess enSecurityAccess = oSecurity.CheckSecurity(
                    CEnumerator.Objects.WORKFLOWTEAM, -1, CEnumerator.Workflow.Security.DELETE, moBaton.msLoginName, false);


                // Any access level other than ADMIN_AUTHENTICATED fails the check, and this method
                // queues no message of its own for it.
                if (enSecurityAccess != CEnumerator.SecurityAccess.ADMIN_AUTHENTICATED)
                    return enReturnCode;


                // With a nullable WF_ID a null value compares false against 2, so only a present
                // value below 2 is rejected; for example WF_ID 1 fails and WF_ID 2 passes.
                if (oWFTeamMaster == null || oWFTeamMaster.wfTeamMasterInfo == null ||
                    oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID == null || oWFTeamMaster.wfTeamMasterInfo.WF_ID <2)
                {
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CSharedMessages.UNEXPECTED_ERROR, null));
                    return enReturnCode;
                }


                //Check if WF team exists
                slSql = new List<string>();
                // The existence query takes the team id and the current server id, so a team on
                // another server counts as not found.
                slSql.Add(oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value.ToString());
                slSql.Add(moBaton.iServerId.ToString());

                dsWFTeams = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.CHECK_WF_TEAM_EXISTS_BY_ID, slSql));

                // No data set, no table or no row are all treated as the team already being gone,
                // which ends validation at once.
                if (dsWFTeams == null || dsWFTeams.Tables.Count == 0 || dsWFTeams.Tables[0].Rows.Count == 0)
                {
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WFTEAM_HAS_BEEN_ALREADY_REMOVED, null));
                    return enReturnCode;
                }

                //Check if WFTeam is Associated with any runs
                dsData = new DataSet();
                // MakeParm builds a one-parameter data set holding the team id as an INT, which
                // GetRowCount uses as its filter value.
                CSQLManager.MakeParm(ref dsData, CConstants.CONST_WF_TEAM_ID, CEnumerator.DBManager.DataTypes.INT, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value.ToString());

                // Unlike the checks above, these two dependency checks don't return early, so both
                // run and each one that finds rows queues WFTEAM_ASSOCIATED; a team used by runs
                // and WBS rows gets the message twice.
                if (DBManager.GetRowCount(CConstants.CONST_TABLE_WF_RUN, CConstants.CONST_WF_TEAM_ID, dsData) > 0)
                {
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WFTEAM_ASSOCIATED, null));
                }

                //Check if WFTeam is Associated with any MMCWBSs
                dsMMCWBS = new DataSet();
                CSQLManager.MakeParm(ref dsMMCWBS, CConstants.CONST_WF_TEAM_ID, CEnumerator.DBManager.DataTypes.INT, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value.ToString());

                // Uses its own parameter data set, built the same way as dsData, to count
                // WBS_DETAILS rows for the team id.
                if (DBManager.GetRowCount("WBS_DETAILS", CConstants.CONST_WF_TEAM_ID, dsMMCWBS) > 0)
                {
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WFTEAM_ASSOCIATED, null));
                }

                // Reaching here with the flag still true means every check passed.
                if (blnValidParameters)
                {
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                slMessageParam = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WF_TEAM_ERROR, slMessageParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                DBManager = null;
                oTools = null;
                slMessageParam = null;
                slSql = null;
                dsWFTeams = null;
                dsData = null;
                dsMMCWBS = null;
            }

            return enReturnCode;
        }
        #endregion

        #region Release WorkFlowTeam Master

        /// <summary>
        /// Releases one workflow team by updating its row in the team master table, returning
        /// Success only when validation passes and ExecuteSQL reports Success.
        /// </summary>
        public CEnumerator.ReturnCode ReleaseWFTeamMaster(Wrench_DataContract.Master.WorkFlowTeamMaster oWFTeamMaster)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager DBManager = new CDBManager(ref moBaton);
            CUtility Util = new CUtility(ref moBaton);
            CTools Tools = new CTools(ref moBaton);
            DataSet dsPk = null;
            List<string> slMessageParam = null;
            List<string> oSQLs = null;
            List<string> sqlParam = null;
            int recWFTeamMasterId = -1;
            string sWFTeamName = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oWFTeamMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CSharedMessages.UNEXPECTED_ERROR, null));
                    return enReturnCode;
                }

                //Check if All fields are valid.
                if (ValidateReleaseWFTeamMaster(oWFTeamMaster) != CEnumerator.ReturnCode.Success)
                    return enReturnCode;

                recWFTeamMasterId = (int)oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID;
                dsPk = new DataSet();
                // Key parameter used only to read the stored team name; dsPk is replaced with a
                // new data set before it is used again.
                CSQLManager.MakeParm(ref dsPk, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, recWFTeamMasterId.ToString());

                // The name is read from the database and written onto the caller's object, so the
                // log message below uses the stored name, not the one supplied.
                DBManager.GetFieldValue(CConstants.CONST_TABLE_WF_TEAM_MST, "WF_TEAM_NAME", ref sWFTeamName, dsPk);
                oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME = sWFTeamName;

                oSQLs = new List<string>();
                sqlParam = new List<string>();
                dsPk = new DataSet();
                // STATUS is set to 1 together with last-edited user and time; the time comes from
                // Tools.GetDate at minute accuracy.
                CSQLManager.MakeParm(ref dsPk, CConstants.CONST_STATUS, CEnumerator.DBManager.DataTypes.INT, 1.ToString());
                CSQLManager.MakeParm(ref dsPk, CConstants.CONST_LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString());
                CSQLManager.MakeParm(ref dsPk, CConstants.CONST_LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATETIME, Tools.GetDate(CEnumerator.TimeAccuracy.MINUTES));
                // Passing null for LOCKED_BY and LOCKED_ON clears any lock held on the team row as
                // part of the release.
                CSQLManager.MakeParm(ref dsPk, CConstants.CONST_LOCKED_BY, CEnumerator.DBManager.DataTypes.STRING, null);
                CSQLManager.MakeParm(ref dsPk, CConstants.CONST_LOCKED_ON, CEnumerator.DBManager.DataTypes.DATETIME, null);
                sqlParam = new List<string>();
                // The first parameter is a SET clause built from dsPk using the client time zone,
                // and the second is the team id the update is keyed on.
                sqlParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsPk));
                sqlParam.Add(recWFTeamMasterId.ToString());
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.UPDATE_FLD_WF_TEAM_MST_BY_ID, sqlParam));
                if (oSQLs.Count > 0)
                {
                    enReturnCode = DBManager.ExecuteSQL(oSQLs);
                }
                if (enReturnCode == CEnumerator.ReturnCode.Success)
                {
                    oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID = recWFTeamMasterId;
                    // Logged only after a successful update, under the RELEASE operation.
                    LogOperation(CEnumerator.Masters.Operations.RELEASE, 107, recWFTeamMasterId, "Workflow Team " + oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME + " has been Released.");
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                slMessageParam = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WF_TEAM_ERROR, slMessageParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                DBManager = null;
                dsPk = null;
                slMessageParam = null;
                oSQLs = null;
                sqlParam = null;
                Tools = null;
            }
            return enReturnCode;
        }


        /// <summary>
        /// Approves a release only when the input is valid, the caller is admin-authenticated for
        /// MODIFY, the team exists, its STATUS is not 2, and its workflow design passes
        /// ValidateWFDesignMaster.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReleaseWFTeamMaster(Wrench_DataContract.Master.WorkFlowTeamMaster oWFTeamMaster)
        {
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity Security = new CSecurity(ref moBaton);
            DataSet dsWFTeams = new DataSet();
            DataSet dsFields = new DataSet();
            DataSet dsUsers = new DataSet();
            Wrench_DataContract.Master.WorkFlowDesignMaster WFDesignMaster = null;

            List<string> slMessageParam = null;
            List<string> slSql = null;

            List<CMessage> messages = new List<CMessage>();

            bool blnValidParameters = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //validate Input Parameters
                if (!oTools.ValidateInputData(oWFTeamMaster, ref messages))
                {
                    if (messages != null && messages.Count > 0)
                    {
                        moBaton.Messages.AddRange(messages);
                    }
                    return enReturnCode;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Release is checked against MODIFY rights, where delete is checked against
                // DELETE.
                CEnumerator.SecurityAccess enSecurityAccess = oSecurity.CheckSecurity(CEnumerator.Objects.WORKFLOWTEAM, -1, CEnumerator.Workflow.Security.MODIFY, moBaton.msLoginName, false);

                if (enSecurityAccess != CEnumerator.SecurityAccess.ADMIN_AUTHENTICATED)
                    return enReturnCode;

                if (oWFTeamMaster == null || oWFTeamMaster.wfTeamMasterInfo == null ||
                    oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID == null || oWFTeamMaster.wfTeamMasterInfo.WF_ID <2)
                {
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CSharedMessages.UNEXPECTED_ERROR, null));
                    return enReturnCode;
                }

                //Check if WF team exists
                slSql = new List<string>();
                slSql.Add(oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value.ToString());
                // This existence query gets only the team id; the delete check also passes the
                // server id.
                dsWFTeams = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.SQL.CHECK_WF_TEAM_EXISTS_BY_ID, slSql));

                if (dsWFTeams == null || dsWFTeams.Tables.Count == 0 || dsWFTeams.Tables[0].Rows.Count == 0)
                {
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WFTEAM_HAS_BEEN_ALREADY_REMOVED, null));
                    return enReturnCode;
                }
                
                //Check if Status is Not Released.
                if (Convert.ToInt32(dsWFTeams.Tables[0].Rows[0]["STATUS"].ToString()) == 2)
                {
                    // Reached when the stored STATUS is 2. A STATUS that isn't a number, including
                    // a null column, makes Convert.ToInt32 throw, and that is reported through the
                    // catch block as WF_TEAM_ERROR.
                    blnValidParameters = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.IS_WF_TEAM_ALREADY_RELEASED, null));
                    return enReturnCode;
                }

                // A design master carrying only the team's WF_ID is passed to FillWFDesignDetails
                // and then checked by ValidateWFDesignMaster. Any messages for a failing design
                // come from those methods; this one adds none.
                WFDesignMaster = new Wrench_DataContract.Master.WorkFlowDesignMaster();
                WFDesignMaster.wfMasterInfo = new Wrench_DataContract.Master.WorkFlowDesignMasterInfo();
                WFDesignMaster.wfMasterInfo.WF_ID = oWFTeamMaster.wfTeamMasterInfo.WF_ID.Value;
                FillWFDesignDetails(WFDesignMaster);

                // The release is blocked when the design of the team fails ValidateWFDesignMaster.
                if (ValidateWFDesignMaster(WFDesignMaster) != CEnumerator.ReturnCode.Success)
                    blnValidParameters = false;


                // A failed design check only clears the flag, so the method still leaves through
                // the normal path and the finally block.
                if (blnValidParameters)
                {
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                slMessageParam = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Masters.WorkFlowTeamMasterMessage.WF_TEAM_ERROR, slMessageParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                DBManager = null;
                oTools = null;
                slMessageParam = null;
                slSql = null;
                dsWFTeams = null;
                dsFields = null;
                WFDesignMaster = null;
            }
            return enReturnCode;
        }
        #endregion
        #endregion WorkFlow Team Master
    }
}
