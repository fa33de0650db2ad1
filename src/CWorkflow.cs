/*
 * Provides the workflow entry points: two dispatchers pick a per-operation helper to build the
 * input schema or to validate input data for a workflow operation, and two checks decide which
 * Robos configurations are due at a run's stage and whether their input parameters have values.
 * All four methods share the baton held in moBaton. They pass it to diagnostics, database and
 * message calls, and the dispatchers report problems by adding messages to it instead of throwing.
 * Each method logs a diagnostics Start at the beginning and an End in its finally block. On
 * success, ValidateInputData marks the caller's DataSet by setting its Prefix to
 * "SchemaValidated".
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    /// <summary>
    /// Class contains all the INTERFACE methods for Workflow functionalities
    /// </summary>
    public partial class CWorkflow
    {
        #region "Private Variables"
        /// <summary>
        /// The baton every method passes to CDiagnostics and CDBManager; the dispatchers add their
        /// error messages to its Messages collection, so callers read failures from it.
        /// </summary>
        CBaton moBaton;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Constructor with a valid CBaton object
        /// </summary>
        /// <param name="roBaton"></param>
        public CWorkflow(ref CBaton roBaton)
        {
            // Keeps the same baton instance the caller passed, so messages added by this class
            // show up on the caller's object.
            moBaton = roBaton;
        }
        #endregion        

        #region "Methods"
        /// <summary>
        /// Get the input data Schema for Workflow    
        /// </summary>
        /// <param name="eOperation"></param>
        /// <param name="rdsSchema"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetInputSchema(CEnumerator.Workflow.Operations eOperation, ref DataSet rdsSchema)
        {
            // Starts as Failure, so the invalid-operation branch, a null or empty schema and a
            // caught exception all return Failure without setting it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oParams = null;
            try
            {
                // This Start is paired with the End in the finally block, so the End is logged
                // even when a schema builder throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Created before the switch, so an unknown operation leaves an empty DataSet here
                // rather than null; its zero table count still makes the check below return
                // Failure.
                rdsSchema = new DataSet();
                switch (eOperation)
                {
                    case CEnumerator.Workflow.Operations.ProcessManager_Assign:
                        rdsSchema = this.GetSchemaAssign();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Send:
                        rdsSchema = this.GetSchemaSend();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Bypass:
                        rdsSchema = this.GetSchemaByPass();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Redirect:
                        rdsSchema = this.GetSchemaReDirect();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Forward:
                        rdsSchema = this.GetSchemaForward();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Close:
                        rdsSchema = this.GetSchemaCloseRoute();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Reopen:
                        // Reopen is served by the Complete schema builder, and ValidateInputData
                        // pairs Reopen with ValidateDataComplete in the same way.
                        rdsSchema = this.GetSchemaComplete();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Hold:
                        rdsSchema = this.GetSchemaHold();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Resume:
                        rdsSchema = this.GetSchemaResume();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Acknowledge:
                        rdsSchema = this.GetSchemaAcknowldge();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Regret:
                        rdsSchema = this.GetSchemaRegret();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_ModifyStageResources:
                        rdsSchema = this.GetSchemaModifyStageResources();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_PercentageUpdation:
                        rdsSchema = this.GetSchemaPercentageUpdation();
                        break;
                    case CEnumerator.Workflow.Operations.ProcessManager_Delegation:
                        rdsSchema = this.GetSchemaDelegation();
                        break;
                    case CEnumerator.Workflow.Operations.Flush:
                        rdsSchema = this.GetSchemaFlush();
                        break;
                    case CEnumerator.Workflow.Operations.UpdateRoutingDetails:
                        rdsSchema = this.GetSchemaUpdateRoutingDetails();
                        break;
                    case CEnumerator.Workflow.Operations.Deactivate_Team:
                    case CEnumerator.Workflow.Operations.Deactivate_Stage:
                        // Team and stage deactivation share one builder, which receives the
                        // operation to tell them apart.
                        rdsSchema = this.GetSchemaActivateDeActivateStage(eOperation);
                        break;
                    case CEnumerator.Workflow.Operations.AutoSend:
                        rdsSchema = this.GetSchemaAutoSend();
                        break;
                    default:
                        // An unknown operation adds a message but does not throw, and the method
                        // goes on to return Failure.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.InvalidOperation));
                        break;
                }
                // Success needs at least one table. A builder that returns null or a DataSet with
                // no tables gives Failure, and no message is added for that case.
                if (rdsSchema != null && rdsSchema.Tables.Count > 0)
                    eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                // The exception is turned into a baton message that carries its text, so the
                // caller only sees Failure and must read the messages for the reason.
                oParams = new List<string>();
                oParams.Add(oExp.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.Exception, oParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Validate the input data given for the Workflow
        /// </summary>
        /// <param name="eOperation"></param>
        /// <param name="rdsInputData"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateInputData(CEnumerator.Workflow.Operations eOperation, ref DataSet rdsInputData)
        {
            // Defaults to Failure, so only a validator that returns Success can make this method
            // report success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> rParams = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Null or table-less input is rejected before dispatch with the same
                // InvalidOperation message used for unknown operations, so that message alone does
                // not show which of the two happened.
                if (rdsInputData != null && rdsInputData.Tables.Count > 0)
                {
                    switch (eOperation)
                    {
                        case CEnumerator.Workflow.Operations.ProcessManager_Assign:
                            eReturnCode = this.ValidateDataAssign(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Send:
                            eReturnCode = this.ValidateDataSend(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Bypass:
                            eReturnCode = this.ValidateDataBypass(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Redirect:
                            eReturnCode = this.ValidateDataReDirect(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Forward:
                            eReturnCode = this.ValidateDataForward(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Close:
                            eReturnCode = this.ValidateDataCloseRoute(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Reopen:
                            eReturnCode = this.ValidateDataComplete(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Hold:
                            eReturnCode = this.ValidateDataHold(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Resume:
                            eReturnCode = this.ValidateDataResume(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Acknowledge:
                            eReturnCode = this.ValidateDataAcknowldge(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Regret:
                            eReturnCode = this.ValidateDataRegret(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_ModifyStageResources:
                            eReturnCode = this.ValidateDataModifyStageResources(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_PercentageUpdation:
                            eReturnCode = this.ValidateDataPercentageUpdation(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.ProcessManager_Delegation:
                            eReturnCode = this.ValidateDataDelegation(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.Flush:
                            eReturnCode = this.ValidateDataFlush(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.UpdateRoutingDetails:
                            eReturnCode = this.ValidateDataUpdateRoutingDetails(rdsInputData);
                            break;
                        case CEnumerator.Workflow.Operations.Deactivate_Team:
                        case CEnumerator.Workflow.Operations.Deactivate_Stage:
                            // Both deactivation operations share one validator, which is given the
                            // operation to tell them apart.
                            eReturnCode = this.ValidateDataActivateDeActivateStage(rdsInputData, eOperation);
                            break;
                        case CEnumerator.Workflow.Operations.AutoSend:
                            eReturnCode = this.ValidateDataAutoSend(rdsInputData);
                            break;
                        default:
                            // Reuses the message codes from the GetSchema group; no
                            // validation-specific code is used in this method.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.InvalidOperation));
                            break;
                    }
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.InvalidOperation));
                }
                // Runs only after a validator returned Success, so a DataSet that failed
                // validation keeps its old Prefix.
                if (eReturnCode == CEnumerator.ReturnCode.Success)
                {
                    // Prefix is the DataSet's XML namespace prefix, used here as a marker on the
                    // caller's DataSet, which is passed by ref.
                    rdsInputData.Prefix = "SchemaValidated";
                }
            }
            catch (Exception oExp)
            {
                // Any exception from a validator becomes a baton message with its text, and the
                // method returns Failure.
                rParams = new List<string>();
                rParams.Add(oExp.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.Exception, rParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                rParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Finds the Robos configuration maps that are due for run iRunId at stage iStageId. It
        /// reads the maps for the team, stage and mode, then compares each map's ITERATION with the
        /// count of Robos instances recorded for the run and stage. It returns true when at least
        /// one map matched, and rRobosId holds their CONFIG_MAP_IDs. There is no catch block, so
        /// database and parse errors reach the caller after the End diagnostics.
        /// </summary>
        public bool RobosAvailable(int iRunId, int iWFTeamId, int iStageId, CEnumerator.Workflow.RobosActivateOn eCompletionOrActivation, ref List<int> rRobosId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            bool blnAvailable = false;
            List<string> oParam = null;
            int iCount = 0;
            DataTable oDt = null;
            DataTable oDtInputs = null;

            // Replaced before the try, so the caller gets an empty list when nothing matches, when
            // the workflow is not Assignment, or when an exception escapes.
            rRobosId = new List<int>();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A stage id of zero or less throws a NucleusException, unlike the dispatchers,
                // which only add a message.
                if (iStageId > 0)
                {
                    // Only Assignment workflows are checked; other types return false without
                    // querying the maps.
                    if(this.GetWorkflowType(iWFTeamId)==CEnumerator.Workflow.WorkflowType.Assignment)
                    {
                        oParam= new List<string>();
                        oParam.Add(iWFTeamId.ToString());
                        oParam.Add(iStageId.ToString());
                        // The activation mode is passed as its integer enum value, so the stored
                        // mode must match those numbers.
                        oParam.Add(Convert.ToInt32(eCompletionOrActivation).ToString());

                        // FilterFields keeps only the three columns read below. Tables[0] expects
                        // GetData to return a DataSet that holds a table.
                        oDt = new CDBManager(ref this.moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NucleusData, (int)CNucleusData.Robos.RobosConfigMap, oParam), "CONFIG_MAP_ID,WF_TEAM_ID,ITERATION")).Tables[0];
                        //for checking activation type and getting record with Iteration less than Count of processed instances of ROBOS on that stage for
                        //particular WFRUN
                        //Get Activation List of Current Stage
                        if (oDt != null && oDt.Rows.Count > 0)
                        {
                            for (int i = 0; i < oDt.Rows.Count; i++)
                            {
                                // A null ITERATION, or one of zero or less, goes to the else
                                // branch, which counts the map as due at once. A value that
                                // int.Parse cannot read throws out of the method.
                                if (oDt.Rows[i]["ITERATION"] != DBNull.Value && int.Parse(oDt.Rows[i]["ITERATION"].ToString()) > 0)//If Iteration
                                {
                                    oParam = new List<string>();
                                    oParam.Add(iRunId.ToString());
                                    oParam.Add(iStageId.ToString());
                                    // This query uses only the run and stage, so each map row with
                                    // a positive ITERATION runs the same query and gets the same
                                    // instance rows.
                                    oDtInputs = new CDBManager(ref this.moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CWorkflow.Robos.RobosInstancesCount, oParam)).Tables[0];
                                    if (oDtInputs != null)
                                    {
                                        if (eCompletionOrActivation == CEnumerator.Workflow.RobosActivateOn.Completion)//If its Completion Mode get count of instances where Robos Details not null
                                        {
                                            // In Completion mode a map is due when ITERATION
                                            // equals the number of instances with non-null
                                            // ROBOS_DETAILS plus one. For example, ITERATION 3
                                            // with two such instances gives 2 + 1 = 3, so it is
                                            // added; once a third completes, 4 no longer equals 3.
                                            if (Convert.ToInt32(oDt.Rows[i]["ITERATION"]) == oDtInputs.Select("ROBOS_DETAILS IS NOT NULL").Length + 1)
                                            {
                                                blnAvailable = true;
                                                rRobosId.Add(Convert.ToInt32(oDt.Rows[i]["CONFIG_MAP_ID"]));
                                            }
                                        }
                                        else if (eCompletionOrActivation == CEnumerator.Workflow.RobosActivateOn.Activation)//If its Activation Mode get count of rows in Robos Instances Table
                                        {
                                            // In Activation mode all instance rows are counted,
                                            // with no plus one. For example, ITERATION 2 with two
                                            // instance rows is added.
                                            iCount = oDtInputs.Rows.Count;
                                            if (Convert.ToInt32(oDt.Rows[i]["ITERATION"]) == iCount)
                                            {
                                                blnAvailable = true;
                                                rRobosId.Add(Convert.ToInt32(oDt.Rows[i]["CONFIG_MAP_ID"]));
                                            }
                                        }
                                    }
                                }
                                else//if iteration=0 its suppose to be present
                                {
                                    // Maps without a positive ITERATION are added in any mode. A
                                    // map with a positive ITERATION, in a mode that is neither
                                    // Completion nor Activation, is never added.
                                    blnAvailable = true;
                                    rRobosId.Add(Convert.ToInt32(oDt.Rows[i]["CONFIG_MAP_ID"]));
                                }
                            }
                        }
                    }
                    else
                    {
                        blnAvailable = false;
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.InvalidOperation));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDt = null;
                oDtInputs = null;
                oParam = null;
            }
            return blnAvailable;
        }

        /// <summary>
        /// Returns true only if every input parameter declared for Robos iRobosId, other than
        /// RUN_ID and ROUTING_ID, has a row in oDtInputRobos with a non-null PARAM_VAL. It returns
        /// false at the first missing parameter, and also when no parameters are declared at all.
        /// </summary>
        public bool RobosInputAvailable(int iRobosId, DataTable oDtInputRobos)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as true and turns false only when the parameter list is empty or a parameter
            // has no value.
            bool blnAvailable = true;
            List<string> rParam = null;
            DataRow[] rRows = null;
            DataSet oDsTable = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A non-positive id or a null input table throws, and the catch below rethrows
                // that as a plain Exception.
                if (iRobosId > 0 && oDtInputRobos!=null)
                {
                    rParam = new List<string>();
                    rParam.Add(iRobosId.ToString());
                    // FilterFields keeps the name, Robos id and parameter id columns, which are
                    // the only ones read in the loop.
                    oDsTable = new CDBManager(ref this.moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CWorkflow.Robos.GetRobosInputs, rParam), "PARAM_NAME,ROBOS_ID,PARAM_ID"));
                    if (oDsTable != null && oDsTable.Tables.Count>0 && oDsTable.Tables[0].Rows.Count>0)
                    {
                        for(int i = 0; i < oDsTable.Tables[0].Rows.Count; i++)
                        {
                            // RUN_ID and ROUTING_ID are left out of the check, so missing values
                            // for them never make the result false.
                            if (oDsTable.Tables[0].Rows[i]["PARAM_NAME"].ToString() != "RUN_ID" && oDsTable.Tables[0].Rows[i]["PARAM_NAME"].ToString() != "ROUTING_ID")
                            {
                                // The filter matches on ROBOS_ID, PARAM_ID (the input rows carry the
                                // parameter's id, not its name) and non-null PARAM_VAL, so each
                                // declared parameter needs its own filled value.
                                rRows = oDtInputRobos.Select("ROBOS_ID=" + oDsTable.Tables[0].Rows[i]["ROBOS_ID"].ToString() + " AND PARAM_ID=" + oDsTable.Tables[0].Rows[i]["PARAM_ID"].ToString() + " AND PARAM_VAL IS NOT NULL");
                                // Select returns an empty array when nothing matches; the break
                                // stops at the first unfilled parameter, because one is enough to
                                // return false.
                                if (rRows == null || rRows.Length == 0)
                                {
                                    blnAvailable = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A Robos with no declared parameter rows is reported as not available,
                        // not as trivially satisfied.
                        blnAvailable = false;
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowMessages.GetSchema.InvalidOperation));
                }
            }
            catch (Exception oExp)
            {
                // This wraps only the message, so callers receive a base Exception; the
                // NucleusException type and the original stack trace are not kept.
                throw new Exception(oExp.Message);
            }
            finally
            {
                // Runs on both the normal path and the rethrow path, so every Start logged above
                // gets a matching End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                rRows = null;
                oDsTable = null;
                oDiag = null;
                rParam = null;
            }
            return blnAvailable;
        }
        #endregion
    }
}
