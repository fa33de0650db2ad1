/*
 * Validates a workflow run before it is automatically sent on or delegated, using a DataSet whose
 * INPUT_MAIN table (and, for delegation, INPUT_RESOURCES table) carries process, run and routing
 * ids. The two input checks hand each table and its key columns to CTools.ValidateInputDataTable,
 * collect messages in a local list and copy them to the shared moBaton.Messages at the end.
 * ValidateAutoSend reads the first INPUT_MAIN row and queries in turn the auto-route flag, run
 * stage properties, approval status rules, existing stage responses, the order id and routing
 * resources, returning at the first failure. Each method brackets its work with CDiagnostics Start
 * and End on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Checks only the INPUT_MAIN table, with PROCESS_ID, RUN_ID and ROUTING_ID as both primary
        /// and key fields, and returns Successfull just when CTools reports the table valid. A null
        /// DataSet adds TS_NULL_DATA directly to the baton and returns Error.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAutoSend(DataSet oDsInputData)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            List<CMessage> oMessages = null;
            string xOriginTableName = string.Empty;
            string xPkFields = string.Empty;
            string xKeyFields = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInputData != null)
                {
                    // Messages go to a local list first; the finally block appends them to
                    // moBaton.Messages, so they are published even if a later step throws.
                    oMessages = new List<CMessage>();

                    // An empty DataSet adds a message but does not stop the method; the table
                    // check below still runs and decides the result.
                    if (oDsInputData.Tables.Count < 1)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, ((int)CBizLogicConstants.TS_VALUES_DUPLICATED)));//Passed data without required tables.
                    }

                    CTools oTool = new CTools(ref moBaton);

                    xOriginTableName = "INPUT_MAIN";
                    xPkFields = "PROCESS_ID,RUN_ID,ROUTING_ID";
                    xKeyFields = "PROCESS_ID,RUN_ID,ROUTING_ID";
                    // The message list and DataSet are passed by ref, so ValidateInputDataTable
                    // can append messages and reassign the caller's DataSet.
                    if (oTool.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInputData, xOriginTableName, xPkFields, xKeyFields))
                    {
                        oReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_NULL_DATA), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                }

            }
            catch (Exception e)
            {
                // The exception's text is added straight to the baton, and the return code stays
                // at its initial Error.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                // Runs on every exit, so collected messages and the End diagnosis trigger are
                // recorded whether the check passed, failed or threw.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oMessages = null;
                oDiagnosis = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Follows the same pattern as ValidateDataAutoSend but over two tables: INPUT_MAIN, whose
        /// key fields add ROUTING_SUB_ID to the primary key columns, and INPUT_RESOURCES, keyed on
        /// PROCESS_ID and LOGIN_NAME. Both must pass for Successfull.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDelegation(DataSet oDsInputData)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            List<CMessage> oMessages = null;
            string xOriginTableName = string.Empty;
            string xPkFields = string.Empty;
            string xKeyFields = string.Empty;
            bool bMainContent = false;
            bool bResourcesContent = false;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (oDsInputData.Tables.Count < 1)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, ((int)CBizLogicConstants.TS_VALUES_DUPLICATED)));//Passed data without required tables.
                    }

                    CTools oTool = new CTools(ref moBaton);

                    xOriginTableName = "INPUT_MAIN";
                    xPkFields = "PROCESS_ID,RUN_ID,ROUTING_ID";
                    xKeyFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID";

                    // The result is stored rather than returned, so INPUT_RESOURCES is still
                    // checked and its messages collected when INPUT_MAIN fails.
                    bMainContent = oTool.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInputData, xOriginTableName, xPkFields, xKeyFields);

                    xOriginTableName = "INPUT_RESOURCES";
                    xPkFields = "PROCESS_ID,LOGIN_NAME";
                    xKeyFields = "PROCESS_ID,LOGIN_NAME";

                    // Messages from both calls accumulate in the same list and reach the baton
                    // together in the finally block.
                    bResourcesContent = oTool.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInputData, xOriginTableName, xPkFields, xKeyFields);

                    if (bMainContent && bResourcesContent)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_NULL_DATA), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                }

            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oMessages = null;
                oDiagnosis = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Decides whether the routing in the first INPUT_MAIN row may be auto-sent. Checks run in
        /// order and the first failure returns Error, usually after adding a message: auto-route
        /// enabled, run stage properties found, approval status rules met for external stages, no
        /// existing stage responses for a document, and, when an order id is known, the routing's
        /// resources belonging to that project. Successfull is set only after all of them.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAutoSend(DataSet oDsInput)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;

            CDBManager oManager = null;
            DataSet loDsExistingData = null;
            DataTable oDtData = null;
            DataSet loDsRoutingInfo = null;

            List<string> loKeyValues = null;
            List<string> loTokenValues = null;

            string lcQuery = string.Empty;
            int lnRunId = 0;
            int lnRoutingId = 0;
            int lnObjectId = 0;
            int lnObjectType = -1;
            int lnWFTeamId = 0;
            // Keeps -1 unless the workflow is a late review; only then is the stage type looked
            // up.
            int lnStageType = -1;
            bool llIsValidating = false;
            int lnStageId = 0;
            // Starts at -1; the project resource check needs a value above 0, so an order id that
            // is never found skips it.
            int lnOrderId= -1;

            DataSet oDsParams = null;


            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null input or a run or routing id that does not parse logs a TS_NULL_DATA
                // message and leaves the method with Error.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_NULL_DATA), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturnCode;
                }
                else if (!(int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out lnRunId) && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out lnRoutingId)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_NULL_DATA), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturnCode;
                }

                ///validate autoroute
                loKeyValues = new List<string>();
                // GetSQL receives the tokens in the order run id, then routing id, for BizLogic
                // template 3; the result is read only for its AUTO_ROUTE column below.
                loKeyValues.Add(lnRunId.ToString());
                loKeyValues.Add(lnRoutingId.ToString());
                lcQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 3, loKeyValues),   "AUTO_ROUTE");
                
                oManager = new CDBManager(ref moBaton);
                loDsExistingData = new DataSet();
                loDsExistingData = oManager.GetData(lcQuery, false);
                //if auto_route is 0(Disabled) we will throw and error. 
                if (loDsExistingData != null && loDsExistingData.Tables.Count > 0 && loDsExistingData.Tables[0].Rows.Count > 0)
                {
                    //Check to see if autoroute is enabled
                    if (loDsExistingData.Tables[0].Rows[0]["AUTO_ROUTE"].ToString().Equals("0"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_AUTO_ROUTING_DISABLED), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                        return oReturnCode;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_COULD_NOT_GET_DATA), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturnCode;
                }

                //Here we will validate if we need to enable the check for the status codes corresponding to the documents
                //This status codes will admit three options only Pass,Fail and Edit
                //The dependent folder status codes wont, but the operation should be the same.

                oDtData = new DataTable();

                // GetRunStageProperties fills oDtData by ref; only its first row is used below,
                // and a non-Successfull result ends the method with a Workflow-module message.
                if (GetRunStageProperties(lnRunId, lnRoutingId, ref oDtData) != CEnumerator.ReturnCode.Successfull)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CWorkflowConstants.TS_WORKFLOW_PROPERTIES_NOT_FOUND), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return CEnumerator.ReturnCode.Error;
                }

                // int.TryParse writes 0 on failure, so a missing or non-numeric team, object, type
                // or stage value becomes 0 rather than an error; this also replaces the -1 that
                // lnObjectType started with.
                int.TryParse(oDtData.Rows[0]["WF_TEAM_ID"].ToString(), out lnWFTeamId);
                int.TryParse(oDtData.Rows[0]["OBJECT_ID"].ToString(), out lnObjectId);
                int.TryParse(oDtData.Rows[0]["OBJECT_TYPE"].ToString(), out lnObjectType);
                int.TryParse(oDtData.Rows[0]["STAGE_ID"].ToString(), out lnStageId);

                // Any integer casts to the enum; only Documents and Orders get the object-specific
                // steps below, and other types go straight to the routing resource check.
                CEnumerator.Objects oObjectType = (CEnumerator.Objects)lnObjectType;

                ///If we have an outgoing there may be a requirement or to check for a specific status code
                ///OR to do a late reviews check for the status code on the document origin.
                ///The late review only can happen if there is a workflow running.
                if (int.Parse(oDtData.Rows[0]["IS_EXTERNAL"].ToString()) == 1)
                {
                    if (GetWorkflowType(lnWFTeamId) == CEnumerator.Workflow.WorkflowType.LateReview)
                    {
                        // Looks up the Type property of the current team stage; for any other
                        // workflow type lnStageType keeps -1 and llIsValidating stays false.
                        lnStageType = GetTeamStageProperty(CEnumerator.Workflow.StageProperty.Type, lnWFTeamId, int.Parse(oDtData.Rows[0]["STAGE_ID"].ToString()));//Retrieves the Stage Type
                    }
                    //This is if we are in a late review workflow and the stage property of the stage is the review stage.
                    if (lnStageType == (int)CEnumerator.Workflow.StageType.Review)
                    {
                        llIsValidating = true;
                    }

                    
                   
                    CDocument oDocument = new CDocument(ref moBaton);

                    if (llIsValidating)
                    {
                        // In the review stage of a late review, the document's own approval rule
                        // is checked first; a required but unavailable status code fails with
                        // TS_APPROVAL_RULE_CHECKING_FAILED.
                        if (oDocument.ApprovalStatusCodeRequired(lnObjectId, oObjectType))
                        {

                            if (!oDocument.ApprovalStatusCodeAvaliable(lnObjectId, oObjectType))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_APPROVAL_RULE_CHECKING_FAILED), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                llIsValidating = false;
                                return oReturnCode;
                            }
                        }
                        else
                        {
                            // When the document has no rule of its own, the team stage rule for
                            // lnStageId decides; && short-circuits, so document availability is
                            // only queried when the stage requires a status code.
                            if (ApprovalStatusCodeRequired(lnWFTeamId, lnStageId) && !oDocument.ApprovalStatusCodeAvaliable(lnObjectId, oObjectType))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_ORIGIN_APPROVAL_RULE_CHECKING_FAILED), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                return oReturnCode;
                            }                           
                        }                     
                    }
                    else
                    {
                        // Outside that review stage the document rule is checked first as well,
                        // with the team stage rule as the fallback and the same two messages.
                        if (oDocument.ApprovalStatusCodeRequired(lnObjectId, oObjectType))
                        {
                            if (!oDocument.ApprovalStatusCodeAvaliable(lnObjectId, oObjectType))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_APPROVAL_RULE_CHECKING_FAILED), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                return oReturnCode;
                            }
                        }
                        else
                        {
                            if (ApprovalStatusCodeRequired(lnWFTeamId, lnStageId) && !oDocument.ApprovalStatusCodeAvaliable(lnObjectId, oObjectType))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_ORIGIN_APPROVAL_RULE_CHECKING_FAILED), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                return oReturnCode;
                            }
                        }
                    }
                }

                ///IF IS A PROJECT WF THE FOLLOWING VALIDATION WILL APPLY
                ///WHEN A PROJECT WF IS SENT FOR THE FIRST TIME WF_TEAM_STAGE_RESPONSE_DET MUST BE CHECKED AGAINST LAST REVIEW REQ. APPOVALS
                ///IF THERE IS ALREADY AT LEAST ONE RECORD FOR THAT WF TEAM WE SHOULD BYPASS THE VALIDATION
                if (oObjectType == CEnumerator.Objects.Documents)
                {
                    // Selects WF_TEAM_STAGE_RESPONSE_DET rows by team and stage, each compared
                    // with Equal; a fresh DataSet is built for the later DOC_INFO lookup so that
                    // only IDOC_ID is passed there.
                    oDsParams = new DataSet();
                    CSQLManager.MakeParm(ref oDsParams, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, lnWFTeamId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, lnStageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // A count above zero means responses already exist for this team stage, and
                    // the method stops with TS_PROVIDED_VALUE_ALREADY_EXISTS; only a stage with no
                    // responses goes on.
                    if (oManager.GetRowCount("WF_TEAM_STAGE_RESPONSE_DET", "RESPONSE_ID", oDsParams) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_PROVIDED_VALUE_ALREADY_EXISTS), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                        return oReturnCode;
                    }

                    oDsParams = new DataSet();
                    CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, lnObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // Reads ORDER_ID from DOC_INFO for this document into lnOrderId by ref. A
                    // failed read adds TS_NULL_DATA but does not return, so the method continues
                    // and can still end Successfull.
                    if (oManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref lnOrderId, oDsParams) != CEnumerator.ReturnCode.Successfull)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_NULL_DATA), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    }                        

                }
                else if (oObjectType == CEnumerator.Objects.Orders)
                {
                    loTokenValues = new List<string>();
                    loTokenValues.Add(lnObjectId.ToString());
                    // For an order, Projects template 4 is filled with the object id and the first
                    // row's ORDER_ID is parsed; no row leaves lnOrderId at -1, and an unparsable
                    // value sets it to 0.
                    lcQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 4, loTokenValues), "ORDER_ID");
                    loDsExistingData = new DataSet();
                    loDsExistingData = oManager.GetData(lcQuery, false);
                    if (loDsExistingData != null && loDsExistingData.Tables.Count > 0 && loDsExistingData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDsExistingData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnOrderId);
                    }
                }

                ///This will only apply to those instances where the routing has a list of BCC's on the task table
                ///TASKS_BCC_LIST
                ///If we are on the second stage we wont lookup any kind of resources because we dont have any
                if (CollectInfoForRouting(lnRoutingId, ref loDsRoutingInfo, 0) == CEnumerator.ReturnCode.Successfull)
                {
                    if (loDsRoutingInfo != null && loDsRoutingInfo.Tables.Count > 2 && loDsRoutingInfo.Tables.Contains("RESOURCE_DETAILS") && loDsRoutingInfo.Tables["RESOURCE_DETAILS"].Rows.Count > 0)
                    {

                        var loResources = new List<string>();//our resources.
                        // Collects every LOGIN_NAME in RESOURCE_DETAILS in row order, duplicates
                        // included.
                        for (int dr = 0; dr < loDsRoutingInfo.Tables["RESOURCE_DETAILS"].Rows.Count; dr++)
                        {
                            loResources.Add(loDsRoutingInfo.Tables["RESOURCE_DETAILS"].Rows[dr]["LOGIN_NAME"].ToString());
                        }

                        if (oObjectType == CEnumerator.Objects.Documents || oObjectType == CEnumerator.Objects.Orders)
                        {
                            // With lnOrderId of 0 or -1 the project membership check is skipped,
                            // for example for an order whose ORDER_ID failed to parse.
                            if ((loResources != null && loResources.Count > 0) && lnOrderId > 0)
                            {
                                var oProject = new CProjects(ref moBaton);
                                if (!oProject.IsProjectResource(loResources, lnOrderId))
                                {
                                    // Returns Error without adding a message of its own.
                                    return oReturnCode;
                                }
                            }
                        }
                    }
                }
                    //Everything went ok
                    oReturnCode = CEnumerator.ReturnCode.Successfull;

            }
            catch (Exception e)
            {
                // Unlike the two input checks, this wraps the exception text as a token in a
                // TS_ERROR message rather than adding it raw.
                var loStrings = new List<string>();
                loStrings.Add(e.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CBizLogicConstants.TS_ERROR, loStrings, (int)CEnumerator.MsgType.DET), "", -1, -1, "", (int)CEnumerator.MsgType.DET, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                // Also runs after each early return inside the try, so End pairs with Start on
                // every path; the return value already chosen is kept.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oManager = null;
                loDsExistingData = null;
                loKeyValues = null;
                loTokenValues = null;
                
                oDsParams = null;
            }

            return oReturnCode;
        }
    }
}
