/*
 * Determines a workflow stage's type and a workflow's type, and checks that the users named as
 * next-stage resources can take the stage. GetStageType looks first for a run-specific stage type
 * and falls back to the standard stage type of the run's workflow team. GetWorkflowType maps a
 * team id to STANDARD or OPTIONAL without querying the database. ValidateNextStageResource checks
 * REASSIGN rows and then USER rows of a resource table against the disabled flag in USER_MSTR. It
 * reports each failure through moBaton.Messages and a Fail return code rather than by throwing.
 * Each method brackets its work with diagnostic Start and Stop calls on the shared moBaton, and
 * the Stop call runs in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Private Methods

        /// <summary>
        /// Returns the stage type for a run and stage, or throws when either id is not positive or
        /// the type cannot be resolved. There is no catch block, so callers see a NucleusException
        /// or database error directly.
        /// </summary>
        private CEnumerator.Workflow.StageType GetStageType(int iRunId, int iStageId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // REGULAR is returned unchanged only if the query result is null or has fewer than two
            // tables; every other path assigns a type or throws.
            CEnumerator.Workflow.StageType eRtn = CEnumerator.Workflow.StageType.REGULAR;
            List<string> roParamList = null;
            List<string> roSQLList = null;
            DataSet oParamSet = null;
            DataSet oDs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iRunId > 0 && iStageId > 0)
                {
                    roParamList = new List<string>();

                    // The same two parameters, in the order run id then stage id, feed both
                    // queries built below.
                    roParamList.Add(iRunId.ToString());
                    roParamList.Add(iStageId.ToString());

                    roSQLList = new List<string>();

                    //Get smart stage type
                    roSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WFL, 3, roParamList), CShared.GetEnumDescription(CEnumerator.STAGE.STAGE_TYPE)));
                    // The result tables follow the order of this list: table 0 holds the run-level
                    // stage type from query 3, and table 1 holds the workflow team id from query
                    // 1.
                    roSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WFL, 1, roParamList), CShared.GetEnumDescription(CEnumerator.WFTEAM.WF_TEAM_ID)));

                    oDs = new CDBManager(ref moBaton).GetData(roSQLList, false);

                    if (oDs != null && oDs.Tables.Count >= 2)
                    {
                        // No run-level row means the stage type has to come from the team's
                        // standard stage definition instead.
                        if (oDs.Tables[0].Rows.Count == 0)
                        {
                            // A new list replaces the run and stage ids, because query 4 is keyed
                            // by team id and stage id.
                            roParamList = new List<string>();

                            if (oDs.Tables[1].Rows.Count > 0)
                            {
                                // Only the first team row is read; any further rows are ignored.
                                roParamList.Add(oDs.Tables[1].Rows[0][CShared.GetEnumDescription(CEnumerator.WFTEAM.WF_TEAM_ID)].ToString());
                                roParamList.Add(iStageId.ToString());

                                //Get standard stage type
                                oDs = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WFL, 4, roParamList), CShared.GetEnumDescription(CEnumerator.WFSTDSTG.STAGE_TYPE)), false);

                                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0][CShared.GetEnumDescription(CEnumerator.WFSTDSTG.STAGE_TYPE)] != DBNull.Value)
                                {
                                    // The column value is unboxed straight to the enum, so its
                                    // stored type must match the enum's underlying type or the
                                    // cast throws InvalidCastException.
                                    eRtn = (CEnumerator.Workflow.StageType)oDs.Tables[0].Rows[0][CShared.GetEnumDescription(CEnumerator.WFSTDSTG.STAGE_TYPE)];
                                }
                                else
                                {
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 11));
                                }
                            }
                            else
                            {
                                // Reached when the run has neither a run-level stage type nor a
                                // team row to look up a standard one.
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 3));
                            }
                        }
                        else
                        {
                            //Get smart stage type
                            if (oDs.Tables[0].Rows[0][CShared.GetEnumDescription(CEnumerator.STAGE.STAGE_TYPE)] != DBNull.Value)
                            {
                                // Only the first row of table 0 is used, even if the run query
                                // returns several.
                                eRtn = (CEnumerator.Workflow.StageType)oDs.Tables[0].Rows[0][CShared.GetEnumDescription(CEnumerator.STAGE.STAGE_TYPE)];
                            }
                            else
                            {
                                // A run-level row with a null STAGE_TYPE does not fall back to the
                                // standard definition; it throws.
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 11));
                            }
                        }
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 2));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);

                oDiagnostics = null;
                oDs = null;
                oParamSet = null;
                roSQLList = null;
                roParamList = null;
            }
            return eRtn;
        }

        /// <summary>
        /// Only the STD_QUARITO team id means STANDARD. Every other positive id is OPTIONAL, so a
        /// new standard team would be reported as OPTIONAL unless it is added here. Ids of zero or
        /// less throw.
        /// </summary>
        private CEnumerator.Workflow.WorkflowType GetWorkflowType(int iWFTeamId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The STANDARD default is overwritten on every path that returns, so it only matters
            // if the code is changed.
            CEnumerator.Workflow.WorkflowType eRtn = CEnumerator.Workflow.WorkflowType.STANDARD;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iWFTeamId > 0)
                {
                    if (iWFTeamId == (int)CEnumerator.WfTeamEnum.STD_QUARITO)
                    {
                        //Standard workflow
                        eRtn = CEnumerator.Workflow.WorkflowType.STANDARD;
                    }
                    else
                    {
                        //Optional workflow
                        eRtn = CEnumerator.Workflow.WorkflowType.OPTIONAL;
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 2));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
            }

            return eRtn;
        }
        
        /// <summary>
        /// Returns Success only when at least one REASSIGN row exists, the row count suits the
        /// approval type, and no REASSIGN or USER login is flagged disabled. Any other outcome adds
        /// an error message to moBaton.Messages and returns Fail. rIsValid becomes false only when
        /// a REASSIGN user is disabled, and a disabled USER row fails the call while leaving
        /// rIsValid true.
        /// </summary>
        private CEnumerator.ReturnCode ValidateNextStageResource(DataTable oDtResource, CEnumerator.Workflow.StageApprovalType eStageApprovalType, ref bool rIsValid)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRtn = CEnumerator.ReturnCode.Success;
            DataSet oParamSets = null;
            List<string> roParamList = null;
            DataRow[] roDrUserCheckList;
            string sLogin = String.Empty;
            int iIsDisabled = 0;
            // rIsValid is set before the try block, so a caught exception or an early Fail still
            // leaves it true unless a disabled REASSIGN user was found.
            rIsValid = true;
            bool IsAssignedDisabled = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDtResource != null && oDtResource.Rows.Count > 0)
                {
                    //Re validate [Standard and Optional Access] but the disabled filter.
                    roDrUserCheckList = oDtResource.Select(CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME) + " IS NOT NULL AND " + CShared.GetEnumDescription(CEnumerator.PICSTG.RESOURCE_TYPE) + @" = " + Convert.ToInt32(CEnumerator.Workflow.ResourceType.REASSIGN));

                    if (roDrUserCheckList.Length > 0)
                    {
                        for (int i = 0; i < roDrUserCheckList.Length; i++)
                        {
                            // For SINGLE approval, two or more REASSIGN rows fail on the first
                            // pass of the loop, before any user lookup runs.
                            if (eStageApprovalType == CEnumerator.Workflow.StageApprovalType.SINGLE && roDrUserCheckList.Length > 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 94), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                return CEnumerator.ReturnCode.Fail;                       
                            }

                            // For CONCURRENT approval with more than one row, each row must carry
                            // a non-empty SEQUENCE. For example, with three rows where row 1 lacks
                            // one, row 0 is checked and looked up, and then row 1 returns Fail
                            // with message 12. A single row skips this check.
                            if (eStageApprovalType == CEnumerator.Workflow.StageApprovalType.CONCURRENT && roDrUserCheckList.Length != 1)
                            {
                                if (roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.WFSTGRES.SEQUENCE)] == DBNull.Value ||
                                    roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.WFSTGRES.SEQUENCE)].ToString().Length == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 12), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                    return CEnumerator.ReturnCode.Fail;
                                }
                            }

                            oParamSets = new DataSet();
                            // A new parameter set is built for each row so that the lookup filters
                            // only on that row's login.
                            CSQLManager.MakeParm(ref oParamSets, CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME), CEnumerator.DBManager.DataTypes.STRING, roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME)].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                            // Reads the USERDISABLED flag for this login into iIsDisabled. Only
                            // the value 1 counts as disabled.
                            if (new  CDBManager(ref moBaton).GetFieldValue(CShared.GetEnumDescription(CEnumerator.Tables.USER_MSTR), CShared.GetEnumDescription(CEnumerator.USER.USERDISABLED), ref iIsDisabled, oParamSets) == CEnumerator.ReturnCode.Success)
                            {
                                //User disabled or not?
                                if (iIsDisabled == 1)
                                {
                                    //Yes
                                    if (sLogin.Length > 0)
                                    {
                                        // Disabled logins are gathered as a comma-separated list,
                                        // for example "a" and then "a,b", so one message can name
                                        // all of them.
                                        sLogin = sLogin + "," + roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME)].ToString();
                                    }
                                    else
                                    {
                                        sLogin = roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME)].ToString();
                                    }

                                    rIsValid = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FUL, 237), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                // A failed lookup stops the whole validation at once, even if
                                // other rows have not been checked yet.
                                return CEnumerator.ReturnCode.Fail;
                            }
                        }

                        // This check runs after the loop, so every REASSIGN row is looked up
                        // before the combined message 95 is raised.
                        if (!rIsValid)
                        {
                            roParamList = new List<string>();

                            roParamList.Add(sLogin);

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 95, roParamList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                            return CEnumerator.ReturnCode.Fail;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 17), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                        // Having no REASSIGN row with a login is itself a failure, whatever the
                        // approval type.
                        return CEnumerator.ReturnCode.Fail;
                    }

                    // Clears the value left by the first pass before the second pass reads it.
                    iIsDisabled = 0;

                    //Re validate [Standard and Optional Access] but the disabled filter.
                    roDrUserCheckList = oDtResource.Select(CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME) + " IS NOT NULL AND " + CShared.GetEnumDescription(CEnumerator.PICSTG.RESOURCE_TYPE) + @" = " + Convert.ToInt32(CEnumerator.Workflow.ResourceType.USER));

                    // Zero USER rows is accepted: without an else branch, the method continues to
                    // return Success.
                    if (roDrUserCheckList.Length > 0)
                    {
                        for (int i = 0; i < roDrUserCheckList.Length; i++)
                        {
                            oParamSets = new DataSet();
                            CSQLManager.MakeParm(ref oParamSets, CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME), CEnumerator.DBManager.DataTypes.STRING, roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME)].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                            if (new CDBManager(ref moBaton).GetFieldValue(CShared.GetEnumDescription(CEnumerator.Tables.USER_MSTR), CShared.GetEnumDescription(CEnumerator.USER.USERDISABLED), ref iIsDisabled, oParamSets) == CEnumerator.ReturnCode.Success)
                            {
                                //User disabled or not?
                                if (iIsDisabled == 1)
                                {
                                    //Yes
                                    if (sLogin.Length > 0)
                                    {
                                        sLogin = sLogin + "," + roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME)].ToString();
                                    }
                                    else
                                    {
                                        sLogin = roDrUserCheckList[i][CShared.GetEnumDescription(CEnumerator.USER.LOGIN_NAME)].ToString();
                                    }

                                    // IsAssignedDisabled starts true and becomes false when a
                                    // disabled USER login is found.
                                    IsAssignedDisabled = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FUL, 237), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                return CEnumerator.ReturnCode.Fail;
                            }
                        }

                        // Reuses message 95 with the USER logins only, because the REASSIGN pass
                        // found none to add.
                        if (!IsAssignedDisabled)
                        {
                            roParamList = new List<string>();

                            roParamList.Add(sLogin);

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 95, roParamList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                            return CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFL, 156), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    // A null or empty resource table fails before either pass runs.
                    return CEnumerator.ReturnCode.Fail;
                }
            }
            catch (Exception exc)
            {
                // An unexpected exception is turned into a message and a Fail return, so callers
                // must check the return code instead of catching.
                moBaton.Messages.Add(exc.Message);
                eRtn = CEnumerator.ReturnCode.Fail;
            }
            finally
            {
                // The early returns inside the try block still run this finally block, so the Stop
                // call matches every Start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);

                roDrUserCheckList = null;
                oDiagnostics = null;
                roParamList = null;
                oParamSets = null;
            }

            return eRtn;
        }
        
        #endregion 
    }
}
