/*
 * Validates a request to redirect an active ReviewCheck workflow run from its current stage to
 * another stage, and returns a ReturnCode. The checks run in a fixed order: input parsing, then
 * the run's team, type and status, then the run's active object, its status and its security, then
 * the from-stage and to-stage state. After that come next-stage resources, transmittal and
 * status-code rules, check-out state, plan dates, project membership and robo inputs. Most failed
 * checks add a message to moBaton.Messages and end the flow, either by falling out of the if/else
 * chain or by an early return. ReturnCode.Success is assigned only in the final robo step. Any
 * exception becomes a REDIRECT_EXCEPTION message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Microsoft.Exchange.WebServices.Data;
using System.DirectoryServices;
using Wrench_DataContract;

using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Security.Cryptography;
using System.Xml.Serialization;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Business Logic Component
    /// </summary>
    /// <remarks>
    ///     Location    : Business Logic Layer : WorkFlow Module
    ///     Purpose     : This Class Implements the Business Logic Functions for Workflow Module
    /// </remarks>
    public partial class CWorkflow
    {
        #region IN PROGRESS METHODS
        /// <skip />
        ///  <summary>
        /// Validates request call to perform Redirect operation for given user
        /// </summary>
        /// <param name="oDsInput">
        /// 'INPUT_MAIN'
        /// RUN_ID
        /// ROUTING_ID
        /// ROUTING_SUB_ID
        /// ROBOS_ID(Optional)
        /// FROM_STAGE_STATE
        /// 'INPUT_STAGES'
        /// STAGE_ID
        /// 'INPUT_RESOURCES'
        /// LOGIN_NAME
        /// PLAN_DATE
        /// HOURS
        /// CAPACITY(Optional)
        /// 'INPUT_ROBOS
        /// NAME
        /// DATA_TYPE
        /// DATA_TABLE
        /// PRIMARY_KEY
        /// COLUMN_TO_STORE
        /// COLUMN_TO_SORT
        /// ORDER_BY
        /// WHERE_CLAUSE(Optional)
        /// BASE_SET
        /// GROUP_BY
        /// RESULT_SET_KEY
        /// </param>
        /// <returns>(integer)
        /// (-1) when method fail to perform Redirect operation
        /// (1) when method successfully completes Redirect operation
        /// </returns>
        private ReturnCode ValidateReDirect(DataSet oDsInput)
        {
            // The PerfStart call at the top of the try is paired with PerfEnd in the finally
            // block. Because finally runs on every early return, the diagnosis is always closed.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CDocument oDocument;
            CSecurity oSecurity;
            CTools oTools = null;

            Objects oWFObject;

            // Starts as GeneralFault and is set to Success only in the robo step at the end. Every
            // return nRetVal before that step, and every fall-through out of the if/else chain,
            // therefore reports failure.
            ReturnCode nRetVal = ReturnCode.GeneralFault;
            Transmittal.ObjectStatus transmittalStatus = Transmittal.ObjectStatus.NotSent;
            // Stays Deny unless a case in the object-type switch sets it. The default case leaves
            // it at Deny, but that path already fails on isObjAccessible.
            SecurityAccess iSecurityAccess = SecurityAccess.Deny;

            DataSet oObjDs = null;
            DataSet oObjInputDs = null;
            DataTable oStageTable = null;
            DataTable oDtExternalUser = null;
            DataRow[] resRows = null;

            List<string> oAuthorinedUsers = null;
            List<string> oMessageArgs = null;
            List<int> nRobosIdList = null;

            int nRunId = 0;
            // Holds -1 until OBJECT_ID is parsed from the run's active-object row.
            int nObjectId = -1;
            int nWFObject = 0;
            int nTeamId = 0;
            int nFromStageId = 0;
            int nToStageId = 0;

            // Both start at -1. nDocSubType stays -1 unless the workflow is ReviewCheck, and it is
            // still cast to StageApprovalType for ValidateNextStageResource.
            int nApprovalType = -1;
            int nDocSubType = -1;

            // isDocAccessible is set to true only in the external-stage branch, for approval type
            // 2, or for approval type 4 when a final transmittal is needed.
            bool isDocAccessible = false;
            bool isResourceValid = false;
            bool isDocCheckedOut = false;
            bool isObjAccessible = false;

            string sCheckedOutUser = string.Empty;
            string sFromUser = string.Empty;

            DateTime? dtNextDate;
            DateTime? dtCurrentDate;

            // Set for an Archived document or a Completed task. It lets a stage with approval type
            // 3 proceed instead of ending with REDIRECT_CANCELLED_DOC_REVIEW_CHECK.
            bool isDocArchived = false;

            Wrench_Shared.CEnumerator.Document.Status docStatus;
            CEnumerator.Task.Status objTaskStatus;

            // Stays -1 unless an ORDER_ID is read for a Task or Document. The project-resource
            // check later runs only when orderId is above 0, so a missing order skips it.
            int orderId = -1;
            List<string> argSet = null;
            string sql = string.Empty;
            // All work sits inside the try. If INPUT_MAIN or INPUT_STAGES is missing from the data
            // set, or has no rows, indexing Rows[0] throws, and the catch block reports
            // REDIRECT_EXCEPTION.
            try
            {
                // Diagnosis Start Point                
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfStart);

                // With no input data set, only REDIRECT_PARMS_NOT_SEEN is added and nRetVal stays
                // GeneralFault.
                if (oDsInput == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                    CEnumerator.Modules.WORKFLOW,
                                                    (long)ReasonCodes.REDIRECT_PARMS_NOT_SEEN,
                                                    null,
                                                    CEnumerator.MessageDispOptions.PopupMessage));
                }
                else if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunId) ||
                     !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nFromStageId) ||
                     !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nToStageId) || nRunId < 1)
                {
                    // Reached when RUN_ID, ROUTING_ID or ROUTING_SUB_ID does not parse as an int,
                    // or when RUN_ID is below 1. For example, RUN_ID "0" parses but fails the
                    // nRunId < 1 test. ROUTING_ID becomes nFromStageId. nToStageId is replaced
                    // later by the STAGE_ID of INPUT_STAGES.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                     CEnumerator.Modules.WORKFLOW,
                                                      (long)ReasonCodes.REDIRECT_INVALID_PARMS,
                                                     null,
                                                     CEnumerator.MessageDispOptions.PopupMessage));
                }
                else
                {
                    oObjDs = new DataSet();
                    // MakeParm adds an Equal filter on RUN_ID to oObjDs. That filter set is handed
                    // to GetFieldValue to read WF_TEAM_ID from WF_RUN into nTeamId.
                    CSQLManager.MakeParm(ref oObjDs, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, nRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    oDBManager = new CDBManager(ref moBaton);
                    if (oDBManager.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref nTeamId, oObjDs) != ReturnCode.Success)
                    {
                        // Any non-Success result from the team lookup is reported as the run id
                        // not being available.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                       CEnumerator.Modules.WORKFLOW,
                                                       (long)ReasonCodes.REDIRECT_RUN_ID_NOT_AVAILABLE,
                                                       null,
                                                       CEnumerator.MessageDispOptions.PopupMessage));
                    }
                    else if (this.GetWorkflowType(nTeamId) != CEnumerator.Workflow.WorkflowType.ReviewCheck)
                    {
                        // The team id read from the run decides the workflow type. Only
                        // ReviewCheck workflows pass this point.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                       CEnumerator.Modules.WORKFLOW,
                                                       (long)ReasonCodes.REDIRECT_NOT_RC_WORKFLOW_TYPE,
                                                       null,
                                                       CEnumerator.MessageDispOptions.PopupMessage));
                    }
                    else if (this.GetWFRunStatus(nRunId) != CEnumerator.Workflow.Status.Active)
                    {
                        // The run itself must be Active. Any other status ends the validation
                        // here.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                      CEnumerator.Modules.WORKFLOW,
                                                      (long)ReasonCodes.REDIRECT_WFRUN_INVALID_STATUS,
                                                      null,
                                                      CEnumerator.MessageDispOptions.PopupMessage));
                    }
                    else
                    {
                        oAuthorinedUsers = new List<string>();
                        // At this point oAuthorinedUsers carries only the run id, as the argument
                        // list for the GetActiveWFObject SQL. The same variable is reassigned
                        // later to hold login names.
                        oAuthorinedUsers.Add(nRunId.ToString());

                        oDBManager = new CDBManager(ref moBaton);
                        // FilterFields narrows the query to OBJECT_ID and OBJECT_TYPE. Only the
                        // first returned row is used below.
                        oObjInputDs = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (long)CEnumerator.WorkflowSQLs.GetActiveWFObject, oAuthorinedUsers), "OBJECT_ID,OBJECT_TYPE"));

                        if (oObjInputDs == null || oObjInputDs.Tables.Count <= 0 || oObjInputDs.Tables[0].Rows.Count <= 0 || !int.TryParse(oObjInputDs.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjectId) || !int.TryParse(CSQLManager.GetObjectTypeId(oObjInputDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out nWFObject))
                        {
                            // Reached when there is no data set, table or row, or when OBJECT_ID
                            // or the converted object type does not parse as an int. The type id
                            // from GetObjectTypeId is turned into a string and parsed back into
                            // nWFObject.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                       CEnumerator.Modules.WORKFLOW,
                                                       (long)ReasonCodes.REDIRECT_INV_OBJECT_DETAILS,
                                                       null,
                                                       CEnumerator.MessageDispOptions.PopupMessage));
                        }
                        else
                        {
                            // The type id is cast to the Objects enum. The switch below sets two
                            // things for each object type: isObjAccessible, from the object's
                            // status, and iSecurityAccess, from a security check.
                            oWFObject = (CEnumerator.Objects)nWFObject;
                            oSecurity = new CSecurity(ref moBaton);

                            //Check accessibility and obtain managed access for the 
                            //Document/Part/CN-CR/Task with which we are proceeding.
                            switch (oWFObject)
                            {
                                case CEnumerator.Objects.Document:
                                    {
                                        oDocument = new CDocument(ref moBaton);
                                        // For a document, the external-user accessibility check
                                        // comes first. On failure the method returns at once with
                                        // a DOCUMENT-module message whose argument is "redirect",
                                        // before status or security are looked at.
                                        if (!oDocument.IsDocumentAccessibleToExternalUsers(nObjectId, this.moBaton.msLoginName))
                                        {
                                            oMessageArgs = new List<string>();
                                            oMessageArgs.Add("redirect");
                                            this.moBaton.Messages.Add(
                                                CMsgManager.GetMessage(
                                                    CEnumerator.Modules.DOCUMENT,
                                                    (long)CDocument.ReasonCodes.OP_OBJ_DO_NOT_HAVE_ACCESS,
                                                    oMessageArgs,
                                                    CEnumerator.MessageDispOptions.PopupMessage));
                                            return nRetVal;
                                        }

                                        // A document counts as accessible only when WIP or
                                        // Archived, and Archived also sets isDocArchived. Any
                                        // other status leaves it inaccessible.
                                        docStatus = oDocument.GetStatus(nObjectId);
                                        if (docStatus == CEnumerator.Document.Status.WIP || docStatus == CEnumerator.Document.Status.Archived)
                                        {
                                            isObjAccessible = true;
                                            if (docStatus == CEnumerator.Document.Status.Archived)
                                            {
                                                isDocArchived = true;
                                            }
                                        }
                                        else
                                        {
                                            isObjAccessible = false;
                                        }

                                        // Documents are checked against the AutoAccess permission.
                                        // The Task, ChangeProposal, ChangeNote, Part and
                                        // ProductStructure cases check their Redirect permission
                                        // instead.
                                        iSecurityAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, nObjectId, CEnumerator.Document.Security.AutoAccess, this.moBaton.msLoginName);
                                        break;
                                    }

                                case CEnumerator.Objects.Task:
                                    {
                                        // InProgress, OnHold and Completed tasks are accessible,
                                        // and Completed also sets isDocArchived. Any other task
                                        // status falls to the default case and fails.
                                        objTaskStatus = new CWorkBreakdownStructure(ref moBaton).GetStatus_Task(nObjectId);
                                        switch (objTaskStatus)
                                        {
                                            case CEnumerator.Task.Status.InProgress:
                                            case CEnumerator.Task.Status.OnHold:
                                            case CEnumerator.Task.Status.Completed:
                                                isObjAccessible = true;
                                                if (objTaskStatus == CEnumerator.Task.Status.Completed)
                                                {
                                                    isDocArchived = true;
                                                }

                                                break;

                                            default:
                                                isObjAccessible = false;
                                                break;
                                        }

                                        iSecurityAccess = oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, nObjectId, CEnumerator.Task.Security.Redirect, this.moBaton.msLoginName);
                                        break;
                                    }

                                case CEnumerator.Objects.ChangeProposal:
                                    {
                                        // A change proposal is accessible only when its CR status
                                        // is InProgress.
                                        isObjAccessible = (new CChangeManagement(ref moBaton).GetStatus_CR(nObjectId) == CEnumerator.ChangeProposal.Status.InProgress) ? true : false;

                                        iSecurityAccess = oSecurity.CheckSecurity<CEnumerator.ChangeProposal.Security>(CEnumerator.Objects.ChangeProposal, nObjectId, CEnumerator.ChangeProposal.Security.Redirect, this.moBaton.msLoginName);
                                        break;
                                    }

                                case CEnumerator.Objects.ChangeNote:
                                    {
                                        // A change note is accessible only when its CN status is
                                        // InProgress.
                                        isObjAccessible = (new CChangeManagement(ref moBaton).GetStatus_CN(nObjectId) == CEnumerator.ChangeNote.Status.InProgress) ? true : false;

                                        iSecurityAccess = oSecurity.CheckSecurity<CEnumerator.ChangeNote.Security>(CEnumerator.Objects.ChangeNote, nObjectId, CEnumerator.ChangeNote.Security.Redirect, this.moBaton.msLoginName);
                                        break;
                                    }

                                case CEnumerator.Objects.ActionItem:
                                    {
                                        // An action item must be Active. No security check is run
                                        // for it, and access is set straight to Allow.
                                        isObjAccessible = (new CMinutesOfMeeting(ref moBaton).GetStatus_ActionItem(nObjectId) == CEnumerator.ActionItem.Status.Active) ? true : false;

                                        iSecurityAccess = SecurityAccess.Allow;
                                        break;
                                    }

                                case CEnumerator.Objects.Part:
                                    {
                                        // A part must be in WorkInProcess status to be redirected.
                                        isObjAccessible = (new CPart(ref moBaton).GetStatus(nObjectId) == CEnumerator.Part.Status.WorkInProcess) ? true : false;

                                        iSecurityAccess = oSecurity.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.Part, nObjectId, CEnumerator.Part.Security.Redirect, this.moBaton.msLoginName);
                                        break;
                                    }

                                case CEnumerator.Objects.ProductStructure:
                                    {
                                        // A product structure must also be in WorkInProcess
                                        // status.
                                        isObjAccessible = (new CProductStructure(ref moBaton).GetStatus(nObjectId) == CEnumerator.ProductStructure.Status.WorkInProcess) ? true : false;

                                        iSecurityAccess = oSecurity.CheckSecurity<CEnumerator.ProductStructure.Security>(CEnumerator.Objects.ProductStructure, nObjectId, CEnumerator.ProductStructure.Security.Redirect, this.moBaton.msLoginName);
                                        break;
                                    }

                                // Object types without a case keep isObjAccessible false, so they
                                // end with the REDIRECT_INACTIVE_OBJECT message.
                                default:
                                    break;
                            }

                            if (!isObjAccessible)
                            {
                                oMessageArgs = new List<string>();
                                // The message argument is the enum name of the object type,
                                // obtained through Convert.ToString.
                                oMessageArgs.Add(Convert.ToString(oWFObject));
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                            CEnumerator.Modules.WORKFLOW,
                                                            (long)ReasonCodes.REDIRECT_INACTIVE_OBJECT,
                                                            oMessageArgs,
                                                            CEnumerator.MessageDispOptions.PopupMessage));
                            }
                            else
                            {
                                if (this.GetWorkflowType(nTeamId) == CEnumerator.Workflow.WorkflowType.ReviewCheck)
                                {
                                    // Reads the approval type of the target stage, taken from the
                                    // first INPUT_STAGES row. With type 3, only an archived
                                    // document or a completed task goes on. For example, an
                                    // InProgress task at a type-3 stage returns here with the
                                    // cancelled-review message.
                                    nApprovalType = this.GetTeamStageProperty(CEnumerator.Workflow.StageProperty.ApprovalType, nTeamId, int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString()));
                                    if (nApprovalType == 3 && !isDocArchived)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.WORKFLOW,
                                                                    (long)ReasonCodes.REDIRECT_CANCELLED_DOC_REVIEW_CHECK,
                                                                    null,
                                                                    CEnumerator.MessageDispOptions.PopupMessage));

                                        return nRetVal;
                                    }
                                }

                                // This runs after the approval-type test, so the type-3 message
                                // can appear even when access is denied. A denied check returns
                                // GeneralFault without adding a message here.
                                if (iSecurityAccess != SecurityAccess.Allow)
                                {
                                    return nRetVal;
                                }

                                //Validatation whether the From stage is in processing status.
                                if (this.GetRunStageProperties(nRunId, nFromStageId, ref oStageTable) != ReturnCode.Success)
                                {
                                    // GetRunStageProperties fills oStageTable with the from-stage
                                    // row. Its IS_HELD, STATUS and IS_EXTERNAL columns drive the
                                    // next checks. Any non-Success result ends the validation.
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.WORKFLOW,
                                                                (long)ReasonCodes.REDIRECT_UPDATE_STAGE_STATUS_FAILED,
                                                                null,
                                                                CEnumerator.MessageDispOptions.PopupMessage));

                                    return nRetVal;
                                }

                                //To Check that the Stage is not Held By the User.
                                //Here validating the stage is hold or not so mention which user it is hold
                                if (int.Parse(oStageTable.Rows[0]["IS_HELD"].ToString()) == (int)CEnumerator.Workflow.HoldState.Hold)
                                {
                                    //Validates the Stage is Held by User
                                    if (GetStageHeldUser(nRunId, nFromStageId, ref sFromUser) == ReturnCode.Success && sFromUser.Trim().Length > 0)
                                    {
                                        // Blocks only when the stage is held and a non-blank
                                        // holder name is found. The message names that user and is
                                        // added without the PopupMessage option. If the holder
                                        // lookup fails or is blank, the flow continues to the
                                        // status check.
                                        oMessageArgs = new List<string>();
                                        oMessageArgs.Add(sFromUser.Trim());
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                    CEnumerator.Modules.WORKFLOW,
                                                    (long)ReasonCodes.CMP_CURR_STG_HELD_BY_USER,
                                                    oMessageArgs));

                                        return nRetVal;
                                    }
                                }

                                // The from stage must be in Processing status. Any other status
                                // returns GeneralFault right away.
                                if (int.Parse(oStageTable.Rows[0]["STATUS"].ToString()) != (int)CEnumerator.Workflow.StageStatus.Processing)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.WORKFLOW,
                                                                (long)ReasonCodes.REDIRECT_MOVING_WFSTG_DISALLOWED,
                                                                null,
                                                                CEnumerator.MessageDispOptions.PopupMessage));

                                    return CEnumerator.ReturnCode.GeneralFault;
                                }

                                // nToStageId is reset from the INPUT_STAGES STAGE_ID, replacing
                                // the ROUTING_SUB_ID value parsed earlier. On a failed parse,
                                // TryParse sets it to 0.
                                if (!int.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString(), out nToStageId))
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                               CEnumerator.Modules.WORKFLOW,
                                                               (long)ReasonCodes.REDIRECT_INVALID_PARMS,
                                                               null,
                                                               CEnumerator.MessageDispOptions.PopupMessage));
                                }

                                // A fresh data set is built because MakeParm adds to the set it is
                                // given. It carries three Equal filters: RUN_ID, the target
                                // STAGE_ID, and STATUS set to Futuristic. The count reuses the
                                // CDBManager created for the active-object query.
                                oObjDs = new DataSet();
                                CSQLManager.MakeParm(ref oObjDs, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, nRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oObjDs, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, nToStageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oObjDs, "STATUS", CEnumerator.DBManager.DataTypes.Integer, Convert.ToInt32(CEnumerator.Workflow.StageStatus.Futuristic).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                // Checks whether the to stage has been redirected already
                                if (oDBManager.GetRowCount("WF_RUN_STAGE_STATUS", "STAGE_ID", oObjDs) > 0)
                                {
                                    //TO STAGE HAS BEEN FORWARDED OR REDIRECTED ALREADY, HENCE RETURNING FALSE
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.WORKFLOW,
                                                                    (long)ReasonCodes.REDIRECT_ALREADY_PERFORMED,
                                                                    null,
                                                                    CEnumerator.MessageDispOptions.PopupMessage));

                                    return CEnumerator.ReturnCode.GeneralFault;
                                }

                                if (this.GetWorkflowType(nTeamId) == CEnumerator.Workflow.WorkflowType.ReviewCheck)
                                {
                                    // For ReviewCheck workflows the target stage's DocumentSubType
                                    // is read. ValidateNextStageResource receives it as a
                                    // StageApprovalType, together with the INPUT_RESOURCES table.
                                    nDocSubType = this.GetTeamStageProperty(CEnumerator.Workflow.StageProperty.DocumentSubType, nTeamId, int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString()));
                                }

                                // If resource validation fails or reports invalid resources,
                                // everything below is skipped. nRetVal stays GeneralFault, and no
                                // message is added here.
                                if (ValidateNextStageResource(oDsInput.Tables["INPUT_RESOURCES"], (CEnumerator.Workflow.StageApprovalType)nDocSubType, ref isResourceValid) == ReturnCode.Success && isResourceValid)
                                {
                                    // Check if the Object Is to be Checked In.
                                    if (oWFObject == Objects.Task || oWFObject == Objects.Document)
                                    {
                                        // Checks whether the transmittal is available
                                        if (IsTransmittalAvailableInStage(nRunId, nFromStageId, ref transmittalStatus) && transmittalStatus == Transmittal.ObjectStatus.SentNonEditable)
                                        {
                                            // The transmittal and status-code rules apply only to
                                            // Tasks and Documents. A from-stage transmittal in
                                            // SentNonEditable state blocks the redirect.
                                            oMessageArgs = new List<string>();
                                            oMessageArgs.Add(Convert.ToString(oWFObject));
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                        CEnumerator.Modules.WORKFLOW,
                                                                        (long)ReasonCodes.REDIRECT_TRANS_NOT_AVAIL,
                                                                        oMessageArgs,
                                                                        CEnumerator.MessageDispOptions.PopupMessage));

                                            return nRetVal;
                                        }
                                        else
                                        {
                                            // Condition added on 20-01-2023 for check status code.
                                            if (int.Parse(oStageTable.Rows[0]["IS_EXTERNAL"].ToString()) == (int)CEnumerator.Workflow.ApplyAsExternal.Yes) //if apply_as_external_task is Yes
                                            {
                                                // Condition added on 20-01-2023 for check status code.
                                                if (this.GetWorkflowType(nTeamId) == CEnumerator.Workflow.WorkflowType.ReviewCheck)
                                                {
                                                    // This branch is reached only when the from stage
                                                    // has IS_EXTERNAL set to Yes. Approval type 2 makes
                                                    // isDocAccessible true. Type 4 does so only when
                                                    // CTransmittal reports that a final transmittal is
                                                    // needed. Any other type leaves it false.
                                                    nApprovalType = this.GetTeamStageProperty(CEnumerator.Workflow.StageProperty.ApprovalType, nTeamId, int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString()));
                                                    if (nApprovalType == 2)
                                                    {
                                                        isDocAccessible = true;
                                                    }
                                                    else if (nApprovalType == 4 && new CTransmittal(ref moBaton).IsFinalTransmittalNeeded(nObjectId, oWFObject))
                                                    {
                                                        isDocAccessible = true;
                                                    }
                                                }

                                                // When isDocAccessible is true, an approval status
                                                // code must already exist. Otherwise a missing code
                                                // fails only if ApprovalStatusCodeRequired is true.
                                                // For example, type 2 with no code fails, while a
                                                // type for which no code is required passes.
                                                oDocument = new CDocument(ref moBaton);
                                                if (isDocAccessible)
                                                {
                                                    // Check if status code is available
                                                    if (!oDocument.ApprovalStatusCodeAvaliable(nObjectId, oWFObject))
                                                    {
                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                                        CEnumerator.Modules.WORKFLOW,
                                                                                        (long)ReasonCodes.SND_APR_STATUS_CODE_NOT_FOUND,
                                                                                        null,
                                                                                        CEnumerator.MessageDispOptions.PopupMessage));

                                                        return nRetVal;
                                                    }
                                                }
                                                else
                                                {
                                                    // Both lookups use the object id and object type.
                                                    // The availability lookup runs only when the code is
                                                    // required.
                                                    if (oDocument.ApprovalStatusCodeRequired(nObjectId, oWFObject) == true && !oDocument.ApprovalStatusCodeAvaliable(nObjectId, oWFObject))
                                                    {
                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                                        CEnumerator.Modules.WORKFLOW,
                                                                                        (long)ReasonCodes.SND_APR_STATUS_CODE_NOT_FOUND,
                                                                                        null,
                                                                                        CEnumerator.MessageDispOptions.PopupMessage));

                                                        return nRetVal;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Check if the Task is checked-out
                                    if (oWFObject == CEnumerator.Objects.Task)
                                    {
                                        // this changes made for the issue:the status code populated in the from stage is not updated
                                        isDocCheckedOut = new CWorkBreakdownStructure(ref moBaton).IsTaskDocsCheckedOut(nObjectId, "");

                                        // For a task, ORDER_ID comes from the
                                        // GetWBSDetailsOnTaskRedirect SQL, with the task id as its
                                        // only argument. With no row, orderId stays -1. A value
                                        // that fails to parse sets it to 0. Either way the
                                        // project-resource check is skipped.
                                        argSet = new List<string>();
                                        argSet.Add(nObjectId.ToString());
                                        sql = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS, (long)CEnumerator.WBSSQLs.GetWBSDetailsOnTaskRedirect, argSet), "ORDER_ID");
                                        DataSet objSettingDs = new DataSet();
                                        objSettingDs = oDBManager.GetData(sql);
                                        if (objSettingDs != null && objSettingDs.Tables.Count > 0 && objSettingDs.Tables[0].Rows.Count > 0)
                                        {
                                            int.TryParse(objSettingDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
                                        }
                                    }
                                    else if (oWFObject == CEnumerator.Objects.Document) // Check if the Document is checked-out
                                    {
                                        oDocument = new CDocument(ref moBaton);
                                        // IsDocCheckedOut also returns the checked-out user in
                                        // sCheckedOutUser, which the check-out message below does
                                        // not use.
                                        isDocCheckedOut = oDocument.IsDocCheckedOut(nObjectId, ref sCheckedOutUser);
                                        //this changes made for the issue:the status code populated in the from stage is not updated
                                        oObjDs = new DataSet();
                                        // ORDER_ID for a document is read from DOC_INFO, filtered
                                        // on IDOC_ID. A failed read adds
                                        // REDIRECT_INV_OBJECT_DETAILS.
                                        CSQLManager.MakeParm(ref oObjDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, nObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref orderId, oObjDs) != ReturnCode.Success)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                            CEnumerator.Modules.WORKFLOW,
                                                            (long)ReasonCodes.REDIRECT_INV_OBJECT_DETAILS,
                                                            null,
                                                            CEnumerator.MessageDispOptions.PopupMessage));
                                        }
                                    }

                                    // isDocCheckedOut can only become true for a Task or Document.
                                    // For every other object type it stays false.
                                    if (isDocCheckedOut)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.WORKFLOW,
                                                                    (long)ReasonCodes.REDIRECT_DOC_CHECKED_OUT,
                                                                    null,
                                                                    CEnumerator.MessageDispOptions.PopupMessage));

                                        return nRetVal;
                                    }

                                    // Validate Plan Date Now
                                    resRows = oDsInput.Tables["INPUT_RESOURCES"].Select("SEQUENCE IS NOT NULL");

                                    // Only resource rows with a SEQUENCE are checked here. They
                                    // are copied into a new table, sorted by SEQUENCE then
                                    // LOGIN_NAME through DefaultView, and materialized with
                                    // ToTable so the loop sees them in that order.
                                    if (resRows != null && resRows.Length > 0)
                                    {
                                        DataTable dtResources = new DataTable();
                                        dtResources = resRows.CopyToDataTable();
                                        dtResources.DefaultView.Sort = ("SEQUENCE,LOGIN_NAME");
                                        dtResources.AcceptChanges();
                                        dtResources = dtResources.DefaultView.ToTable();

                                        dtCurrentDate = null;
                                        // Each dated row is compared with the last dated row
                                        // before it, and a later sequence must not have an earlier
                                        // plan date. Example: sequence 1 on day 5, sequence 2 with
                                        // no date, sequence 3 on day 4. Day 4 is compared with day
                                        // 5 and fails with CMP_SEQUENCEPLANDATE_ERROR.
                                        for (int i = 0; i < dtResources.Rows.Count; i++)
                                        {
                                            dtNextDate = null;
                                            if (dtResources.Rows[i]["PLAN_DATE"] != DBNull.Value)
                                            {
                                                dtNextDate = Convert.ToDateTime(dtResources.Rows[i]["PLAN_DATE"].ToString());
                                            }

                                            if (dtResources.Rows[i]["SEQUENCE"] != DBNull.Value && dtCurrentDate.HasValue && dtNextDate.HasValue)
                                            {
                                                if (dtNextDate < dtCurrentDate)
                                                {
                                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                                CEnumerator.Modules.WORKFLOW,
                                                                                (long)ReasonCodes.CMP_SEQUENCEPLANDATE_ERROR,
                                                                                null,
                                                                                CEnumerator.MessageDispOptions.PopupMessage));

                                                    return nRetVal;
                                                }
                                            }

                                            // Rows with no plan date neither fail the check nor
                                            // move the reference date forward.
                                            if (dtNextDate.HasValue)
                                                dtCurrentDate = dtNextDate;
                                        }
                                    }

                                    oTools = new CTools(ref moBaton);
                                    oAuthorinedUsers = new List<string>();
                                    DateTime? planDate;
                                    // start -- Validate the Plan Date if the Date is Current Date Min then Display Messeages issue found on 04-01-2023
                                    for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                                    {
                                        // This loop covers every INPUT_RESOURCES row, including
                                        // rows without a SEQUENCE. Any plan date earlier than the
                                        // current time from CTools.GetDate, at minute accuracy,
                                        // ends the validation with GEN_INVALID_PLAN_DATE.
                                        planDate = null;
                                        if (oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["PLAN_DATE"] != DBNull.Value)
                                        {
                                            planDate = Convert.ToDateTime(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["PLAN_DATE"].ToString());
                                            if (planDate < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Minute)))
                                            {
                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                            CEnumerator.Modules.WORKFLOW,
                                                                            (long)ReasonCodes.GEN_INVALID_PLAN_DATE,
                                                                            null,
                                                                            CEnumerator.MessageDispOptions.PopupMessage));

                                                return nRetVal;
                                            }

                                        }
                                        // The Contains test keeps each login name once.
                                        // List<string>.Contains uses default string equality,
                                        // which is ordinal and case-sensitive, so names differing
                                        // only in case are both kept.
                                        if (!oAuthorinedUsers.Contains(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString()))
                                        {
                                            oAuthorinedUsers.Add(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString());
                                        }
                                    }
                                    // end

                                    if (oWFObject == Objects.Task || oWFObject == Objects.Document)
                                    {
                                        // Applies only to Tasks and Documents, and only when names
                                        // were collected and orderId is positive. If the users are
                                        // not resources of that order's project, the method
                                        // returns GeneralFault without adding a message here.
                                        if (oAuthorinedUsers != null && oAuthorinedUsers.Count > 0 && orderId > 0 && !(new CProjects(ref moBaton).IsProjectResource(oAuthorinedUsers, orderId)))
                                        {
                                            return nRetVal;
                                        }
                                    }

                                    // RobosAvailable lists the robos set to activate AfterRedirect
                                    // on the target stage. The && stops before Count is read when
                                    // it returns false. With no robos, or an empty list, the else
                                    // branch sets Success.
                                    if (RobosAvailable(nRunId, nTeamId, nToStageId, CEnumerator.Workflow.RobosActivateOn.AfterRedirect, ref nRobosIdList) && nRobosIdList.Count > 0)
                                    {
                                        for (int i = 0; i < nRobosIdList.Count; i++)
                                        {
                                            if (RobosInputAvailable(nRobosIdList[i], oDsInput.Tables["INPUT_ROBOS"]))
                                            {
                                                // Success is set again for each robo whose mandatory
                                                // input is present in INPUT_ROBOS. The first robo
                                                // without input adds REDIRECT_INVALID_ROBOS_TYPE and
                                                // returns GeneralFault.
                                                nRetVal = ReturnCode.Success;
                                            }
                                            else
                                            {
                                                // Display message here for Robos that the mandatory input is not present
                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                            CEnumerator.Modules.WORKFLOW,
                                                                            (long)ReasonCodes.REDIRECT_INVALID_ROBOS_TYPE,
                                                                            null,
                                                                            CEnumerator.MessageDispOptions.PopupMessage));

                                                nRetVal = ReturnCode.GeneralFault;

                                                return nRetVal;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        nRetVal = ReturnCode.Success;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // The exception text becomes the single argument of the REDIRECT_EXCEPTION
                // message. The method then falls through to return nRetVal.
                oMessageArgs = new List<string>();
                oMessageArgs.Add(Ex.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(
                                                CEnumerator.Modules.WORKFLOW,
                                                (long)ReasonCodes.REDIRECT_EXCEPTION,
                                                oMessageArgs,
                                                CEnumerator.MessageDispOptions.PopupMessage));
            }
            finally
            {
                //Diagnosis End Point
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfEnd);

                // The finally block runs on every path, including the early returns inside the
                // try, and only clears local references.
                oStageTable = null;
                oObjInputDs = null;
                oObjDs = null;
                oAuthorinedUsers = null;
                oDBManager = null;
                oDiag = null;
                oDocument = null;
                oSecurity = null;

                oMessageArgs = null;
                oMessageArgs = null;

                oDtExternalUser = null;
                oTools = null;
            }
            // Reached by the paths that fall out of the if/else chain and by the catch block. The
            // result is GeneralFault unless the robo step has set Success.
            return nRetVal;
        }
        /// <skip />
        #endregion
    }
}
