/*
 * Checks a workflow design before it is created and passes it on to ValidateWFDesignMaster only if
 * every rule holds. A generic input check and an ADD permission check on the workflow designer
 * come first, and either one can end the call with Fail. The stage and link rules that follow do
 * not stop at the first failure: each failing rule adds its own message to moBaton and clears a
 * shared flag, so one call reports every problem. The diagnosis start and stop calls bracket the
 * work, and the stop runs in finally on every path.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator.Workflow;
using System.CodeDom;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.WorkTracker;
using System.Web.Configuration;
using System.Data.SqlTypes;
using Objects = Wrench_Shared.CEnumerator.Workflow.Objects;
#endregion

namespace PelvaNix
{
    #region Master
    /// <summary>
    /// Provides functions and procedures related to Master
    /// </summary>
    public partial class CMaster
    {
        #region PRIVATE FUNCTION

        /// <summary>
        /// Validates the create work flow design master
        /// </summary>
        /// <param name="oWorkFlowDesignMaster">oWorkFlowDesignMaster</param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateCreateWFDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {

            #region VARIABLE DECLARATION

            // The result starts as Fail, so every early return and the exception path report
            // failure. Only the call to ValidateWFDesignMaster can replace it.
            CEnumerator.ReturnCode result = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            

            List<string> lLsParam = null;
            List<CMessage> olMessage = new List<CMessage>();
            // Any failing stage or link rule clears this flag. Checking carries on afterwards, so
            // all messages are collected before the flag decides whether ValidateWFDesignMaster is
            // called.
            bool bIsValid = true;
            int iCnt;
            string sAgentVal = string.Empty;
            #endregion

            try
            {
                #region START DIAGNOSIS

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTDIAGNOSIS);
                #endregion

                // On failure, messages from the generic check are copied onto moBaton only when
                // some were produced. The method then returns Fail without running any rule below.
                if (!oTools.ValidateInputData<WorkFlowDesignMaster>(oWorkFlowDesignMaster, ref olMessage))
                {
                    if (olMessage != null && olMessage.Count > 0)
                    {
                        moBaton.Messages.AddRange(olMessage);
                    }

                    return result;
                }

                CSecurity oWorkflowSecurity = new CSecurity(ref moBaton);
                // Any access result other than GRANTED returns Fail, and this method adds no
                // message of its own.
                if (oWorkflowSecurity.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.WorkflowDesigner, -1, CEnumerator.Workflow.Security.ADD, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return result;
                }

                #region Validate Input Data

                // A null design or null master info ends the call at once with message 2, so none
                // of the later checks run.
                if (oWorkFlowDesignMaster == null || oWorkFlowDesignMaster.wfMasterInfo == null)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 2, null));
                    return result;
                }

                // With one stage or none, message 115 is recorded and the per-stage checks are
                // skipped. A one-stage list is still non-null, so the link checks below still run
                // against it.
                if (oWorkFlowDesignMaster.wfStageDetails == null || oWorkFlowDesignMaster.wfStageDetails.Count < 2)
                {
                    bIsValid = false;
                    // WorkFlowDesign has been failed, Atleast two valid stage named is mandatory.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 115, null));
                }
                else
                {
                    //// Stage names must be unique.
                    var duplicateStages = from x in oWorkFlowDesignMaster.wfStageDetails
                                          group x by new
                                          {
                                              // Stages are grouped by name, and any name used more
                                              // than once is reported. For example, names A, B, A
                                              // give the parameter "(A)" for message 50. Several
                                              // stages without a name also group together, and
                                              // string.Join shows their null name as empty text.
                                              x.STAGE_NAME
                                          }
                                              into g
                                          where g.Count() > 1
                                          select g.Key;

                    // The query is deferred, so Count() and Select each run the grouping again.
                    if (duplicateStages != null && duplicateStages.Count() > 0)
                    {
                        bIsValid = false;
                        lLsParam = new List<string>();
                        lLsParam.Add("(" + string.Join(",", duplicateStages.Select(a => a.STAGE_NAME).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 50, lLsParam));
                    }

                    for (int iStage = 0; iStage < oWorkFlowDesignMaster.wfStageDetails.Count; iStage++)
                    {
                        var oStage = oWorkFlowDesignMaster.wfStageDetails[iStage];

                        // The stage type must be present and be a defined StageType value,
                        // otherwise message 261 is recorded.
                        if (!oStage.STAGE_TYPE.HasValue || !Enum.IsDefined(typeof(CEnumerator.Workflow.StageType), oStage.STAGE_TYPE.Value))
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 261, null));
                        }

                        // A null or zero-length name is rejected with message 316, but a name made
                        // only of spaces passes.
                        if (oStage.STAGE_NAME == null || oStage.STAGE_NAME.Length < 1)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 316, null));
                        }

                        // The approval type for the stage is required, while the parallel approval
                        // type checked next is optional and is validated only when it has a value.
                        if (!oStage.APPROVAL_OF_STAGE.HasValue || !Enum.IsDefined(typeof(CEnumerator.Workflow.StageApprovalType), oStage.APPROVAL_OF_STAGE.Value))
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 262, null));
                        }

                        if (oStage.APPROVAL_OF_PARALLEL_STAGES.HasValue && !Enum.IsDefined(typeof(CEnumerator.Workflow.StageApprovalType), oStage.APPROVAL_OF_PARALLEL_STAGES.Value))
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 263, null));
                        }
                    }
                }

                //// Only when Stage Link Exists we need to do this validation. Without stages, message 115 above
                //// already refuses the design and the links have no stage to be checked against.
                if (oWorkFlowDesignMaster.wfStageLinkDetails != null && oWorkFlowDesignMaster.wfStageDetails != null)
                {
                    //// We need to check duplicate item
                    //// Find all duplicates
                    var duplicates = from x in oWorkFlowDesignMaster.wfStageLinkDetails
                                     group x by new
                                     {
                                         // Links are grouped by LINK_ID. The HasValue filter keeps
                                         // links without an ID from being reported as duplicates;
                                         // each of those gets message 264 in the loop instead. For
                                         // example, IDs 3, 5, 3 give "(3)", reported with message
                                         // 50, the same number used for duplicate stage names.
                                         x.LINK_ID
                                     }
                                         into g
                                     where g.Count() > 1 && g.Key.LINK_ID.HasValue
                                     select g.Key;

                    if (duplicates != null && duplicates.Count() > 0)
                    {
                        bIsValid = false;
                        lLsParam = new List<string>();
                        lLsParam.Add("(" + string.Join(",", duplicates.Select(a => a.LINK_ID.Value.ToString()).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 50, lLsParam));
                    }

                    for (iCnt = 0; iCnt < oWorkFlowDesignMaster.wfStageLinkDetails.Count; iCnt++)
                    {
                        // LINK_ID must be present and at least 1, so zero or a negative ID records
                        // message 264.
                        if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_ID.HasValue || oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_ID.Value < 1)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 264, null));
                        }

                        // The source must match the STAGE_ID of some stage in the same design.
                        // Each link scans the whole stage list, and a missing source ID or one
                        // with no match gives message 265.
                        if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID.HasValue || oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID == oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].SOURCE_STAGE_ID.Value).Count() < 1)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 265, null));
                        }

                        // The destination is checked the same way against the stage list and gives
                        // message 266 when it is missing or has no matching stage.
                        if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID.HasValue || oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID == oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].DESTINATION_STAGE_ID.Value).Count() < 1)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 266, null));
                        }

                        // LINK_TYPE must be present and be a defined Response value, otherwise
                        // message 267 is recorded.
                        if (!oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_TYPE.HasValue || !Enum.IsDefined(typeof(CEnumerator.Workflow.Response), oWorkFlowDesignMaster.wfStageLinkDetails[iCnt].LINK_TYPE.Value))
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 267, null));
                        }
                    }
                }
                #endregion

                #region DB Operations

                // The method reaches ValidateWFDesignMaster only when no rule above failed, and
                // its return code becomes the result.
                if (bIsValid == true)
                {
                    result = ValidateWFDesignMaster(oWorkFlowDesignMaster);
                }

                #endregion
            }
            catch (Exception e)
            {
                #region Log exception

                // The exception text becomes the parameter of message 1. The result stays Fail,
                // because a throw inside ValidateWFDesignMaster happens before its value is
                // assigned.
                lLsParam = new List<string>();
                lLsParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowMaster, 1, lLsParam));

                #endregion
            }

            finally
            {
                #region Stop Diagnosis

                // Because this is in finally, the stop pairs with the start on the early returns
                // as well as on the exception path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOPDIAGNOSIS);

                #endregion

                #region Resource Clean-up

                oDiagnostics = null;
                oTools = null;
                lLsParam = null;

                #endregion
            }

            // This returns Fail unless ValidateWFDesignMaster was reached and returned something
            // else.
            return result;
        }
        #endregion
    }
    #endregion
}
