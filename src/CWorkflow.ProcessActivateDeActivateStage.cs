/*
 * Activates or deactivates one stage of a workflow run, driven by a DataSet whose INPUT_MAIN row
 * names the run and stage and whose INPUT_STAGES and INPUT_RESOURCES tables supply the activation
 * details. Both paths first read the current state from the database. They then queue their write
 * statements into one list, lstArrSQL, and run that list in a single ExecuteSQL call near the end,
 * so an early return before that point leaves the queued writes unexecuted. Deactivation
 * force-closes the stage's user, CC and task items and marks the stage closed. Activation
 * allocates a new routing ID, marks the stage active, links it to the previous stage's routing,
 * and writes history and resource rows for each input resource. After the batch succeeds, the
 * routing ID is written back into INPUT_MAIN, and activation also triggers the checklist for the
 * run's object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_DataContract.Checklist;

using static Wrench_Utilities.CWDBEncrypt;
using Microsoft.SqlServer.Server;
using System.Web;
using System.Web.Services;
using static Wrench_Shared.CEnumerator;
using static Wrench_MessageBank.ErrorCodes;
using static Wrench_Shared.CEnumerator.Workflow;
using static Wrench_Shared.CEnumerator.UserSide;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Runtime.Remoting.Proxies;
using static Wrench_Shared.CEnumerator.Resource_Scheduler;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Function for activating/deactivating a stage in a run
        /// </summary>
        /// <param name="oDsInput">INPUT_MAIN = (RUN_ID, PROCESS_ID, STAGE_ID)
        /// INPUT_RESOURCES = (STAGE_ID, LOGIN_NAME, RESOURCE_TYPE, SEQUENCE, PLAN_DATE)</param>
        /// <param name="eOperationType">I="Insert",U="Update"</param>
        private CEnumerator.ReturnCode ProcessActivateDeActivateStage(DataSet oDsInput, CEnumerator.Workflow.Operations eOperationType)
        {
            // Starts as Failed. Every early return before the success assignment at the end of the
            // try block returns this value, or an equal cast of ProcessStatus.Failed, and adds a
            // warning to moBaton.Messages.
            CEnumerator.ReturnCode eReturnCode = (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
            // The diagnostics object records an entry here. Its matching exit call is in the
            // finally block, so it runs on every path, including early returns and caught
            // exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CTools oTools;
            CDBManager oDBManager;

            DataRow[] drTeamProps = null;
            DataTable dtTeamProps = null;

            List<string> lstErrorMsgs = null;
            List<string> lstParams3;
            DataSet dsResults = null;
            List<string> lstArrSQL = new List<string>();
            DataSet dsParamValues;

            DataSet dsRun = null;
            DataSet dsRoutingProps = null;
            DataSet dsRevisionDetails = null;

            DataTable dtCopiedFromService = null;
            DataRow[] results = null;
            DataRow[] dResults = null;

            // Stays -1 during deactivation when the hierarchy lookup finds no stage with status 0.
            // The activation-only statements near the end require a value above zero.
            int iRoutingID = -1;
            int iRunID;
            int iStageID;
            int iTeamID = -1;
            int iTeamStageApprovalType = -1;
            int iStageType = -1;
            int iUserAccess = -1;
            int iSubNextRoutingId = -1;
            int iFromRoutingId = -1;
            int iFromRoutingSubId = -1;
            int iFromStageId = -1;
            int iSourceStageID = -1;

            string sSaveLocalPath = string.Empty;
            string sRequest = string.Empty;
            string sTempRoutingComments = string.Empty;
            string sSentTo = string.Empty;
            DateTime dtPlanDate;


            // Revision values use -1 to mean not found. Later only INT_REV_NO is written
            // unconditionally; the user revision and version are skipped while negative.
            int iRevNo = -1;
            int iUserRevNo = -1;
            int iVersionNo = -1;
            DataSet dsOut = new DataSet();
            int iMessageContentID = -1;
            int iKeyFieldID = -1;
            int iObjectType = -1;
            int iObjectId = -1;
            CUtility oUtils = new CUtility(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                //Validation
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    // A missing or empty INPUT_MAIN throws inside the try, so the catch block
                    // turns it into an Error_ActivatingStageInstance warning and a Failed result
                    // rather than letting it escape.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflows, WorkflowMessages.Error_InvalidInput));
                }
                // The column is added here so the write-back of the routing ID after the batch can
                // assign to INPUT_MAIN without checking the schema again.
                if(!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_ID");
                }
                // TryParse leaves 0 when RUN_ID or STAGE_ID is not numeric, and nothing below
                // rejects 0, so lookups then run with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), out iStageID);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                
                //Get Object id and derive and set object type FROM THE OBJECT ID (ex RUN_ID)
                lstArrSQL = new List<string>();
                lstParams3 = new List<string>();
                lstParams3.Add(iRunID.ToString());
                // FilterFields narrows the run-details query to OBJECT_ID and OBJECT_TYPE. These
                // two values are used only by the checklist trigger after a successful activation.
                lstArrSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_GET_RUN_DETAILS, lstParams3), "OBJECT_ID,OBJECT_TYPE"));
                dsResults = oDBManager.GetData(lstArrSQL, false);
                // When the run has no row, iObjectId and iObjectType keep -1 and are passed to the
                // checklist as is.
                if (dsResults != null && dsResults.Tables.Count > 0 && dsResults.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsResults.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                    iObjectType = CSQLManager.GetObjectTypeId(dsResults.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                }

                dsParamValues = new DataSet();
                lstArrSQL = new List<string>();

                // Only WorkflowDeActivateStage takes this branch; every other operation value goes
                // through the activation branch below. The write-back and checklist steps later,
                // however, test for WorkflowActivateStage explicitly.
                if (eOperationType == Workflow.Operations.WorkflowDeActivateStage)
                {
                    //Get Routing ID
                    lstParams3 = new List<string>();
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iStageID.ToString());
                    // Reads the hierarchy row for this run and stage. Its STAGE_STATUS decides
                    // whether a routing ID is picked up for the force-close updates.
                    dsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_GET_WORKFLOW_HIERARCHY_INFO, lstParams3), false);
                    // Only a missing result table stops deactivation here. Zero rows lets it
                    // continue with iRoutingID still -1.
                    if (dsResults == null || dsResults.Tables.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows, WorkflowMessages.Error_InvalidInput), type: CEnumerator.MessageType.Warning);
                        return eReturnCode;
                    }
                    // iStageType is reused to hold STAGE_STATUS. A routing ID is taken only when
                    // the status parses as 0; any other status leaves iRoutingID at -1, and the
                    // updates below are queued with that value.
                    if (dsResults.Tables[0].Rows.Count > 0 && int.TryParse(dsResults.Tables[0].Rows[0]["STAGE_STATUS"].ToString(),out iStageType) && iStageType == 0)
                    {
                        int.TryParse(dsResults.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingID);
                    }
                    // lstArrSQL was already replaced with a new list before the branch, so this
                    // guard does not change anything on this path.
                    if (lstArrSQL == null) { lstArrSQL = new List<string>(); }

                    //SP_WF_PROCESS_ROUTING_PLUS with ACTION_TYPE = 7 Update Routing Status to closed(force close)
                    dsParamValues = new DataSet();
                    // This one parameter set supplies the SET clause for all three force-close
                    // updates queued below: the user and CC pool items and the routing task. All
                    // of them get the same status, comment, editor, timestamp and 100 percent
                    // completion.
                    CSQLManager.MakeParm(ref dsParamValues, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToInt32(CEnumerator.Workflow.ResourceStatus.ForceClosed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The same fixed comment text is used for every item closed by this
                    // deactivation. It is passed unchanged as the ROUTING_COMMENTS text parameter.
                    string sRoutingComments = "Senders comments :*_NCS_SINGLE_QUOTES_* + ROUTING_COMMENTS +" + 
                        " \n *_NCS_SINGLE_QUOTES_*;Resource has been 'Force Closed' due to stage deactivation.";
                    CSQLManager.MakeParm(ref dsParamValues, "ROUTING_COMMENTS", CEnumerator.DBManager.DataTypes.Text, sRoutingComments, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.Integer, "100", CEnumerator.DBManager.DBOperators.Equal);
                    lstParams3 = new List<string>();
                    // GetSetStatement turns the parameter set into a SET clause using the client's
                    // time zone. The argument order is SET clause, run ID, routing ID, resource
                    // type, and it must match the SQL template's placeholders.
                    lstParams3.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParamValues));
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iRoutingID.ToString());
                    lstParams3.Add(Convert.ToInt32(CEnumerator.Workflow.ResourceType.User).ToString());
                    // First queued write: closes pool items of resource type User for this run and
                    // routing.
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_UPDATE_RUN_APPROVAL_POOL_ITEM_STATUS, lstParams3));

                    //SP_WF_PROCESS_ROUTING_PLUS with ACTION_TYPE = 8 Update Routing Status to closed(force close)
                    lstParams3 = new List<string>();
                    lstParams3.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParamValues));
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iRoutingID.ToString());
                    // The same template and SET clause as the User update, with the resource type
                    // switched to CC.
                    lstParams3.Add(Convert.ToInt32(CEnumerator.Workflow.ResourceType.CC).ToString());
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_UPDATE_RUN_APPROVAL_POOL_ITEM_STATUS, lstParams3));

                    //SP_WF_PROCESS_ROUTING_PLUS with ACTION_TYPE = 14 Update Routing Task Status to closed(force close)
                    lstParams3 = new List<string>();
                    lstParams3.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParamValues));
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iRoutingID.ToString());
                    lstParams3.Add(Convert.ToInt32(CEnumerator.Workflow.ResourceType.ActionList).ToString());
                    // Task items use a different template with the ActionList resource type. The
                    // shared SET clause still applies.
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_UPDATE_RUN_ROUTING_TASK_STATUS, lstParams3));

                    dsRevisionDetails = new DataSet();
                    iRevNo = -1;
                    iUserRevNo = -1;
                    iVersionNo = -1;
                    // Only an OperationFailed result aborts. Any other return code continues, and
                    // Tables[0] is then read without checking that the table exists.
                    if(GetRevisionDetails(iRunID, ref dsRevisionDetails) != CEnumerator.ReturnCode.OperationFailed)
                    {
                        if (dsRevisionDetails.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsRevisionDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                            int.TryParse(dsRevisionDetails.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                            int.TryParse(dsRevisionDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                        }
                    }
                    else
                    {
                        // Returning here discards the three queued force-close statements, because
                        // nothing has been executed yet.
                        return eReturnCode;
                    }

                    // A fresh parameter set is used for the stage row itself: CloseForced status,
                    // closing time, CONSIDER_ENTRY 0 and IS_EXTERNAL 0.
                    dsParamValues = new DataSet();
                    CSQLManager.MakeParm(ref dsParamValues, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToInt32(CEnumerator.Workflow.StageStatus.CloseForced).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "CONSIDER_ENTRY", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "IS_EXTERNAL", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A negative revision value means no revision row was read, so the column is
                    // left out of the SET clause instead of being written as -1.
                    if(iUserRevNo >= 0)
                    {
                        CSQLManager.MakeParm(ref dsParamValues, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (iVersionNo >= 0)
                    {
                        CSQLManager.MakeParm(ref dsParamValues, "VERSION_NO", CEnumerator.DBManager.DataTypes.Integer, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    lstParams3 = new List<string>();
                    lstParams3.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParamValues));
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iRoutingID.ToString());
                    // The stage status update is keyed by run and routing ID. With iRoutingID at
                    // -1 it is still queued.
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_UPDATE_WORKFLOW_RUN_STAGES_STATUS, lstParams3));
                }
                else //eOperationType == CEnumerator.Workflow.Operations.WorkflowActivateStage
                {
                    ///data preparation
                    if(oDsInput.Tables.Contains("INPUT_STAGES"))
                    {
                        // Keeps only the INPUT_STAGES rows whose PROCESS_ID matches INPUT_MAIN.
                        // CopyToDataTable throws when no rows match, which the catch turns into a
                        // Failed result. Row 0 of the copy is treated as the stage being
                        // activated.
                        dtCopiedFromService = oDsInput.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()).CopyToDataTable();
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows, WorkflowMessages.NewInstanceCreatedFailedToActivateStage), type: CEnumerator.MessageType.Warning);
                        return (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
                    }
                    // A typed Int32 column is added to hold the newly allocated routing ID.
                    dtCopiedFromService.Columns.Add("ROUTING_ID", Type.GetType("System.Int32"));

                    //Get team id
                    dsParamValues = new DataSet();
                    CSQLManager.MakeParm(ref dsParamValues, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A new CDBManager replaces the one created earlier. Both are built from the
                    // same moBaton.
                    oDBManager = new CDBManager(ref moBaton);
                    // Reads WF_TEAM_ID from WF_RUN for this run. A failed read or a team ID below
                    // 1 stops activation with Error_GettingTeamID.
                    if (oDBManager.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iTeamID, dsParamValues) == CEnumerator.ReturnCode.OperationFailed || iTeamID < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows, WorkflowMessages.Error_GettingTeamID), type: CEnumerator.MessageType.Warning);
                        return (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
                    }

                    //get team and stage properties
                    if (GetTeamStageProperties(iTeamID, int.Parse(dtCopiedFromService.Rows[0]["STAGE_ID"].ToString()), ref dtTeamProps) != CEnumerator.ReturnCode.OperationSucceded || dtTeamProps.Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows, WorkflowMessages.NewInstanceCreatedFailedToActivateStage), type: CEnumerator.MessageType.Warning);
                        return (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
                    }

                    // int.Parse throws on empty or non-numeric values. These three properties
                    // later set APPROVAL_OF_STAGE, STAGE_TYPE and USR_ACCESS on the stage and
                    // history rows.
                    iTeamStageApprovalType = int.Parse(dtTeamProps.Rows[0]["APPROVAL_OF_STAGE"].ToString());
                    iStageType = int.Parse(dtTeamProps.Rows[0]["STAGE_TYPE"].ToString());
                    iUserAccess = int.Parse(dtTeamProps.Rows[0]["USR_ACCESS"].ToString());
                    
                    //Get the new ID
                    iRoutingID = GetNextId(CEnumerator.Workflow.Identifiers.RoutingID);
                    dtCopiedFromService.Rows[0]["ROUTING_ID"] = iRoutingID;

                    //get revision details
                    dsRevisionDetails = new DataSet();
                    iRevNo = -1;
                    iUserRevNo = -1;
                    iVersionNo = -1;
                    // The same revision lookup as in deactivation. Only OperationFailed aborts.
                    if (GetRevisionDetails(iRunID, ref dsRevisionDetails) != CEnumerator.ReturnCode.OperationFailed)
                    {
                        if (dsRevisionDetails.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsRevisionDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                            int.TryParse(dsRevisionDetails.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                            int.TryParse(dsRevisionDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                        }
                    }
                    else
                    {
                        return eReturnCode;
                    }

                    //Query to Activate Stage
                    dsParamValues = new DataSet();
                    // STAGE_ID uses INPUT_MAIN's value. STATUS 0 marks the stage active, and
                    // ACTIVATED_ON is taken with bClientTimeZone false, while the deactivation
                    // timestamps use the default GetDate call.
                    CSQLManager.MakeParm(ref dsParamValues, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, iRoutingID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iStageID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equal);//Active
                    CSQLManager.MakeParm(ref dsParamValues, "IS_HELD", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "ACTIVATED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(bClientTimeZone: false), CEnumerator.DBManager.DBOperators.Equal);
                    // CONSIDER_ENTRY is 1 for an activated stage, where deactivation writes 0.
                    CSQLManager.MakeParm(ref dsParamValues, "CONSIDER_ENTRY", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.Integer, iTeamStageApprovalType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Integer, iStageType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "IS_EXTERNAL", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParamValues, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (iUserRevNo >= 0)
                    {
                        CSQLManager.MakeParm(ref dsParamValues, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (iVersionNo >= 0)
                    {
                        CSQLManager.MakeParm(ref dsParamValues, "VERSION_NO", CEnumerator.DBManager.DataTypes.Integer, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    // This overload builds the statement from the table name WF_RUN_STAGE_STATUS
                    // and the parameter set, instead of from a SQL ID.
                    lstArrSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_STATUS", dsParamValues));

                    //insert input resources
                    if (oDsInput.Tables.Contains("INPUT_RESOURCES"))
                    {
                        lstParams3 = new List<string>();
                        lstParams3.Add(iRunID.ToString());
                        lstParams3.Add(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString());
                        lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_INSERT_WF_RUN_STAGE_RES_LIST, lstParams3));

                        lstParams3 = new List<string>();
                        lstParams3.Add(iRunID.ToString());
                        lstParams3.Add(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString());
                        lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_INSERT_WF_RUN_STAGE_RES_CC_LIST, lstParams3));
                    }

                    //SP_WF_PROCESS_ROUTING_PLUS with ACTION_TYPE = 1 Get the From Stage
                    lstParams3 = new List<string>();
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iStageID.ToString());
                    // Looks up the stage whose next stage is the one being activated. With no such
                    // row there is no predecessor, so activation stops with a warning before any
                    // queued write runs.
                    dsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_GET_RUN_STAGES_WHERE_STAGE_NEXT_IS_STAGE_ID, lstParams3), false);
                    if (dsResults == null || dsResults.Tables.Count <= 0 || dsResults.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                            WorkflowMessages.Warning_StageNotActivatedForResource), type: CEnumerator.MessageType.Warning);
                        return eReturnCode;
                    }
                    // The check above already guarantees at least one row, so this only reads
                    // SOURCE_STAGE_ID from the first row.
                    if(dsResults.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsResults.Tables[0].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSourceStageID);
                    }

                    lstParams3 = new List<string>();
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iTeamID.ToString());
                    lstParams3.Add(iSourceStageID.ToString());
                    // Fetches the routing records for this run, team and source stage. An empty
                    // result stops activation with Error_InvalidInput.
                    dsResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_GET_WFPROCESS_ROUTING_PLUS_FOR_KEY_FIELDS, lstParams3), false);
                    if (dsResults == null || dsResults.Tables.Count <= 0 || dsResults.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                            WorkflowMessages.Error_InvalidInput), type: CEnumerator.MessageType.Warning);
                        return eReturnCode;
                    }
                    // Excludes the stage being activated. If nothing else remains, the previous
                    // stage has no routing yet, and two messages are combined into one
                    // Warning_ErrorActivatingStage.
                    results = dsResults.Tables[0].Select("STAGE_ID<> " + iStageID);
                    if(results.Length == 0)
                    {
                        lstErrorMsgs = new List<string>();
                        lstErrorMsgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                            WorkflowMessages.Error_StageNotActivatedForResource).ToString());
                        lstErrorMsgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                            WorkflowMessages.Error_StageBeforeSelectedStageIsNotActivatedYet).ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                            WorkflowMessages.Warning_ErrorActivatingStage, lstErrorMsgs), type: CEnumerator.MessageType.Warning);
                        return eReturnCode;
                    }
                    // The first non-matching row's ROUTING_ID is used only to query the invite
                    // list. It is overwritten below by the invite row's FROM_ROUTING_ID.
                    int.TryParse(results[0]["ROUTING_ID"].ToString(), out iFromRoutingId);

                    lstParams3 = new List<string>();
                    lstParams3.Add(iRunID.ToString());
                    lstParams3.Add(iFromRoutingId.ToString());
                    // dsParamValues is reused here to hold query results, not parameters. It is
                    // replaced with a new set before the next MakeParm call.
                    dsParamValues = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_GET_WF_RUN_INVITE_LIST, lstParams3),
                        "FROM_ROUTING_ID,FROM_ROUTING_SUB_ID,FROM_STAGE_ID,SENT_BY,ROUTE_SUB_TYPE"), false);
                    if (dsParamValues == null || dsParamValues.Tables.Count <= 0 || dsParamValues.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                            WorkflowMessages.Error_InvalidInput), type: CEnumerator.MessageType.Warning);
                        return eReturnCode;
                    }
                    // Only invite rows of sub-type User count. The first one supplies the FROM
                    // routing, sub ID and stage, and its SENT_BY becomes SENT_BY on every new
                    // history row. Without a User row activation stops.
                    if ((dResults = dsParamValues.Tables[0].Select("ROUTE_SUB_TYPE = " + (int)CEnumerator.Workflow.ResourceType.User)).Length > 0)
                    {
                        int.TryParse(dResults[0]["FROM_ROUTING_ID"].ToString(), out iFromRoutingId);
                        int.TryParse(dResults[0]["FROM_ROUTING_SUB_ID"].ToString(), out iFromRoutingSubId);
                        int.TryParse(dResults[0]["FROM_STAGE_ID"].ToString(), out iFromStageId);
                        sSentTo = dResults[0]["SENT_BY"].ToString();
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows,
                        WorkflowMessages.Error_InvalidInput), type: CEnumerator.MessageType.Warning);
                        return eReturnCode;
                    }

                    //data preparation
                    drTeamProps = oDsInput.Tables["INPUT_RESOURCES"]?.Select("STAGE_ID=" + dtCopiedFromService.Rows[0]["STAGE_ID"].ToString(), "RESOURCE_TYPE DESC");
                    if (drTeamProps != null)
                    {
                        // Asks for a block of sub IDs sized to the resource count. Row i gets
                        // iSubNextRoutingId + i, so a start of 5 with three rows gives 5, 6 and 7.
                        iSubNextRoutingId = GetNextRoutingSubId(iRunID, drTeamProps.Length);

                        #region Prepare Comments Data and insert into Message content master
                        for (int i = 0; i < drTeamProps.Length; i++)
                        {
                            iMessageContentID = -1;
                            // Comments are read from INPUT_STAGES row 0 on each pass. Once an ID
                            // is stored into ROUTING_COMMENTS_ID further down, later passes take
                            // the next branch and reuse it without another lookup.
                            if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString()))
                            {
                                // An existing positive ROUTING_COMMENTS_ID is reused directly.
                                // int.Parse throws if the value is non-empty but not numeric.
                                if (oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID") && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"].ToString())
                                    && int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) > 0)
                                {
                                    iMessageContentID = int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
                                }
                                else
                                {
                                    dsOut = new DataSet();
                                    lstParams3 = new List<string>();
                                    // Searches the message content master by length and text, so
                                    // identical comments share one content row instead of creating
                                    // a duplicate.
                                    lstParams3.Add(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
                                    lstParams3.Add(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString());
                                    dsOut = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_GET_MESSAGE_CONTENT_MASTER_BY_CONTENT_LENGTH_AND_CONTENT, lstParams3), false);
                                    if (dsOut != null && dsOut.Tables.Count > 0 && dsOut.Tables[0].Rows.Count > 0)
                                    {
                                        int.TryParse(dsOut.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out iMessageContentID);
                                    }
                                    else
                                    {
                                        //Get the new message content id
                                        iKeyFieldID = GetNextId(CEnumerator.Workflow.Identifiers.MessageContentID);

                                        //Make and execute query for message content
                                        dsParamValues = new DataSet();
                                        CSQLManager.MakeParm(ref dsParamValues, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.Integer, iKeyFieldID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref dsParamValues, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref dsParamValues, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, iRunID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref dsParamValues, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.WorkflowRun).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        if (oDBManager.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", dsParamValues)) != CEnumerator.ReturnCode.OperationSucceded)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Messaging, CEnumerator.MsgId.Error_ExecutingSQL), type: CEnumerator.MessageType.Warning);
                                            return (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
                                        }
                                        iMessageContentID = iKeyFieldID;
                                        // Queues a scheduled processing request for the newly
                                        // created content ID against the workflow-run object type.
                                        oUtils.ScheduledProcessRequest(iKeyFieldID, CEnumerator.Objects.WorkflowRun, 3, 0);
                                    }

                                    #region Save on the json variable
                                    if (iMessageContentID > 0)
                                    {
                                        // The ID is saved into INPUT_STAGES so later loop passes
                                        // and the caller see it. AcceptChanges commits the row
                                        // state for the whole input DataSet.
                                        if (!oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                        {
                                            oDsInput.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID",typeof(int));
                                        }
                                        oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"] = iMessageContentID;
                                        oDsInput.AcceptChanges();
                                    }
                                    #endregion Save ont he json variable
                                }
                                
                            }
                            // One routing history row is built per resource, all sharing the new
                            // routing ID and differing in sub ID, recipient and route sub-type.
                            dsParamValues = new DataSet();
                            CSQLManager.MakeParm(ref dsParamValues, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, iRoutingID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, (iSubNextRoutingId + i).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // GUIDED_UNGUIDED is 1 for User resources and 0 for any other type.
                            CSQLManager.MakeParm(ref dsParamValues, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Integer, (int.Parse(drTeamProps[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.User ? "1" : "0"), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "SENT_BY", CEnumerator.DBManager.DataTypes.Text, sSentTo, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "SENT_DATE", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(bClientTimeZone: false), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "SENT_TO_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, dtCopiedFromService.Rows[0]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "SENT_TO", CEnumerator.DBManager.DataTypes.Text, drTeamProps[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equal);//Active
                            CSQLManager.MakeParm(ref dsParamValues, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
                            // ROUTING_COMMENTS_ID is set only when a content ID was found, reused
                            // or created; otherwise the column is left out.
                            if(iMessageContentID != -1)
                            {
                                CSQLManager.MakeParm(ref dsParamValues, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Integer, iMessageContentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }
                            CSQLManager.MakeParm(ref dsParamValues, "USR_ACCESS", CEnumerator.DBManager.DataTypes.Integer, iUserAccess.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // User resources get the TASK_FOR_NEXT_STAGE text as REQUEST, and all
                            // other types get TASK_FOR_NEXT_STAGE_CC_USER.
                            if(int.Parse(drTeamProps[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.User)
                            {
                                sRequest = dtCopiedFromService.Rows[0]["TASK_FOR_NEXT_STAGE"].ToString();
                            }
                            else
                            {
                                sRequest = dtCopiedFromService.Rows[0]["TASK_FOR_NEXT_STAGE_CC_USER"].ToString();
                            }
                            CSQLManager.MakeParm(ref dsParamValues, "REQUEST", CEnumerator.DBManager.DataTypes.Text, sRequest, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(bClientTimeZone: false), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "ALERT_STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equal);
                            // SEQUENCE is written only for sequential approval. When this stage
                            // has exactly one User resource and the current row is that User, it
                            // is forced to 1; otherwise the input SEQUENCE is used, for example 3
                            // stays 3.
                            if (iTeamStageApprovalType == (int)CResources.ApprovalType.Sequential)
                            {
                                if(oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + dtCopiedFromService.Rows[0]["STAGE_ID"].ToString() + "AND RESOURCE_TYPE=" + ((int)CEnumerator.Workflow.ResourceType.User)).Length == 1 && int.Parse(drTeamProps[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.User)
                                {
                                    CSQLManager.MakeParm(ref dsParamValues, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref dsParamValues, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, drTeamProps[i]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                            }
                            // PLAN_DATE is added for User rows only, and only when it parses. The
                            // value is re-serialised with DateTime.ToString, which uses the
                            // current culture.
                            if (int.Parse(drTeamProps[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.User)
                            {
                                if (DateTime.TryParse(drTeamProps[i]["PLAN_DATE"].ToString(), out dtPlanDate))
                                {
                                    CSQLManager.MakeParm(ref dsParamValues, "PLAN_DATE", CEnumerator.DBManager.DataTypes.DateTimeType, dtPlanDate.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                            }
                            // Every history row in this activation points back to the same
                            // predecessor routing, sub ID and stage read from the invite list.
                            CSQLManager.MakeParm(ref dsParamValues, "FROM_ROUTING_ID",
                                CEnumerator.DBManager.DataTypes.Integer, iFromRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "FROM_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, iFromRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "FROM_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iFromStageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParamValues, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Integer, drTeamProps[i]["RESOURCE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            lstArrSQL.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", dsParamValues));

                            // User rows also get a WF_RUN_STAGE_RES_LIST entry with sequence, plan
                            // date and SEND_MAIL 0. CC rows get a login-only CC entry, and other
                            // types get only the history row.
                            if(int.Parse(drTeamProps[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.User)
                            {
                                dsParamValues = new DataSet();
                                CSQLManager.MakeParm(ref dsParamValues, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsParamValues, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, drTeamProps[i]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsParamValues, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, drTeamProps[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsParamValues, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer, drTeamProps[i]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                if (DateTime.TryParse(drTeamProps[i]["PLAN_DATE"].ToString(), out dtPlanDate))
                                {
                                    CSQLManager.MakeParm(ref dsParamValues, "PLAN_DATE", CEnumerator.DBManager.DataTypes.DateTimeType, dtPlanDate.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                CSQLManager.MakeParm(ref dsParamValues, "SEND_MAIL", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
                                lstArrSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST", dsParamValues));
                            }
                            else if (int.Parse(drTeamProps[i]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.CC)
                            {
                                dsParamValues = new DataSet();
                                CSQLManager.MakeParm(ref dsParamValues, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsParamValues, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, drTeamProps[i]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsParamValues, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, drTeamProps[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                lstArrSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_CC_RES_LIST", dsParamValues));
                            }
                        }

                        // After the loop, two run-level updates are queued for the resource and CC
                        // lists. They share the same single-item parameter list holding the run
                        // ID.
                        lstParams3 = new List<string>();
                        lstParams3.Add(iRunID.ToString());
                        lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_UPDATE_RES_LIST, lstParams3));
                        lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_UPDATE_RES_CC_LIST, lstParams3));
                        #endregion Prepare Comments Data and insert into Message content master
                    }
                }

                //Activate workflow stage
                if (eOperationType != Workflow.Operations.WorkflowDeActivateStage && iRoutingID > 0)
                {
                    lstParams3 = new List<string>();
                    lstParams3.Add(iRoutingID.ToString());
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_ACTIVATE_WF_RUN_STAGE_RES_LIST, lstParams3));
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_DEACTIVATE_WF_RUN_STAGE_RES_LIST, lstParams3));
                    lstArrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflows, WorkflowSQLs.SQLID_DEACTIVATE_CC_REPLY_ON_PARENT_INSTANCE, lstParams3));
                }

                // The single call that runs every queued statement in list order. An empty list
                // skips execution and still counts as success.
                if (lstArrSQL.Count > 0 && oDBManager.ExecuteSQL(lstArrSQL) != CEnumerator.ReturnCode.OperationSucceded)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Messaging, CEnumerator.MsgId.Error_ExecutingSQL), type: CEnumerator.MessageType.Warning);
                    return (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
                }

                #region Put the routing ids on json variable
                // The caller reads the routing ID from INPUT_MAIN. After deactivation it is -1
                // when no stage with status 0 was found.
                if (eOperationType == Workflow.Operations.WorkflowActivateStage)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"] = iRoutingID;
                }
                else if (eOperationType == CEnumerator.Workflow.Operations.WorkflowDeActivateStage)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"] = iRoutingID;
                }
                #endregion Put the routing ids on json variable

                #region Trigger Scripting
                if (eOperationType == Workflow.Operations.WorkflowActivateStage)//during activation of stage
                {
                    // The checklist is triggered with the object ID and type read at the start,
                    // which are -1 if the run-details query returned no row.
                    CChecklist oChecklistBIZ = new CChecklist(ref moBaton);
                    ChecklistTransactionHeader oChecklistInput = new ChecklistTransactionHeader();
                    oChecklistInput.OBJECT_ID = iObjectId;
                    oChecklistInput.OBJECT_TYPE = iObjectType;
                    oChecklistBIZ.TriggerChecklist(oChecklistInput);
                }
                #endregion Trigger Scripting

                // Success is set only after the batch has executed and, for activation, the
                // checklist has been triggered.
                eReturnCode = (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Success;
            }
            catch (Exception ex)
            {
                // Every exception, including int.Parse and CopyToDataTable failures, is reported
                // as one Error_ActivatingStageInstance warning carrying the exception message, and
                // the method returns Failed.
                lstErrorMsgs = new List<string>();
                lstErrorMsgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflows, WorkflowMessages.Error_ActivatingStageInstance, lstErrorMsgs), type: CEnumerator.MessageType.Warning);
                eReturnCode = (CEnumerator.ReturnCode)CEnumerator.ProcessStatus.Failed;
            }
            finally
            {
                //Cleanup
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                // The remaining references are cleared after the exit diagnosis. None of them is
                // used after the finally block.
                drTeamProps = null;
                dtTeamProps = null;
                dsRoutingProps = null;
                dResults = null;
                dtCopiedFromService = null;
                results = null;

                dsResults = null;
                dsRevisionDetails = null;
                dsOut = null;
                oDiagnostics = null;
                oDBManager = null;
                dsParamValues = null;
                lstParams3 = null;
                lstArrSQL = null;
                oTools = null;
                lstErrorMsgs = null;
            }
            // Returns Success only from the end of the try block; every other path leaves the
            // Failed value.
            return eReturnCode;
        }
    }
}
