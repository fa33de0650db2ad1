/*
 * Decides whether a workflow run may send its object from the current stage to one or more next
 * stages, reporting the first rule that fails. The single method reads the run's object and its
 * status. It then checks the current run stage: blocked, already processed, held, parallel sends,
 * mandatory transmittal and response. Next it loops over each requested next stage in
 * INPUT_STAGES, and finally runs whole-send checks on permissions, files, checkouts, checklists,
 * plan dates, BOM revisions, robots and project resources. Each failure usually adds a message to
 * moBaton.Messages and returns Failure at once, and only a path that reaches the end returns
 * Success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using WrenchModule = Wrench_Shared.CEnumerator.Modules;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// To Validate Send operation
        /// </summary>
        /// <param name="oDsInput">Input Dataset</param>
        /// <returns>Return Code</returns>
        public CEnumerator.ReturnCode ValidateSend(DataSet oDsInput)
        {
            // Paired with the API_End call in the finally block, which runs on every early return
            // as well as on the normal exit.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failure, so every path that leaves before the success assignment near the
            // end returns Failure, including the exception path.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDsRunData = null;
            DataSet oDsCommon = null;
            DataSet oDsOrderInfo = null;
            CWorkBreakdownStructure oCWBS = null;
            CDocument oCDocument = null;
            CTools oCTools = new CTools(ref moBaton);
            DataSet oDsStageInfo = null;
            DataSet oDsBomViewLink = null;
            DataSet oDsWFDocHighVersDet = null;
            DataTable dtStageData = null;
            DataTable dtStageResourcesData = null;
            DataTable dtCustomPropertiesData = null;
            DataRow[] drStageResources = null;
            DataRow[] drStageMembers = null;
            DataRow[] drBomData = null;
            // Nullable so the resource plan-date loops can tell "no earlier date seen yet" (null)
            // apart from a real date.
            DateTime? dtActivatedOn;
            // Stays DateTime.MinValue when ACTIVATED_ON cannot be parsed, because
            // DateTime.TryParse writes MinValue on failure.
            DateTime dtActivatedOnValue = DateTime.MinValue;
            List<string> lstMessageDetails = null;
            List<string> lstParams = null;
            List<int> lstRoboId = null;
            List<FilterCriteria> lstFilterFCriteria = null;
            // Overwritten by IsTransmittalAvailableInStage through its ref argument; the initial
            // ActiveUser value matters only if that call leaves it unchanged.
            CEnumerator.Transmittal.ObjectStatus enObjectStatus = CEnumerator.Transmittal.ObjectStatus.ActiveUser;
            string strSql = string.Empty;
            int iRunId = 0;                             // To hold WF RUN Id
            int iLinkId = -1;                           // To hold Stage Link Id
            int iLinkType = 0;                          // To hold Stage Link Type
            int iObjectTypeId = -1;                     // To hold the ObjectTypeId
            int iTeamId = 0;                            // To hold WF Team Id
            int iDocId = 0;                             // To hold Doc Id/Task Id
            int iRoutingId = 0;                         // To hold Routing Id
            int iRoutingSubId = 0;                      // To hold Routing Sub Id
            int iStageId = 0;                           // To hold current Stage Id
            int iNextStageId = 0;                       // To hold next Stage Id
            int iOrderId = -1;                          // To hold Order Id
            int iStageType = -1;                        // To hold Stage Type
            int iApprovalOfStage = -1;                  // To hold Stage Approval Type
            // The same variable is reused: first for the current stage's GENERAL_TRANS_MANDATORY
            // value, then inside the stage loop for each input row's IS_FINAL_TRANSMITTAL value.
            int iFinalTransmittalReqd = -1;             // To hold whether final transmittal is required or not
            string strFileManagerLocked = string.Empty; // To hold Document/Drawing Locked status with user name
            string strHeldBy = string.Empty;            // To hold user name by the object is held
            string strBlockedUser = string.Empty;       // To hold user name if the progress is blocked
            // Stays false unless the object-type switch sets it, so types the switch does not
            // handle are rejected, except Project.
            bool isAllowedToSend = false;
            // Set while checking each next stage but cleared only on one failing path, so a true
            // value from an earlier next stage stays in effect for the later ones in the loop.
            bool isResourcesAvailabilityBypassed = false;
            bool isDocCheckedOut = false;
            // True only for WorkInProgress workflows; it makes stage checks use values supplied in
            // INPUT_STAGES instead of the team's configured links and properties.
            bool isReqMet = false;
            bool isResourcesAvailable = false;
            int iTaskDetRevNo = 0;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API_Start);
                // To Check input dataset is not null
                if (oDsInput == null)
                {
                    // A null input only adds message 2; oRetCode is still Failure and is returned
                    // after the finally block.
                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 2, CEnumerator.MessageType.Information));
                }
                // To Check run id,routing id and routing sub id values in the input 
                else if (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId) || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId) || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId))
                {
                    // Only row 0 of INPUT_MAIN is read. A missing table or an empty row set
                    // throws, which the catch below turns into message 1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 2, CEnumerator.MessageType.Information));
                }
                else if (GetWFRunStatus(iRunId) != CEnumerator.Workflow.Status.Active)//to check whether the workflow is active or not
                {
                    // A run whose status is anything other than Active cannot send at all.
                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 34, CEnumerator.MessageType.Information));
                }
                else
                {
                    // The run id is the only parameter substituted into the GetWFObjectDetails SQL
                    // template.
                    lstMessageDetails = new List<string>();
                    lstMessageDetails.Add(iRunId.ToString());

                    oDBManager = new CDBManager(ref moBaton);
                    // Only OBJECT_ID and OBJECT_TYPE are selected. OBJECT_TYPE is text, which
                    // GetObjectTypeId converts to the numeric id that is cast to
                    // CEnumerator.Objects.
                    oDsRunData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(WrenchModule.Workflow, (int)CEnumerator.Workflow.SQL_Statement.GetWFObjectDetails, lstMessageDetails), "OBJECT_ID,OBJECT_TYPE"));
                    // Both the object id and the type id must parse; a missing row or a failed
                    // parse drops to the else branch with message 3.
                    if (oDsRunData != null && oDsRunData.Tables.Count > 0 && oDsRunData.Tables[0].Rows.Count > 0 && Int32.TryParse(oDsRunData.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iDocId) && Int32.TryParse(CSQLManager.GetObjectTypeId(oDsRunData.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out iObjectTypeId))
                    {
                        // Each case decides isAllowedToSend from the object's own lifecycle
                        // status. Only Document and Task also fetch an order id, which is needed
                        // later for the project-resource check.
                        switch ((CEnumerator.Objects)iObjectTypeId)
                        {
                            case CEnumerator.Objects.Document:
                                oCDocument = new CDocument(ref moBaton);
                                // Documents can be sent only when Confirmed or Obsolete.
                                if (oCDocument.GetStatus(iDocId) == CEnumerator.Document.Status.Confirmed || oCDocument.GetStatus(iDocId) == CEnumerator.Document.Status.Obsolete)
                                    isAllowedToSend = true;
                                else
                                    isAllowedToSend = false;

                                // To Get the ORDER_ID from DOC_INFO table
                                oDsCommon = new DataSet();
                                // The ORDER_ID lookup in DOC_INFO is keyed by IDOC_ID equal to the
                                // document id.
                                CSQLManager.MakeParm(ref oDsCommon, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                // A failed lookup adds message 2 but does not stop validation.
                                // iOrderId then stays -1, which makes the final project-resource
                                // check skip itself because it requires iOrderId > 0.
                                if (oDBManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iOrderId, oDsCommon) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 2, CEnumerator.MessageType.Information));
                                }
                                break;
                            case CEnumerator.Objects.Task:
                                oCWBS = new CWorkBreakdownStructure(ref moBaton);
                                // Tasks can be sent when Open, Closed or ProgressClosed.
                                if (oCWBS.GetStatus_Task(iDocId) == CEnumerator.Task.Status.Open || oCWBS.GetStatus_Task(iDocId) == CEnumerator.Task.Status.Closed || oCWBS.GetStatus_Task(iDocId) == CEnumerator.Task.Status.ProgressClosed)
                                    isAllowedToSend = true;
                                else
                                    isAllowedToSend = false;

                                // To Get the ORDER_ID of the Task
                                lstMessageDetails = new List<string>();
                                lstMessageDetails.Add(iDocId.ToString());
                                // Only ORDER_ID is selected from the WBS GetTaskDetails query for
                                // this task id.
                                strSql = CSQLManager.FilterFields(CSQLManager.GetSQL(WrenchModule.WBS, (int)CEnumerator.WBS.SQL_Statement.GetTaskDetails, lstMessageDetails), "ORDER_ID");
                                oDsOrderInfo = new DataSet();
                                oDsOrderInfo = oDBManager.GetData(strSql);
                                if (oDsOrderInfo != null && oDsOrderInfo.Tables.Count > 0 && oDsOrderInfo.Tables[0].Rows.Count > 0)
                                {
                                    // With no row, iOrderId stays -1; a value that does not parse
                                    // becomes 0. Either way the later project-resource check is
                                    // skipped.
                                    Int32.TryParse(oDsOrderInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                                }
                                break;
                            case CEnumerator.Objects.ChangeProposal:
                                // Change proposals and change notes must be in the ActiveUser
                                // status.
                                isAllowedToSend = (new CChangeManagement(ref moBaton).GetStatus_CR(iDocId) == CEnumerator.ChangeProposal.Status.ActiveUser) ? true : false;
                                break;
                            case CEnumerator.Objects.ChangeNote:
                                isAllowedToSend = (new CChangeManagement(ref moBaton).GetStatus_CN(iDocId) == CEnumerator.ChangeNote.Status.ActiveUser) ? true : false;
                                break;
                            case CEnumerator.Objects.ActionItem:
                                // Action items must be Open, and parts and BOMs must be Active.
                                isAllowedToSend = (new CMinutesOfMeeting(ref moBaton).GetStatus_ActionItem(iDocId) == CEnumerator.ActionItem.Status.Open) ? true : false;
                                break;
                            case CEnumerator.Objects.Part:
                                isAllowedToSend = (new CPart(ref moBaton).GetStatus(iDocId) == CEnumerator.Part.Status.Active) ? true : false;
                                break;
                            case CEnumerator.Objects.BOM:
                                isAllowedToSend = (new CProductStructure(ref moBaton).GetStatus(iDocId) == CEnumerator.ProductStructure.Status.Active) ? true : false;
                                break;
                            case CEnumerator.Objects.ResourceAvailability:
                            // These two object types have no status precondition and can always be
                            // sent.
                            case CEnumerator.Objects.TIMEREQUEST:
                                isAllowedToSend = true;
                                break;
                            // These cases and the default leave isAllowedToSend false, so the
                            // check below rejects them.
                            case CEnumerator.Objects.RALieu:
                                break;
                            case CEnumerator.Objects.RALogSheet:
                                break;
                            case CEnumerator.Objects.RAAttendance:
                                break;
                            default:
                                break;
                        }
                        // Project objects pass even with isAllowedToSend false. Other objects fail
                        // with message 30, whose parameter is the enum name of the object type.
                        if (isAllowedToSend == false && ((CEnumerator.Objects)iObjectTypeId != CEnumerator.Objects.Project))
                        {
                            lstParams = new List<string>();
                            lstParams.Add(Convert.ToString((CEnumerator.Objects)iObjectTypeId));
                            moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 30, lstParams));
                            return oRetCode;
                        }

                        // The run's team id selects the workflow type and the team-level stage
                        // configuration used by every later check.
                        oDsCommon = new DataSet();
                        CSQLManager.MakeParm(ref oDsCommon, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oDBManager.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iTeamId, oDsCommon) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 2, CEnumerator.MessageType.Information));
                        }
                        else
                        {
                            // The workflow type is read once here, but GetWorkflowType is called
                            // again further down for the ChangeManagement checks.
                            isReqMet = (GetWorkflowType(iTeamId) == CEnumerator.Workflow.WorkflowType.WorkInProgress) ? true : false;

                            // A blocked run fails first, with message 167 naming the object type
                            // description and the user who blocked the progress.
                            if (IsProgressBlocked(iRunId, iRoutingId, ref strBlockedUser))
                            {
                                lstParams = new List<string>();
                                lstParams.Add(oCTools.GetObjectDescription((CEnumerator.Objects)iObjectTypeId, false));
                                lstParams.Add(strBlockedUser);
                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 167, lstParams));
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }
                            else if (GetRunStageProperties(iRunId, iRoutingId, ref dtStageData) != CEnumerator.ReturnCode.Success)
                            {
                                // On success, dtStageData holds the current run stage. Only its
                                // row 0 is read afterwards for STAGE_ID, STATUS, IS_HELD,
                                // IS_EXTERNAL, STAGE_TYPE, RECEIPT_STAGE, FILE_UPLOAD_MANDATORY
                                // and the transmittal columns.
                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 136, CEnumerator.MessageType.Information));
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }
                            else if (!Int32.TryParse(dtStageData.Rows[0]["STAGE_ID"].ToString(), out iStageId))
                            {
                                // The current stage id that is parsed here is later passed as the
                                // "from" stage to link, response and approval-code checks.
                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 2, CEnumerator.MessageType.Information));
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }
                            else if (Int32.Parse(dtStageData.Rows[0]["STATUS"].ToString()) != (Int32)CEnumerator.Workflow.RunStageStatus.Active)  //to check whether the stage is already processed or not
                            {
                                // A stage that is no longer Active has already been processed.
                                // Int32.Parse throws on a blank or non-numeric STATUS, and the
                                // catch turns that into message 1.
                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 160, CEnumerator.MessageType.Information));
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }
                            else if (Int32.Parse(dtStageData.Rows[0]["IS_HELD"].ToString()) == 1 && GetStageHeldUser(iRunId, iRoutingId, ref strHeldBy) == CEnumerator.ReturnCode.Success && strHeldBy.Trim().Length > 0)
                            {
                                // A held stage blocks the send only when the holder's name can be
                                // read and is not blank; IS_HELD = 1 with an empty name falls
                                // through to the next check.
                                lstParams = new List<string>();
                                lstParams.Add(strHeldBy.Trim());
                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 169, lstParams));
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }
                            else if (GetWorkflowType(iTeamId) == CEnumerator.Workflow.WorkflowType.ChangeManagement && GetTeamStageProperty(CEnumerator.Workflow.StageProperty.AllowParallelStage, iTeamId, iStageId) != 1 && oDsInput.Tables["INPUT_STAGES"].Rows.Count > 1)
                            {
                                // In ChangeManagement workflows, more than one row in INPUT_STAGES
                                // is allowed only when the current stage has AllowParallelStage
                                // set to 1.
                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 104, CEnumerator.MessageType.Information));
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }
                            else if (dtStageData != null && dtStageData.Rows.Count > 0 && dtStageData.Rows[0]["GENERAL_TRANS_MANDATORY"].ToString().Length > 0)
                            {
                                // This branch runs only when GENERAL_TRANS_MANDATORY is non-empty.
                                // A value that does not parse becomes 0, so the transmittal check
                                // is skipped.
                                Int32.TryParse(dtStageData.Rows[0]["GENERAL_TRANS_MANDATORY"].ToString(), out iFinalTransmittalReqd);
                                if (iFinalTransmittalReqd == 1)
                                {
                                    if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Task || (CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Document)
                                    {
                                        // The activation time is passed to the SQL template as
                                        // text in invariant "yyyy/MM/dd HH:mm:ss" form; an
                                        // unparsable value becomes "0001/01/01 00:00:00".
                                        DateTime.TryParse(dtStageData.Rows[0]["ACTIVATED_ON"].ToString(), out dtActivatedOnValue);
                                        lstParams = new List<string>();
                                        lstParams.Add(iDocId.ToString());
                                        lstParams.Add(dtActivatedOnValue.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                        if (oDBManager == null)
                                            oDBManager = new CDBManager(ref moBaton);
                                        oDsCommon = new DataSet();
                                        if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Document)
                                        {
                                            // Documents and tasks use different count queries,
                                            // both taking the object id and the stage activation
                                            // time.
                                            oDsCommon = oDBManager.GetData(CSQLManager.GetSQL(WrenchModule.Workflow, (int)CEnumerator.Workflow.SQL_Statement.GetDocPHTransmittalViewCount, lstParams));
                                        }
                                        else
                                        {
                                            oDsCommon = oDBManager.GetData(CSQLManager.GetSQL(WrenchModule.Workflow, (int)CEnumerator.Workflow.SQL_Statement.GetTaskPHTransmittalViewCount, lstParams));
                                        }

                                        // Only a returned CNT of exactly "0" fails with message
                                        // 202. An empty result or a missing table lets the send
                                        // continue.
                                        if (oDsCommon != null && oDsCommon.Tables.Count > 0 && oDsCommon.Tables[0].Rows.Count > 0 && oDsCommon.Tables[0].Rows[0]["CNT"].ToString().Equals("0"))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 202, CEnumerator.MessageType.Information));
                                            oRetCode = CEnumerator.ReturnCode.Failure;
                                            return oRetCode;
                                        }
                                    }
                                }
                            }

                            if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Document)
                            {
                                // For documents, a current team stage that has any configured
                                // response rows in WF_TEAM_STAGE_RESPONSE_DET requires a response
                                // to be chosen in the input.
                                oDsCommon = new DataSet();
                                CSQLManager.MakeParm(ref oDsCommon, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDsCommon, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBManager.GetRowCount("WF_TEAM_STAGE_RESPONSE_DET", "RESPONSE_ID", oDsCommon) > 0)
                                {
                                    // RESPONSE_ID must be non-empty and greater than zero. The
                                    // direct (Int32) cast unboxes the cell, so the column must
                                    // hold Int32 values, or the catch reports message 1.
                                    if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"].ToString().Length > 0 && (Int32)oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"] > 0))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 204, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }
                            }

                            // Collects one filter per requested next stage; these filters restrict
                            // the checklist validation after the loop to those stages.
                            lstFilterFCriteria = new List<FilterCriteria>();

                            // Every row of INPUT_STAGES must pass all checks in this loop. After
                            // the loop, iNextStageId holds the last row's stage id, which the
                            // link-type query below uses.
                            for (int iStageIndex = 0; iStageIndex < oDsInput.Tables["INPUT_STAGES"].Rows.Count; iStageIndex++)
                            {
                                if (!Int32.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["STAGE_ID"].ToString(), out iNextStageId))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 2, CEnumerator.MessageType.Information));
                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                    return oRetCode;
                                }

                                // Adding the Stage Id to buffer incase of multiple stages
                                FilterCriteria filterCriteriaStage = new FilterCriteria();
                                // Serial numbers are 1-based, and every filter after the first is
                                // joined with OR. For example, stages 7 and 9 give SL_NO 1
                                // STAGE_ID = 7 and SL_NO 2 OR STAGE_ID = 9.
                                filterCriteriaStage.SL_NO = iStageIndex + 1;
                                filterCriteriaStage.PROPERTY = "WTSDT.STAGE_ID";
                                filterCriteriaStage.PROPERTY_VALUE = iNextStageId.ToString();
                                filterCriteriaStage.OPERATOR = (Int32)CEnumerator.DBManager.DBOperators.EqualTo;
                                filterCriteriaStage.DATA_TYPE = (Int32)CEnumerator.DBManager.DataTypes.Integer;
                                if (iStageIndex > 0)
                                    filterCriteriaStage.CONDITION_START1 = "OR";
                                lstFilterFCriteria.Add(filterCriteriaStage);

                                // In non-work-in-progress workflows, the team's configured link
                                // from the current stage to this next stage must exist.
                                if (isReqMet == false)
                                {
                                    lstParams = new List<string>();
                                    lstParams.Add(iTeamId.ToString());
                                    lstParams.Add(iStageId.ToString());
                                    lstParams.Add(iNextStageId.ToString());

                                    // A new CDBManager is created for each stage; later queries
                                    // after the loop use whichever instance was created last.
                                    oDBManager = new CDBManager(ref moBaton);
                                    oDsStageInfo = oDBManager.GetData(CSQLManager.GetSQL(WrenchModule.Workflow, (Int32)CEnumerator.Workflow.SQL_Statement.IsStageValid, lstParams));

                                    if (oDsStageInfo != null && oDsStageInfo.Tables.Count > 0 && oDsStageInfo.Tables[0].Rows.Count > 0 && Int32.TryParse(oDsStageInfo.Tables[0].Rows[0]["LINK_ID"].ToString(), out iLinkId))
                                    {
                                        // A link id below 1 is treated as no valid link and fails
                                        // with message 57.
                                        if (!(iLinkId >= 1))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 57, CEnumerator.MessageType.Information));
                                            oRetCode = CEnumerator.ReturnCode.Failure;
                                            return oRetCode;
                                        }
                                    }
                                    else
                                    {
                                        // A missing row or an unparsable LINK_ID fails with the
                                        // same message 57.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 57, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }
                                else
                                {
                                    // we should check whether the stage is present in WF_TEAM_STAGE_DET or not
                                    oDsCommon = new DataSet();
                                    // For work-in-progress workflows, the lookup uses team id 1
                                    // rather than iTeamId, so the next stage must be listed under
                                    // team 1 in WF_TEAM_STAGE_DET.
                                    CSQLManager.MakeParm(ref oDsCommon, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                                    CSQLManager.MakeParm(ref oDsCommon, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iNextStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    if (oDBManager.GetRowCount("WF_TEAM_STAGE_DET", "STAGE_ID", oDsCommon) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 135, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }

                                // To check whether the stage is already worked up or not
                                oDsCommon = new DataSet();
                                // A next stage that already has an Active status row for this run
                                // cannot be sent to again (message 185).
                                CSQLManager.MakeParm(ref oDsCommon, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDsCommon, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, iNextStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDsCommon, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToInt32(CEnumerator.Workflow.StageStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBManager.GetRowCount("WF_RUN_STAGE_STATUS", "STAGE_ID", oDsCommon) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 185, CEnumerator.MessageType.Information));
                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                    return oRetCode;
                                }
                                else
                                {
                                    // Only the input resources whose STAGE_ID matches this next
                                    // stage are validated for it.
                                    drStageResources = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + iNextStageId.ToString());
                                    if (isReqMet)
                                    {
                                        // Work-in-progress workflows take the approval type from
                                        // the input row, and Int32.Parse throws if it is blank.
                                        // Other workflows read it from the team stage
                                        // configuration.
                                        iApprovalOfStage = Int32.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["APPROVAL_OF_STAGE"].ToString());
                                    }
                                    else
                                    {
                                        iApprovalOfStage = GetTeamStageProperty(CEnumerator.Workflow.StageProperty.ApprovalOfStage, iTeamId, iNextStageId);
                                    }
                                    // Fails when the stage has no resources, when resource
                                    // validation does not succeed, or when it reports them
                                    // unavailable; no message is added here. The length test runs
                                    // first, so CopyToDataTable, which throws on an empty
                                    // sequence, is never called with zero rows.
                                    if (!(drStageResources.Length != 0 && ValidateNextStageResource(drStageResources.CopyToDataTable(), (CEnumerator.Workflow.StageApprovalType)iApprovalOfStage, ref isResourcesAvailable) == CEnumerator.ReturnCode.Success && isResourcesAvailable))
                                    {
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }

                                    if ((CEnumerator.Objects)iObjectTypeId != CEnumerator.Objects.Task && (CEnumerator.Objects)iObjectTypeId != CEnumerator.Objects.Document)
                                    {
                                        // Objects other than Task and Document cannot be sent to
                                        // an External stage. Non-work-in-progress workflows look
                                        // up the stage type for the run, while work-in-progress
                                        // workflows take it from the input row's STAGE_TYPE.
                                        if (!isReqMet && GetStageType(iRunId, iNextStageId) == CEnumerator.Workflow.StageType.External)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 56, CEnumerator.MessageType.Information));
                                            oRetCode = CEnumerator.ReturnCode.Failure;
                                            return oRetCode;
                                        }
                                        // here Send operation should be failured in case of External Stage 
                                        if (isReqMet && int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["STAGE_TYPE"].ToString()) == (Int32)CEnumerator.Workflow.StageType.External)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 56, CEnumerator.MessageType.Information));
                                            oRetCode = CEnumerator.ReturnCode.Failure;
                                            return oRetCode;
                                        }
                                    }

                                    // Below code is to validate this operation in case of External Agency
                                    if (Int32.Parse(dtStageData.Rows[0]["IS_EXTERNAL"].ToString()) == 1)
                                    {
                                        if (GetWorkflowType(iTeamId) == CEnumerator.Workflow.WorkflowType.ChangeManagement)
                                        {
                                            // ChangeManagement workflows read the next stage's
                                            // type from team configuration. Other workflows read
                                            // it from the input, where a failed parse yields 0.
                                            iStageType = GetTeamStageProperty(CEnumerator.Workflow.StageProperty.StageType, iTeamId, int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["STAGE_ID"].ToString()));
                                        }
                                        else
                                        {
                                            Int32.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["STAGE_TYPE"].ToString(), out iStageType);
                                        }

                                        // Sending to an External stage always sets the bypass
                                        // flag.
                                        if (iStageType == (Int32)CEnumerator.Workflow.StageType.External)
                                        {
                                            isResourcesAvailabilityBypassed = true;
                                        }
                                        else if (iStageType == (Int32)CEnumerator.Workflow.StageType.Transmittal)
                                        {
                                            // For a Transmittal next stage, non-work-in-progress
                                            // workflows always ask whether a final transmittal is
                                            // needed. Work-in-progress workflows ask only when the
                                            // input row's IS_FINAL_TRANSMITTAL is 1.
                                            if (isReqMet == false || (isReqMet && Int32.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["IS_FINAL_TRANSMITTAL"].ToString(), out iFinalTransmittalReqd) && iFinalTransmittalReqd == 1))
                                            {
                                                if (new CTransmittal(ref moBaton).IsFinalTransmittalNeeded(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                                {
                                                    isResourcesAvailabilityBypassed = true;
                                                }
                                            }
                                        }

                                        // Both branches below apply the same two checks: the
                                        // object-level approval status code (message 40),
                                        // otherwise the current stage's requirement (message 124).
                                        // Only the bypassed branch clears the flag before it
                                        // returns.
                                        oCDocument = new CDocument(ref moBaton);
                                        if (isResourcesAvailabilityBypassed == true)
                                        {
                                            if (oCDocument.ApprovalStatusCodeRequired(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                            {
                                                if (!oCDocument.ApprovalStatusCodeAvaliable(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 40, CEnumerator.MessageType.Information));
                                                    isResourcesAvailabilityBypassed = false;
                                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                                    return oRetCode;
                                                }
                                            }
                                            else if (ApprovalStatusCodeRequired(iTeamId, iStageId) && !oCDocument.ApprovalStatusCodeAvaliable(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 124, CEnumerator.MessageType.Information));
                                                oRetCode = CEnumerator.ReturnCode.Failure;
                                                return oRetCode;
                                            }
                                        }
                                        else
                                        {
                                            if (oCDocument.ApprovalStatusCodeRequired(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                            {
                                                if (!oCDocument.ApprovalStatusCodeAvaliable(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 40, CEnumerator.MessageType.Information));
                                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                                    return oRetCode;
                                                }
                                            }
                                            else if (ApprovalStatusCodeRequired(iTeamId, iStageId) && !oCDocument.ApprovalStatusCodeAvaliable(iDocId, (CEnumerator.Objects)iObjectTypeId))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 124, CEnumerator.MessageType.Information));
                                                oRetCode = CEnumerator.ReturnCode.Failure;
                                                return oRetCode;
                                            }
                                        }
                                    }

                                    // To validate the robo availability
                                    if (RobosAvailable(iRunId, iTeamId, iNextStageId, CEnumerator.Workflow.RobosActivateOn.StartStage, ref lstRoboId) && lstRoboId.Count > 0)
                                    {
                                        for (int iRoboIndex = 0; iRoboIndex < lstRoboId.Count; iRoboIndex++)
                                        {
                                            if (!RobosInputAvailable(lstRoboId[iRoboIndex], oDsInput.Tables["INPUT_ROBOS"]))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 32, CEnumerator.MessageType.Information));
                                                oRetCode = CEnumerator.ReturnCode.Failure;
                                                return oRetCode;
                                            }
                                        }
                                    }

                                    // To validate the custom properties
                                    if (ValidateCustomProperties(iRoutingId, ref oDsInput, iNextStageId) != CEnumerator.ReturnCode.Success)
                                    {
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }
                            }   // Stage for loop End
                            // Runs once after all next stages pass; the permission check is made
                            // for the Receive operation on this routing and sub-routing.
                            if (CanUserDoThisOperation(iRunId, iRoutingId, iRoutingSubId, CEnumerator.Workflow.Operations.Receive) != CEnumerator.ReturnCode.Success)
                            {
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }

                            if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Task || (CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Document)
                            {
                                // Task and Document only: when the current stage is External, any
                                // transmittal present in the stage blocks the send unless its
                                // status is AdminUser.
                                if (Int32.Parse(dtStageData.Rows[0]["STAGE_TYPE"].ToString()) == (Int32)CEnumerator.Workflow.StageType.External)
                                {
                                    if (IsTransmittalAvailableInStage(iRunId, iRoutingId, ref enObjectStatus) && enObjectStatus != CEnumerator.Transmittal.ObjectStatus.AdminUser)
                                    {
                                        lstParams = new List<string>();
                                        lstParams.Add(Convert.ToString((CEnumerator.Objects)iObjectTypeId));
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 36, lstParams));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }
                                else if (Int32.Parse(dtStageData.Rows[0]["RECEIPT_STAGE"].ToString()) == 1 && IsExternalAgencyTransmittalAvailable(iDocId, (CEnumerator.Objects)iObjectTypeId) == false)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 67, CEnumerator.MessageType.Information));
                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                    return oRetCode;
                                }

                                // When file upload is mandatory, every document returned as
                                // lacking an uploaded file gets its own message 121 carrying its
                                // id and description; if none are returned, one generic message
                                // 121 is added.
                                if (Int32.Parse(dtStageData.Rows[0]["FILE_UPLOAD_MANDATORY"].ToString()) == 1)
                                {
                                    if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Document || (CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Task)
                                    {
                                        if (!IsWFDocumentFileUploaded(iDocId, (CEnumerator.Objects)iObjectTypeId, ref oDsWFDocHighVersDet))
                                        {
                                            if (oDsWFDocHighVersDet != null && oDsWFDocHighVersDet.Tables.Count > 0 && oDsWFDocHighVersDet.Tables[0].Rows.Count > 0)
                                            {
                                                for (int iIndex = 0; iIndex < oDsWFDocHighVersDet.Tables[0].Rows.Count; iIndex++)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 121), "", 0, Convert.ToInt32(oDsWFDocHighVersDet.Tables[0].Rows[iIndex]["IDOC_ID"].ToString()), oDsWFDocHighVersDet.Tables[0].Rows[iIndex]["DOC_DESCRIPTION"].ToString(), 1, null, CEnumerator.MessageType.Information);
                                                }
                                            }
                                            else
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 121, CEnumerator.MessageType.Information));
                                            }
                                            oRetCode = CEnumerator.ReturnCode.Failure;
                                            return oRetCode;
                                        }
                                    }
                                }

                                if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Task)
                                {
                                    oDsCommon = new DataSet();
                                    // The task's revision number comes from WBS_DETAILS; the
                                    // return code is ignored, so a failed read leaves
                                    // iTaskDetRevNo at 0.
                                    CSQLManager.MakeParm(ref oDsCommon, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oDBManager = new CDBManager(ref moBaton);
                                    oDBManager.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref iTaskDetRevNo, oDsCommon);
                                    oCWBS = new CWorkBreakdownStructure(ref moBaton);
                                    // The WBS rules must allow progress closure on Send for this
                                    // task revision, or message 181 is added.
                                    if (!oCWBS.IsTaskProgressClosureAllowed(iDocId, iTaskDetRevNo, CEnumerator.Task.ProgressClosure.Send))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 181, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                    // To check whether the document/drawing is locked or not
                                    isDocCheckedOut = oCWBS.IsTaskDocsCheckedOut(iDocId, "");
                                }
                                else
                                {
                                    oCDocument = new CDocument(ref moBaton);
                                    isDocCheckedOut = oCDocument.IsDocCheckedOut(iDocId, ref strFileManagerLocked);
                                }
                                if (isDocCheckedOut)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 31, CEnumerator.MessageType.Information));
                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                    return oRetCode;
                                }
                            }

                            // To Validate Mandatory Stage Details
                            if (!isReqMet && ValidateMandatoryStageDetails(iRunId, iRoutingId) == CEnumerator.ReturnCode.Failure)
                            {
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }

                            lstParams = null;
                            // The link-type query uses the current stage and iNextStageId; after a
                            // multi-stage loop, that is only the last stage from INPUT_STAGES.
                            lstParams = new List<string>();
                            lstParams.Add(iTeamId.ToString());
                            lstParams.Add(iStageId.ToString());
                            lstParams.Add(iNextStageId.ToString());

                            oDsStageInfo = null;
                            oDsStageInfo = new DataSet();
                            oDsStageInfo = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(WrenchModule.Workflow, (Int32)CEnumerator.Workflow.SQL_Statement.GetStageLinkDetails, lstParams), "LINK_TYPE"));

                            if (oDsStageInfo != null && oDsStageInfo.Tables.Count > 0 && oDsStageInfo.Tables[0].Rows.Count > 0)
                            {
                                // iLinkType stays 0 when no link row is returned or LINK_TYPE does
                                // not parse.
                                Int32.TryParse(oDsStageInfo.Tables[0].Rows[0]["LINK_TYPE"].ToString(), out iLinkType);
                            }

                            // The auto-close argument is 1 only when INPUT_MAIN has an
                            // AUTO_CLOSE_CHECKLIST column whose row 0 value is "1", otherwise 0.
                            // The OR-joined stage filters limit the checklist to the requested
                            // next stages.
                            CChecklist oCChecklist = new CChecklist(ref moBaton);
                            // If false is returned from Checklist validations
                            if (oCChecklist.ValidateCheckList(iRoutingId, (int)CEnumerator.Objects.Workflow_Send, moBaton.iUserId, (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"].ToString().Equals("1")) ? 1 : 0, lstFilterFCriteria) == CEnumerator.ReturnCode.Failure)
                            {
                                if (oCTools == null)
                                    oCTools = new CTools(ref moBaton);
                                if (dtCustomPropertiesData == null)
                                {
                                    // The failure is recorded as a process-detail row keyed by
                                    // ROUTING_SUB_ID; its text is taken from the last message that
                                    // the checklist validation left in moBaton.Messages.
                                    dtCustomPropertiesData = oCTools.CreateTableProcessDetails();
                                }
                                // Calling Util to fill the Exception
                                oCTools.FillProcessDetails(dtCustomPropertiesData, int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString()), "Failed to send", (CEnumerator.Objects)iObjectTypeId, iDocId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Information);
                                oRetCode = CEnumerator.ReturnCode.Failure;
                                return oRetCode;
                            }

                            // To Access the Resources data table
                            drStageMembers = oDsInput.Tables["INPUT_RESOURCES"].Select("SEQUENCE IS NOT NULL");
                            if (drStageMembers != null && drStageMembers.Length > 0)
                            {
                                dtStageResourcesData = new DataTable();
                                dtStageResourcesData = drStageMembers.CopyToDataTable();
                                // Sorting by SEQUENCE then LOGIN_NAME, and then materialising the
                                // view with ToTable, gives the order in which plan dates must not
                                // go backwards.
                                dtStageResourcesData.DefaultView.Sort = "SEQUENCE,LOGIN_NAME";
                                dtStageResourcesData.AcceptChanges();
                                dtStageResourcesData = dtStageResourcesData.DefaultView.ToTable();
                                // Example: sequence 1 planned for the 10th, sequence 2 with no
                                // date and sequence 3 for the 8th fails with message 81, because a
                                // null date does not reset the last date seen.
                                dtActivatedOn = null;
                                for (int iCnt = 0; iCnt < dtStageResourcesData.Rows.Count; iCnt++)
                                {
                                    DateTime? dtCurrPlanDate = null;
                                    if (dtStageResourcesData.Rows[iCnt]["PLAN_DATE"] != DBNull.Value)
                                    {
                                        dtCurrPlanDate = Convert.ToDateTime(dtStageResourcesData.Rows[iCnt]["PLAN_DATE"].ToString());
                                    }
                                    if (dtStageResourcesData.Rows[iCnt]["SEQUENCE"] != DBNull.Value && dtActivatedOn != null && dtCurrPlanDate != null && dtCurrPlanDate < dtActivatedOn)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 81, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                    if (dtCurrPlanDate != null)
                                        dtActivatedOn = dtCurrPlanDate;
                                }
                            }

                            oCTools = new CTools(ref moBaton);
                            lstMessageDetails = new List<string>();
                            // Every input resource's login name is collected for the
                            // project-resource check, and any plan date earlier than today at day
                            // accuracy fails with message 114.
                            for (int iCount = 0; iCount < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; iCount++)
                            {
                                // Here dtActivatedOn only holds the current row's plan date; it no
                                // longer carries the previous sequence's date.
                                dtActivatedOn = null;
                                lstMessageDetails.Add(oDsInput.Tables["INPUT_RESOURCES"].Rows[iCount]["LOGIN_NAME"].ToString());
                                if (oDsInput.Tables["INPUT_RESOURCES"].Rows[iCount]["PLAN_DATE"] != DBNull.Value)
                                {
                                    dtActivatedOn = Convert.ToDateTime(oDsInput.Tables["INPUT_RESOURCES"].Rows[iCount]["PLAN_DATE"].ToString());
                                    if (dtActivatedOn < Convert.ToDateTime(oCTools.GetDate(CEnumerator.TimeAccuracy.Day, false)))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 114, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }
                            }

                            //Instance Started to check the highest version of the BOM task
                            lstParams = new List<string>();
                            lstParams.Add(iRunId.ToString());
                            oDsBomViewLink = new DataSet();
                            // The BOM query is keyed by the run id; only its rows flagged
                            // BLOCK_PROGRESS_IF_REF_DOC_REVISED = 1 are examined.
                            oDsBomViewLink = oDBManager.GetData(CSQLManager.GetSQL(WrenchModule.Workflow, (int)CEnumerator.Workflow.SQL_Statement.ValidateBOMTaskHighVersion, lstParams));
                            if (oDsBomViewLink != null && oDsBomViewLink.Tables.Count > 0 && oDsBomViewLink.Tables[0].Rows.Count > 0)
                            {
                                drBomData = oDsBomViewLink.Tables[0].Select("BLOCK_PROGRESS_IF_REF_DOC_REVISED = 1");
                                if (drBomData != null && drBomData.Length > 0)
                                {
                                    for (int iIndex = 0; iIndex < drBomData.Length; iIndex++)
                                    {
                                        // Rows with no referenced document are skipped. Otherwise
                                        // the referenced and current revision values are compared
                                        // as trimmed strings, so "A" and "A " match but "A" and
                                        // "a" do not.
                                        if (!string.IsNullOrEmpty(drBomData[iIndex]["REF_IDOC_ID"].ToString()))
                                        {
                                            String strUserRefRevNo = drBomData[iIndex]["REF_USER_REV_NO_VALUE"].ToString().Trim();
                                            String strUserRevNo = drBomData[iIndex]["USER_REV_NO_VALUE"].ToString().Trim();
                                            if (strUserRefRevNo != strUserRevNo)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 120, CEnumerator.MessageType.Information));
                                                oRetCode = CEnumerator.ReturnCode.Failure;
                                                return oRetCode;
                                            }
                                        }
                                    }
                                }
                            }
                            //Instance Finished to check the highest version of the BOM task

                            if (RobosAvailable(iRunId, iTeamId, iStageId, CEnumerator.Workflow.RobosActivateOn.CompleteStage, ref lstRoboId) && lstRoboId.Count > 0)
                            {
                                for (int iRoboIndex = 0; iRoboIndex < lstRoboId.Count; iRoboIndex++)
                                {
                                    if (!RobosInputAvailable(lstRoboId[iRoboIndex], oDsInput.Tables["INPUT_ROBOS"]))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 32, CEnumerator.MessageType.Information));
                                        oRetCode = CEnumerator.ReturnCode.Failure;
                                        return oRetCode;
                                    }
                                }
                            }

                            // Resources availability validation
                            if ((CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Task || (CEnumerator.Objects)iObjectTypeId == CEnumerator.Objects.Document)
                            {
                                // Every collected login must belong to the object's project order.
                                // The check is skipped when no resources were given or iOrderId is
                                // not positive, and a failure adds no message here.
                                if (lstMessageDetails != null && lstMessageDetails.Count > 0 && iOrderId > 0 && !new CProjects(ref moBaton).IsProjectResource(lstMessageDetails, iOrderId))
                                {
                                    oRetCode = CEnumerator.ReturnCode.Failure;
                                    return oRetCode;
                                }
                            }

                            // Reached only after every check has passed; this is the only place
                            // that sets Success.
                            oRetCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                    else
                    {
                        // Message 3 is added when the run's object could not be read or its id or
                        // type did not parse.
                        moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 3, CEnumerator.MessageType.Information));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including Parse failures, missing tables or casts, becomes
                // message 1 with the exception text, and the method still returns Failure.
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(WrenchModule.Workflow, 1, lstParams));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API_End);
                //**Done Area..
                dtStageData = null;
                drStageResources = null;
                oDsRunData = null;
                oDsCommon = null;
                lstMessageDetails = null;
                oDBManager = null;
                oCDiagnostics = null;
                oCDocument = null;
                oCWBS = null;
                lstParams = null;
                oDsStageInfo = null;
                dtStageResourcesData = null;
                oCTools = null;
                dtCustomPropertiesData = null;
            }
            return oRetCode;
        }

    }
}
