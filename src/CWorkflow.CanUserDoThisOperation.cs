/*
 * Decides whether the logged-in user may perform one workflow operation on a single routing step
 * of a run. It returns Successful or Failed, and on refusal it adds an explanatory message to
 * moBaton.Messages. Notes and attachments are granted before any lookup. Every other operation
 * first validates the run and checks that the step was sent to this user, except on Start and
 * Restart. It then reads the stage's APPROVAL_OF_STAGE and the step's ROUTE_SUB_TYPE. A switch on
 * the operation combines the resource status, the work-review flag and the approval mode with
 * helpers such as IsUserInActiveSequence and IsUserLastInStage. Exceptions become a message and a
 * Failed result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract;
using System.Web.UI;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Only branches that explicitly assign Successful grant the operation. Every other path,
        /// including each early return of eCanDo, yields Failed, usually with a message explaining
        /// the refusal.
        /// </summary>
        public CEnumerator.ReturnCode CanUserDoThisOperation(int iRunId, int iRoutingId, int iRoutingSubId, CEnumerator.Workflow.Operations eOperation)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager vDBManager;

            // Starts as Failed so that any branch which adds a message, or sets nothing at all,
            // leaves the method refusing by default.
            CEnumerator.ReturnCode eCanDo = CEnumerator.ReturnCode.Failed;
            CEnumerator.Workflow.ResourceStatus eResStatus;
            CEnumerator.Objects objectTypeId = CEnumerator.Objects.Failed; ;

            DataSet oSet = null;
            DataTable oDataTable = null;

            List<string> slMessageVariables = null;

            // The -1 values are placeholders until the database reads below fill them. A failed
            // read returns before these values are ever tested.
            int iSendBackApproved = -1;
            int iRouteType = -1;
            int iObjectId = -1;

            string sHeldBy = string.Empty;
            string sSentTo = string.Empty;

            bool bIsWorkReview = false;
            try
            {
                // Paired with the Closing call in finally, which runs on every exit, including the
                // early returns inside try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Opening);

                // These two operations are granted before any id validation or lookup, so they
                // succeed even for ids that would fail the checks below.
                if (eOperation == CEnumerator.Workflow.Operations.AddNotes || eOperation == CEnumerator.Workflow.Operations.AddAttachments)
                {
                    eCanDo = CEnumerator.ReturnCode.Successful;
                    return eCanDo;
                }

                // Refuses only when all three ids are below 1. For example, run 5 with routing 0
                // and sub 0 passes this check and goes on to the run lookup.
                if (iRunId < 1 && iRoutingId < 1 && iRoutingSubId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                    return eCanDo;
                }

                // The run must have a row, its OBJECT_ID must parse as an int, and the string form
                // of GetObjectTypeId's result for OBJECT_TYPE must parse as a CEnumerator.Objects
                // value. Any one failure gives message 3 and Failed.
                oDataTable = GetWFRunDetails(iRunId);
                if (oDataTable == null || oDataTable.Rows.Count == 0
                    || !int.TryParse(oDataTable.Rows[0]["OBJECT_ID"].ToString(), out iObjectId)
                    || !Enum.TryParse<CEnumerator.Objects>(CSQLManager.GetObjectTypeId(oDataTable.Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out objectTypeId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3));
                    return eCanDo;
                }

                // Read once here and shared by every case of the switch below. Most cases refuse
                // with message 19 when it is not Available.
                eResStatus = GetWFResourceStatus(iRunId, iRoutingId, iRoutingSubId);

                // These parameters key the routing-history row for this exact run, routing and
                // sub-step. They feed the SENT_TO lookup.
                oSet = new DataSet();
                CSQLManager.MakeParm(ref oSet, "RUN_ID", CEnumerator.DBManager.DataTypes.Numeric, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSet, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Numeric, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSet, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Numeric, iRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                vDBManager = new CDBManager(ref moBaton);

                // The recipient check is skipped for Start and Restart. It is also skipped when
                // the SENT_TO read returns Failed. Any other return code leads to the comparison
                // below.
                if (eOperation != CEnumerator.Workflow.Operations.Start && eOperation != CEnumerator.Workflow.Operations.Restart
                    && vDBManager.GetFieldValue("WF_RUN_ROUTING_HISTORY", "SENT_TO", ref sSentTo, oSet) != CEnumerator.ReturnCode.Failed)
                {
                    // Trims and upper-cases SENT_TO and upper-cases the login name, so " user1 "
                    // matches "User1". A mismatch adds critical message 66 and returns Failed at
                    // once.
                    if (!string.Equals(sSentTo.Trim().ToUpper(), moBaton.msLoginName.ToUpper()))
                    {
                        moBaton.Messages.Add(CMsgManager.MakeMessageCritical(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 66)));
                        return CEnumerator.ReturnCode.Failed;
                    }
                }

                // Rebuilt with run and routing only, because the approval mode is read from the
                // stage-status row rather than from the individual sub-step.
                oSet = new DataSet();
                CSQLManager.MakeParm(ref oSet, "RUN_ID", CEnumerator.DBManager.DataTypes.Numeric, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSet, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Numeric, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The read must return exactly Successful. Any other code, not just Failed, stops
                // with message 138.
                if (vDBManager.GetFieldValue("WF_RUN_STAGE_STATUS", "APPROVAL_OF_STAGE", ref iSendBackApproved, oSet) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 138));
                    return eCanDo;
                }

                // Rebuilt with all three ids so that the route sub type is read from this step's
                // routing-history row.
                oSet = new DataSet();
                CSQLManager.MakeParm(ref oSet, "RUN_ID", CEnumerator.DBManager.DataTypes.Numeric, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSet, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Numeric, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSet, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Numeric, iRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                vDBManager = new CDBManager(ref moBaton);
                // A read that does not return Successful stops with message 3, the same message as
                // an invalid run.
                if (vDBManager.GetFieldValue("WF_RUN_ROUTING_HISTORY", "ROUTE_SUB_TYPE", ref iRouteType, oSet) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3));
                    return eCanDo;
                }

                // Only a route sub type of 2 marks the step as work review. Every other value
                // leaves bIsWorkReview false, which several cases below refuse.
                if (iRouteType == 2)
                {
                    bIsWorkReview = true;
                }

                // Each case either sets Successful or adds a message. A few cases return early.
                // Approval-mode values other than those a case tests leave the result Failed
                // without a message.
                switch (eOperation)
                {
                    // Example: the step is Available, route sub type is 2 and APPROVAL_OF_STAGE is
                    // 2. The user is in the active sequence but not the last one, so message 23 is
                    // added with "Send" and Failed is returned.
                    case CEnumerator.Workflow.Operations.Approve:
                        if (eResStatus == CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            if (bIsWorkReview)
                            {
                                // Mode 2 requires both the active sequence and the last sequence.
                                // Mode 1 requires the user to be last in the stage. Mode 0 grants
                                // directly. Any other mode value adds nothing.
                                if (iSendBackApproved == 2)
                                {
                                    // Workreview Independent
                                    if (IsUserInActiveSequence(iRunId, iRoutingId, iRoutingSubId))
                                    {
                                        if (IsUserInLastSequence(iRunId, iRoutingId, iRoutingSubId))
                                            eCanDo = CEnumerator.ReturnCode.Successful;
                                        else
                                        {
                                            // Message 23 takes the operation word as its single
                                            // variable. This case passes "Send".
                                            slMessageVariables = new List<string>();
                                            slMessageVariables.Add("Send");

                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, slMessageVariables));
                                        }
                                    }
                                    else
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 21));
                                }
                                else if (iSendBackApproved == 1)
                                {
                                    // Workreview Stage
                                    if (IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                        eCanDo = CEnumerator.ReturnCode.Successful;
                                    else
                                    {
                                        slMessageVariables = new List<string>();
                                        slMessageVariables.Add("Send");

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, slMessageVariables));
                                    }
                                }
                                else if (iSendBackApproved == 0)
                                {
                                    eCanDo = CEnumerator.ReturnCode.Successful;
                                }
                            }
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 153));
                        }
                        else
                        {
                            // An unavailable resource refuses with message 19, which is given the
                            // user's display name from sUserName.
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                        }
                        break;

                    // Mirrors Approve with three differences. Mode 2 tests IsUserLastInStage
                    // instead of IsUserInLastSequence. Message 23 receives "Complete". A step that
                    // is not work review gets message 154.
                    case CEnumerator.Workflow.Operations.Complete:
                        if (eResStatus == CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            if (bIsWorkReview)
                            {
                                if (iSendBackApproved == 2)
                                {
                                    // Workreview Independent
                                    if (IsUserInActiveSequence(iRunId, iRoutingId, iRoutingSubId))
                                    {
                                        if (IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                            eCanDo = CEnumerator.ReturnCode.Successful;
                                        else
                                        {
                                            slMessageVariables = new List<string>();
                                            slMessageVariables.Add("Complete");

                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, slMessageVariables));
                                        }
                                    }
                                    else
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 21));
                                }
                                else if (iSendBackApproved == 1)
                                {
                                    // Workreview Stage
                                    if (IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                        eCanDo = CEnumerator.ReturnCode.Successful;
                                    else
                                    {
                                        slMessageVariables = new List<string>();
                                        slMessageVariables.Add("Complete");

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, slMessageVariables));
                                    }
                                }
                                else if (iSendBackApproved == 0)
                                {
                                    eCanDo = CEnumerator.ReturnCode.Successful;
                                }
                            }
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 154));
                        }
                        else
                        {
                            // Same refusal as in Approve: message 19 with the display name when
                            // the resource is not Available.
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                        }
                        break;

                    // Applies the same rules as Complete, written as guard clauses. Resource
                    // status is checked before the work-review flag, so an unavailable non-review
                    // step gets message 19, not 153.
                    case CEnumerator.Workflow.Operations.Bypass:
                        if (eResStatus != CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                            return eCanDo;
                        } 
                        else if (!bIsWorkReview)
                        {                         
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 153));
                            return eCanDo;
                        }

                        // Reached only for an available work-review step. Modes 2, 1 and 0 behave
                        // as in Complete, with "Bypass" passed to message 23.
                        if (iSendBackApproved == 2)
                        {
                            // Workreview Independent
                            if (IsUserInActiveSequence(iRunId, iRoutingId, iRoutingSubId))
                            {
                                if (IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                    eCanDo = CEnumerator.ReturnCode.Successful;
                                else
                                {
                                    slMessageVariables = new List<string>();
                                    slMessageVariables.Add("Bypass");

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, slMessageVariables));
                                }
                            }
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 21));
                        }
                        else if (iSendBackApproved == 1)
                        {
                            // Workreview Stage
                            if (IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                eCanDo = CEnumerator.ReturnCode.Successful;
                            else
                            {
                                slMessageVariables = new List<string>();
                                slMessageVariables.Add("Bypass");

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, slMessageVariables));
                            }
                        }
                        else if (iSendBackApproved == 0)
                        {
                            eCanDo = CEnumerator.ReturnCode.Successful;
                        }                        
                        break;

                    // The inverse of Complete. Sending back is allowed only when the user is not
                    // last in the stage, and message 152 refuses the last user. A step that is not
                    // work review is granted whenever it is Available.
                    case CEnumerator.Workflow.Operations.SendBack:
                        if (eResStatus == CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            if (bIsWorkReview)
                            {
                                if (iSendBackApproved == 2)
                                {
                                    // Workreview Independent
                                    if (IsUserInActiveSequence(iRunId, iRoutingId, iRoutingSubId))
                                    {
                                        // In mode 2 the user must also be in the active sequence.
                                        // Otherwise message 21 is added.
                                        if (!IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                            eCanDo = CEnumerator.ReturnCode.Successful;
                                        else
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 152));
                                    }
                                    else
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 21));
                                }
                                else
                                {
                                    // Workreview Stage
                                        if (!IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                            eCanDo = CEnumerator.ReturnCode.Successful;
                                        else
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 152));
                                }                               
                            }
                            else
                                eCanDo = CEnumerator.ReturnCode.Successful;
                        }
                        else
                        {
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                        }
                        break;

                    // Stop is the only case gated by a security check. That check runs before the
                    // resource status is tested.
                    case CEnumerator.Workflow.Operations.Stop:
                        CSecurity oSecurity = new CSecurity(ref moBaton);

                        // Without Yes access the method returns Failed and adds no message of its
                        // own here.
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Explorer, (int)CEnumerator.Workflow.ObjectId.XplorWorkflow, CEnumerator.Workflow.Security.StopWorkflow, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                            return eCanDo;

                        // Unavailable gives message 19, and a step that is not work review gives
                        // message 126. Both return at once.
                        if (eResStatus != CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                            return eCanDo;
                        }
                        else if (!bIsWorkReview)
                        {                            
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 126));
                            return eCanDo;
                        }

                        // Stop is granted only in mode 0, and only when the user is not last in
                        // the stage. Otherwise it adds message 125. Modes 1 and 2 add message 127.
                        if (iSendBackApproved == 0)
                        {
                            if (!IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                eCanDo = CEnumerator.ReturnCode.Successful;
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 125));
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 127, slMessageVariables));
                        }

                        break;
                    // Same rules as Stop without the security check, written as nested conditions
                    // rather than early returns.
                    case CEnumerator.Workflow.Operations.Finish:
                        if (eResStatus == CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            if (bIsWorkReview)
                            {
                                if (iSendBackApproved == 0)
                                {
                                    if (!IsUserLastInStage(iRunId, iRoutingId, iRoutingSubId))
                                        eCanDo = CEnumerator.ReturnCode.Successful;
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 125));
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 127, slMessageVariables));
                                }
                            }
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 126));                            
                        }
                        else
                        {
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                        }
                        break;

                    // Route ignores the work-review flag and the approval mode. Once the step is
                    // Available, the result depends only on CanForward, with message 27 when
                    // forwarding is not allowed.
                    case CEnumerator.Workflow.Operations.Route:
                        if (eResStatus == CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            if (CanForward(iRunId, iRoutingId, iRoutingSubId))
                                eCanDo = CEnumerator.ReturnCode.Successful;
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 27));
                        }
                        else
                        {
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                        }
                        break;

                    // Requires an available work-review step, or message 155 for a step that is
                    // not work review. Only mode 2 adds the active-sequence requirement. Every
                    // other mode value grants.
                    case CEnumerator.Workflow.Operations.AssignToMe:
                        if (eResStatus == CEnumerator.Workflow.ResourceStatus.Available)
                        {
                            if (bIsWorkReview)
                            {
                                if (iSendBackApproved == 2)
                                {
                                    // Workreview Independent                    
                                    if (IsUserInActiveSequence(iRunId, iRoutingId, iRoutingSubId))
                                        eCanDo = CEnumerator.ReturnCode.Successful;
                                    else
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 21));
                                }
                                else
                                    eCanDo = CEnumerator.ReturnCode.Successful;

                            }
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 155));
                        }
                        else
                        {
                            slMessageVariables = new List<string>();
                            slMessageVariables.Add(moBaton.sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, slMessageVariables));
                        }
                        break;

                    case CEnumerator.Workflow.Operations.Hold:
                    case CEnumerator.Workflow.Operations.DoAction:
                        // A hold or an acknowledgement is the step's own recipient's while the step is
                        // available to him, as every case above reads the resource status.
                        eCanDo = eResStatus == CEnumerator.Workflow.ResourceStatus.Available ? CEnumerator.ReturnCode.Successful : eCanDo;
                        // The refusal builds message 19's variable list inline with the display
                        // name, matching the other cases' message 19.
                        if (eCanDo != CEnumerator.ReturnCode.Successful)
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 19, new List<string> { moBaton.sUserName }));
                        break;

                    // A resume is the holder's, the stage-wide HELD_BY that a reassignment reads.
                    case CEnumerator.Workflow.Operations.Resume:
                    case CEnumerator.Workflow.Operations.ChangeAssignee:
                        // HELD_BY is keyed by run and routing only, so it is read from the stage
                        // row shared by all sub-steps of the routing.
                        oSet = new DataSet();
                        CSQLManager.MakeParm(ref oSet, "RUN_ID", CEnumerator.DBManager.DataTypes.Numeric, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oSet, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Numeric, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        vDBManager = new CDBManager(ref moBaton);
                        // If the read returns Failed, the result stays Failed and nothing is added
                        // here. Any other return code proceeds to the comparison.
                        if (vDBManager.GetFieldValue("WF_RUN_STAGE_STATUS", "HELD_BY", ref sHeldBy, oSet) != CEnumerator.ReturnCode.Failed)
                        {
                            // An exact, case-sensitive comparison with no trimming, unlike the
                            // SENT_TO check above. So a HELD_BY of "user1" against the login
                            // "User1" is refused with message 20.
                            if (string.Equals(sHeldBy, moBaton.msLoginName))
                                eCanDo = CEnumerator.ReturnCode.Successful;
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 20));
                        }
                        break;

                    // An operation not listed above gets message 2, the same message used when all
                    // three ids are invalid.
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                        break;
                }
            }
            catch (Exception exc)
            {
                // The exception's text is added directly as the message, and the result is forced
                // to Failed whatever was set before the throw.
                slMessageVariables = new List<string>();
                slMessageVariables.Add(exc.Message);

                moBaton.Messages.Add(exc.Message);
                eCanDo = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Also runs after the early returns inside try. The value those returns produced
                // is already fixed, and nulling these locals does not change it.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Closing);

                oSet = null;
                oDataTable = null;
                vDBManager = null;
                oDiag = null;
                slMessageVariables = null;
            }

            // Reached after the switch or after the catch. It returns whatever the matching case
            // or the catch left in eCanDo.
            return eCanDo;
        }
    }
}
