/*
 * Answers workflow questions about a single object: whether it belongs to a workflow, which
 * workflow team and run it is linked to, and whether a given user may currently act on it. It also
 * validates a workflow operation's input before that operation runs. Each method pairs a
 * CDiagnostics Enter call with an Exit call in its finally block, so the Exit runs on early
 * returns and on exceptions. Every query text comes from CSQLManager by module and number and runs
 * through a CDBManager built on the shared moBaton. Failures either become messages in moBaton or
 * propagate as NucleusException, depending on whether the method has a catch block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Removes an object's link to a workflow team by running WORKFLOW query 1022 and returns
        /// ExecuteSQL's return code unchanged; any exception becomes a GENERAL_ERROR message in
        /// moBaton and the method returns Failure.
        /// </summary>
        private CEnumerator.ReturnCode ClearLinkedTaskWFTeam(int iObjectId, int iObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> sParam;
            string sQuery = string.Empty;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> sMessageParam = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // INVALID OBJECT ID
                if (iObjectId <= 0)
                {
                    // An id of zero or below is rejected; the throw lands in the catch below, so
                    // the caller gets Failure and a baton message, not an exception.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2));
                }

                // The object type goes first and the id second, the same order query 41 uses in
                // GetObjectLinkedWF and IsActiveUser.
                sParam = new List<string>();
                sParam.Add(iObjectType.ToString());
                sParam.Add(iObjectId.ToString());

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1022, sParam);
                eReturnCode = new CDBManager(ref moBaton).ExecuteSQL(sQuery);
            }
            catch (Exception oException)
            {
                sMessageParam = new List<string>();
                sMessageParam.Add(oException.Message);
                // The exception text is passed as the message parameter, so the baton holds the
                // underlying cause.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL_ERROR, 1, sMessageParam), returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                sParam = null;
                sMessageParam = null;
            }

            return eReturnCode;
        }

        /// <remarks> 
        /// Parameters :    1. Operations <Enum>            -> Operation name                               <Required>
        ///                                                    AS : CEnumerator.Workflow.Operations
        ///                    2. DsInput <DataSet>         -> Operation details                            <Required>
        /// Used To  : For the validation of the workflow Operations
        ///			   
        /// Return   : ReturnCode <Enum>
        ///				-1 -> Failure and details will be logged in CBaton
        ///				 1 -> Success
        /// </remarks>
        public CEnumerator.ReturnCode ValidateWFOperations(CEnumerator.Workflow.Operations eOperations, ref DataSet oDsInput)
        {
            // Starts as Failure so that any path that never assigns it, such as the default case,
            // returns Failure.
            CEnumerator.ReturnCode eFuncResult = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            List<string> sMessageParam = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // INVALID INPUT
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    // The input must hold an INPUT_MAIN table with at least one row, whatever the
                    // operation.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2));
                }

                // A DataSet whose Prefix is "SchemaValidated" skips ValidateInputData; any other
                // Prefix is checked first, and a Failure there returns at once, with the Exit
                // diagnosis still running in finally.
                if (oDsInput.Prefix != "SchemaValidated")
                {
                    if (ValidateInputData(eOperations, ref oDsInput) == CEnumerator.ReturnCode.Failure)
                    {
                        return eFuncResult;
                    }
                }

                // Sends the input to the validator for the operation; ASSIGN_BY_TYPE,
                // INITIALISE_EXE_SEQ, ProcessManager_Delegation and ASSIGN_TO_OTHER_STAGE pass
                // without a further check beyond the input validation above.
                switch (eOperations)
                {
                    case CEnumerator.Workflow.Operations.ASSIGN:
                        eFuncResult = ValidateAssign(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.SEND:
                        eFuncResult = ValidateSend(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.BYPASS:
                        eFuncResult = ValidateDataBypass(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.REDIRECT:
                        eFuncResult = ValidateReDirect(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.FORWARD:
                        eFuncResult = ValidateForward(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.CLOSE_ROUTE:
                        eFuncResult = ValidateCloseRoute(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.COMPLETE:
                        eFuncResult = ValidateComplete(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.HOLD:
                        eFuncResult = ValidateHold(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.RESUME:
                        eFuncResult = ValidateResume(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.ACKNOWLEDGE:
                        eFuncResult = ValidateAcknowledge(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.REGRET:
                        eFuncResult = ValidateRegret(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.MODIFY_STAGE_RESOURCE:
                        eFuncResult = ValidateModifyStageResource(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.ASSIGN_BY_TYPE:
                        eFuncResult = CEnumerator.ReturnCode.Success;
                        break;

                    case CEnumerator.Workflow.Operations.INITIALISE_EXE_SEQ:
                    // A delegation's hand-over is checked by ValidateDataDelegation in ValidateInputData above.
                    case CEnumerator.Workflow.Operations.ProcessManager_Delegation:
                        eFuncResult = CEnumerator.ReturnCode.Success;
                        break;

                    case CEnumerator.Workflow.Operations.FLUSH_WF:
                        eFuncResult = ValidateFlushWF(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.UPDATE_ROUTING_DETAILS:
                        eFuncResult = ValidateUpdateRoutingDetails(oDsInput);
                        break;

                    case CEnumerator.Workflow.Operations.ACTIVATE_STAGE:
                    case CEnumerator.Workflow.Operations.DE_ACTIVATE_STAGE:
                        // Both stage operations share one validator, which receives the operation
                        // to tell them apart.
                        eFuncResult = ValidateActivateDeActivateStage(oDsInput, eOperations);
                        break;

                    case CEnumerator.Workflow.Operations.AUTO_SEND:
                        eFuncResult = ValidateAutoSend(oDsInput);
                        break;
                    case CEnumerator.Workflow.Operations.ASSIGN_TO_OTHER_STAGE:
                        eFuncResult = CEnumerator.ReturnCode.Success;
                        break;
                    default:
                        // An operation not listed above adds WORKFLOW message 2 and leaves the
                        // result at Failure.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2), returnCode: CEnumerator.ReturnCode.Failure);
                        break;
                }
            }
            catch (Exception oException)
            {
                // An exception with an empty message adds no baton message, but the result is
                // still forced to Failure.
                if (oException.Message.Length > 0)
                {
                    sMessageParam = new List<string>();
                    sMessageParam.Add(oException.Message);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, sMessageParam), returnCode: CEnumerator.ReturnCode.Failure);
                }

                eFuncResult = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                sMessageParam = null;
            }

            return eFuncResult;
        }

        /// <remarks> 
        /// Parameters  : Object Type <Enum>                    <Required>
        ///			      Object ID                             <Required>
        /// Used To     : To Get the containing/linked workflow object for any object
        /// </remarks>
        public int GetObjectLinkedWF(CEnumerator.Objects eObjectType, int iObjectId, ref int iRunId, ref int iLinkedTaskId)
        {
            // No catch block here, so a NucleusException or a data error reaches the caller. It
            // returns a positive WF_TEAM_ID when one is found; otherwise 0 for types other than
            // TASK and ATTACH, or the last parse result: -1 when neither query returns rows, 0
            // when WF_TEAM_ID does not parse.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager;
            DataSet oDsResult;
            List<string> sParams;
            int iResult = -1;
            List<SQL> oSql = null;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // PARAMETER VALIDATION
                if (iObjectId < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2));
                }

                sParams = new List<string>();
                // The first query takes the type code from GetObjectTypeCode, while the second
                // query below takes the enum's integer value.
                sParams.Add(CSQLManager.GetObjectTypeCode(eObjectType, CEnumerator.Modules.WORKFLOW));
                sParams.Add(iObjectId.ToString());

                oSql = new List<SQL>();
                oSql.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 41), Parameter = sParams });

                // QUERY
                oDBManager = new CDBManager(ref moBaton);
                oDsResult = oDBManager.GetData(oSql, false);

                if (oDsResult == null || oDsResult.Tables.Count == 0)
                {
                    // A null result or one with no tables is an error, while an empty table just
                    // means no link was found.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA_ACCESS, 26));
                }

                // IF CONTAINING WORKFLOW IS FOUND
                if (oDsResult.Tables[0].Rows.Count > 0 && int.TryParse(oDsResult.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iResult) && iResult > 0)
                {
                    // On this path only iRunId is set; iLinkedTaskId keeps whatever value the
                    // caller passed in.
                    int.TryParse(oDsResult.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                    return iResult;
                }

                // Only tasks and attachments get the second lookup through query 42; every other
                // type ends here with 0.
                if (eObjectType != CEnumerator.Objects.TASK &&
                    eObjectType != CEnumerator.Objects.ATTACH)
                {
                    return 0;
                }

                // Fresh lists are built so that query 42 does not reuse the first query's
                // parameters, while the same CDBManager is reused.
                sParams = new List<string>();
                oSql = new List<SQL>();

                sParams.Add(Convert.ToString((int)eObjectType));
                sParams.Add(iObjectId.ToString());

                oSql.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 42), Parameter = sParams });

                oDsResult = oDBManager.GetData(oSql, false);

                if (oDsResult == null || oDsResult.Tables.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA_ACCESS, 26));
                }

                // IF CONTAINING WORKFLOW IS FOUND
                if (oDsResult.Tables[0].Rows.Count > 0 &&
                    int.TryParse(oDsResult.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iResult) && iResult > 0)
                {
                    int.TryParse(oDsResult.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                    // Here the workflow comes through a task, so that task's id is returned in
                    // iLinkedTaskId along with the run.
                    int.TryParse(oDsResult.Tables[0].Rows[0]["TASK_ID"].ToString(), out iLinkedTaskId);
                    return iResult;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);

                oDsResult = null;
                oDiag = null;
                oDBManager = null;
                sParams = null;
            }

            // Reached when query 42 found no usable row: -1 if it returned no rows, or the
            // non-positive or unparsed value otherwise.
            return iResult;
        }

        /// <remarks> 
        /// Parameters :    Object ID               <Int>           <Required>
        ///				    Object Type             <Enum>          <Required>  
        /// </remarks>
        public bool HasDirectOrIndirectWF(int iObjectId, CEnumerator.Objects eObjectType)
        {
            // Checks for a workflow from the most direct route outward: first the object's own
            // workflow, then for tasks the task's metadata and each object mapped to it. The first
            // positive RUN_ID returns true. No catch block, so errors reach the caller.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            bool bResult = false;
            DataSet oDsResults = null;
            DataSet oDsResult2 = null;
            List<string> sParams = null;
            List<string> sSQLList = null;
            string sQuery = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Ids below 1 are rejected, which is stricter than GetObjectLinkedWF.
                if (iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2));
                }

                oDBManager = new CDBManager(ref moBaton);

                // A positive result from GetObjectWF means the object was added to a workflow
                // directly, and no metadata query is needed.
                if (GetObjectWF(eObjectType, iObjectId, true) > 0)
                {
                    // Object is a directly added object
                    bResult = true;
                    return bResult;
                }
                else if (eObjectType == CEnumerator.Objects.TASK)
                {
                    // For task, check the metadata of the task and of the objects it is mapped to
                    sSQLList = new List<string>();
                    sParams = new List<string>();

                    sParams.Add(iObjectId.ToString());
                    // Both queries go out in one GetData call; the code reads mapped objects
                    // (OBJECT_ID, OBJECT_TYPE) from Tables[0] and the task's own metadata from
                    // Tables[1].
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.ATTACHMENT, 82, sParams));

                    sParams = new List<string>();
                    sParams.Add(iObjectId.ToString());
                    // Query 81 takes the object id and then a type value; here that value is the
                    // fixed 1, while the loop and the else branch pass an object type.
                    sParams.Add(1.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.ATTACHMENT, 81, sParams));

                    oDsResults = oDBManager.GetData(sSQLList, false);

                    // If WF, RUN_ID will be > 0
                    if (oDsResults.Tables[0].Select("RUN_ID > 0").Length > 0 ||
                        oDsResults.Tables[1].Select("RUN_ID > 0").Length > 0)
                    {
                        bResult = true;
                        return bResult;
                    }

                    // Check the wf membership of each mapped object
                    // If WF, RUN_ID will be > 0
                    for (int iR = 0; iR < oDsResults.Tables[0].Rows.Count; iR++)
                    {
                        oDsResult2 = new DataSet();
                        sParams = new List<string>();

                        sParams.Add(oDsResults.Tables[0].Rows[iR]["OBJECT_ID"].ToString());
                        sParams.Add(oDsResults.Tables[0].Rows[iR]["OBJECT_TYPE"].ToString());
                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ATTACHMENT, 81, sParams);

                        oDsResult2 = oDBManager.GetData(sQuery, false);

                        if (oDsResult2 == null || oDsResult2.Tables.Count < 1)
                        {
                            // Inside the loop, a missing result is an error with ATTACHMENT
                            // message 567 and not a false answer.
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ATTACHMENT, 567));
                        }

                        if (oDsResult2.Tables[0].Select("RUN_ID > 0").Length > 0)
                        {
                            bResult = true;
                            return bResult;
                        }
                    }

                    bResult = false;
                }
                else // For other objects, check its meta data
                {
                    sParams = new List<string>();
                    sParams.Add(iObjectId.ToString());
                    // Other types pass their enum integer value in query 81's type slot.
                    sParams.Add(((int)eObjectType).ToString());
                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ATTACHMENT, 81, sParams);

                    oDsResults = oDBManager.GetData(sQuery, false);

                    if (oDsResults.Tables[0].Select("RUN_ID > 0").Length > 0)
                    {
                        bResult = true;
                        return bResult;
                    }

                    bResult = false;
                }

                bResult = false;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDBManager = null;
                oDiag = null;
                oDsResults = null;
                oDsResult2 = null;
                sParams = null;
                sSQLList = null;
            }

            return bResult;
        }

        /// <remarks> 
        /// Parameters :    Object ID           <Int>           <Required>
        ///				    Object              <Enum>          <Required>  
        ///                 Login Name          <string>        <Required>
        ///				    DataSet(Output)     <DataSet>       <Required>                                  
        ///                 MoreInfo            <bool>          <Optional> 
        ///			   
        /// Used To  : To determine whether the given user can work in the workflow or not.
        /// User cannot work in the workflow if the stage is not in-progress or started in workflow
        ///			
        /// 
        /// Return   : True/False
        ///				
        /// </remarks>
        public bool IsActiveUser(int iObjectId, CEnumerator.Objects eObjectType, string sLoginName, ref DataSet oDsResult, bool bMoreInfo = false)
        {
            // The caller's oDsResult is replaced by the query results: Tables[0] holds the user's
            // rows from query 54 and Tables[1] the linked workflow from query 41. The attachment
            // path can change this shape, and bMoreInfo adds a MORE_INFO table.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            bool bResult = false;
            DataSet oDSTemp = null;
            DataTable oDtFillProcess = new DataTable();
            List<string> sParam = null;
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            int iEnforceSequenceFoStageActivatation = -1;
            int iStageApproval = -1;
            int iTaskId = -1;
            int iTaskStatus = -1;
            bool bActiveSequence = false;
            bool bLastSequence = false;
            bool bIsLastInStage = false;
            string sTaskName = "";
            List<string> sQueryArray = new List<string>();
            List<SQL> oSql = null;
            DataRow dr = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oDtFillProcess = oTools.CreateTableProcessDetails();
                // A positive id and a non-empty login name are required; otherwise WORKFLOW
                // message 2 is thrown, and with no catch block it reaches the caller.
                if (iObjectId > 0 && sLoginName != null && !string.IsNullOrEmpty(sLoginName) && sLoginName.Length > 0)
                {
                    sParam = new List<string>();
                    sParam.Add(iObjectId.ToString());
                    sParam.Add(CSQLManager.GetObjectTypeCode(eObjectType, CEnumerator.Modules.WORKFLOW));
                    sParam.Add(sLoginName);

                    oSql = new List<SQL>();
                    // FilterFields narrows query 54 to the listed columns, which include every
                    // column the bMoreInfo block below reads from the first row.
                    oSql.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 54), "RUN_ID, ROUTING_ID, ROUTING_SUB_ID, STAGE_TYPE, IS_EXTERNAL, RECEIPT_STAGE, OBJECT_ID, OBJECT_TYPE, STATUS, SENT_TO_STAGE_ID, ENFORCE_SEQUENCE_FOR_STAGE_ACTIVATION,APPROVAL_OF_STAGE,WF_TEAM_ID"), Parameter = sParam });

                    sParam = new List<string>();
                    sParam.Add(CSQLManager.GetObjectTypeCode(eObjectType, CEnumerator.Modules.WORKFLOW));
                    sParam.Add(iObjectId.ToString());
                    // Query 41 is the same linked-workflow lookup as in GetObjectLinkedWF, with
                    // type code first and id second.
                    oSql.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 41), Parameter = sParam });
                    oDsResult = new DataSet();
                    oDsResult = oDBManager.GetData(oSql, false);

                    // The user is active only when the object has a linked workflow and query 54
                    // returned at least one row for this login; a linked workflow without a user
                    // row gives false, and the attachment fallback does not run.
                    if (oDsResult != null && oDsResult.Tables.Count > 1 &&
                        oDsResult.Tables[1].Rows.Count > 0)
                    {
                        // Object belongs to a WF
                        if (oDsResult.Tables[0].Rows.Count > 0)
                        {
                            bResult = true;
                        }
                    }
                    else
                    {
                        // With no linked workflow, only an attachment gets a second chance,
                        // through the task it belongs to, which ATTACHMENT query 120 reads as
                        // TASK_ID, TASK_NAME and STATUS.
                        if (eObjectType == CEnumerator.Objects.ATTACH)
                        {
                            oDSTemp = new DataSet();
                            sParam = new List<string>();
                            sParam.Add(iObjectId.ToString());
                            oDSTemp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ATTACHMENT, 120, sParam), "TASK_ID, TASK_NAME, STATUS"), false);
                            if (oDSTemp != null && oDSTemp.Tables.Count > 0 && oDSTemp.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSTemp.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                                int.TryParse(oDSTemp.Tables[0].Rows[0]["STATUS"].ToString(), out iTaskStatus);
                                sTaskName = oDSTemp.Tables[0].Rows[0]["TASK_NAME"].ToString();
                                // A task STATUS above 1 reruns query 54 for the task. eObjectType
                                // is a value parameter, so the switch to TASK stays local.
                                // oDsResult is then replaced by a DataSet that holds only that one
                                // table.
                                if (iTaskStatus > 1)
                                {
                                    eObjectType = CEnumerator.Objects.TASK;
                                    sParam = new List<string>();
                                    sParam.Add(iTaskId.ToString());
                                    sParam.Add(CSQLManager.GetObjectTypeCode(eObjectType, CEnumerator.Modules.WORKFLOW));
                                    sParam.Add(sLoginName);
                                    oDsResult = new DataSet();
                                    oSql = new List<SQL>();
                                    oSql.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 54), "RUN_ID, ROUTING_ID, ROUTING_SUB_ID, STAGE_TYPE, IS_EXTERNAL, RECEIPT_STAGE, OBJECT_ID, OBJECT_TYPE, STATUS, SENT_TO_STAGE_ID, ENFORCE_SEQUENCE_FOR_STAGE_ACTIVATION,APPROVAL_OF_STAGE,WF_TEAM_ID"), Parameter = sParam });
                                    oDsResult = oDBManager.GetData(oSql, false);
                                    if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                                    {
                                        bResult = true;
                                    }
                                }
                                else
                                {
                                    // Otherwise a failure row with WORKFLOW message 116 is
                                    // recorded for the task and bResult stays false; the row goes
                                    // into the DataSet returned by the first query.
                                    oTools.FillProcessDetails(oDtFillProcess, 1, "Is Active Workflow User", CEnumerator.Objects.TASK, iTaskId, sTaskName, CEnumerator.ReturnCode.Failure, CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 116));

                                    // An existing PROCESS_DETAILS table is merged into instead of
                                    // added to, since a DataSet cannot hold two tables with the
                                    // same name.
                                    if (!oDsResult.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        oDsResult.Tables.Add(oDtFillProcess);
                                    }
                                    else
                                    {
                                        oDsResult.Tables["PROCESS_DETAILS"].Merge(oDtFillProcess);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2));
                }

                // The extra checks need bResult, which guarantees Tables[0] has at least one row
                // to read from.
                if (bResult)
                {
                    if (bMoreInfo)
                    {
                        int.TryParse(oDsResult.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                        int.TryParse(oDsResult.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                        int.TryParse(oDsResult.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                        int.TryParse(oDsResult.Tables[0].Rows[0]["ENFORCE_SEQUENCE_FOR_STAGE_ACTIVATION"].ToString(), out iEnforceSequenceFoStageActivatation);
                        int.TryParse(oDsResult.Tables[0].Rows[0]["APPROVAL_OF_STAGE"].ToString(), out iStageApproval);

                        // The sequence flags are only computed when APPROVAL_OF_STAGE equals 2;
                        // for any other value both stay false.
                        if (iStageApproval == 2)
                        {
                            bActiveSequence = IsUserInActiveSequence(iRunId, iRoutingId, iRoutingSubId);
                            bLastSequence = IsUserInLastSequence(iRunId, iRoutingId, iRoutingSubId);
                        }

                        // The last-in-stage check runs whatever the approval value.
                        bIsLastInStage = IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId);

                        // MORE_INFO holds a single row of 0/1 flags, so callers can read the
                        // sequence state from the returned DataSet.
                        oDsResult.Tables.Add("MORE_INFO");
                        oDsResult.Tables["MORE_INFO"].Columns.Add("IS_USER_IN_ACTIVE_SEQUENCE");
                        oDsResult.Tables["MORE_INFO"].Columns.Add("IS_USER_IN_LAST_SEQUENCE");
                        oDsResult.Tables["MORE_INFO"].Columns.Add("IS_USER_LAST_IN_STAGE");

                        dr = oDsResult.Tables["MORE_INFO"].NewRow();
                        dr["IS_USER_IN_ACTIVE_SEQUENCE"] = bActiveSequence == false ? 0 : 1;
                        dr["IS_USER_IN_LAST_SEQUENCE"] = bLastSequence == false ? 0 : 1;
                        dr["IS_USER_LAST_IN_STAGE"] = bIsLastInStage == false ? 0 : 1;
                        oDsResult.Tables["MORE_INFO"].Rows.Add(dr);
                        // AcceptChanges marks every row in the DataSet as unchanged, including the
                        // new MORE_INFO row.
                        oDsResult.AcceptChanges();
                        // With ENFORCE_SEQUENCE_FOR_STAGE_ACTIVATION equal to 1, a user outside
                        // the active sequence is turned down, while MORE_INFO is still returned.
                        // For example, with enforcement 1 and APPROVAL_OF_STAGE 3, bActiveSequence
                        // stays false and the result becomes false. Without bMoreInfo this check
                        // does not run, and the same user gets true.
                        if (iEnforceSequenceFoStageActivatation == 1 && !bActiveSequence)
                        {
                            bResult = false;
                        }
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                oDBManager = null;
                sParam = null;
                oDSTemp = null;
                dr = null;
                oTools = null;
                sQueryArray = null;
                oSql = null;
                oDtFillProcess = null;
            }

            return bResult;
        }
    }
}
