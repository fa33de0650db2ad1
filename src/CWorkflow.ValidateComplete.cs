/*
 * Validates a request to complete the current stage of a workflow run and returns Success or
 * Failure. It reads the run, routing and routing-sub ids from the first row of INPUT_MAIN,
 * confirms the run is ongoing, loads the run's object and sets completed and cancelled flags for
 * it through the business class of its type. It then runs, in order, the checklist,
 * stage-property, transmittal-archive, custom-property, mandatory stage-detail, released-object
 * and run-status checks, followed by the stage-type, block, hold, rights, transmittal,
 * file-upload, checkout and automation-input checks. Every helper is built over the shared
 * moBaton, and failure messages collect in moBaton.Messages. Exceptions anywhere in the body
 * become message 1, and the finally block logs the Exit diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Utilities;


using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;



namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Decides whether the current stage of a workflow run may be completed, returning Success
        /// or Failure. Every failure adds at least one message to moBaton.Messages, except where
        /// the operation-rights check or the stage-properties load fails. Some failures return at
        /// once and skip all later checks. Others only set oReturncode and let later checks run, so
        /// one call can record several messages.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateComplete(DataSet oDsInput)
        {
            // Every helper object in this method gets moBaton by reference, so all of them work
            // against the same message list that this method appends to and later reads from.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CChangeManagement oBLChange;
            CWorkBreakdownStructure oBLWBS;
            CDBManager oDBManager;

            Wrench_Shared.CEnumerator.Objects oObjectType;
            // oReturncode starts at Success and is only ever set to Failure after this point. No
            // path sets it back, so a failure recorded early still holds when later checks pass.
            Wrench_Shared.CEnumerator.ReturnCode oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            // This starting value matters only until IsTransmittalAvailableInStage sets it by ref.
            // The status is read only when that call returns true.
            Wrench_Shared.CEnumerator.Transmittal.ObjectStatus oTransmittalStatus = Wrench_Shared.CEnumerator.Transmittal.ObjectStatus.Active;

            DataSet oDsParam = null;
            DataSet oDsDocCheck = null;

            DataTable oDtStageDetails = null;
            DataTable oDtRunDetails = null;

            List<string> oLstParm = null;

            DataSet oDsStage = null;
            List<string> oLstStagParam = null;
            List<int> oLstRobosId_RT = null;

            int iProcessId = 0;
            // int.TryParse sets its out argument to 0 when parsing fails, so a failed parse of a
            // field leaves 0 here, not the -1 starting value.
            int iRunId = -1;
            int iInputObjectId = -1;
            int iWFTeamId = 0;
            // STAGE_ID is parsed into this variable, and it is passed to RobosAvailable only when
            // bIsProcRunningVariableLoaded is still true.
            int iStageId = -1;
            int iObjectStatus = 0;
            int iArchiveDoc = 0;
            int iActivityId = 0;


            // Both flags stay false for Bookmark, LifecyclePhase, DLO and any object type not
            // handled in the switch, so such objects count as neither completed nor cancelled.
            bool bIsObjectCompleted = false;
            bool bIsObjectCancelled = false;
            // Cleared only when GetRunStageProperties fails. While it is false, the whole
            // run-status, stage-type, hold and rights block is skipped.
            bool bIsProcStageVariableLoaded = true;
            // Cleared only when WF_TEAM_ID, the stage row or STAGE_ID cannot be read. While it is
            // false, the automation-input check does not run.
            bool bIsProcRunningVariableLoaded = true;
            // Set only for Document objects that have at least one DOC_CORRESPONDENCE row. It
            // selects message 58 instead of 50 when the stage is not ProcessManual.
            bool bIsEstablished = false;
            // Used as the ref output of both IsProgressBlocked and IsClosureBlocked. Whichever of
            // them runs last leaves its value here.
            string sHeldUser = string.Empty;
            string sActionAllowedUser = string.Empty;
            // Holds the parsed NEED_RELEASED_OBJECT value from INPUT_MAIN. It is used only in the
            // released-object check.
            int iIsEstablished = 0;
            string sLoginName = string.Empty;
            // Stays 0 and is passed unchanged to ValidateCustomProperties.
            int iEscannmode = 0;

            // Created before the try block. It is used both to record process details on checklist
            // failure and to build object descriptions for messages 168 and 36.
            CTools oCommonTools = new CTools(ref moBaton);


            // Built only on the checklist-failure path, right before a process-details row is
            // filled into it.
            DataTable oDtProcessDetails = null;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                // The remaining branches are else-if, so a null data set records message 2 and
                // falls straight through to the final return with Failure.
                if (oDsInput == null)
                {
                    //Invalid input
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 2, null));
                    oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                   
                }
                else if (!(int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId))
                    || !(int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iProcessId))
                      || !(int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iActivityId)))
                {
                    // Invalid input parameter
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 2, null));
                    oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                else if (GetWFRunStatus(iRunId) != Wrench_Shared.CEnumerator.Workflow.Status.Ongoing)
                {
                    // This Run Id is either cancelled or closed
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 34, null));
                    oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }
                else
                {


                    // The run id is the only parameter for workflow SQL 1.
                    oLstStagParam = new List<string>();
                    oLstStagParam.Add(iRunId.ToString());


                    oDBManager = new CDBManager(ref moBaton);
                    // The CDBManager created here is reused later for the Document correspondence
                    // count, the transmittal-archive query and the closure-blocked user lookup.
                    oDsParam = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 1, oLstStagParam), "OBJECT_ID,OBJECT_TYPE"), false); //Gets the Object id and object type for a given Run. 

                    // Only the first result row is read. An OBJECT_ID that does not parse, or an
                    // OBJECT_TYPE whose resolved id does not parse as an integer, records message
                    // 3 and skips all type-specific checks.
                    if ((oDsParam == null) || (oDsParam.Tables.Count <= 0) || (oDsParam.Tables[0].Rows.Count <= 0)
                        || !(int.TryParse(oDsParam.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iInputObjectId))
                        || !(int.TryParse(CSQLManager.GetObjectTypeId(oDsParam.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out iObjectStatus)))
                    {
                        // Could not find the associated object for the given run
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 3, null));
                        oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                    }
                    else
                    {

                        // iObjectStatus holds the object type id resolved from OBJECT_TYPE, not an
                        // object status. Here it is cast to the object enum that drives every
                        // type-specific branch below.
                        oObjectType = (Wrench_Shared.CEnumerator.Objects)iObjectStatus;


                        // Each case calls its business class's status getter twice, once for the
                        // completed comparison and once for the cancelled comparison, and these
                        // are separate lookups.
                        switch (oObjectType)
                        {
                            // A document counts as completed when its status is Released and as
                            // cancelled when its status is Cancelled.
                            case Wrench_Shared.CEnumerator.Objects.Document:
                                CDocument oBLDoc = new CDocument(ref moBaton);
                                bIsObjectCompleted = (oBLDoc.GetStatus(iInputObjectId) == Wrench_Shared.CEnumerator.Document.Status.Released);
                                bIsObjectCancelled = (oBLDoc.GetStatus(iInputObjectId) == Wrench_Shared.CEnumerator.Document.Status.Cancelled);

                                // A fresh parameter set holds IDOC_ID for the row count on
                                // DOC_CORRESPONDENCE. This same oDsDocCheck variable is later
                                // handed to IsWFDocumentFileUploaded.
                                oDsDocCheck = new DataSet();
                                CSQLManager.MakeParm(ref oDsDocCheck, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, iInputObjectId.ToString());

                                // Any matching correspondence row, one or more, sets
                                // bIsEstablished.
                                if (oDBManager.GetRowCount("DOC_CORRESPONDENCE", "IDOC_ID", oDsDocCheck) > 0)
                                    bIsEstablished = true;


                                break;
                            // WBS objects are judged by task status: Closed counts as completed
                            // and Cancelled counts as cancelled.
                            case Wrench_Shared.CEnumerator.Objects.WBS:
                                oBLWBS = new CWorkBreakdownStructure(ref moBaton);
                                bIsObjectCompleted = (oBLWBS.GetStatus_Task(iInputObjectId) == Wrench_Shared.CEnumerator.Task.Status.Closed);
                                bIsObjectCancelled = (oBLWBS.GetStatus_Task(iInputObjectId) == Wrench_Shared.CEnumerator.Task.Status.Cancelled);

                                break;
                            // Change proposals count as completed when the change-request status
                            // is Established and as cancelled when it is Cancelled.
                            case Wrench_Shared.CEnumerator.Objects.ChangeProposal:
                                oBLChange = new CChangeManagement(ref moBaton);
                                bIsObjectCompleted = (oBLChange.GetStatus_CR(iInputObjectId) == Wrench_Shared.CEnumerator.ChangeProposal.Status.Established || oBLChange.GetStatus_CR(iInputObjectId) == Wrench_Shared.CEnumerator.ChangeProposal.Status.Established);
                                bIsObjectCancelled = (oBLChange.GetStatus_CR(iInputObjectId) == Wrench_Shared.CEnumerator.ChangeProposal.Status.Cancelled);
                                break;
                            // Change notes count as completed at Closed and as cancelled at
                            // Cancelled.
                            case Wrench_Shared.CEnumerator.Objects.ChangeNote:
                                oBLChange = new CChangeManagement(ref moBaton);
                                bIsObjectCompleted = (oBLChange.GetStatus_CN(iInputObjectId) == Wrench_Shared.CEnumerator.ChangeNote.Status.Closed);
                                bIsObjectCancelled = (oBLChange.GetStatus_CN(iInputObjectId) == Wrench_Shared.CEnumerator.ChangeNote.Status.Cancelled);


                                break;
                            // For action items, the completed flag follows status Active and the
                            // cancelled flag follows status Closed.
                            case Wrench_Shared.CEnumerator.Objects.ActionItem:
                                CMinutesOfMeeting oBLMOM = new CMinutesOfMeeting(ref moBaton);
                                bIsObjectCompleted = (oBLMOM.GetStatus_ActionItem(iInputObjectId) == Wrench_Shared.CEnumerator.ActionItem.Status.Active);
                                bIsObjectCancelled = (oBLMOM.GetStatus_ActionItem(iInputObjectId) == Wrench_Shared.CEnumerator.ActionItem.Status.Closed);



                                break;
                            // For parts, the completed flag follows status Active and the
                            // cancelled flag follows status InActive.
                            case Wrench_Shared.CEnumerator.Objects.Part:
                                    CPart oBLPart = new CPart(ref moBaton);
                                    bIsObjectCompleted = (oBLPart.GetStatus(iInputObjectId) ==Wrench_Shared.CEnumerator.Part.Status.Active);
                                    bIsObjectCancelled = (oBLPart.GetStatus(iInputObjectId) == Wrench_Shared.CEnumerator.Part.Status.InActive);

                                break;
                            // Product structures count as completed at Released and as cancelled
                            // at the Obselete status.
                            case Wrench_Shared.CEnumerator.Objects.ProductStructure:
                                CProductStructure oBLProductStructure = new CProductStructure(ref moBaton);
                                bIsObjectCompleted = (oBLProductStructure.GetStatus(iInputObjectId) == Wrench_Shared.CEnumerator.ProductStructure.Status.Released);
                                bIsObjectCancelled = (oBLProductStructure.GetStatus(iInputObjectId) == Wrench_Shared.CEnumerator.ProductStructure.Status.Obselete);
                                break;
                            // These three object types have no status lookup, so the completed and
                            // cancelled flags stay false.
                            case Wrench_Shared.CEnumerator.Objects.Bookmark:
                                break;
                            case Wrench_Shared.CEnumerator.Objects.LifecyclePhase:
                                break;
                            case Wrench_Shared.CEnumerator.Objects.DLO:
                                break;
                        }


                        // The checklist is validated for this routing id with the caller's
                        // moBaton.iUserId. A Failure result records a process-details row and
                        // returns at once, before run details or stage properties are read.
                        CChecklist oBLCheckList = new CChecklist(ref moBaton);

                        // The checklist gets auto-close flag 1 only when the AUTO_CLOSE_CHECKLIST
                        // column exists and its value is exactly "1". A missing column or any
                        // other value sends 0.
                        if ((oBLCheckList.ValidateCheckList(iProcessId, 12, moBaton.iUserId, (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"].ToString().Equals("1") ? 1 : 0), null) == Wrench_Shared.CEnumerator.ReturnCode.Failure))
                        {

                            if (oCommonTools == null)
                                oCommonTools = new CTools(ref moBaton);
                            // The process-details table is created only on this failure path. The
                            // finally block releases it together with the other locals.
                            if (oDtProcessDetails == null)
                                oDtProcessDetails = oCommonTools.CreateTableProcessDetails();
                            // The failure detail uses the last entry in moBaton.Messages, which
                            // assumes ValidateCheckList added one. If the list were empty, index
                            // Count - 1 would be -1 and the catch block would turn the exception
                            // into message 1.
                            oCommonTools.FillProcessDetails(oDtProcessDetails, Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString()),
                                            "Failed to complete",
                                            oObjectType, iInputObjectId, "",
                                            Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                            moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                            -1, Wrench_Shared.CEnumerator.ErrorType.HardError);

                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            return oReturncode;
                            //failed to complete task
                        }
                        // The run-details table is read at Rows[0] further down without a row
                        // check. A null or empty result therefore throws, and the catch block
                        // reports that as message 1.
                        oDtRunDetails = GetWFRunDetails(iRunId);

                        // A failed stage-properties load does not return here. It clears
                        // bIsProcStageVariableLoaded, so the whole stage-dependent block further
                        // down is skipped and the result stays Failure.
                        if (GetRunStageProperties(iRunId, iProcessId, ref oDtStageDetails) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {

                            bIsProcStageVariableLoaded = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 136, null));
                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        }
                        // The transmittal-archive check runs only when GENERAL_TRANS_MANDATORY is
                        // non-empty and parses to 1. A value that does not parse leaves
                        // iArchiveDoc at 0, so the check is skipped.
                        if ((oDtStageDetails != null) && (oDtStageDetails.Rows.Count > 0) && (oDtStageDetails.Rows[0]["GENERAL_TRANS_MANDATORY"].ToString().Length > 0))
                        {
                            int.TryParse(oDtStageDetails.Rows[0]["GENERAL_TRANS_MANDATORY"].ToString(), out iArchiveDoc);
                            if (iArchiveDoc == 1)
                            {
                                // The archive check applies only to WBS and Document objects.
                                // Other object types pass it even when GENERAL_TRANS_MANDATORY is
                                // 1.
                                if ((oObjectType == Wrench_Shared.CEnumerator.Objects.WBS || oObjectType == Wrench_Shared.CEnumerator.Objects.Document))
                                {
                                    // If ACTIVATED_ON does not parse, dtTemp is DateTime.MinValue
                                    // and the query receives "0001/01/01 00:00:00", which counts
                                    // from the earliest possible time.
                                    DateTime.TryParse(oDtStageDetails.Rows[0]["ACTIVATED_ON"].ToString(), out DateTime dtTemp);
                                    // The query parameters are the object id followed by the stage
                                    // activation time.
                                    oLstStagParam = new List<string>();
                                    oLstStagParam.Add(iInputObjectId.ToString());
                                    // InvariantCulture keeps the "/" and ":" in the pattern
                                    // literal whatever the thread culture is, so the query always
                                    // receives the same text layout.
                                    oLstStagParam.Add(dtTemp.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                                    // Recreated only if the earlier instance is gone, so the
                                    // connection manager from the object lookup is normally
                                    // reused.
                                    if (oDBManager == null)
                                        oDBManager = new CDBManager(ref moBaton);

                                    oDsStage = new DataSet();
                                    // Workflow SQL 93 is used for documents and SQL 94 for WBS
                                    // tasks, both with the same two parameters.
                                    if (oObjectType == Wrench_Shared.CEnumerator.Objects.Document)
                                        oDsStage = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 93, oLstStagParam), false);
                                    else
                                        oDsStage = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 94, oLstStagParam), false);

                                    // Completion is refused only when the query returns a row
                                    // whose CNT is exactly "0". A null result, no table or no row
                                    // lets the check pass.
                                    if ((oDsStage != null) && (oDsStage.Tables.Count > 0) && (oDsStage.Tables[0].Rows.Count > 0) && (oDsStage.Tables[0].Rows[0]["CNT"].ToString().Equals("0")))
                                    {
                                        // This failure returns at once, so no custom-property,
                                        // stage-detail or later message is added.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 203, null));
                                        return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                    }
                                }

                            }
                        }

                        // If WF_TEAM_ID or STAGE_ID does not parse, or the stage properties were
                        // not loaded, custom properties are not validated. bIsProcRunningVariableLoaded
                        // is cleared, and that later suppresses the automation-input check.
                        if (!(int.TryParse(oDtRunDetails.Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId))
                            || (oDtStageDetails == null) || (oDtStageDetails.Rows.Count <= 0)
                            || !(int.TryParse(oDtStageDetails.Rows[0]["STAGE_ID"].ToString(), out iStageId)))
                        {
                            bIsProcRunningVariableLoaded = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 137, null));
                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        }
                        else if (ValidateCustomProperties(iProcessId, ref oDsInput,iEscannmode) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            //validate custom Properties
                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            return oReturncode;
                        }
                        // WF_TEAM_ID is parsed again whatever happened above. If it still fails,
                        // iWFTeamId is 0 when the workflow type is looked up.
                        int.TryParse(oDtRunDetails.Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                        // Only workflows that are not Lightweight must pass the mandatory
                        // stage-detail validation.
                        if ((((GetWorkflowType(iWFTeamId) == Wrench_Shared.CEnumerator.Workflow.WorkflowType.Lightweight)) ? 1 : 0) == 0)
                        {
                            // A failure here returns immediately. The cancelled-object shortcut
                            // and all later stage checks are skipped.
                            if (ValidateMandatoryStageDetails(iRunId, iProcessId) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                            {
                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                return oReturncode;
                            }

                        }




                        // A cancelled object ends validation here and returns whatever oReturncode
                        // already holds. That is Success unless the stage-properties or
                        // run-variable load failed above.
                        if (bIsObjectCancelled)
                        {

                            return oReturncode;
                        }

                        // When the caller sets NEED_RELEASED_OBJECT to 1, an object already in its
                        // completed status is rejected. Validation does not return at this point,
                        // so the stage checks below still add their own messages.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEED_RELEASED_OBJECT"))
                        {
                            // Check is the Object is released or not
                            if ((int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEED_RELEASED_OBJECT"].ToString(), out iIsEstablished)) && iIsEstablished == 1)
                            {
                                // Check is the Object is released or not
                                if (bIsObjectCompleted)
                                {

                                    // A new parameter list is built for message 65. oLstParm is
                                    // reassigned again by each later branch that needs parameters.
                                    oLstParm = new List<string>();
                                    // The first message parameter is a type-specific wording
                                    // chosen by object type, with ChangeNote and ChangeProposal
                                    // sharing one. The second parameter is the enum name of the
                                    // type.
                                    switch (oObjectType)
                                    {
                                        case Wrench_Shared.CEnumerator.Objects.WBS:
                                            oLstParm.Add((CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 188, null)).ToString());
                                            break;
                                        case Wrench_Shared.CEnumerator.Objects.ChangeNote:
                                            oLstParm.Add((CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 189, null)).ToString());
                                            break;
                                        case Wrench_Shared.CEnumerator.Objects.ChangeProposal:
                                            oLstParm.Add((CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 189, null)).ToString());
                                            break;
                                        default:
                                            oLstParm.Add((CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 190, null)).ToString());
                                            break;
                                    }
                                    oLstParm.Add(Convert.ToString(oObjectType));

                                    // Message 65 takes the type-specific wording and the type
                                    // name, and validation carries on.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 65, oLstParm));
                                    oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;

                                }
                            }
                        }

                        // The checks inside form one else-if chain. At most one of the run-status,
                        // stage-type, progress-block, closure-block, held and rights branches runs
                        // per call.
                        if (bIsProcStageVariableLoaded)
                        {

                            // A null STATUS is treated the same as any status other than Running.
                            if ((oDtRunDetails.Rows[0]["STATUS"] == System.DBNull.Value)
                                ||  Convert.ToInt32(oDtRunDetails.Rows[0]["STATUS"])!= (int)Wrench_Shared.CEnumerator.Workflow.ProcStatus.Running)

                            {
                                //This Run Id is either cancelled or closed
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 162, null));
                                // Failure is recorded here without an early return, so the method
                                // ends at the final return.
                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            }

                            else if (int.Parse(oDtStageDetails.Rows[0]["STAGE_TYPE"].ToString()) != (int)Wrench_Shared.CEnumerator.Workflow.StageType.ProcessManual)
                            {
                                // Documents with correspondence get message 58. Every other object
                                // in a non-manual stage gets message 50.
                                if (bIsEstablished)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 58, null));
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 50, null));
                                }
                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            }
                            else if (IsProgressBlocked(iRunId, iProcessId, ref sHeldUser))
                            {
                                oLstParm = new List<string>();
                                oLstParm.Add(oCommonTools.GetObjectDescription(oObjectType, false));
                                oLstParm.Add(sHeldUser);

                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 168, oLstParm));
                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            }
                            else if (IsClosureBlocked(iRunId, ref sHeldUser))
                            {
                                // The blocking user is looked up in USER_MSTR by LOGIN_NAME so the
                                // message shows USER_NAME. sLoginName stays empty if no row is
                                // found.
                                oLstParm = new List<string>();
                                oDsParam = new DataSet();
                                CSQLManager.MakeParm(ref oDsParam, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, sHeldUser);
                                // The lookup reads USER_NAME from USER_MSTR, keyed by the
                                // LOGIN_NAME parameter that holds sHeldUser.
                                oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sLoginName, oDsParam);
                                oLstParm.Add(sLoginName);

                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 49, oLstParm));
                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            }
                            else if (int.Parse(oDtStageDetails.Rows[0]["IS_HELD"].ToString()) == 1)
                            {
                                if (GetStageHeldUser(iRunId, iProcessId, ref sActionAllowedUser) == Wrench_Shared.CEnumerator.ReturnCode.Success && sActionAllowedUser.Trim().Length > 0)
                                {
                                    oLstParm = new List<string>();
                                    oLstParm.Add(sActionAllowedUser.Trim());

                                    // Message 172 gets the trimmed user name, and the call returns
                                    // immediately.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 172, oLstParm));
                                    oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                    return oReturncode;
                                }

                            }
                            else if (CanUserDoThisOperation(iRunId, iProcessId, iActivityId, Wrench_Shared.CEnumerator.Workflow.Operations.Complete) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                // Transmittal, external-agency, file-upload and checkout checks
                                // apply only to WBS and Document objects. Every other type goes
                                // straight to the automation-input check.
                                if ((oObjectType == Wrench_Shared.CEnumerator.Objects.WBS || oObjectType == Wrench_Shared.CEnumerator.Objects.Document))
                                {
                                    // A transmittal already in this stage must be Closed. When the
                                    // stage has none, the object is checked for whether a final
                                    // transmittal is still needed.
                                    if (IsTransmittalAvailableInStage(iRunId, iProcessId, ref oTransmittalStatus))
                                    {
                                        if (oTransmittalStatus != Wrench_Shared.CEnumerator.Transmittal.ObjectStatus.Closed)
                                        {
                                            oLstParm = new List<string>();
                                            oLstParm.Add(oCommonTools.GetObjectDescription(oObjectType, false));
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 36, oLstParm));
                                            return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when the stage has no transmittal.
                                        // CTransmittal decides from the object id and type whether
                                        // a final one must still be issued.
                                        CTransmittal oBTRansmittal = new CTransmittal(ref moBaton);
                                        if (oBTRansmittal.IsFinalTransmittalNeeded(iInputObjectId, oObjectType))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 15, oLstParm));
                                            return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                        }
                                    }

                                    // The && short-circuits, so transmittal availability is
                                    // queried only when an external-agency transmittal is
                                    // required.
                                    if (ExternalAgencyTransmittalRequired(iInputObjectId, oObjectType) && !IsExternalAgencyTransmittalAvailable(iInputObjectId, oObjectType))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 37, null));
                                        oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                        return oReturncode;
                                    }

                                    // IS_EXTERNAL -1 is rejected outright. A SendOut stage
                                    // additionally needs an approval status code on the object.
                                    // int.Parse throws on a null or non-numeric value, and the
                                    // catch block reports that as message 1.
                                    if (int.Parse(oDtStageDetails.Rows[0]["IS_EXTERNAL"].ToString()) == -1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 69, null));
                                        oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                        return oReturncode;
                                    }
                                    else if (int.Parse(oDtStageDetails.Rows[0]["IS_EXTERNAL"].ToString()) == (int)Wrench_Shared.CEnumerator.Workflow.ExternalStageType.SendOut)
                                    {
                                        // CDocument's approval-code check gets the object type as
                                        // well, so it runs for WBS tasks as well as documents.
                                        CDocument oBTDocument = new CDocument(ref moBaton);
                                        if (!oBTDocument.ApprovalStatusCodeAvaliable(iInputObjectId, oObjectType))
                                        {
                                            oLstParm = new List<string>();
                                            // Message 70 gets the object type's enum name as its
                                            // only parameter.
                                            oLstParm.Add(oObjectType.ToString());

                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 70, oLstParm));
                                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                            return oReturncode;
                                        }
                                    }

                                    // Each document row returned by IsWFDocumentFileUploaded gets
                                    // its own message 121 carrying its IDOC_ID and
                                    // DOC_DESCRIPTION. With no rows, a single generic message 121
                                    // is added.
                                    if (int.Parse(oDtStageDetails.Rows[0]["FILE_UPLOAD_MANDATORY"].ToString()) == 1)
                                    {
                                        if (oObjectType == Wrench_Shared.CEnumerator.Objects.Document || oObjectType == Wrench_Shared.CEnumerator.Objects.WBS)
                                        {
                                            oDsDocCheck = new DataSet();
                                            // IsWFDocumentFileUploaded fills oDsDocCheck by ref
                                            // with the documents that lack files, and those rows
                                            // are what the loop below reports.
                                            if (!IsWFDocumentFileUploaded(iInputObjectId, oObjectType, ref oDsDocCheck))
                                            {
                                                if ((oDsDocCheck != null) && (oDsDocCheck.Tables.Count > 0) && (oDsDocCheck.Tables[0].Rows.Count > 0))
                                                {
                                                    for (int i = 0; i < oDsDocCheck.Tables[0].Rows.Count; i++)
                                                    {
                                                        // Convert.ToInt32 throws on a non-numeric IDOC_ID,
                                                        // and the catch block then reports message 1 in
                                                        // place of the remaining per-document messages.
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 121, null), "", 0, Convert.ToInt32(oDsDocCheck.Tables[0].Rows[i]["IDOC_ID"].ToString()), oDsDocCheck.Tables[0].Rows[i]["DOC_DESCRIPTION"].ToString());
                                                    }
                                                }
                                                else
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 121, null));
                                                }

                                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                                return oReturncode;
                                            }
                                        }
                                    }
                                    // WBS tasks and documents reach different checkout checks, but
                                    // both report the same message 31.
                                    if (oObjectType == Wrench_Shared.CEnumerator.Objects.WBS)
                                    {
                                        oDsParam = new DataSet();
                                        // TASK_ID is the key used to read the task's revision
                                        // number.
                                        CSQLManager.MakeParm(ref oDsParam, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, iInputObjectId.ToString());

                                        oDBManager = new CDBManager(ref moBaton);
                                        // The task revision number read from WBS_DETAILS decides
                                        // whether progress closure is allowed. The
                                        // checked-out-documents check runs only when closure is
                                        // allowed.
                                        int iOutputVal = -1; oDBManager.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref iOutputVal, oDsParam);

                                        oBLWBS = new CWorkBreakdownStructure(ref moBaton);
                                        // If closure is not allowed for this revision, message 182
                                        // is returned. If it is allowed, the task's documents must
                                        // not be checked out.
                                        if (oBLWBS.IsTaskProgressClosureAllowed(iInputObjectId, iOutputVal, Wrench_Shared.CEnumerator.Task.ProgressClosure.CLOSURE))
                                        {
                                            if (oBLWBS.IsTaskDocsCheckedOut(iInputObjectId))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 31, null));
                                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                                return oReturncode;
                                            }

                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 182, null));
                                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                            return oReturncode;
                                        }


                                    }
                                    else if (oObjectType == Wrench_Shared.CEnumerator.Objects.Document)
                                    {
                                        // IsDocCheckedOut fills sCheckedOutUserId by ref. Message
                                        // 31 is added without parameters.
                                        string sCheckedOutUserId = string.Empty;
                                        CDocument oBLDocument = new CDocument(ref moBaton);

                                        if (oBLDocument.IsDocCheckedOut(iInputObjectId, ref sCheckedOutUserId))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 31, null));
                                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                            return oReturncode;
                                        }
                                    }

                                }

                                // Automation inputs are checked only when WF_TEAM_ID and STAGE_ID
                                // were loaded. Each robot id triggered on Complete must have its
                                // input in INPUT_ROBOS. The loop stops at the first missing one,
                                // so message 32 is added at most once.
                                if (bIsProcRunningVariableLoaded && RobosAvailable(iRunId, iWFTeamId, iStageId, Wrench_Shared.CEnumerator.Workflow.RobosActivateOn.Complete, ref oLstRobosId_RT) && oLstRobosId_RT.Count > 0)
                                {
                                    // Iterate to the total Re-Trigger Robos
                                    for (int i = 0; i < oLstRobosId_RT.Count; i++)
                                    {
                                        // Each robot id returned for the Complete trigger is
                                        // checked against the INPUT_ROBOS table from the caller's
                                        // input.
                                        if (!RobosInputAvailable(oLstRobosId_RT[i], oDsInput.Tables["INPUT_ROBOS"]))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 32, null));
                                            oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                            // Failure here does not return, so control reaches the
                                            // final return with Failure already set.
                                            break;
                                        }

                                    }
                                }

                            }
                            else
                            {

                                // Reached when CanUserDoThisOperation does not return Success.
                                // This method adds no message here.
                                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception text is the only parameter of message 1. Flags and messages
                // recorded before the exception stay in place.
                oLstParm = new List<string>();
                oLstParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 1, oLstParm));
                oReturncode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The finally block runs for every early return as well, so the Exit diagnosis is
                // always paired with the Enter.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);

                // Releasing these references does not touch oReturncode, and a return value from
                // inside the try block is already fixed before this block runs.
                oDtStageDetails = null;
                oDsParam = null;
                oDtRunDetails = null;
                oLstParm = null;
                oDBManager = null;
                oDiag = null;
                oBLWBS = null;
                oLstStagParam = null;
                oDsStage = null;
                oBLChange = null;
                oDsDocCheck = null;
                oCommonTools = null;
                oDtProcessDetails = null;
            }

            // Reached after the catch block or when no check returned early. It carries the
            // combined result of every check that ran.
            return oReturncode;

        }
    }
}
