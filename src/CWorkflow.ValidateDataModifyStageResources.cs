/*
 * Checks the input DataSet for each workflow action before that action runs: forward, hold,
 * percentage update, stage-resource change, redirect, regret, resume, flush and clear outbox. Each
 * method returns Succeed or Failed. Most methods pass named tables such as INPUT_MAIN and
 * comma-separated column lists to CTools.ValidateInputDataTable, collect its messages in a local
 * list, and merge them into moBaton.Messages in a finally block. The stage-resource and redirect
 * checks then run cross-table rules over the validated tables. The flush check also confirms in
 * the database that the run exists. Every method brackets its work with entering and exiting
 * diagnosis calls on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Validates the forward action. INPUT_MAIN, INPUT_RESOURCES and INPUT_MAIL must each pass
        /// CTools validation for the result to be Succeed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataForward(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts at Failed, so any path that leaves early, or any exception, returns Failed
            // unless a success branch overrides it.
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;
            bool inputMainValidated = false;
            bool inputResourceValidated = false;
            bool inputMailValidated = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                // A null DataSet skips all table checks and queues a single message directly on
                // the baton.
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    // Fewer than three tables only queues a message. Validation still goes on, and
                    // the result depends on the three table checks below.
                    if (odsInputData.Tables.Count < 3)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ALERT_DATE,DUE_DATE,PROGRESS_AND_CLOSURE,ROUTING_COMMENTS,TASK_FOR_FORWARD_USER,FORWARD_PURPOSE_ID";
                    validFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    // Each table is validated in its own statement, so all three checks run even
                    // if an earlier one fails. Messages for every table build up in oMessages.
                    inputMainValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields, null);

                    inputDataTableName = "INPUT_RESOURCES";
                    requiredFields = "PROCESS_ID,LOGIN_NAME,CAN_FORWARD,PLAN_DATE";
                    validFields = "PROCESS_ID,LOGIN_NAME";
                    inputResourceValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields, null);

                    inputDataTableName = "INPUT_MAIL";
                    requiredFields = "PROCESS_ID,MAIL_SUBJECT,MAIL_CONTENT";
                    // INPUT_MAIL is given only the required-column list; its second list is passed
                    // as null.
                    inputMailValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, null, null);

                    // Non-short-circuit & is used, but the three flags are already computed, so
                    // the only effect is that all three must be true.
                    if (inputMainValidated & inputResourceValidated & inputMailValidated)
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    // In this branch oMessages stays null, so the finally block forwards nothing
                    // extra.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                // Only the exception text is recorded. rtnCode keeps whatever value it held, which
                // is Failed unless the exception came after the success assignment.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Runs on every exit path, so messages gathered before an exception still reach
                // the caller through moBaton.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMessages = null;
                oDiag = null;
            }
            return rtnCode;
        }

        /// <summary>
        /// Validates the hold action. Only INPUT_MAIN is checked, and the same five columns make up
        /// both lists.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataHold(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    // Unlike Forward, only an empty DataSet queues the table-count message,
                    // because a single table is expected.
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    validFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    // Calls the overload without the trailing null argument. Its boolean result
                    // alone decides success.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields))
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMessages = null;
                oDiag = null;
            }
            return rtnCode;
        }

        /// <summary>
        /// Validates a percentage update on an object. Only INPUT_MAIN is checked, and
        /// PERCENTAGE_DROPPED appears only in the required list.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataPercentageUpdation(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    // Five required columns against four in the second list; PERCENTAGE_DROPPED is
                    // left out of the latter.
                    requiredFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,PERCENTAGE,PERCENTAGE_DROPPED";
                    validFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,PERCENTAGE";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields))
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMessages = null;
                oDiag = null;
            }
            return rtnCode;
        }
        /// <summary>
        /// Validates changes to the resources of a stage. INPUT_MAIN and INPUT_RESOURCES must pass
        /// CTools validation. Each resource row linked to a main row by PROCESS_ID is then checked
        /// against the rule for its operation code.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataModifyStageResources(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<string> messageParams = null;
            List<CMessage> odsMessages = null;
            DataRow[] dtSelectRows;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;
            CMessage validateMessage = null;
            bool isInputMainExists = false;
            bool isInputResourceExists = false;
            // Starts true and is only ever set to false. One bad resource row anywhere fails the
            // whole call.
            bool isValid = true;
            // Scratch output for the int.TryParse calls on ROUTING_SUB_ID. Its value after a
            // failed parse is ignored because of the short-circuit tests.
            int tmpValue = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    odsMessages = new List<CMessage>();
                    // Two tables are expected here, INPUT_MAIN and INPUT_RESOURCES.
                    if (odsInputData.Tables.Count < 2)
                    {
                        odsMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,STAGE_ID,ROUTING_COMMENTS";

                    // PROCESS_ID is in the required list but not in this second list.
                    validFields = "RUN_ID,STAGE_ID,ROUTING_COMMENTS";
                    isInputMainExists = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields, validFields);

                    inputDataTableName = "INPUT_RESOURCES";
                    requiredFields = "PROCESS_ID,ROUTING_SUB_ID,LOGIN_NAME,RESOURCE_TYPE,ADD_UPDATE_DELETE_REOPEN,SEQUENCE,PLAN_DATE";

                    validFields = "PROCESS_ID,ADD_UPDATE_DELETE_REOPEN";
                    isInputResourceExists = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields, validFields);

                    // Per-row rules run only when both tables passed, because they index both
                    // tables by name and read their columns.
                    if (isInputMainExists && isInputResourceExists)
                    {
                        // Each INPUT_MAIN row gets at most one message added at the end of its
                        // pass, whatever the number of failing resource rows.
                        for (int iRows = 0; iRows < odsInputData.Tables["INPUT_MAIN"].Rows.Count; iRows++)
                        {
                            // The filter is built by concatenating the raw PROCESS_ID text. For
                            // example, main row PROCESS_ID 7 gives "PROCESS_ID=7" and selects
                            // every resource row of that process.
                            dtSelectRows = odsInputData.Tables["INPUT_RESOURCES"].Select("PROCESS_ID=" + odsInputData.Tables["INPUT_MAIN"].Rows[iRows]["PROCESS_ID"].ToString());
                            for (int j = 0; j < dtSelectRows.Length; j++)
                            {
                                // int.Parse throws on a non-numeric code. The catch block then
                                // records the exception and the method returns Failed. Codes that
                                // match none of the four operation types are passed over.
                                if (int.Parse(dtSelectRows[j]["ADD_UPDATE_DELETE_REOPEN"].ToString()) == (int)CEnumerator.MatrixListItemOperationType.Update)
                                {
                                    // For Update, the row fails only when both identifiers are
                                    // missing. With ROUTING_SUB_ID "0" and a non-empty LOGIN_NAME,
                                    // the TryParse succeeds with 0, so the first clause is true,
                                    // but the login length is above 0 and the row passes.
                                    if ((!int.TryParse(dtSelectRows[j]["ROUTING_SUB_ID"].ToString(), out tmpValue) || tmpValue <= 0) && dtSelectRows[j]["LOGIN_NAME"].ToString().Length <= 0)
                                    {
                                        validateMessage = CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_MODIFYSTAGERESOURCE, 244);
                                        isValid = false;
                                    }
                                }
                                else if (int.Parse(dtSelectRows[j]["ADD_UPDATE_DELETE_REOPEN"].ToString()) == (int)CEnumerator.MatrixListItemOperationType.Add)
                                {
                                    // For Add, both identifiers are needed. The same row with
                                    // ROUTING_SUB_ID "0" fails because tmpValue is 0, even though
                                    // a login is given.
                                    if (!int.TryParse(dtSelectRows[j]["ROUTING_SUB_ID"].ToString(), out tmpValue) || tmpValue <= 0 || dtSelectRows[j]["LOGIN_NAME"].ToString().Length <= 0)
                                    {
                                        validateMessage = CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_MODIFYSTAGERESOURCE, 244);
                                        isValid = false;
                                    }
                                }
                                else if (int.Parse(dtSelectRows[j]["ADD_UPDATE_DELETE_REOPEN"].ToString()) == (int)CEnumerator.MatrixListItemOperationType.Remove)
                                {
                                    //Login Name should exist when Deleting the Routingsub
                                    if (dtSelectRows[j]["LOGIN_NAME"].ToString().Length < 1)
                                    {
                                        // For Remove, only LOGIN_NAME is checked; ROUTING_SUB_ID
                                        // may be absent.
                                        validateMessage = CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_MODIFYSTAGERESOURCE, 245, messageParams);
                                        isValid = false;
                                    }

                                }
                                else if (int.Parse(dtSelectRows[j]["ADD_UPDATE_DELETE_REOPEN"].ToString()) == (int)CEnumerator.MatrixListItemOperationType.Reopen)
                                {
                                    //RoutingSubid should exist when REOPENING the Routingsub
                                    if (!int.TryParse(dtSelectRows[j]["ROUTING_SUB_ID"].ToString(), out tmpValue) || tmpValue <= 0)
                                    {
                                        // For Reopen, only ROUTING_SUB_ID must parse to a positive
                                        // integer. "abc", "0" and "-3" all fail.
                                        validateMessage = CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_MODIFYSTAGERESOURCE, 246, messageParams);
                                        isValid = false;
                                    }

                                }
                            }
                            // If several rows of one process fail, validateMessage keeps only the
                            // last one assigned. It is reset after queuing so the next main row
                            // starts with none.
                            if (validateMessage != null && validateMessage.Length > 0)
                            {
                                odsMessages.Add(validateMessage);
                                validateMessage = null;
                            }
                        }
                    }
                    // All three flags must hold. A resource row that failed its operation rule
                    // fails the call even when both tables passed CTools validation.
                    if (isInputMainExists & isInputResourceExists & (isValid))
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (odsMessages != null && odsMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(odsMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                odsMessages = null;
                oDiag = null;
                messageParams = null;
            }
            return rtnCode;
        }
        /// <summary>
        /// Validates a redirect. It checks five tables, checks that the target stage is valid for
        /// the run, and requires every process's target stage to have an external-operation
        /// resource.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataReDirect(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            DataRow[] dtSelectRows;
            List<CMessage> odsMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;
            bool inputMainValidated = false;
            bool inputStagesValidated = false;
            bool inputResourcesValidated = false;
            bool inputRobosValidated = false;
            bool inputMailValidated = false;
            // Counts main rows whose target stage lacks a resource of the ExternalOperation type.
            // Any count above zero queues one message and fails the resource check.
            int noSpecialResourceInExternalOperation = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    odsMessages = new List<CMessage>();
                    // Five tables are expected: main, stages, resources, robos and mail.
                    if (odsInputData.Tables.Count < 5)
                    {
                        odsMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID";
                    validFields = "PROCESS_ID,RUN_ID,ROUTING_ID";
                    inputMainValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields, validFields);

                    inputDataTableName = "INPUT_STAGES";
                    requiredFields = "PROCESS_ID,STAGE_ID,TASK_FOR_NEXT_STAGE,TASK_FOR_NEXT_STAGE_CC_USER,ROUTING_COMMENTS";
                    validFields = "PROCESS_ID,STAGE_ID,ROUTING_COMMENTS";
                    inputStagesValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields, validFields);

                    // && short-circuits, so IsValidTargetStage runs only after both tables pass.
                    // RUN_ID and ROUTING_ID come from the first INPUT_MAIN row only. This check
                    // only queues message 57; it does not change any of the flags that decide the
                    // return code.
                    if (inputMainValidated && inputStagesValidated && !IsValidTargetStage(odsInputData.Tables["INPUT_STAGES"], int.Parse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString()), int.Parse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString())))
                    {
                        odsMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 57));
                    }

                    inputDataTableName = "INPUT_RESOURCES";
                    requiredFields = "PROCESS_ID,STAGE_ID,LOGIN_NAME,RESOURCE_TYPE,SEQUENCE,PLAN_DATE,EXTERNAL_OPERATION_ID";
                    validFields = "PROCESS_ID,STAGE_ID,LOGIN_NAME";
                    inputResourcesValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields, validFields);

                    // The external-operation rule needs all three of these tables, so it is
                    // skipped when any of them failed validation.
                    if (inputMainValidated && inputStagesValidated && inputResourcesValidated)
                    {
                        for (int i = 0; i < odsInputData.Tables["INPUT_MAIN"].Rows.Count; i++)
                        {
                            // Links each main row to its stage rows by PROCESS_ID. A main row with
                            // no matching stage row is skipped and does not count against the
                            // rule.
                            dtSelectRows = odsInputData.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + odsInputData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString());
                            if (dtSelectRows != null && dtSelectRows.Length > 0)
                            {
                                // Only the first matching stage row is used. Its STAGE_ID is
                                // concatenated into the filter with the integer value of
                                // ResourceType.ExternalOperation. For example, two main rows where
                                // only the second stage has no such resource give a count of 1.
                                if (odsInputData.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + dtSelectRows[0]["STAGE_ID"] + " AND RESOURCE_TYPE=" + (int)CEnumerator.ResourceType.ExternalOperation).Length == 0)
                                {
                                    noSpecialResourceInExternalOperation += 1;
                                    // Clearing this flag is what turns the missing resource into a
                                    // Failed result at the final check.
                                    inputResourcesValidated = false;
                                }
                            }
                        }

                        // One message is queued however many stages lack the resource.
                        if (noSpecialResourceInExternalOperation > 0)
                        {
                            odsMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 157));
                        }
                    }

                    inputDataTableName = "INPUT_ROBOS";
                    requiredFields = "PROCESS_ID,ROBOS_ID,PARAM_ID,PARAM_VAL";
                    // INPUT_ROBOS and INPUT_MAIL use the overload that takes only the
                    // required-column list.
                    inputRobosValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields);

                    inputDataTableName = "INPUT_MAIL";
                    requiredFields = "PROCESS_ID,MAIL_SUBJECT,MAIL_CONTENT";
                    inputMailValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref odsMessages, ref odsInputData, inputDataTableName, requiredFields);

                    // All five flags must be true. inputResourcesValidated also reflects the
                    // external-operation rule above.
                    if (inputMainValidated && inputStagesValidated && inputResourcesValidated && inputRobosValidated && inputMailValidated)
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (odsMessages != null && odsMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(odsMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                odsMessages = null;
                oDiag = null;
                oTools = null;
            }
            return rtnCode;
        }
        /// <summary>
        /// Validates a regret action. It applies the same single INPUT_MAIN check as the hold
        /// validation, with identical column lists.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRegret(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    validFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields))
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMessages = null;
                oDiag = null;
            }
            return rtnCode;
        }
        /// <summary>
        /// Validates a resume action. Only INPUT_MAIN is checked.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataResume(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    // Same required columns as hold and regret, but PROCESS_ID is left out of this
                    // second list.
                    validFields = "RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields))
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMessages = null;
                oDiag = null;
            }
            return rtnCode;
        }
        /// <summary>
        /// Validates a flush of a workflow run. The input must be present and INPUT_MAIN must pass
        /// validation with a numeric RUN_ID. That run must then exist as at least one row in
        /// WF_RUN.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataFlush(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<string> oMessageParams = null;
            List<CMessage> oMessages = null;
            DataSet oMemData = null;
            string requiredFields = string.Empty;
            string validFields = string.Empty;
            // -1 is only the starting value; every path that reaches the database query has
            // overwritten it through int.TryParse.
            int run_id = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                // Tables[0] is checked for rows here, but the checks that follow address
                // INPUT_MAIN by name.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                    // Returning inside try still runs the finally block, so the exiting diagnosis
                    // is logged on this path as well.
                    return rtnCode;
                }
                requiredFields = "PROCESS_ID,RUN_ID";
                validFields = "PROCESS_ID,RUN_ID";
                // oMessages is still null when passed by ref here. The finally block forwards
                // entries only if the call leaves a non-empty list in it. RUN_ID is parsed only
                // when validation succeeds, because && short-circuits.
                if (!(new CTools(ref moBaton).ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref oDsInput, "INPUT_MAIN", requiredFields, validFields) && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out run_id)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                    return rtnCode;
                }

                oMemData = new DataSet();
                // Builds a one-parameter DataSet, RUN_ID equal to run_id as a numeric value, which
                // GetRowCount uses as its filter.
                CSQLManager.MakeParm(ref oMemData, "RUN_ID", CEnumerator.DBManager.DataTypes.Numeric, run_id.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // A count below 1 means no WF_RUN row has this RUN_ID, so the flush is refused
                // with its own message.
                if (new CDBManager(ref moBaton).GetRowCount("WF_RUN", "RUN_ID", oMemData) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 73));
                    return rtnCode;
                }

                // Succeed is set only after all three gates have passed.
                rtnCode = CEnumerator.ReturnCode.Succeed;
            }
            catch (Exception ex)
            {
                // Unlike the other validators, the exception text is wrapped as a parameter of a
                // module message instead of being added as a bare string.
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 1, oMessageParams));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMemData = null;
                oDiag = null;
                oMessageParams = null;
            }
            return rtnCode;
        }

        /// <summary>
        /// Validates clearing an outbox entry. Only INPUT_MAIN is checked, and OPERATION_TYPE is
        /// required along with the routing identifiers.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataClearOutbox(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oMessages = null;
            string inputDataTableName = string.Empty;
            string requiredFields = string.Empty;
            string validFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnteringProc);

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 18));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    inputDataTableName = "INPUT_MAIN";
                    requiredFields = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,OPERATION_TYPE";
                    // PROCESS_ID is required but left out of this second list.
                    validFields = "RUN_ID,ROUTING_ID,ROUTING_SUB_ID,OPERATION_TYPE";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOG_WORKFLOW, ref oMessages, ref odsInputData, inputDataTableName, requiredFields, validFields))
                    {
                        rtnCode = CEnumerator.ReturnCode.Succeed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOG_WORKFLOW, 2));
                    rtnCode = CEnumerator.ReturnCode.Failed;
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingProc);

                oMessages = null;
                oDiag = null;
            }
            return rtnCode;
        }
    }
}
