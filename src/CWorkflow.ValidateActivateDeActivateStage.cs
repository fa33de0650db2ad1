/*
 * Decides whether one stage of a workflow run may be activated or put on hold. It returns Success
 * only when every check passes; a failed check usually adds a Fatal message to moBaton.Messages
 * and returns at once. The run and stage come from INPUT_MAIN. Those IDs find the object linked to
 * the run, and that object's type and ID drive the lock, check-out and security checks that
 * follow. The hold path also checks INPUT_STAGES and INPUT_RESOURCES against predecessor stages,
 * and the activation path also checks the run's checklists. Step order matters: iObjectType,
 * iObjectID, iTeamID and iRouting_ID are set by earlier queries and read by later steps, and all
 * queries share one oCDBManager.
 */
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_FileManager;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;


namespace PelvaNix
{
    /// <summary>
    /// This class contains all the process template related operations 
    /// </summary>
    public partial class CWorkflow
    {
        #region "Private Methods"

        /// <summary>
        /// Validates activation or hold of the stage named in oDsInput for the given operation
        /// type. The result is Success, ValidationError or AllErrors. Most early exits return eRC
        /// while it still holds AllErrors; only the resource, predecessor-path and checklist
        /// failures return ValidationError.
        /// </summary>
        private CEnumerator.ReturnCode ValidateActivateDeActivateStage(DataSet oDsInput, CEnumerator.Workflow.Operations eOperationType)
        {
            // Created outside the try so the finally block can always log the Exiting trigger,
            // whichever return path is taken.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as AllErrors, so every plain "return eRC" before the last line of the try
            // reports AllErrors. It becomes Success only after all checks pass.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.AllErrors;
            CSecurity oCSecurity = null;
            CDBManager oCDBManager;
            CWorkBreakdownStructure oCWorkBreakdownStructure = null;
            CDocument oCDocument = null;
            CTools oCTools = null;
            CChecklist oCChecklist = null;
            CEnumerator.SecurityAccess eRetSecurityAccess_Checkout = CEnumerator.SecurityAccess.Deny;
            CEnumerator.SecurityAccess eRetSecurityAccess_Modify = CEnumerator.SecurityAccess.Deny;
            DataSet oDsData = null;
            DataSet oDsData1 = null;
            DataTable oDtInputtStage = null;
            DataTable oDtResourceStage = null;
            DataTable oDtRunStages = null;
            List<string> arrReplace = null;
            List<string> arrReplace1 = null;
            int iTeamID = 0;
            // Filled from INPUT_MAIN RUN_ID; -1 stays only if parsing fails, and that case returns
            // before the value is used.
            int iRunID = -1;
            int iSourceStageID = -1;
            int iDestinationStageID = -1;
            int iPathSourceStageID = -1;
            // Parsed from SOURCE_STAGE_ID of the single stage row at step 1.10.
            int iRunSourceStageID = 0;
            int iStageStatus = 0;
            // Holds the IS_COND flag of the stage row; a true value rejects the operation as a
            // conditional stage.
            int iIsOJT = 0;
            // On the hold path this holds the stage approval-type property, not a user, and is
            // later cast to StageApprovalType.
            int iUserID = -1;
            int iObjectID = -1;
            int iObjectType = -1;
            // Taken from the Created stage row at step 1.6. It is the key that
            // GetRunStageProperties and GetStageHeldUser use in the activation checks.
            int iRouting_ID = 0;
            // Reused twice: first it marks that the stage row is in Created status, then on the
            // hold path it receives the result of ValidateNextStageResource.
            bool bIsValidated = false;
            bool bIsLock = false;
            bool bIsCheckedOut = false;
            string sHeldUser = string.Empty;
            string sCurVersionFileName = string.Empty;
            string sOperationText = string.Empty;
            string sOperationText_2 = string.Empty;
            #region "Validation"

            try
            {
                // Entering is logged first inside the try; the matching Exiting call sits in the
                // finally block.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);
                // A null DataSet is rejected before any table is indexed. A missing INPUT_MAIN
                // table or an empty one makes the next lines throw, and the catch block turns that
                // into the generic validation message.
                if (oDsInput == null)  //input null
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Supplied_Input_Data_Incorrect, null, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                // RUN_ID and STAGE_ID must both parse as integers, so a value like "12a" in either
                // column rejects the input with Supplied_Input_Data_Incorrect.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunID) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), out iSourceStageID))
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Supplied_Input_Data_Incorrect, null, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }

                // Picks the two localized operation texts that later messages insert as
                // parameters. sOperationText names the operation, and sOperationText_2 is added
                // only to the Stage_Not_Created message. Any operation other than ActivateStage or
                // HoldStage is rejected here.
                if (eOperationType == CEnumerator.Workflow.Operations.ActivateStage)
                {
                    sOperationText = (CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.ActivateStage, null, (int)CEnumerator.Languages.Default)).ToString();
                    sOperationText_2 = (CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.ActivateStage_Do, null, (int)CEnumerator.Languages.Default)).ToString();
                }
                else if (eOperationType == CEnumerator.Workflow.Operations.HoldStage)
                {
                    sOperationText = (CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.HoldStage, null, (int)CEnumerator.Languages.Default)).ToString();
                    sOperationText_2 = (CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.HoldStage_Do, null, (int)CEnumerator.Languages.Default)).ToString();
                }
                else
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Supplied_Input_Data_Incorrect, null, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }


                // Looks up the run's workflow metadata with RUN_ID as the only SQL replacement
                // value, naming the fields OBJECT_ID, OBJECT_TYPE and WF_TEAM_ID. oCDBManager is
                // created once here and reused for every later query.
                arrReplace1 = new List<string>();
                arrReplace1.Add(iRunID.ToString());
                oCDBManager = new CDBManager(ref moBaton);
                oDsData1 = oCDBManager.GetData(CSQLManager.FilterFields(
                                CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.SQL.GetProcessWFMetaData_1, (List<string>)arrReplace1), "OBJECT_ID,OBJECT_TYPE,WF_TEAM_ID"),
                                false);
                // No dataset, no table, no row or an unparsable object ID all give
                // Workflow_Type_Not_Valid. OBJECT_TYPE arrives as text, goes through
                // CSQLManager.GetObjectTypeId, and the result is parsed back to an int for the
                // switch below.
                if (oDsData1 == null ||
                    oDsData1.Tables.Count <= 0 ||
                    oDsData1.Tables[0].Rows.Count <= 0 ||
                    !int.TryParse(oDsData1.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectID) ||
                    !int.TryParse(CSQLManager.GetObjectTypeId(oDsData1.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out iObjectType))
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Workflow_Type_Not_Valid, null, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                // The parse result is ignored; if WF_TEAM_ID is not numeric, iTeamID keeps 0 and
                // that value is passed to GetWorkflowType.
                int.TryParse(oDsData1.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamID);
                // Both operations need a Sequential workflow; any other type ends here with
                // Stage_Hold_Not_Possible, worded with the operation text.
                if ((CEnumerator.Workflow.WorkflowType)this.GetWorkflowType(iTeamID) != CEnumerator.Workflow.WorkflowType.Sequential)
                {
                    arrReplace = new List<string>();
                    arrReplace.Add(sOperationText);
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Stage_Hold_Not_Possible, arrReplace, (int)CEnumerator.Languages.Default),
                    string.Empty,
                    -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                //1.3
                if ((CEnumerator.Workflow.Status)this.GetWFRunStatus(iRunID) != CEnumerator.Workflow.Status.Created)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Activate_Run_Status_Not_Valid, null, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                //1.4
                switch (iObjectType)
                {
                    case (int)CEnumerator.Objects.DOCUMENT:
                        oCDocument = new CDocument(ref moBaton);
                        // GetStatus is called once per compared value, so a document can be
                        // queried twice when the first comparison is false.
                        if (oCDocument.GetStatus(iObjectID) == CEnumerator.Document.Status.Released_STD ||
                            oCDocument.GetStatus(iObjectID) == CEnumerator.Document.Status.Released_NON_STD)
                        {
                            bIsLock = true;
                        }
                        else
                        {
                            bIsLock = false;
                        }
                        break;
                    case (int)CEnumerator.Objects.TASK:
                        oCWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                        // Up to three GetStatus_Task calls are made, one per status compared, and
                        // the || stops at the first match.
                        if (oCWorkBreakdownStructure.GetStatus_Task(iObjectID) == CEnumerator.Task.Status.Completed ||
                            oCWorkBreakdownStructure.GetStatus_Task(iObjectID) == CEnumerator.Task.Status.Closed ||
                            oCWorkBreakdownStructure.GetStatus_Task(iObjectID) == CEnumerator.Task.Status.Cancelled)
                        {
                            bIsLock = true;
                        }
                        else
                        {
                            bIsLock = false;
                        }
                        break;
                    case (int)CEnumerator.Objects.CHANGEMGMT_CR:
                        {
                            CChangeManagement oCChangeManagement = new CChangeManagement(ref moBaton);
                            bIsLock = (oCChangeManagement.GetStatus_CR(iObjectID) == CEnumerator.ChangeProposal.Status.Approval_Process_Closed ? true : false);
                        }
                        break;
                    case (int)CEnumerator.Objects.CHANGEMGMT_CN:
                        {
                            CChangeManagement oCChangeManagement = new CChangeManagement(ref moBaton);
                            bIsLock = (oCChangeManagement.GetStatus_CN(iObjectID) == CEnumerator.ChangeNote.Status.Approval_Process_Closed_for_Issuing ? true : false);
                        }
                        break;
                    case (int)CEnumerator.Objects.ACTION_ITEM:
                        {
                            CMinutesOfMeeting oCMinutesOfMeeting = new CMinutesOfMeeting(ref moBaton);
                            bIsLock = (oCMinutesOfMeeting.GetStatus_ActionItem(iObjectID) == CEnumerator.ActionItem.Status.Completed ? true : false);
                        }
                        break;
                    case (int)CEnumerator.Objects.PART:
                        {
                            CPart oCPart = new CPart(ref moBaton);
                            bIsLock = (oCPart.GetStatus(iObjectID) == CEnumerator.Part.Status.Closed ? true : false);
                        }
                        break;
                    case (int)CEnumerator.Objects.PRODUCT_STRUCTURE:
                        {
                            CProductStructure oCProductStructure = new CProductStructure(ref moBaton);
                            bIsLock = (oCProductStructure.GetStatus(iObjectID) == CEnumerator.ProductStructure.Status.Closed ? true : false);
                        }
                        break;
                    default:
                        break;
                }
                // A locked object stops the operation with a Fatal message.
                if (bIsLock)
                {
                    arrReplace = new List<string>();
                    // The object type goes into the message as its enum name. An int with no
                    // matching enum member would print as its number.
                    arrReplace.Add(Convert.ToString((CEnumerator.Objects)iObjectType));
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Activate_Cannot_Active_Object_Source_Already_In_Lock_Status, arrReplace, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                //1.5
                //get the current stage status
                arrReplace1 = new List<string>();
                arrReplace1.Add(iRunID.ToString());
                arrReplace1.Add(iSourceStageID.ToString());
                oDsData = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.SQL.GetRunStages_2, (List<string>)arrReplace1),
                                            false);
                // Only a missing dataset or table counts as a failure here. An empty table passes,
                // and bIsValidated then stays false.
                if (oDsData == null || oDsData.Tables.Count <= 0)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Can_Not_Get_Current_Stage_Info, null, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                //1.6 
                if (oDsData.Tables[0].Rows.Count > 0 &&
                    int.TryParse(oDsData.Tables[0].Rows[0]["STAGE_STATUS"].ToString(), out iStageStatus) &&
                    iStageStatus == (int)CEnumerator.Workflow.StageStatus.Created)
                {
                    int.TryParse(oDsData.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRouting_ID);
                    bIsValidated = true;
                }

                // Activation needs the stage to be in Created status. Hold is the reverse: it is
                // refused when the stage is Created and allowed for any other result, including no
                // row at all.
                if (eOperationType == CEnumerator.Workflow.Operations.ActivateStage && !bIsValidated)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Can_Not_Activate_Stage_In_Current_Status, null, (int)CEnumerator.Languages.Default),
                    string.Empty,
                    -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                if (eOperationType == CEnumerator.Workflow.Operations.HoldStage)
                {
                    if (bIsValidated)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Can_Not_Hold_Stage_In_Current_Status, null, (int)CEnumerator.Languages.Default),
                        string.Empty,
                        -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                        null, CEnumerator.ReturnCode.ValidationError, null);
                        return eRC;
                    }
                }

                //1.7 
                //get current stage information
                if (eOperationType == CEnumerator.Workflow.Operations.ActivateStage)
                {
                    // Activation only: fetches the run stage properties for the routing ID found
                    // at step 1.6. On failure the message receives arrReplace as it was last set;
                    // if no earlier step filled it, that is null.
                    if (this.GetRunStageProperties(iRunID, iRouting_ID, ref oDtRunStages) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Can_Not_Get_Run_Stage_Properties, arrReplace, (int)CEnumerator.Languages.Default),
                            string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                            null, CEnumerator.ReturnCode.ValidationError, null);
                        return eRC;
                    }
                    // int.Parse throws on a non-numeric IS_HELD, and the catch block reports that.
                    // A held stage blocks activation only when GetStageHeldUser succeeds and
                    // returns a non-blank name. Otherwise activation continues even though IS_HELD
                    // is true.
                    if (int.Parse(oDtRunStages.Rows[0]["IS_HELD"].ToString()) == (int)CEnumerator.BooleanFlag.TrueValue)
                    {
                        if (this.GetStageHeldUser(iRunID, iRouting_ID, ref sHeldUser) == CEnumerator.ReturnCode.Success &&
                            sHeldUser.Trim().Length > 0)
                        {
                            arrReplace = new List<string>();
                            arrReplace.Add(sOperationText);
                            arrReplace.Add(sHeldUser.Trim());
                            moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Stage_Is_On_Hold_Process_Stage_Activation_Halted, arrReplace, (int)CEnumerator.Languages.Default),
                            string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                            null, CEnumerator.ReturnCode.ValidationError, null);
                            return eRC;
                        }
                    }

                    //1.9 
                    if (iObjectType == (int)CEnumerator.Objects.TASK)
                    {
                        oCWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                        bIsCheckedOut = oCWorkBreakdownStructure.IsTaskDocsCheckedOut(iObjectID, string.Empty);
                    }
                    else if (iObjectType == (int)CEnumerator.Objects.DOCUMENT)
                    {
                        oCDocument = new CDocument(ref moBaton);
                        bIsCheckedOut = oCDocument.IsDocCheckedOut(iObjectID, ref sCurVersionFileName);
                    }
                    if (bIsCheckedOut)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Stage_Is_Left_As_Check_Out_Process_Stage_Activation_Halted, null, (int)CEnumerator.Languages.Default),
                        string.Empty,
                        -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                        null, CEnumerator.ReturnCode.ValidationError, null);
                        return eRC;
                    }
                }
                //1.10
                //Security Check Begins Here
                //SECURITY
                arrReplace1 = new List<string>();
                arrReplace1.Add(iRunID.ToString());
                arrReplace1.Add(iSourceStageID.ToString());
                oDsData = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.SQL.GetRunStages_3, (List<string>)arrReplace1),
                                            false);
                // No stage row gives Stage_Not_Created, worded with both operation texts.
                if (oDsData == null ||
                    oDsData.Tables.Count <= 0 ||
                    oDsData.Tables[0].Rows.Count <= 0)
                {
                    arrReplace = new List<string>();
                    arrReplace.Add(sOperationText);
                    arrReplace.Add(sOperationText_2);

                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Stage_Not_Created, arrReplace, (int)CEnumerator.Languages.Default),
                    string.Empty,
                    -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                // More than one row gives the multiple-instances message. So from here on Rows[0]
                // is the only stage row.
                if (oDsData.Tables[0].Rows.Count > 1)
                {
                    arrReplace = new List<string>();
                    arrReplace.Add(sOperationText);
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Can_Not_Start_Ongoing_Multiple_Instances_Of_Stage, arrReplace, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                // Both parse results are ignored. A non-numeric IS_COND leaves iIsOJT at 0, so the
                // stage is then treated as not conditional.
                int.TryParse(oDsData.Tables[0].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iRunSourceStageID);
                int.TryParse(oDsData.Tables[0].Rows[0]["IS_COND"].ToString(), out iIsOJT);

                if (iIsOJT == (int)CEnumerator.BooleanFlag.TrueValue)
                {
                    arrReplace = new List<string>();
                    arrReplace.Add(sOperationText);
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Can_Not_Validate_Conditional_Stage, arrReplace, (int)CEnumerator.Languages.Default),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                    null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                // Each object type is checked for two rights for the logged-in user: a view-style
                // right stored in eRetSecurityAccess_Checkout and an edit-style right stored in
                // eRetSecurityAccess_Modify. Action items pass the lock switch but have no branch
                // here, so they fall into the final else and are rejected as incorrect input.
                oCSecurity = new CSecurity(ref moBaton);
                if (iObjectType == (int)CEnumerator.Objects.DOCUMENT)
                {
                    eRetSecurityAccess_Checkout = oCSecurity.CheckSecurity<CEnumerator.Document.Security>((CEnumerator.Objects)(iObjectType), iObjectID, CEnumerator.Document.Security.View_Only_if_My_Document_or_Released, moBaton.msLoginName, false);
                    eRetSecurityAccess_Modify = oCSecurity.CheckSecurity<CEnumerator.Document.Security>((CEnumerator.Objects)(iObjectType), iObjectID, CEnumerator.Document.Security.Edit_Only_if_Suspended, moBaton.msLoginName, false);
                }
                else if (iObjectType == (int)CEnumerator.Objects.TASK)
                {

                    eRetSecurityAccess_Checkout = oCSecurity.CheckSecurity<CEnumerator.Task.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.Task.Security.View_Only_If_Assigned_Or_Task_Completed_Or_Closed_Or_Cancelled, moBaton.msLoginName, false);
                    eRetSecurityAccess_Modify = oCSecurity.CheckSecurity<CEnumerator.Task.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.Task.Security.Edit_Only_If_Task_Suspended, moBaton.msLoginName, false);

                }
                else if (iObjectType == (int)CEnumerator.Objects.CHANGEMGMT_CN)
                {
                    eRetSecurityAccess_Checkout = oCSecurity.CheckSecurity<CEnumerator.ChangeNote.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.ChangeNote.Security.View_CN_Only_If_Sender_Or_CN_Approved_Or_CN_Compiled, moBaton.msLoginName, false);
                    eRetSecurityAccess_Modify = oCSecurity.CheckSecurity<CEnumerator.ChangeNote.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.ChangeNote.Security.Edit_CN_Only_If_Responsible_Person_And_CN_Status_Suspended_Or_CN_Rejected, moBaton.msLoginName, false);
                }
                else if (iObjectType == (int)CEnumerator.Objects.CHANGEMGMT_CR)
                {
                    eRetSecurityAccess_Checkout = oCSecurity.CheckSecurity<CEnumerator.ChangeProposal.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.ChangeProposal.Security.View_CR_Only_If_Sender_Or_CR_Approved_Or_CR_Compiled, moBaton.msLoginName, false);
                    eRetSecurityAccess_Modify = oCSecurity.CheckSecurity<CEnumerator.ChangeProposal.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.ChangeProposal.Security.Edit_CR_Only_If_Responsible_Person_And_CR_Status_Suspended_Or_CR_Rejected, moBaton.msLoginName, false);
                }
                else if (iObjectType == (int)CEnumerator.Objects.PART)
                {
                    eRetSecurityAccess_Checkout = oCSecurity.CheckSecurity<CEnumerator.Part.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.Part.Security.View_Only_If_Part_Initialized, moBaton.msLoginName, false);
                    eRetSecurityAccess_Modify = oCSecurity.CheckSecurity<CEnumerator.Part.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.Part.Security.Edit_Only_If_Part_Step_Approved, moBaton.msLoginName, false);
                }
                else if (iObjectType == (int)CEnumerator.Objects.PRODUCT_STRUCTURE)
                {
                    eRetSecurityAccess_Checkout = oCSecurity.CheckSecurity<CEnumerator.ProductStructure.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.ProductStructure.Security.View_Only_If_Assembly_Created, moBaton.msLoginName, false);
                    eRetSecurityAccess_Modify = oCSecurity.CheckSecurity<CEnumerator.ProductStructure.Security>(
                                                    (CEnumerator.Objects)iObjectType, iObjectID, CEnumerator.ProductStructure.Security.CanEdit, moBaton.msLoginName, false);
                }
                else
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Supplied_Input_Data_Incorrect, null, (int)CEnumerator.Languages.Default),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                        null, CEnumerator.ReturnCode.ValidationError, null);
                    return eRC;
                }
                // Both access results must be exactly Edit. Otherwise the method returns AllErrors
                // here without adding a message of its own.
                if (eRetSecurityAccess_Checkout != CEnumerator.SecurityAccess.Edit ||
                    eRetSecurityAccess_Modify != CEnumerator.SecurityAccess.Edit)
                {
                    return eRC;
                }

                //6
                if (eOperationType == CEnumerator.Workflow.Operations.HoldStage)
                {
                    if ((CEnumerator.Workflow.WorkflowType)this.GetWorkflowType(iTeamID) == CEnumerator.Workflow.WorkflowType.Sequential)
                    {
                       
                        //RESOURCE_TYPE 
                        iUserID = this.GetTeamStageProperty(CEnumerator.Workflow.StageProperty.StageApprovalType, iTeamID,
                                    int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString()));
                    }
                    // The new stage resources in INPUT_RESOURCES must pass
                    // ValidateNextStageResource for that approval type. Both a non-Success return
                    // and a false result return ValidationError, with no message added here.
                    if (!(this.ValidateNextStageResource(oDsInput.Tables["INPUT_RESOURCES"], (CEnumerator.Workflow.StageApprovalType)iUserID, ref bIsValidated) == CEnumerator.ReturnCode.Success &&
                    bIsValidated))
                    {
                        return CEnumerator.ReturnCode.ValidationError;
                    }

                    // Keeps the INPUT_STAGES rows whose PROCESS_ID equals the PROCESS_ID in
                    // INPUT_MAIN. CopyToDataTable throws when no row matches, and the catch block
                    // reports that failure.
                    oDtInputtStage = oDsInput.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()).CopyToDataTable();

                    // Walks the predecessors of the first matched stage to fill oDtResourceStage
                    // and the destination and path source stage IDs. A return value of -1 is
                    // treated as failure and reported as User_Not_Associated_With_Souce_Stages.
                    if ((int)this.PathFinder(ref oDtResourceStage, iTeamID,
                                    int.Parse(oDtInputtStage.Rows[0]["STAGE_ID"].ToString()), CEnumerator.Workflow.Predecessor_Successor.Predecessor, ref iDestinationStageID, ref iPathSourceStageID, iRunID, 0, null)
                    == -1)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.User_Not_Associated_With_Souce_Stages, null, (int)CEnumerator.Languages.Default),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                        null, CEnumerator.ReturnCode.ValidationError, null);
                        return CEnumerator.ReturnCode.ValidationError;
                    }
                    // Any path row with STATUS 0 whose destination is a stage other than the
                    // source stage blocks the hold. Example: with iSourceStageID 12, a row (STATUS
                    // 0, DESTINATION_STAGE_ID 12) is ignored, but a row (STATUS 0,
                    // DESTINATION_STAGE_ID 15) gives Source_Stages_Are_Not_Closed.
                    if (oDtResourceStage.Select("STATUS=0 AND DESTINATION_STAGE_ID <>" + iSourceStageID).Length > 0)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Source_Stages_Are_Not_Closed, null, (int)CEnumerator.Languages.Default),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                        null, CEnumerator.ReturnCode.ValidationError, null);
                        return CEnumerator.ReturnCode.ValidationError;
                    }
                }
                //7
                oCTools = new CTools(ref moBaton);
                if (oDsInput != null && oDsInput.Tables.Contains("INPUT_RESOURCES"))
                {
                    for (int iInd = 0; iInd < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; iInd++)
                    {
                        if (oDsInput.Tables["INPUT_RESOURCES"].Rows[iInd]["PLAN_DATE"] != DBNull.Value)
                        {
                            // Only a plan date strictly earlier than the value from GetDate at day
                            // accuracy fails; an equal one passes. The first failing row stops the
                            // loop.
                            if (Convert.ToDateTime(oDsInput.Tables["INPUT_RESOURCES"].Rows[iInd]["PLAN_DATE"].ToString()) <
                                Convert.ToDateTime(oCTools.GetDate(CEnumerator.TimeAccuracy.Day)))
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Time_Is_Lesser_Than_Current_Time, null, (int)CEnumerator.Languages.Default),
                                string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                                null, CEnumerator.ReturnCode.ValidationError, null);
                                return eRC;
                            }
                        }
                    }
                }
                //6 
                if (eOperationType == CEnumerator.Workflow.Operations.ActivateStage)
                {
                    arrReplace1 = new List<string>();
                    arrReplace1.Add(iRunID.ToString());
                    arrReplace1.Add(iSourceStageID.ToString());
                    oDsData1 = new DataSet();
                    oDsData1 = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.SQL.RunCheckList, (List<string>)arrReplace1),
                                    false);
                    if (oDsData1 != null && oDsData1.Tables.Count > 0 && oDsData1.Tables[0].Rows.Count > 0)
                    {
                        oCChecklist=new CChecklist(ref moBaton);
                        for (int iInd = 0; iInd < oDsData1.Tables[0].Rows.Count; iInd++)
                        {
                            // Each row's checklist is validated for its routing ID and user, with
                            // workflow as the item source. Auto-close is true only when INPUT_MAIN
                            // has an AUTO_CLOSE_CHECKLIST column whose first-row value is the
                            // string "1". The first -1 result returns ValidationError, with no
                            // message added here.
                            if ((int)oCChecklist.ValidateCheckList(Convert.ToInt32(oDsData1.Tables[0].Rows[iInd]["ROUTING_ID"].ToString()), (int)CEnumerator.ChecklistItemSource.Workflow, 
                                Convert.ToInt32(oDsData1.Tables[0].Rows[iInd]["USER_ID"].ToString()),
                                (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"].ToString().Equals("1")) ? (int)CEnumerator.BooleanFlag.TrueValue : (int)CEnumerator.BooleanFlag.FalseValue)
                                == -1)
                            {
                                eRC = CEnumerator.ReturnCode.ValidationError;
                                return eRC;
                            }
                        }
                    }
                }
                // Reached only when no check returned early, so Success means every step above
                // passed for this operation.
                eRC = CEnumerator.ReturnCode.Success;

            }
            catch (System.Exception ex)
            {
                // Any exception inside the try, such as a missing table, a failed int.Parse or an
                // empty CopyToDataTable, is reported with its message text. eRC is still AllErrors
                // on this path, and that is the value returned.
                arrReplace = new List<string>();
                arrReplace.Add(ex.Message);
                moBaton.Messages.Add(
                CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKFLOW, (int)CEnumerator.Workflow.Message.Validate_Activate_DeActivate_Stage, arrReplace, (int)CEnumerator.Languages.Default),
                string.Empty,
                -1, -1, string.Empty, (int)CEnumerator.MessagePriority.MustResolve, null, CEnumerator.MessageType.Fatal,
                null, CEnumerator.ReturnCode.ValidationError, null);

            }

            finally
            {

                // Runs on every exit, including each early return from the try, so the Exiting
                // trigger always pairs with the Entering call made at the start of the try.
                oDsData = null;  oDsData1 = null; oDtInputtStage = null; oDtResourceStage = null; oDtRunStages = null; arrReplace1 = null;
                oCDBManager = null;
                oCSecurity = null;
                oCDocument = null;
                oCWorkBreakdownStructure = null;
                arrReplace = null;
                oCTools = null;
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);

            }

            #endregion
            // Reached only after the catch block, with eRC still AllErrors; every other path has
            // already returned inside the try.
            return eRC;
        }

        #endregion
    }
}
