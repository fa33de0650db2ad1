/*
 * Checks whether the current routing stage of a workflow run may be routed or closed. It returns
 * Success or Failed and adds any reason to moBaton.Messages. It reads RUN_ID, ROUTING_ID and
 * ROUTING_SUB_ID from the first row of INPUT_MAIN, requires the run to be in progress, loads the
 * run's target object and checks that object's status for its type. It then checks the stage hold
 * flag and the user's Route permission. For tasks and documents it also checks checkouts, runs
 * checklist validation or closing chosen by the stage approval type and the routing sub type and
 * progress setting, and can require a response id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Net.Mail;
using Microsoft.Exchange.WebServices.Data;
using static Wrench_Shared.CEnumerator.Workflow;

namespace PelvaNix
{
    public partial class CWorkflow
    {

        #region "Helpers"
        
        private CEnumerator.ReturnCode ValidateCloseRoute(DataSet oDsInput)
        {
            // The Enter trace is paired with the Exit trace in the finally block, so both are
            // logged on every path, including early returns.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            CWorkBreakdownStructure oWBS;
            CProductStructure oPs;

            CDBManager oDb;
            CDocument oDoc;
            CChecklist oChecklist = null;
            CEnumerator.Objects nSelectedObjectType;

            // nRet starts as Failed and is only set to Success after the checkout check, so every
            // early return of nRet reports Failed.
            CEnumerator.ReturnCode nRet = CEnumerator.ReturnCode.Failed;
            DataSet odsResult = null;
            DataSet odsParms = null;
            DataTable oDTStageProperties = null;

            List<string> oStrParms = null;
            List<string> oParms = null;
            int nRunID = 0;
            // -1 marks "no type mapped yet"; it is overwritten only when the object query
            // succeeds.
            int nObjTypeID = -1;
            int nHeldObjectID = 0;
            int nHeldRunStageID = 0;
            int nHeldRunStageSubTypeID = 0;

            bool bValidationStatus = false;
            bool bCheckedOut = false;

            string sHeldUser = string.Empty;
            // These -1 defaults stand only until TryParse runs on them. A failed TryParse sets its
            // out variable to 0, not -1. The routing values keep -1 only when query 5 returns no
            // row, and then no checklist branch and no response check matches.
            int nTaskApprovalType = -1;
            int nRouteSubTypeID = -1;
            int nProgressAndClosures = -1;
            int nETWorkflowTeamID = -1;
            int nWFTeamStageID = -1;
            DataSet oDsETRoutingDtls = null;
            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // get and validate from input parameter
                if (oDsInput == null)
                {
                    // A null input and any missing or non-numeric id below both produce message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2));
                }
                else if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunID)
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nHeldRunStageID)
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nHeldRunStageSubTypeID))
                {
                    // A missing INPUT_MAIN table, or a table with no rows, throws instead and ends
                    // up in the catch block as message 1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2));
                }
                else if (GetWFRunStatus(nRunID) != CEnumerator.Workflow.Status.InProgress)
                {
                    // Only runs whose status is InProgress may be routed; any other status gives
                    // message 34.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 34));
                }
                else
                {
                    oParms = new List<string>();
                    // The run id is the only parameter of query 1, which yields the run's target
                    // object.
                    oParms.Add(nRunID.ToString());
                    // get target object information
                    oDb = new CDBManager(ref moBaton);
                    // Only OBJECT_ID and OBJECT_TYPE are kept. The type text is mapped to a
                    // numeric object type id before parsing.
                    odsResult = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 1, oParms), "OBJECT_ID,OBJECT_TYPE"));
                    if (odsResult == null || odsResult.Tables.Count <= 0 || odsResult.Tables[0].Rows.Count <= 0
                        || !int.TryParse(odsResult.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nHeldObjectID)
                        || !int.TryParse(CSQLManager.GetObjectTypeId(odsResult.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out nObjTypeID))
                    {
                        // No row, or a non-numeric id or type, means the target object cannot be
                        // identified (message 3).
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 3));
                    }
                    else
                    {
                        // The numeric type id is cast straight to the Objects enum. A value with
                        // no matching case below leaves bValidationStatus false.
                        nSelectedObjectType = (CEnumerator.Objects)nObjTypeID;
                        // Each case sets bValidationStatus from the object's current status. A
                        // document passes while under design or under review, a task while
                        // plannable or in progress, and a product structure while active or
                        // scheduled.
                        switch (nSelectedObjectType)
                        {
                            case CEnumerator.Objects.Document:
                                oDoc = new CDocument(ref moBaton);
                                if (oDoc.GetStatus(nHeldObjectID) == CEnumerator.Document.Status.UnderDesign ||
                                    oDoc.GetStatus(nHeldObjectID) == CEnumerator.Document.Status.UnderReview)
                                {
                                    bValidationStatus = true;
                                }
                                else
                                {
                                    bValidationStatus = false;
                                }
                                break;
                            case CEnumerator.Objects.Task:
                                oWBS = new CWorkBreakdownStructure(ref moBaton);
                                if (oWBS.GetStatus_Task(nHeldObjectID) == CEnumerator.Task.Status.Plannable ||
                                    oWBS.GetStatus_Task(nHeldObjectID) == CEnumerator.Task.Status.InProgress)
                                {
                                    bValidationStatus = true;
                                }
                                else
                                {
                                    bValidationStatus = false;
                                }
                                break;
                            case CEnumerator.Objects.ChangeProposal:
                                CChangeManagement oCP = new CChangeManagement(ref moBaton);
                                bValidationStatus = oCP.GetStatus_CR(nHeldObjectID) == CEnumerator.ChangeProposal.Status.CRProposed;
                                break;
                            case CEnumerator.Objects.ChangeNote:
                                CChangeManagement oCN = new CChangeManagement(ref moBaton);
                                bValidationStatus = oCN.GetStatus_CN(nHeldObjectID) == CEnumerator.ChangeNote.Status.Active;
                                break;
                            case CEnumerator.Objects.ActionItem:
                                CMinutesOfMeeting oMOM = new CMinutesOfMeeting(ref moBaton);
                                bValidationStatus = oMOM.GetStatus_ActionItem(nHeldObjectID) == CEnumerator.ActionItem.Status.InProgress;
                                break;
                            case CEnumerator.Objects.Part:
                                CPart oPart = new CPart(ref moBaton);
                                // Both sides are compared as int because GetStatus and Part.Status
                                // are compared by their numeric values here.
                                bValidationStatus = (int)oPart.GetStatus(nHeldObjectID) == (int)CEnumerator.Part.Status.Approved;
                                break;
                            case CEnumerator.Objects.ProductStructure:
                                oPs = new CProductStructure(ref moBaton);
                                if (oPs.GetStatus(nHeldObjectID) == CEnumerator.ProductStructure.Status.Active ||
                                    oPs.GetStatus(nHeldObjectID) == CEnumerator.ProductStructure.Status.Scheduled)
                                {
                                    bValidationStatus = true;
                                }
                                else
                                {
                                    bValidationStatus = false;
                                }
                                break;
                        }

                        // An object in a status that cannot be routed stops validation here, with
                        // nRet still Failed.
                        if (!bValidationStatus)
                        {
                            oStrParms = new List<string>();
                            // The enum name of the object type is the parameter of message 30, for
                            // example "Task".
                            oStrParms.Add(Convert.ToString(nSelectedObjectType));
                            if (nSelectedObjectType != CEnumerator.Objects.ActionItem)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 30, oStrParms));
                            }
                            else
                            {
                                //Action is also a Object type but it is not wrench object
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 75));
                            }

                            return nRet;
                        }

                        // get runs' stage properties
                        if (GetRunStageProperties(nRunID, nHeldRunStageID, ref oDTStageProperties) != CEnumerator.ReturnCode.Success)
                        {
                            // Without stage properties, the hold flag and the approval type cannot
                            // be read, so the method stops with message 136.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 136));
                            return nRet;
                        }

                        // validate user is not on hold (= validate user has permission on a run's stage)
                        if (int.Parse(oDTStageProperties.Rows[0]["IS_HELD"].ToString()) == 1) // user is on hold
                        {
                            // is held from another user?
                            if (GetStageHeldUser(nRunID, nHeldRunStageID, ref sHeldUser) == CEnumerator.ReturnCode.Success
                                && sHeldUser.Trim().Length > 0)
                            {
                                // When the stage is held and a non-blank holder name is found,
                                // message 171 names that holder. If the stage is held but no name
                                // comes back, neither this branch nor the permission branch runs,
                                // and the method ends returning Failed.
                                oStrParms = new List<string>();
                                oStrParms.Add(sHeldUser.Trim());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 171, oStrParms));
                                return nRet;
                            }
                        }
                        else if (CanUserDoThisOperation(nRunID, nHeldRunStageID, nHeldRunStageSubTypeID,
                            CEnumerator.Workflow.Operations.Route) == CEnumerator.ReturnCode.Success)
                        {
                            // Only tasks and documents go on to the checkout and checklist checks.
                            // Every other object type passes as soon as the Route permission is
                            // granted.
                            if (nSelectedObjectType != CEnumerator.Objects.Task && nSelectedObjectType != CEnumerator.Objects.Document)
                            {
                                return CEnumerator.ReturnCode.Success;
                            }

                            if (nSelectedObjectType == CEnumerator.Objects.Task)
                            {
                                oWBS = new CWorkBreakdownStructure(ref moBaton);
                                // For a task, the check asks whether its documents are checked
                                // out, passing the caller's login name.
                                bCheckedOut = oWBS.IsTaskDocsCheckedOut(nHeldObjectID, moBaton.msLoginName.ToString());
                            }
                            else if (nSelectedObjectType == CEnumerator.Objects.Document)
                            {
                                oDoc = new CDocument(ref moBaton);
                                // IsDocCheckedOut also returns the checkout holder in sHeldUser,
                                // which the next step compares with the caller.
                                bCheckedOut = oDoc.IsDocCheckedOut(nHeldObjectID, ref sHeldUser);
                                if (bCheckedOut && sHeldUser != moBaton.msLoginName.ToString())
                                {
                                    // Only a checkout by the caller blocks routing. For example, a
                                    // document checked out by another login leaves bCheckedOut
                                    // false and allows Success.
                                    bCheckedOut = false;
                                }
                            }

                            if (!bCheckedOut)
                            {
                                // Success set here can still be replaced by Failed, either by a
                                // checklist or response check below or by an exception.
                                nRet = CEnumerator.ReturnCode.Success;
                            }
                            else
                            {
                                // nRet stays Failed after message 31, but the checklist steps
                                // below still run.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 31));
                            }

                            // for checklist validations
                            oParms = new List<string>();
                            // Query 5 is keyed by run, stage and routing sub id. It supplies the
                            // route sub type and the progress and closure setting.
                            oParms.Add(nRunID.ToString());
                            oParms.Add(nHeldRunStageID.ToString());
                            oParms.Add(nHeldRunStageSubTypeID.ToString());
                            oDsETRoutingDtls = new DataSet();
                            // The CDBManager created for the object query is reused here.
                            oDsETRoutingDtls = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 5, oParms), "ROUTE_SUB_TYPE,PROGRESS_AND_CLOSURE"));
                            if (oDsETRoutingDtls != null && oDsETRoutingDtls.Tables.Count > 0 && oDsETRoutingDtls.Tables[0].Rows.Count > 0)
                            {
                                // If a column value does not parse, TryParse leaves 0, so a blank
                                // ROUTE_SUB_TYPE is treated as sub type 0.
                                int.TryParse(oDsETRoutingDtls.Tables[0].Rows[0]["ROUTE_SUB_TYPE"].ToString(), out nRouteSubTypeID);
                                int.TryParse(oDsETRoutingDtls.Tables[0].Rows[0]["PROGRESS_AND_CLOSURE"].ToString(), out nProgressAndClosures);
                            }
                            // route checklist validations
                            oChecklist = new CChecklist(ref moBaton);
                            // APPROVAL_OF_STAGE also becomes 0 when it does not parse, and 0
                            // matches neither 1 nor 2.
                            int.TryParse(oDTStageProperties.Rows[0]["APPROVAL_OF_STAGE"].ToString(), out nTaskApprovalType);
                            // Example: approval type 2 with sub type 2 validates the checklist.
                            // The auto-close argument is 1 only when INPUT_MAIN has an
                            // AUTO_CLOSE_CHECKLIST column whose value is the text "1", and 0
                            // otherwise.
                            if ((nTaskApprovalType == 1 || nTaskApprovalType == 2) && nRouteSubTypeID == 2)
                            {
                                if (oChecklist.ValidateCheckList(nHeldRunStageID, 12, moBaton.iUserId,
                                    (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"].ToString().Equals("1") ? 1 : 0),null) == CEnumerator.ReturnCode.Failed)
                                {
                                    return CEnumerator.ReturnCode.Failed;
                                }
                            }
                            else if (nRouteSubTypeID == 0 && (nProgressAndClosures == 3 || nProgressAndClosures == 1))
                            {
                                // For sub type 0 with progress and closure set to 1 or 3,
                                // validation must pass first. The checklist is closed only after
                                // that.
                                if (oChecklist.ValidateCheckList(nHeldRunStageID, 12, moBaton.iUserId, 0, null) == CEnumerator.ReturnCode.Failed)
                                {
                                    return CEnumerator.ReturnCode.Failed;
                                }

                                if (oChecklist.CloseChecklistTriggerUser(nHeldRunStageID, 12, moBaton.iUserId) == CEnumerator.ReturnCode.Failed) ////for closing checklis
                                {
                                    return CEnumerator.ReturnCode.Failed;
                                }
                            }
                            else if (nRouteSubTypeID == 2 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"].ToString().Equals("1"))
                            {
                                // For sub type 2 with an approval type other than 1 or 2, the
                                // checklist is closed without validation, and only when
                                // AUTO_CLOSE_CHECKLIST is "1".
                                if (oChecklist.CloseChecklistTriggerUser(nHeldRunStageID, 12, moBaton.iUserId) == CEnumerator.ReturnCode.Failed) ////for closing checklis
                                {
                                    return CEnumerator.ReturnCode.Failed;
                                }

                            }

                            //only for document
                            if (nRouteSubTypeID == 2 && nSelectedObjectType == CEnumerator.Objects.Document)
                            {
                                // The workflow team and stage ids from the stage properties select
                                // that team stage's response definitions.
                                int.TryParse(oDTStageProperties.Rows[0]["WF_TEAM_ID"].ToString(), out nETWorkflowTeamID);
                                int.TryParse(oDTStageProperties.Rows[0]["STAGE_ID"].ToString(), out nWFTeamStageID);

                                odsParms = new DataSet();
                                // Each MakeParm call adds an equality filter to odsParms. Together
                                // they restrict the count to rows matching both ids.
                                CSQLManager.MakeParm(ref odsParms, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.NUMBER, nETWorkflowTeamID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref odsParms, "STAGE_ID", CEnumerator.DBManager.DataTypes.NUMBER, nWFTeamStageID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                // A count above zero means the team stage defines responses, so
                                // the caller must supply one.
                                if (oDb.GetRowCount("WF_TEAM_STAGE_RESPONSE_DET", "RESPONSE_ID", odsParms) > 0)
                                {
                                    // RESPONSE_ID must be non-empty and, read as an int, greater
                                    // than zero. Otherwise message 204 is added and the method
                                    // returns Failed.
                                    if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"].ToString().Length > 0 && (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"] > 0))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 204));
                                        return CEnumerator.ReturnCode.Failed;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed into the generic error message. nRet is set back
                // to Failed, even if the failure came after the checkout check.
                nRet = CEnumerator.ReturnCode.Failed;
                // The exception message becomes the parameter of the generic error message 1.
                oStrParms = new List<string>();
                oStrParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, oStrParms));
            }
            finally
            {
                // Runs on every exit, including the returns inside the try block, so the diagnosis
                // trace is always closed.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // dispose objects
                oDTStageProperties = null;
                // The local references are only cleared here. Nothing is disposed explicitly.
                odsResult = null;
                oParms = null;
                oDb = null;
                oDiagnose = null;
                oDoc = null;
                oWBS = null;
                oStrParms = null;
                oPs = null;
                odsParms = null;
            }
            return nRet;
        }
        #endregion
    }
}
