/*
 * Checks a workflow design update request before it is saved, adds a message to moBaton.Messages
 * for each problem found, and returns Successful only when no check fails. It first runs generic
 * input validation, a security check for changing a workflow template, a null check on the request
 * and a status lookup for the workflow, and any failure there returns Error at once. It then
 * checks the submitted stages and links: repeats inside the request, existence in the database for
 * entries marked Edit, and for every other entry the type codes, names and stage endpoints. These
 * later checks clear IsDataValid and carry on, so one call reports every stage and link problem
 * together. Any exception becomes message 1 and the result stays Error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Master;
using Wrench_SQLBank;

namespace PelvaNix
{
    // Master Class 
    public partial class CMaster
    {
        #region Validate Workflow Design
        // Validate update Workflow Design.
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateWFDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // Start is logged here and End in the finally block, so End is logged on every path
            // out, including early returns and caught exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Error and is only changed by the IsDataValid check at the end, so every
            // early return and the catch path give Error.
            CEnumerator.ReturnCode iResult = CEnumerator.ReturnCode.Error;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                DataSet oDS = new DataSet();
                // Holds the parameter set for each row-count lookup below. It is rebuilt before
                // every lookup so parameters from an earlier lookup are not carried into the next
                // one.
                DataSet oDTStages = new DataSet();
                List<string> oSearchString = null;
                List<string> oReplacementString = null;
                int iCnt;
                // Cleared by each failed stage or link check. It is read only at the end, which
                // lets later checks still run and add their own messages.
                bool IsDataValid = true;
               
                List<CMessage> messages = new List<CMessage>();
                // Messages from the generic validation are copied to the baton only when the list
                // is non-null and non-empty. Error is returned in both cases.
                if (!oTools.ValidateInputData(oWorkFlowDesignMaster, ref messages))
                {
                    if (messages != null && messages.Count > 0)
                        moBaton.Messages.AddRange(messages);
                    return iResult;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // When access is not Granted this method returns Error without adding a message of
                // its own.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.WorkFlow, -1, CEnumerator.Workflow.Security.ModifyWorkflowTemplate, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                    return iResult;
                // A missing request or missing wfMasterInfo ends with message 2. WF_ID from
                // wfMasterInfo is used by every query below.
                if (oWorkFlowDesignMaster == null || oWorkFlowDesignMaster.wfMasterInfo == null)
                {
                    IsDataValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                    return iResult;
                }
                oReplacementString = new List<String>();
                oReplacementString.Add(oWorkFlowDesignMaster.wfMasterInfo.WF_ID.ToString());
                // The workflow id is passed as the replacement value for the status query.
                oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Workflow.Get.WorkflowStatus, oReplacementString));

                // No status row for the workflow gives message 246.
                if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                {
                    IsDataValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 246, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                    return iResult;
                }
                // Only STATUS 0 lets validation continue. Any other value reports message 114 with
                // "Workflow is " followed by STATUS_DESC. A STATUS that cannot be converted to an
                // integer throws, and the catch reports message 1.
                if (Convert.ToInt32(oDS.Tables[0].Rows[0]["STATUS"].ToString()) != 0)
                {
                    oSearchString = new List<string>();
                    oSearchString.Add("Workflow is " + oDS.Tables[0].Rows[0]["STATUS_DESC"].ToString());
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 114, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                    return iResult;
                }

                // Duplicate Entry Validation for Stages - start
                if (!(oWorkFlowDesignMaster.wfStageDetails == null || oWorkFlowDesignMaster.wfStageDetails.Count() == 0))
                {
                    // Groups the submitted stages by exact, case-sensitive STAGE_NAME and keeps
                    // names that appear more than once. Names A, B, A give the key A and message
                    // 50 with "(A)". The query is deferred, so Count and Select below each run it
                    // again.
                    var oDuplicateStageEntry = from x in oWorkFlowDesignMaster.wfStageDetails group x by new { x.STAGE_NAME } into g where g.Count() > 1 select g.Key;
                    // A repeated name is reported, but the per-stage checks below still run.
                    if (!(oDuplicateStageEntry == null || oDuplicateStageEntry.Count() <= 0))
                    {
                        IsDataValid = false;
                        oSearchString = new List<String>();
                        oSearchString.Add("(" + string.Join(",", oDuplicateStageEntry.Select(a => a.STAGE_NAME).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 50, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);

                    }
                    for (iCnt = 0; iCnt < oWorkFlowDesignMaster.wfStageDetails.Count; iCnt++)
                    {
                        // An Edit entry is only checked for existence of its STAGE_ID in this
                        // workflow. A null STAGE_ID makes .Value throw, which the catch turns into
                        // message 1.
                        if (oWorkFlowDesignMaster.wfStageDetails[iCnt].OPERATION_ID == (Int32)CEnumerator.WorkflowOperationType.Edit)
                        {
                            oDTStages = new DataSet();
                            CSQLManager.MakeParm(ref oDTStages, "WF_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfMasterInfo.WF_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDTStages, "STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A count below 1 means no saved stage of this workflow has that id,
                            // so message 3 reports "Stage (id)".
                            if (oDBManager.GetRowCount("WF_STAGE_DET", "WF_ID", oDTStages) < 1)
                            {
                                IsDataValid = false;
                                oSearchString = new List<String>();
                                oSearchString.Add("Stage (" + oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_ID + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 3, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }
                        }
                        else
                        {
                            // Any OPERATION_ID other than Edit is validated as a new stage.
                            // STAGE_TYPE must be present and a defined StageType value, or message
                            // 261 is added.
                            if (oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_TYPE == null || !Enum.IsDefined(typeof(CEnumerator.Workflow.StageType), (oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_TYPE).Value))
                            {
                                IsDataValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 261, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }

                            // A null or empty name is rejected. Any other name goes on to the
                            // database name check.
                            if (oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_NAME == null || oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_NAME.Length < 1)
                            {
                                IsDataValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 316, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }
                            else
                            {
                                // The name is looked up among the saved stages of the same
                                // workflow. A name repeated in the request that also exists in the
                                // database gets message 50 twice, once from the group check above
                                // and once here.
                                oDTStages = new DataSet();
                                CSQLManager.MakeParm(ref oDTStages, "WF_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfMasterInfo.WF_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDTStages, "STAGE_NAME", CEnumerator.DBManager.DataTypes.STRING, oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_NAME, CEnumerator.DBManager.DBOperators.Equal);
                                if (oDBManager.GetRowCount("WF_STAGE_DET", "WF_ID", oDTStages) > 0)
                                {
                                    IsDataValid = false;
                                    oSearchString = new List<String>();
                                    oSearchString.Add("(" + oWorkFlowDesignMaster.wfStageDetails[iCnt].STAGE_NAME.ToString() + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 50, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                                }

                            }

                            // APPROVAL_OF_STAGE is required and must be a defined
                            // StageApprovalType value, or message 262 is added.
                            if (oWorkFlowDesignMaster.wfStageDetails[iCnt].APPROVAL_OF_STAGE == null || !Enum.IsDefined(typeof(CEnumerator.Workflow.StageApprovalType), (oWorkFlowDesignMaster.wfStageDetails[iCnt].APPROVAL_OF_STAGE).Value))
                            {
                                IsDataValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 262, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }
                            // APPROVAL_OF_PARALLEL_STAGES is optional. Null passes, and only a
                            // non-null value outside StageApprovalType gives message 263.
                            if (oWorkFlowDesignMaster.wfStageDetails[iCnt].APPROVAL_OF_PARALLEL_STAGES != null && !Enum.IsDefined(typeof(CEnumerator.Workflow.StageApprovalType), (oWorkFlowDesignMaster.wfStageDetails[iCnt].APPROVAL_OF_PARALLEL_STAGES).Value))
                            {
                                IsDataValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 263, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }
                        }
                    }
                }
                // Duplicate Entry Validation for Stages - end

                // Duplicate Entry Validation for Link - start
                if (!(oWorkFlowDesignMaster.wfStageLinkDetails == null || oWorkFlowDesignMaster.wfStageLinkDetails.Count == 0))
                {

                    // Finds link ids repeated within the submitted links. Links with a null
                    // LINK_ID are left to the id check below.
                    var oDuplicateLinkEntry = from x in oWorkFlowDesignMaster.wfStageLinkDetails
                                              group x by new { x.LINK_ID } into g
                                              where g.Count() > 1 && g.Key.LINK_ID.HasValue
                                              select g.Key;

                    // All repeated ids go into one message 50, comma-separated. Link ids 4, 4, 7,
                    // 7 give "(4,7)".
                    if (oDuplicateLinkEntry != null && oDuplicateLinkEntry.Count() > 0)
                    {

                        IsDataValid = false;
                        oSearchString = new List<String>();
                        oSearchString.Add("(" + string.Join(",", oDuplicateLinkEntry.Select(a => (a.LINK_ID).Value.ToString()).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 50, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);

                    }
                    for (iCnt = 0; iCnt < oWorkFlowDesignMaster.wfStageLinkDetails.Count; iCnt++)
                    {
                        // This id check runs for every link whatever its operation. A link with a
                        // null or non-positive LINK_ID gets message 264 and still goes through the
                        // checks that follow.
                        if (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_ID == null || (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_ID).Value < 1)
                        {
                            IsDataValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 264, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                        }
                        // An Edit link is only checked for existence in WF_LINK_DET for this
                        // workflow. A null LINK_ID is passed as an empty string, because a null
                        // Nullable gives "" from ToString.
                        if (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].OPERATION_ID == (Int32)CEnumerator.WorkflowOperationType.Edit)
                        {
                            oDTStages = new DataSet();
                            CSQLManager.MakeParm(ref oDTStages, "WF_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfMasterInfo.WF_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDTStages, "LINK_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // No saved link of this workflow with that id gives message 3 with
                            // "Link (id)".
                            if (oDBManager.GetRowCount("WF_LINK_DET", "WF_ID", oDTStages) < 1)
                            {
                                IsDataValid = false;
                                oSearchString = new List<String>();
                                oSearchString.Add("Link (" + oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_ID + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 3, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }
                        }
                        else
                        {

                            // When the request carries stages, link endpoints must match a stage
                            // id in that same request. Only when the stage list is null or empty
                            // are the endpoints looked up in the saved stages of this workflow.
                            if (oWorkFlowDesignMaster.wfStageDetails != null && oWorkFlowDesignMaster.wfStageDetails.Count > 0)
                            {
                                // A missing source or destination stage id gets message 265 or
                                // 266.
                                if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID.HasValue || oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID == (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID).Value).Count() < 1)
                                {
                                    IsDataValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 265, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                                }
                                if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID.HasValue || oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID == (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID).Value).Count() < 1)
                                {
                                    IsDataValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 266, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                                }
                            }
                            else
                            {

                                // The parameters are built before the HasValue test. A null
                                // SOURCE_STAGE_ID becomes an empty string, but the short-circuit
                                // below skips the row count in that case.
                                oDTStages = new DataSet();
                                CSQLManager.MakeParm(ref oDTStages, "WF_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfMasterInfo.WF_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDTStages, "STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // A missing source id, or one with no saved stage in this
                                // workflow, gives message 265.
                                if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID.HasValue || oDBManager.GetRowCount("WF_STAGE_DET", "WF_ID", oDTStages) < 1)
                                {
                                    IsDataValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 265, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                                }


                                oDTStages = new DataSet();
                                CSQLManager.MakeParm(ref oDTStages, "WF_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfMasterInfo.WF_ID).Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDTStages, "STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The destination endpoint follows the same rule as the source,
                                // and a failure here gives message 266.
                                if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID.HasValue || oDBManager.GetRowCount("WF_STAGE_DET", "WF_ID", oDTStages) < 1)
                                {
                                    IsDataValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 266, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                                }

                            }

                            // LINK_TYPE must be present and a defined Workflow.Response value, or
                            // message 267 is added. This check runs for every non-Edit link.
                            if (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_TYPE == null || !Enum.IsDefined(typeof(CEnumerator.Workflow.Response), (oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_TYPE).Value))
                            {
                                IsDataValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 267, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);
                            }
                        }
                    }
                }
                // Duplicate Entry Validation for Link - end

                if (IsDataValid)
                    iResult = CEnumerator.ReturnCode.Successful;
            }
            catch (System.Exception ex)
            {
                // The exception text is passed as the replacement value for message 1. This covers
                // a null id read through .Value and a non-numeric STATUS.
                List<String> oSearchString = new List<String>();
                oSearchString.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, oSearchString), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessLogic);

            }
            finally
            {
                // Runs on every exit path, closing the diagnosis that was started at the top of
                // the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

            }

            // Gives Error unless the final validity check set Successful.
            return iResult;

        }
        #endregion
    }
}
