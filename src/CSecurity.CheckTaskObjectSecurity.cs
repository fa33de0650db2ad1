/*
 * Decides whether a login may act on a task or on a work breakdown structure (WBS), returning
 * Enabled, Disabled or Unspecified and adding explanatory messages to moBaton.Messages when it
 * refuses access. CheckTaskObjectSecurity is the public entry. It loads the task's WBS and order
 * ids and checks dependent control users. It may recurse into itself for a weaker right: CanEdit
 * needs CanView, and CanUpload and CanDecline need CanEdit. It then consults workflow, genealogy
 * (Construct) and WBS levels in turn, and finally a workflow-wide right. CheckWBSObjectSecurity
 * resolves WBS rights, first through the owning order when the WBS header has one, then at the WBS
 * level itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Resolves a WBS right in two levels, order then WBS. A WBS-level Unspecified result is
        /// returned as Unspecified only when bNeedReturnUnSpecifiedStatus is true, which lets the
        /// task check fall back to workflow-wide rights. Otherwise Unspecified is folded into
        /// Disabled with a message.
        /// </summary>
        private CEnumerator.SecurityAccess CheckWBSObjectSecurity(int iObjectId, CEnumerator.WorkBreakdownStructure.Security eSecurityType, string sLoginName, bool bNeedReturnUnSpecifiedStatus = false)
        {
            // Created before the try block so the finally block can log Complete on every path,
            // including the validation throw.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CTools oTools;
            // Starts as Disabled. Security types other than CanView and CanEdit skip the order
            // step and are decided by the WBS-level lookup alone.
            CEnumerator.SecurityAccess oState = CEnumerator.SecurityAccess.Disabled;
            DataSet oDataSetTemp;
            List<string> oStringList;
            String sObjectName = string.Empty;
            // Stays -1 when the WBS_HEADER lookup finds no row, so the order step is skipped and
            // only the WBS level is checked.
            Int32 iObjectOrderKey = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Ids below 1 and blank login names are rejected before any database access.
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));

                //Work Breakdown Structure (WBS) header
                if (eSecurityType == CEnumerator.WorkBreakdownStructure.Security.CanView || eSecurityType == CEnumerator.WorkBreakdownStructure.Security.CanEdit)
                {
                    ////check if is WBS header
                    oDataSetTemp = new DataSet();
                    // Builds the WBS_ID = iObjectId filter used to read the owning order from
                    // WBS_HEADER.
                    CSQLManager.MakeParm(ref oDataSetTemp, "WBS_ID", CEnumerator.DBManager.DataTypes.NumberType, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EqualOperator);
                    oDBManager = new CDBManager(ref moBaton);
                    // Both conditions must hold: a row was found and its ORDER_ID is positive.
                    // Otherwise control drops straight to the WBS-level step.
                    if (oDBManager.GetFieldValue<Int32>("WBS_HEADER", "ORDER_ID", ref iObjectOrderKey, oDataSetTemp) == CEnumerator.ReturnCode.Success_WithAffectedData)
                    if (iObjectOrderKey > 0)
                    {
                            //step 1: check if user can view for workflow/order
                            oState = GetSecurityAccess(CEnumerator.SecurityLevel.Order, eSecurityType, sLoginName, ref sObjectName, iObjectOrderKey, 0);

                            // An Unspecified answer at order level counts as a refusal, without a
                            // message. For example, CanEdit on a WBS whose order grants nothing
                            // returns Disabled at the check below.
                            if (oState == CEnumerator.SecurityAccess.Unspecified)
                            {
                                //if unspcified set state to disable
                                oState = CEnumerator.SecurityAccess.Disabled;
                            }
                            else if (oState == CEnumerator.SecurityAccess.Disabled)
                            {
                                // A CanEdit refusal names the order through message 33, filled
                                // with the object name set by GetSecurityAccess and the order's
                                // description. A CanView refusal uses the generic message 32.
                                if (eSecurityType == CEnumerator.WorkBreakdownStructure.Security.CanEdit) //when only check can edit, show message and return disabled
                                {
                                    oStringList = new List<string>();
                                    oStringList.Add(sObjectName);
                                    oTools = new CTools(ref moBaton);
                                    oStringList.Add(oTools.GetObjectDescription(CEnumerator.Objects.Order));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 33, oStringList));
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 32));
                                }
                            }

                            // CanView is decided entirely by the order result. CanEdit goes on to
                            // the WBS level only when the order did not refuse.
                            if (eSecurityType == CEnumerator.WorkBreakdownStructure.Security.CanView || oState == CEnumerator.SecurityAccess.Disabled)
                            {
                                return oState;
                            }
                        }
                    }

                //step 2: check if user can edit or view for wbs
                oState = GetSecurityAccess(CEnumerator.SecurityLevel.WorkBreakdownStructure, eSecurityType, sLoginName, ref sObjectName, iObjectId, 0);
                // Example: the task check calls with CanDeclineReview and the flag true. If the
                // WBS level answers Unspecified, this block is skipped and Unspecified is returned
                // at the end, so the caller can try its workflow-wide fallback.
                if (oState == CEnumerator.SecurityAccess.Disabled || (oState == CEnumerator.SecurityAccess.Unspecified && !bNeedReturnUnSpecifiedStatus))
                {
                    // Unspecified is normalized here, so callers that do not set the flag never
                    // receive it from the WBS level.
                    oState = CEnumerator.SecurityAccess.Disabled;
                    oStringList = new List<string>();
                    oStringList.Add(sObjectName);
                    oTools = new CTools(ref moBaton);
                    oStringList.Add(oTools.GetObjectDescription(CEnumerator.Objects.WorkBreakdownStructure));
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 33, oStringList));

                    return oState;
                }
            }
            finally
            {
                // Runs on every return and on exceptions, keeping the Start and Complete diagnosis
                // calls paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiag = null;
                oTools = null;

                oStringList = null;
                oDataSetTemp = null;

            }

            // Reached when the WBS level answers Enabled, or Unspecified with
            // bNeedReturnUnSpecifiedStatus set.
            return oState;
        }

        /// <summary>
        /// Check security for specific Task
        /// </summary>
        /// <param name="iTaskId">Task Id</param>
        /// <param name="eSecurityType">Security Type</param>
        /// <param name="sLoginName">Login Name</param>
        /// <returns>Task Security Check Result</returns>
        public CEnumerator.SecurityAccess CheckTaskObjectSecurity(int iTaskId, CEnumerator.Task.Security eSecurityType, string sLoginName)
        {
            //define object and variable
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // Unspecified means "not decided yet". Each later step runs only while the state is
            // still Unspecified, or returns early once it is decided.
            CEnumerator.SecurityAccess oState = CEnumerator.SecurityAccess.Unspecified;
            DataSet oDataSetTemp = null;
            List<string> oStringList = null;
            string sObjectName = string.Empty, sSQL = string.Empty;
            // The user count and exists values come from the dependent-user query. iObjectGenokey
            // drives the Construct-level check. iWorkflowId and iStepId are filled by
            // GetObjectLinkedWF.
            Int32 iDependentUserCount = 0, iDependentUserExists = 0, iObjectGenokey = 0, iWorkflowId = 0, iStepId = 0;
            // bMissControlUser true means the workflow step still has to run; it is cleared when
            // CanUpload or CanDecline already passed through CanEdit. bDependentUserStatus records
            // that the linked workflow has step rows at Incorrect status, which
            // CanApproveDeclineStatus requires.
            bool bMissControlUser = true, bDependentUserStatus = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iTaskId < 1 || sLoginName.Trim().Length == 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));

                // Related-file rights are delegated entirely, and none of the later steps run for
                // them.
                if (eSecurityType == CEnumerator.Task.Security.CanViewRelatedFiles || eSecurityType == CEnumerator.Task.Security.CanEditRelatedFiles)
                {
                    oState = CheckTaskRelatedFilesSecurity(iTaskId, eSecurityType, sLoginName);
                    return oState;
                }

                oDBManager = new CDBManager(ref moBaton);

                oStringList = new List<string>();
                oStringList.Add(iTaskId.ToString());
                // FilterFields narrows the task query to the ORDER_ID and WBS_ID columns.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.TaskSQL.GetTaskWBSOrderInfo, oStringList), "ORDER_ID,WBS_ID");
                oDataSetTemp = oDBManager.GetData(sSQL, false);
                Int32 iWBSId = 0;
                Int32 iOrderId = -1;
                // A task without a parsable WBS_ID aborts with Task message 383, because every
                // WBS-based fallback below needs iWBSId.
                if (oDataSetTemp == null || oDataSetTemp.Tables.Count == 0 || oDataSetTemp.Tables[0].Rows.Count == 0
                    || !Int32.TryParse(oDataSetTemp.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSId))
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Task, 383));
                // The parse result is ignored. If ORDER_ID is not numeric, TryParse sets iOrderId
                // to 0, not the initial -1, so the ORDER_RESOURCES check then filters on ORDER_ID
                // 0.
                Int32.TryParse(oDataSetTemp.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                oStringList = new List<string>();
                oStringList.Add(iTaskId.ToString());
                oStringList.Add(sLoginName);
                // The query takes the task id and the login and must return one row with the
                // User_Count and User_Exists columns.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.CommonSQL.GetUserCountForObjectAndControlUserExistStatusSQL, oStringList);

                //execute query against database
                oDataSetTemp = oDBManager.GetData(sSQL, false);
                if (oDataSetTemp == null || oDataSetTemp.Tables.Count == 0 || oDataSetTemp.Tables[0].Rows.Count == 0
                    || !Int32.TryParse(oDataSetTemp.Tables[0].Rows[0]["User_Count"].ToString(), out iDependentUserCount)
                    || !Int32.TryParse(oDataSetTemp.Tables[0].Rows[0]["User_Exists"].ToString(), out iDependentUserExists))
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PublicQuery, 26));

                // When the task has dependent users and the status reported for this login equals
                // Incorrect, access is refused with message 15 before any rights are examined.
                if (iDependentUserCount > 0 && iDependentUserExists == (int)CEnumerator.ControlsStatuses.Incorrect)
                {
                    oState = CEnumerator.SecurityAccess.Disabled;
                    oStringList = new List<string>();
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 15));
                    return oState;
                }

                //step 1: check task status
                if (eSecurityType == CEnumerator.Task.Security.CanEdit)
                {
                    // Recursing with CanView repeats the lookups above. Any answer other than
                    // Enabled, including Unspecified, becomes Disabled for CanEdit.
                    oState = CheckTaskObjectSecurity(iTaskId, CEnumerator.Task.Security.CanView, sLoginName);
                    if (oState != CEnumerator.SecurityAccess.Enabled)
                    {
                        oState = CEnumerator.SecurityAccess.Disabled;
                        return oState;
                    }
                    else
                    {
                        // Reset so the later steps, which key on Unspecified, still run. CanEdit
                        // then goes on to the genealogy and Construct-level step.
                        oState = CEnumerator.SecurityAccess.Unspecified;
                    }
                }
                else if (CEnumerator.Task.Security.CanAccessWeltatorTools == eSecurityType)
                {
                    oDataSetTemp = new DataSet();
                    // The filter matches the login and the task's order. At least one
                    // ORDER_RESOURCES row is needed; if one exists, oState stays Unspecified and
                    // the later steps decide.
                    CSQLManager.MakeParm(ref oDataSetTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StringType, sLoginName, CEnumerator.DBManager.DBOperators.EqualOperator);
                    CSQLManager.MakeParm(ref oDataSetTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumberType, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualOperator);

                    if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSetTemp) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 46));
                        oState = CEnumerator.SecurityAccess.Disabled;
                        return oState;
                    }
                }
                //step 2: check if related workflow
                else
                {
                    // CanDeclineStatus needs CanView like CanEdit does. It keeps the Enabled
                    // result and still goes through the workflow step.
                    if (eSecurityType == CEnumerator.Task.Security.CanDeclineStatus)
                    {
                        oState = CheckTaskObjectSecurity(iTaskId, CEnumerator.Task.Security.CanView, sLoginName);
                        if (oState != CEnumerator.SecurityAccess.Enabled)
                        {
                            oState = CEnumerator.SecurityAccess.Disabled;
                            return oState;
                        }
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanUpload)
                    {
                        // CanUpload and CanDecline are granted through CanEdit. When that answer
                        // is Enabled, the workflow step is skipped and the check below returns
                        // Enabled.
                        oState = CheckTaskObjectSecurity(iTaskId, CEnumerator.Task.Security.CanEdit, sLoginName);
                        if (oState == CEnumerator.SecurityAccess.Enabled)
                        {
                            bMissControlUser = false;
                        }
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanDecline)
                    {
                        oState = CheckTaskObjectSecurity(iTaskId, CEnumerator.Task.Security.CanEdit, sLoginName);
                        if (oState == CEnumerator.SecurityAccess.Enabled)
                        {
                            bMissControlUser = false;
                        }
                    }

                    if (bMissControlUser)
                    {
                        CWorkflow oWorkflow = new CWorkflow(ref moBaton);
                        // The returned id decides whether a workflow is linked. The step-security
                        // query uses iWorkflowId, which is filled through the ref argument.
                        Int32 iWorkFlowId = oWorkflow.GetObjectLinkedWF(CEnumerator.Objects.Task, iTaskId, ref iWorkflowId, ref iStepId);
                        if (iWorkFlowId > 0)
                        {
                            oStringList = new List<string>();
                            oStringList.Add(iWorkflowId.ToString());
                            oStringList.Add(sLoginName);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowSQL.GetStepSecurity, oStringList);

                            oDataSetTemp = oDBManager.GetData(sSQL, false);
                            if (oDataSetTemp != null && oDataSetTemp.Tables.Count > 0 && oDataSetTemp.Tables[0].Rows.Count > 0)
                            {
                                // DataTable.Select keeps the step-security rows whose STATUS
                                // equals the Incorrect value. Workflow-level access is consulted
                                // only when at least one such row exists.
                                if (oDataSetTemp.Tables[0].Select("STATUS=" + Convert.ToString((int)CEnumerator.ControlsStatuses.Incorrect)).Length > 0)
                                {
                                    bDependentUserStatus = true;

                                    //step 3: check related control's user
                                    oState = this.GetSecurityAccess(CEnumerator.SecurityLevel.Workflow, eSecurityType, sLoginName, ref sObjectName, iWorkflowId, 0);

                                    // A workflow-level Disabled refuses with message 13 naming the
                                    // workflow. Enabled grants immediately. Unspecified falls
                                    // through to the later steps.
                                    if (oState == CEnumerator.SecurityAccess.Disabled)
                                    {
                                        oStringList = new List<string>();
                                        oStringList.Add(sObjectName);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 13, oStringList));

                                        return oState;
                                    }
                                    else if (oState == CEnumerator.SecurityAccess.Enabled)
                                    {
                                        return oState;
                                    }
                                }
                            }
                        }
                    }
                }

                // CanUpload and CanDecline never reach the genealogy step. They return whatever
                // state the CanEdit recursion or the workflow step left, for example Disabled when
                // CanEdit was refused and no Incorrect step row existed.
                if (eSecurityType == CEnumerator.Task.Security.CanUpload || eSecurityType == CEnumerator.Task.Security.CanDecline)
                {
                    return oState;
                }
                else if (eSecurityType == CEnumerator.Task.Security.CanApproveDeclineStatus && !bDependentUserStatus)
                {
                    oState = CEnumerator.SecurityAccess.Disabled;
                    return oState;
                }

                // A genokey below 1 means the task has no genealogy node. The task is then refused
                // with Genealogy message 59, because the Construct-level check cannot run without
                // it.
                iObjectGenokey = new CGenealogy(ref moBaton).GetObjectGenokey(CEnumerator.Objects.Task, iTaskId);
                if (iObjectGenokey < 1)
                {
                    oState = CEnumerator.SecurityAccess.Disabled;
                    CTools oTools = new CTools(ref moBaton);

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Genealogy, 59));

                    return oState;
                }

                //get security against object user,indepentent object user or by parent security
                oState = this.GetSecurityAccess(CEnumerator.SecurityLevel.Construct, eSecurityType, sLoginName, ref sObjectName, iObjectGenokey, iTaskId);

                //step 4: check part of workflow or wbs security again for some special wbs security types
                if (oState == CEnumerator.SecurityAccess.Unspecified)
                {
                    // Each status right is mapped to the matching WBS right, with the flag set so
                    // a WBS-level Unspecified comes back rather than becoming Disabled. Any
                    // decided WBS answer is returned immediately.
                    if (eSecurityType == CEnumerator.Task.Security.CanReviewDeclineStatus)
                    {
                        oState = this.CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanDeclineReview, sLoginName, true);
                        if (oState != CEnumerator.SecurityAccess.Unspecified)
                            return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanApproveStatus)
                    {
                        oState = this.CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanApprove, sLoginName, true);
                        if (oState != CEnumerator.SecurityAccess.Unspecified)
                            return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanApproveDeclineStatus)
                    {
                        oState = this.CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanDeclineApprove, sLoginName, true);
                        if (oState != CEnumerator.SecurityAccess.Unspecified)
                            return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanCompleteStatus)
                    {
                        oState = this.CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanComplete, sLoginName, true);
                        if (oState != CEnumerator.SecurityAccess.Unspecified)
                            return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanCancelStatus)
                    {
                        oState = this.CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanCancel, sLoginName, true);
                        if (oState != CEnumerator.SecurityAccess.Unspecified)
                            return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanAssign)
                    {
                        oState = this.CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanAssignUser, sLoginName, true);
                        if (oState != CEnumerator.SecurityAccess.Unspecified)
                            return oState;
                    }
                }

                // When nothing has decided yet, the matching workflow-wide right is checked with
                // object id -1. Its answer is returned as is, even if it is Unspecified.
                if (oState == CEnumerator.SecurityAccess.Unspecified)
                {
                    //do THE last step here
                    if (eSecurityType == CEnumerator.Task.Security.CanApproveStatus)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanApproveTaskStatus, sLoginName, false);
                        return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanApproveDeclineStatus)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanApproveDeclineTaskStatus, sLoginName, false);
                        return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanReviewDeclineStatus)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanReviewDeclineTask, sLoginName, false);
                        return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanActOnStatus)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanActTask, sLoginName, false);
                        return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanAssign)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanReassignTaskUser, sLoginName, false);
                        return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanCancelStatus)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanCancelTask, sLoginName, false);
                        return oState;
                    }
                    else if (eSecurityType == CEnumerator.Task.Security.CanCompleteStatus)
                    {
                        oState = this.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.CanCompleteTask, sLoginName, false);
                        return oState;
                    }
                }

                // Types with no mapping above, such as CanView, arrive here when still undecided.
                // Their Unspecified is treated as a refusal.
                if (oState == CEnumerator.SecurityAccess.Disabled || oState == CEnumerator.SecurityAccess.Unspecified)
                {
                    oState = CEnumerator.SecurityAccess.Disabled;

                    //step 5: show message
                    //get genealogy string
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NumberType, iObjectGenokey.ToString(), CEnumerator.DBManager.DBOperators.EqualOperator);
                    String sObjectGenostring = string.Empty;
                    // Message 12 needs the genealogy string. A missing GENEALOGY row throws with
                    // Genealogy message 3 instead of returning Disabled.
                    if (oDBManager.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref sObjectGenostring, oDataSetTemp) != CEnumerator.ReturnCode.Success_WithAffectedData)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Genealogy, 3));
                    oStringList = new List<string>();
                    oStringList.Add(sObjectName);
                    oStringList.Add(sObjectGenostring);
                    // The Contains check stops message 12 from being added twice to the shared
                    // moBaton.Messages list when the same text is already there.
                    if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 12, oStringList)))
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 12, oStringList));

                    return oState;
                }
                else if (eSecurityType == CEnumerator.Task.Security.CanEdit || eSecurityType == CEnumerator.Task.Security.CanDeclineStatus)
                {
                    // CanEdit and CanDeclineStatus also require CanView on the task's WBS. A WBS
                    // answer other than Enabled falls through to the final return and becomes the
                    // result.
                    oState = CheckWBSObjectSecurity(iWBSId, CEnumerator.WorkBreakdownStructure.Security.CanView, sLoginName);
                    if (oState == CEnumerator.SecurityAccess.Enabled)
                    {
                        return oState;
                    }
                }
            }
            finally
            {
                // Logs Complete on every exit, including early returns and exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);

                //release memory
                oDataSetTemp = null;
                oDBManager = null;
                oDiag = null;
                oStringList = null;
            }

            // Returns the state left by the last step. For example, a Construct-level Enabled for
            // CanView, or the WBS answer from the CanView check above.
            return oState;
        }
    }
}
