/*
 * Decides whether the current user may acknowledge a workflow stage, returning Success or Failed
 * and adding a message to moBaton.Messages on each refusal. ValidateAcknowledge reads run and
 * routing ids from the input DataSet and checks that the run is active. It then looks up the
 * object the run governs and tests that object's status by type. Next it checks the stage's
 * status, its hold flag and any check-outs that would block the action, and finally asks
 * CanUserDoThisOperation for permission. Every early exit returns the Failed value held in
 * oValReturnCode, and the finally block closes diagnostics on all paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Radar;
using System.Threading.Tasks;
using System.Linq;

namespace PelvaNix
{
    public partial class CWorkflow
    {

        #region GetWorkflow Compatability Methods

        /// <summary>
        /// The result starts as Failed and becomes Success only at the last step, so any early
        /// return or caught exception yields Failed. The input must carry an INPUT_MAIN table whose
        /// first row has RUN_ID, ROUTING_ID and ROUTING_SUB_ID.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAcknowledge(DataSet oDsInput)
        {

            // Diagnostics start here and end in the finally block, so every return path, including
            // the early ones, closes the trace.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDocument oDoc = null;
            CWorkBreakdownStructure oWBS = null;
            int lrunId = 0;
            int lroutingId = 0;
            int lroutingSubId = 0;
            int lTransitionId = -1;
            CEnumerator.ReturnCode oValReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDsTemp = null;
            DataSet oDsResult = null;
            DataTable dt = null;
            List<string> elPlaceHolder = null;
            List<string> elPlaceHolderout = null;
            int lobjId = 0;
            int liObjectType = -1;
            // canAck stays false for any object type not given a status test in the switch, which
            // makes the method fail with message 30.
            bool canAck = false;
            bool canAckSubObject = false;
            string checkedOutBy = string.Empty;
            string stageHeldUserName = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null, 1));
                    return oValReturnCode;
                }
                // Only the first row of INPUT_MAIN is read, and each id must parse as an int.
                // RUN_ID "12" gives lrunId 12, while an empty or non-numeric value stops here. A
                // missing table or row throws instead and ends in the generic catch.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out lrunId) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out lroutingId) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out lroutingSubId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null, 1));
                    return oValReturnCode;
                }
                // Acknowledgement is considered only for a run whose status is Active.
                if (GetWFRunStatus(lrunId) != CEnumerator.Workflow.Status.Active)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 34, null, 1));
                    return oValReturnCode;
                }
                elPlaceHolder = new List<string>();
                elPlaceHolder.Add(lrunId.ToString());
                // The run's SQL is built with the run id as its placeholder and narrowed to the
                // OBJECT_ID and OBJECT_TYPE columns; only the first returned row is used.
                oDsTemp = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1, elPlaceHolder), "OBJECT_ID,OBJECT_TYPE"));
                // The object type text is mapped to a numeric id by GetObjectTypeId and passed
                // through a string so it can be parsed. An empty result, no rows, or an unparsable
                // id or type all fail with message 3.
                if ((oDsTemp == null) || (oDsTemp.Tables.Count <= 0) || (oDsTemp.Tables[0].Rows.Count <= 0) || !int.TryParse(oDsTemp.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out lobjId) || !int.TryParse(CSQLManager.GetObjectTypeId(oDsTemp.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out liObjectType))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 3, null, 1));
                    return oValReturnCode;
                }
                // Each object type has its own status rule; a type with no case leaves canAck
                // false.
                switch ((CEnumerator.Objects)liObjectType)
                {
                    case CEnumerator.Objects.Document:
                        oDoc = new CDocument(ref moBaton);
                        // Documents can be acknowledged in Draft or Revised status.
                        if (oDoc.GetStatus(lobjId) == CEnumerator.Document.Status.Draft || oDoc.GetStatus(lobjId) == CEnumerator.Document.Status.Revised)
                        {
                            canAck = true;
                        }
                        else
                        {
                            canAck = false;
                        }
                        break;
                    case CEnumerator.Objects.Task:
                        oWBS = new CWorkBreakdownStructure(ref moBaton);
                        // Tasks qualify when Released, Rejected or Completed.
                        if (oWBS.GetStatus_Task(lobjId) == CEnumerator.Task.Status.Released || oWBS.GetStatus_Task(lobjId) == CEnumerator.Task.Status.Rejected || oWBS.GetStatus_Task(lobjId) == CEnumerator.Task.Status.Completed)
                        {
                            canAck = true;
                        }
                        else
                        {
                            canAck = false;
                        }
                        break;
                    case CEnumerator.Objects.ChangeProposal:
                        CChangeManagement oCR = new CChangeManagement(ref moBaton);
                        // Change proposals and change notes both require Submitted status, each
                        // read through its own getter.
                        canAck = (oCR.GetStatus_CR(lobjId) == CEnumerator.ChangeProposal.Status.Submitted);
                        break;
                    case CEnumerator.Objects.ChangeNote:
                        CChangeManagement oCN = new CChangeManagement(ref moBaton);
                        canAck = (oCN.GetStatus_CN(lobjId) == CEnumerator.ChangeNote.Status.Submitted);
                        break;
                    case CEnumerator.Objects.ActionItem:
                        CMinutesOfMeeting oAI = new CMinutesOfMeeting(ref moBaton);
                        // Action items need Open status, while parts and product structures below
                        // need Active.
                        canAck = (oAI.GetStatus_ActionItem(lobjId) == CEnumerator.ActionItem.Status.Open);
                        break;
                    case CEnumerator.Objects.Part:
                        CPart oPart = new CPart(ref moBaton);
                        canAck = (oPart.GetStatus(lobjId) == CEnumerator.Part.Status.Active);
                        break;
                    case CEnumerator.Objects.ProductStructure:
                        CProductStructure oPS = new CProductStructure(ref moBaton);
                        canAck = (oPS.GetStatus(lobjId) == CEnumerator.ProductStructure.Status.Active);
                        break;
                    // Damage, Request and FFR have no rule, so they always fail the status test.
                    case CEnumerator.Objects.Damage:
                        break;
                    case CEnumerator.Objects.Request:
                        break;
                    case CEnumerator.Objects.FFR:
                        break;
                }
                if (!canAck)
                {
                    elPlaceHolder = new List<string>();
                    elPlaceHolder.Add(Convert.ToString((CEnumerator.Objects)liObjectType));
                    // A failed status test does not return here; it adds message 30 naming the
                    // object type and falls through to the final return of Failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 30, elPlaceHolder, 1));
                }
                else if (GetRunStageProperties(lrunId, lroutingId, ref dt) != CEnumerator.ReturnCode.Success)
                {
                    // Stage properties for the run and routing fill dt by reference; if that
                    // lookup fails, message 136 is added and Failed is returned at the end.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 136, null, 1));
                }
                else
                {
                    // Only a stage with NoStatus can be acknowledged. int.Parse throws on a
                    // non-numeric STATUS, which the generic catch turns into message 1.
                    if (int.Parse(dt.Rows[0]["STATUS"].ToString()) != (int)CEnumerator.Workflow.StageStatus.NoStatus)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 161, null, 1));
                        return oValReturnCode;
                    }
                    // A held stage blocks only when its holder's name is found and non-blank. A
                    // held stage with no resolvable holder skips the check-out tests and goes on
                    // to the permission check.
                    if (int.Parse(dt.Rows[0]["IS_HELD"].ToString()) == 1)
                    {
                        if (GetStageHeldUser(lrunId, lroutingId, ref stageHeldUserName) == CEnumerator.ReturnCode.Success && stageHeldUserName.Trim().Length > 0)
                        {
                            elPlaceHolder = new List<string>();
                            elPlaceHolder.Add(stageHeldUserName.Trim());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 170, elPlaceHolder, 1));
                            return oValReturnCode;
                        }
                    }
                    else if (liObjectType == (int)CEnumerator.Objects.Document)
                    {
                        CDocument oDocument = new CDocument(ref moBaton);
                        // checkedOutBy is filled by reference and stays empty when no one has the
                        // document checked out.
                        oDocument.IsDocCheckedOut(lobjId, ref checkedOutBy);
                        // A document checked out by someone else blocks acknowledgement and
                        // returns Failed with message 53.
                        if ((checkedOutBy.Length > 0) && !string.Equals(checkedOutBy, moBaton.msLoginName))
                        {
                            canAckSubObject = true;
                            elPlaceHolderout = new List<string>();
                            elPlaceHolderout.Add(oTools.GetObjectDescription((CEnumerator.Objects)liObjectType, false));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 53, elPlaceHolderout, 1));
                            return oValReturnCode;
                        }
                    }
                    else if (liObjectType == (int)CEnumerator.Objects.Task)
                    {
                        elPlaceHolder = new List<string>();
                        elPlaceHolder.Add(lobjId.ToString());
                        elPlaceHolder.Add(System.Convert.ToInt32(CEnumerator.Task.AssosciationType.TaskObjectDeliverable).ToString());
                        // Task deliverables are fetched with the task id and the numeric
                        // TaskObjectDeliverable association type as placeholders.
                        oDsResult = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 3, elPlaceHolder));
                        if (((oDsResult != null) && (oDsResult.Tables.Count > 0) && oDsResult.Tables[0].Rows.Count > 0))
                        {
                            for (int i = 0; i < oDsResult.Tables[0].Rows.Count; i++)
                            {
                                // A null COUT_BY means the deliverable is not checked out and is
                                // skipped. The first deliverable checked out by another login ends
                                // the method with message 53.
                                if (!(oDsResult.Tables[0].Rows[i]["COUT_BY"] is DBNull))
                                {
                                    // The comparison is exact and case-sensitive, so "Ann" and
                                    // "ann" count as different users.
                                    if (!string.Equals(oDsResult.Tables[0].Rows[i]["COUT_BY"].ToString(), moBaton.msLoginName))
                                    {
                                        canAckSubObject = true;
                                        elPlaceHolderout = new List<string>();
                                        elPlaceHolderout.Add(oTools.GetObjectDescription((CEnumerator.Objects)liObjectType, false));
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 53, elPlaceHolderout, 1));
                                        return oValReturnCode;
                                    }
                                }
                            }
                        }
                    }
                    // canAckSubObject is set true only right before a return, so here it is false
                    // and canAck becomes true.
                    canAck = !canAckSubObject;
                    // Success requires CanUserDoThisOperation to approve DoAction for this run,
                    // routing and routing sub-id; otherwise the result stays Failed.
                    if (canAck && CanUserDoThisOperation(lrunId, lroutingId, lroutingSubId, CEnumerator.Workflow.Operations.DoAction) == CEnumerator.ReturnCode.Success)
                    {
                        oValReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (NucleusException oNucExp)
            {
                // NucleusException messages are passed on as they are, while any other exception
                // is wrapped in message 1 with its text as the placeholder.
                moBaton.Messages.Add(oNucExp.Message);
            }
            catch (Exception oExp)
            {
                elPlaceHolder = new List<string>();
                elPlaceHolder.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, elPlaceHolder, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                // Locals are cleared after the end-of-method diagnosis; the return value is
                // unaffected.
                dt = null;
                oDsTemp = null;
                oDsResult = null;
                elPlaceHolder = null;
                oDiag = null;
                oDoc = null;
                elPlaceHolderout = null;
                oWBS = null;
            }
            // Reached after the status, stage and permission branches; oValReturnCode is Success
            // only if the permission check passed.
            return oValReturnCode;
        }

        #endregion

    }

}
