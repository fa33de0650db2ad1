/*
 * Activates a workflow robos by running or scheduling the stored procedure configured for it, and
 * looks up the stages linked to a given stage. ActivateRobos reads the robos settings and its
 * parameter mapping, then builds an EXEC statement from the run and routing ids plus the caller's
 * input values. When the perform time is zero the procedure runs at once and its STATUS row
 * decides success. It then queues an activation record and, when the run and routing already have
 * an activation log, queues a log row and a ROBOS_DETAILS update and executes the whole batch
 * together. GetLinkedStages runs a predecessor or successor query and returns its first table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Parameters: iRobosId selects the settings and parameter mapping; iRunId and iRoutingId
        /// feed the RUN_ID and ROUTING_ID arguments and the log lookups. rbCanforwardOnFailure
        /// receives the robos CAN_FORWARD flag. oDsInputData must hold an INPUT_ROBOS table with
        /// ROBOS_ID, PARAM_ID and PARAM_VAL columns whenever the procedure has parameters other
        /// than RUN_ID and ROUTING_ID.
        /// </summary>
        private CEnumerator.ReturnCode ActivateRobos(int iRobosId, int iRunId, int iRoutingId, ref bool rbCanforwardOnFailure, CEnumerator.Workflow.RobosActivateOn eRobosActivationOn, DataSet oDsInputData = null)
        {
            CDiagnostics loCDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager loCDBManager = new CDBManager(ref moBaton);
            CTools loCTools = new CTools(ref moBaton);
            // The cast -1 is the result of every early return and of a normal finish that skips
            // the log branch. Only Sucessful and the Failure set in the catch replace it.
            CEnumerator.ReturnCode leReturn = (CEnumerator.ReturnCode)(-1);
            CEnumerator.ReturnCode leSPOutput = (CEnumerator.ReturnCode)(-1);
            DataSet loScripts = null;
            DataSet loDsData = null;
            DataSet loDsPreviousActivations = null;
            DataTable ldTInputData = null;
            DataRow[] ldrMapping = null;
            DataRow[] ldrInput = null;
            DataRow[] ldrSearch = null;
            List<string> lsMessage = null;
            List<string> loErrors = null;
			List<string> lsSQL = new List<string>();
            double ldPerformTime = 0;
            int liCanForward = 0;
            int liConfigActivateId = 0;
            int liSPOperationId = 0;
            string lsSPSql = string.Empty;
            string lsInputArguments = string.Empty;
            string lsArgName = string.Empty;
            string lsParamValue = string.Empty;
            string lsSPName = string.Empty;
            string lsErrMsg = string.Empty;
            bool lbCanForward = false;
            bool lbCheckParam = true;
            string lsSQLInsPrevActivations = string.Empty;
            string lsActivatedOn = string.Empty;

            try
            {
                loCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginEntry);

                // The request is rejected only when all three ids are below 1. If at least one id
                // is valid, execution continues even when the other two are not.
                if (iRobosId < 1 && iRunId < 1 && iRoutingId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 2, null), string.Empty, -1, -1, string.Empty,
                        (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return leReturn;
                }

                DataSet loDsRobosDetails = GetWFRobosDetails(iRobosId);
                // Reads the first settings row only. PERFORM_TIME is a delay in minutes, and zero
                // means the procedure runs now; it also sets ACTIVATE_DATE_TIME and STATUS further
                // down.
                ldPerformTime = Convert.ToDouble(loDsRobosDetails.Tables[0].Rows[0]["PERFORM_TIME"]);
                liCanForward = Convert.ToInt32(loDsRobosDetails.Tables[0].Rows[0]["CAN_FORWARD"]);
                lsSPName = loDsRobosDetails.Tables[0].Rows[0]["SP_NAME"].ToString();

                lbCanForward = liCanForward == (int)CEnumerator.Yearn.Yes ? true : false;
                // The ref flag is set right after the settings are read, so the caller gets it on
                // every later exit, including failures caught below.
                rbCanforwardOnFailure = lbCanForward;

                lsMessage = new List<string>();
                lsMessage.Add(iRobosId.ToString());

                loScripts = loCDBManager.GetData(CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_WORKFLOW, (int)CEnumerator.Workflow.Queries.WfSP_Param_Det_Query, lsMessage), "SP_PARAM_DET_ID", CEnumerator.DBManager.OrderBy.ASC));

                if (loScripts != null && loScripts.Tables.Count > 0 && loScripts.Tables[0].Rows.Count > 0)
                {
                    // The rows are sorted by SP_PARAM_DET_ID because each argument is placed by
                    // position in the EXEC text, so this order must match the procedure's
                    // parameter order.
                    ldrMapping = loScripts.Tables[0].Select("", "SP_PARAM_DET_ID ASC");
                    ldrInput = oDsInputData == null ? null : oDsInputData.Tables["INPUT_ROBOS"].Select("ROBOS_ID=" + iRobosId.ToString());

                    if (ldrInput != null && ldrInput.Length > 0)
                    {
                        // CopyToDataTable is only called when rows matched, since it throws on an
                        // empty sequence. With no input, ldTInputData stays null.
                        ldTInputData = ldrInput.CopyToDataTable();
                    }

                    ldrSearch = null;
                    ldrSearch = loScripts.Tables[0].Select("PARAM_NAME = 'RUN_ID'");

                    // Both RUN_ID and ROUTING_ID must appear in the mapping. If either is missing,
                    // messages 59 and 106 are added and nothing is executed or recorded.
                    if (ldrSearch == null || ldrSearch.Length < 1)
                    {
                        lbCheckParam = false;
                    }

                    ldrSearch = null;
                    ldrSearch = loScripts.Tables[0].Select("PARAM_NAME = 'ROUTING_ID'");

                    if (ldrSearch == null || ldrSearch.Length < 1)
                    {
                        lbCheckParam = false;
                    }

                    if (!lbCheckParam)
                    {
                        loErrors = new List<string>();
                        loErrors.Add(lsSPName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 59, loErrors), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 106, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        return leReturn;
                    }

                    for (int lkount = 0; lkount < ldrMapping.Length; lkount++)
                    {
                        lsArgName = string.Empty;
                        lsArgName = ldrMapping[lkount]["PARAM_NAME"].ToString();

                        if (lsArgName == "RUN_ID")
                        {
                            lsParamValue = iRunId.ToString();
                        }
                        else if (lsArgName == "ROUTING_ID")
                        {
                            lsParamValue = iRoutingId.ToString();
                        }
                        else
                        {
                            // Any other parameter takes PARAM_VAL from the first input row whose
                            // PARAM_ID matches. A missing row, or no input table at all, throws
                            // here, and the catch turns that into Failure.
                            lsParamValue = ldTInputData.Select("PARAM_ID='" + ldrMapping[lkount]["PARAM_ID"].ToString() + "'")[0]["PARAM_VAL"].ToString();
                        }

                        // Any DATA_TYPE containing "int" (int, bigint, smallint) is written
                        // unquoted after FormatIntArgument checks it. Every other type is quoted,
                        // with embedded quotes doubled. For example, RUN_ID 7, ROUTING_ID 3 and a
                        // varchar value it's give "7, 3, 'it''s'".
                        string lsArgument = ldrMapping[lkount]["DATA_TYPE"].ToString().Contains("int") ? FormatIntArgument(lsParamValue) : "'" + lsParamValue.Replace("'", "''") + "'";
                        lsInputArguments = lsInputArguments.Length == 0 ?
                            lsArgument :
                            lsInputArguments + ", " + lsArgument;
                    }

                    // If the mapping query returns no rows, lsSPSql stays empty. The same text is
                    // stored in SP_DETAILS whether or not it runs now.
                    lsSPSql = "EXEC " + lsSPName + " " + lsInputArguments;
                }

                // Only a zero perform time runs the procedure here. A delayed robos just has its
                // EXEC text stored with STATUS 0.
                if (ldPerformTime == 0)
                {
                    loDsData = loCDBManager.GetData(lsSPSql);

                    if (loDsData != null && loDsData.Tables.Count > 0 && loDsData.Tables[0].Rows.Count > 0)
                    {
                        // A STATUS of "1" in the first result row means success. Any other status
                        // with a non-empty MESSAGE adds that text as-is and skips the CAN_FORWARD
                        // message.
                        if (loDsData.Tables[0].Rows[0]["STATUS"].ToString() != "1" && loDsData.Tables[0].Rows[0]["MESSAGE"].ToString().Length > 0)
                        {
                            loErrors = new List<string>();
                            loErrors.Add(lsSPName);
                            moBaton.Messages.Add(loDsData.Tables[0].Rows[0]["MESSAGE"].ToString());
                            return leReturn;
                        }
                        else if (loDsData.Tables[0].Rows[0]["STATUS"].ToString() != "1")
                        {
                            loErrors = new List<string>();
                            loErrors.Add(lsSPName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 59, loErrors), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

                            // Message 62 is added only when the robos cannot forward on failure.
                            // Either way, the method returns the -1 code.
                            if (!lbCanForward)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 62, loErrors), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            }
                            return leReturn;
                        }
                    }
                    else
                    {
                        // An empty or missing result set counts as a failure and is reported the
                        // same way as a non-"1" status without a message.
                        loErrors = new List<string>();
                        loErrors.Add(lsSPName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 59, loErrors), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        if (!lbCanForward)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 62, loErrors), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        }
                        return leReturn;
                    }
                }

                #region Save Input Data into DB

                // A new id is reserved for the activation record. The record is only queued in
                // lsSQL here and is written together with the log statements below.
                liConfigActivateId = GetNextId(CEnumerator.Workflow.Identifiers.WF_CONFIG_ACTIVATION_ID);
                loDsData = null;
                loDsData = new DataSet();

                CSQLManager.MakeParm(ref loDsData, "CONFIG_ACTIVATE_ID", CEnumerator.DBManager.DataTypes.Int, liConfigActivateId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "CONFIG_MAP_ID", CEnumerator.DBManager.DataTypes.Int, iRobosId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "RUN_ID", CEnumerator.DBManager.DataTypes.Int, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                // A delayed robos gets a future time. For example, PERFORM_TIME 30 gives now plus
                // 30 minutes and STATUS "0", while 0 gives now and STATUS "1", because the
                // procedure has already run successfully by this point.
                CSQLManager.MakeParm(ref loDsData, "ACTIVATE_DATE_TIME", CEnumerator.DBManager.DataTypes.DateTime, ldPerformTime == 0 ? DateTime.Now.ToString() : (DateTime.Now).AddMinutes(ldPerformTime).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "STAGE_ID", CEnumerator.DBManager.DataTypes.Int, GetStageId(iRunId, iRoutingId).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "STATUS", CEnumerator.DBManager.DataTypes.Int, ldPerformTime == 0 ? "1" : "0", CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, loCTools.GetDate(CEnumerator.TimeAccuracy.DateOnlyUniversal), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "SP_DETAILS", CEnumerator.DBManager.DataTypes.VarChar, lsSPSql, CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref loDsData, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Int, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                lsSQL.Add(CSQLManager.GetSQL("WF_CONFIG_ACTIVE_DETAILS", loDsData));

                #endregion


                //Insert Activation details into Activation Error Log table

                lsMessage = new List<string>();

                lsMessage.Add(iRunId.ToString());
                lsMessage.Add(iRoutingId.ToString());
                // Looks up existing activation log data for this run and routing. Its first row
                // supplies the object type, team, stage and current ROBOS_DETAILS used below.
                loDsPreviousActivations = loCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_WORKFLOW, (int)CEnumerator.Workflow.Queries.WfConfiActiveErrLogActvts_Query, lsMessage));

                // ExecuteSQL is called only inside this branch. When the lookup returns no rows,
                // the queued activation record is not executed and the method returns the initial
                // -1 code.
                if (loDsPreviousActivations != null && loDsPreviousActivations.Tables.Count > 0 && loDsPreviousActivations.Tables[0].Rows.Count > 0)
                {
                    liSPOperationId = GetNextId(CEnumerator.Workflow.Identifiers.WF_CONFIG_ACTIVE_ERR_LOG_ID);
                    loDsData = null; loDsData = new DataSet();

                    CSQLManager.MakeParm(ref loDsData, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Int, liSPOperationId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, CSQLManager.GetObjectTypeId(loDsPreviousActivations.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equalto);
                    // MECHINE_NAME is filled with the login id, not a machine name.
                    CSQLManager.MakeParm(ref loDsData, "MECHINE_NAME", CEnumerator.DBManager.DataTypes.VarChar, moBaton.miLoginId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "LOG_TIME", CEnumerator.DBManager.DataTypes.DateTime, loCTools.GetDate(CEnumerator.TimeAccuracy.DateOnlyUniversal), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "SP_DETAILS", CEnumerator.DBManager.DataTypes.VarChar, lsSPSql, CEnumerator.DBManager.DBOperators.Equalto);
                    // leSPOutput is never reassigned, so SP_OUTPUT always stores -1.
                    CSQLManager.MakeParm(ref loDsData, "SP_OUTPUT", CEnumerator.DBManager.DataTypes.Int, Convert.ToInt32(leSPOutput).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "WF_TEAM_NAME", CEnumerator.DBManager.DataTypes.VarChar, loDsPreviousActivations.Tables[0].Rows[0]["WF_TEAM_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "WF_STAGE_NAME", CEnumerator.DBManager.DataTypes.VarChar, loDsPreviousActivations.Tables[0].Rows[0]["STAGE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref loDsData, "ACTION_PERFORMED", CEnumerator.DBManager.DataTypes.Int, Convert.ToInt32(eRobosActivationOn).ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                    lsSQL.Add(CSQLManager.GetSQL("WF_CONFIG_ERR_LOG", loDsData));

                    lsActivatedOn = loCTools.GetDate(CEnumerator.TimeAccuracy.DateOnlyUniversal, true);
                    loDsData = null;
                    // Text is appended to the existing ROBOS_DETAILS value, ending in "; ". For
                    // robos 12, that adds " Robos 12 Activated On <time> Activated By <login>; "
                    // after any earlier entries.
                    CSQLManager.MakeParm(ref loDsData, "ROBOS_DETAILS", CEnumerator.DBManager.DataTypes.VarChar, loDsPreviousActivations.Tables[0].Rows[0]["ROBOS_DETAILS"].ToString() + " Robos " + iRobosId + " Activated On " + lsActivatedOn + " Activated By " + moBaton.msLoginName + "; ", CEnumerator.DBManager.DBOperators.Equalto);
                    lsSQLInsPrevActivations = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsData);
                    lsMessage = new List<string>();
                    lsMessage.Add(lsSQLInsPrevActivations);
                    lsMessage.Add(iRunId.ToString());
                    lsMessage.Add(iRoutingId.ToString());

                    // The update is built from the SET fragment plus the run and routing ids. It
                    // becomes the third or later statement in the same batch as the inserts.
                    lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_WORKFLOW, (int)CEnumerator.Workflow.Queries.WfConfigActivateErrorLogActvts_Upd_Query, lsMessage));

                    // All queued statements are executed in one call. A non-successful result
                    // throws, the catch below turns it into message 1 and Failure, and the robos
                    // is not reported as activated.
                    if (loCDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Sucessful)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SystemFramework_Database, 26, null));
                    }

                    leReturn = CEnumerator.ReturnCode.Sucessful;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a lookup, bad input or the batch is reported as message 1
                // carrying the exception text, and the result becomes Failure.
                loErrors = new List<string>(); loErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 1, loErrors), string.Empty, -1, -1, string.Empty,
                    (int)CEnumerator.MessageLogLevel.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                leReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The diagnostics exit is logged on every path, including the early returns inside
                // the try.
                loCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                loDsPreviousActivations = null;
                ldrInput = null;
                ldTInputData = null;
                loScripts = null;
                ldrMapping = null;
                loCDiagnostics = null;
                loCDBManager = null;
                loDsData = null;
                lsSQL = null;
                loCTools = null;
                lsMessage = null;
                loErrors = null;
            }
            return leReturn;
        }

        /// <summary>
        /// Re-emits an integer argument in invariant form so that only digits and a sign reach the
        /// EXEC text. NumberStyles.Integer allows surrounding spaces and a leading sign, so " +42 "
        /// becomes "42", while "4.2" or an empty value throws FormatException.
        /// </summary>
        private static string FormatIntArgument(string sValue)
        {
            long llValue;
            if (!long.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out llValue))
            {
                throw new FormatException("Invalid integer argument value: " + sValue);
            }
            return llValue.ToString(CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Returns the first table of the predecessor or successor query for the team and stage,
        /// filtered by iRunId, which defaults to 0. Errors are not caught here, so they reach the
        /// caller after the finally block logs the exit.
        /// </summary>
        private DataTable GetLinkedStages(int iWFTeamId, int iStageId, CEnumerator.Workflow.Predecessor_Successor ePredecessor_Successor, int iRunId = 0)
        {
            CDiagnostics loCDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loResult = null;
            List<string> loParams = null;
            string lsSQl = string.Empty;

            try
            {
                loCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginEntry);
                // Throws only when the team id and stage id are both below 1 and the direction is
                // None.
                if (iWFTeamId < 1 && iStageId < 1 && ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.None)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 2, null));
                }

                if (ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.Predecessor)
                {
                    loParams = new List<string>();
                    loParams.Add(iRunId.ToString()); loParams.Add(iWFTeamId.ToString()); loParams.Add(iStageId.ToString());
                    loResult = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_WORKFLOW, (int)CEnumerator.Workflow.Queries.WFGetLinkedStages_Prdcssr_Query, loParams));
                }
                else if (ePredecessor_Successor == CEnumerator.Workflow.Predecessor_Successor.Successor)
                {
                    loParams = new List<string>();
                    loParams.Add(iRunId.ToString()); loParams.Add(iWFTeamId.ToString()); loParams.Add(iStageId.ToString());
                    loResult = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_WORKFLOW, (int)CEnumerator.Workflow.Queries.WFGetLinkedStages_Successor_Query, loParams));   
                }

                // A direction other than Predecessor or Successor leaves loResult null, so it
                // throws message 3 here as well. A result with a table but no rows is returned as
                // an empty table.
                if (loResult == null || loResult.Tables.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WORKFLOW, 3, null));
                }
            }
            finally
            {
                loCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                loCDiagnostics = null;
                loParams = null;
            }
            return loResult.Tables[0];
        }
    }
}
