/*
 * Decides whether a workflow run may be regretted or resumed. It checks the request, the run, the
 * object the run is attached to and the current routing stage in a fixed order, and only then asks
 * CanUserDoThisOperation for the final answer. Both methods read RUN_ID, ROUTING_ID and
 * ROUTING_SUB_ID from the first INPUT_MAIN row, require the run to be in progress, load the run's
 * object id and type, and accept the object only in statuses listed per type. Each failed check
 * adds an error to moBaton.Messages and leaves the result at CommandError, so callers must read
 * the return code and the baton's messages together. Regret then refuses a stage held by a named
 * user or an object checked out to the logged-in user, while resume requires the stage to be held
 * by that same user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_DataContract;
using System.Web;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Validates a regret request for one workflow run; returns the result of
        /// CanUserDoThisOperation when every check passes, otherwise CommandError with at least one
        /// error message added to moBaton, except where a held-stage lookup yields no user and the
        /// checkout check finds nothing.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRegret(DataSet oDsInput)
        {
            // The diagnostics object is created before the try so the exit trace in finally can
            // always use it; entry and exit calls bracket every path, including the early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as CommandError and is changed only by the CanUserDoThisOperation call near
            // the end, so every rejection path returns this value without assigning it.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.CommandError;
            // oDSet holds the run's object lookup and oDSetWbs the task checkout rows; both stay
            // null unless their branch runs.
            DataSet oDSet = null, oDSetWbs = null;
            DataTable oDTableStageProperties = null;
            // oDocUserParams collects the users who have the document or task checked out and is
            // null until at least one such user is found.
            List<string> oMsgParams = null, oHeldUserParams = null, oDocUserParams = null;
            CDocument oDoc = null;
            CWorkBreakdownStructure oWbs = null;
            // nObjectType is overwritten by the TryParse below before the switch reads it.
            int nRunId = 0, nObjectType = -1, nObjectId = 0, nRouteId = 0, nSubRouteId = 0;
            // Stays false for any object type that the switch does not handle or that reaches a
            // case without a status test, so those types are always rejected.
            bool bIsValid = false;
            string sUser = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                // Only a null DataSet is caught here; a missing INPUT_MAIN table or an empty table
                // throws on the next condition and ends up in the catch block as the generic
                // failure message.
                if (oDsInput == null)
                {
                    //Invalid Input Parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                }
                else if (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunId) ||
                    !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRouteId) ||
                    !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nSubRouteId))
                {
                    //Invalid Input Parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                }
                else if (GetWFRunStatus(nRunId) != CEnumerator.Workflow.Status.InProgress)
                {
                    //Only started or in progress instance allows redirect.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 34), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                }
                else
                {
                    // The run id is the only parameter given to the run info query.
                    oMsgParams = new List<string>();
                    oMsgParams.Add(nRunId.ToString());
                    // FilterFields narrows the run info query to the OBJECT_ID and OBJECT_TYPE
                    // columns, the only two values this method reads from it.
                    oDSet = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, CEnumerator.BIZSql.GetRunInfo, oMsgParams), "OBJECT_ID,OBJECT_TYPE"), false);

                    // The conditions short-circuit left to right, so the row access runs only once
                    // a table with at least one row exists. OBJECT_TYPE is stored as a name,
                    // mapped to a numeric id by GetObjectTypeId, turned into text and parsed back;
                    // for example an id of 5 becomes "5" and then 5 again.
                    if (oDSet == null || oDSet.Tables.Count <= 0 || oDSet.Tables[0].Rows.Count <= 0 ||
                        !Int32.TryParse(oDSet.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjectId) ||
                        !Int32.TryParse(CSQLManager.GetObjectTypeId(oDSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out nObjectType))
                    {
                        //Object not found for regret.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                    }
                    else
                    {
                        // Each case fetches the object's current status through its own module
                        // class and accepts only the statuses listed; the object id comes from the
                        // run info row, not from the request.
                        switch ((CEnumerator.Objects)nObjectType)
                        {
                            case CEnumerator.Objects.Document:
                                oDoc = new CDocument(ref moBaton);
                                // Documents qualify only when Approved or Released; GetStatus is
                                // called once for each comparison.
                                if (oDoc.GetStatus(nObjectId) == CEnumerator.Document.Status.Approved || oDoc.GetStatus(nObjectId) == CEnumerator.Document.Status.Released)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.Task:
                                oWbs = new CWorkBreakdownStructure(ref moBaton);
                                // Tasks qualify when COmpleted, Paused or FailedSystemAbort; any
                                // other task status rejects the regret.
                                if (oWbs.GetStatus_Task(nObjectId) == CEnumerator.Task.Status.COmpleted || oWbs.GetStatus_Task(nObjectId) == CEnumerator.Task.Status.Paused || oWbs.GetStatus_Task(nObjectId) == CEnumerator.Task.Status.FailedSystemAbort)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            // Change proposals qualify only while Pending.
                            case CEnumerator.Objects.ChangeProposal:
                                CChangeManagement oChangebasis = new CChangeManagement(ref moBaton);
                                if (oChangebasis.GetStatus_CR(nObjectId) == CEnumerator.ChangeProposal.Status.Pending)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            // Change notes use a separate status call from change proposals but
                            // the same rule: only Pending qualifies.
                            case CEnumerator.Objects.ChangeNote:
                                CChangeManagement oChange = new CChangeManagement(ref moBaton);
                                if (oChange.GetStatus_CN(nObjectId) == CEnumerator.ChangeNote.Status.Pending)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            // Action items qualify only while Open.
                            case CEnumerator.Objects.ActionItem:
                                CMinutesOfMeeting oMinute = new CMinutesOfMeeting(ref moBaton);
                                if (oMinute.GetStatus_ActionItem(nObjectId) == CEnumerator.ActionItem.Status.Open)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.MaterialMasterCard:
                                CPart oPart = new CPart(ref moBaton);
                                // Parts qualify only when GetStatus returns exactly 0.
                                if (oPart.GetStatus(nObjectId) == 0)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.EngineeringBOMHeader:
                                CProductStructure oProduct = new CProductStructure(ref moBaton);
                                // Engineering BOM headers qualify only in the Release status.
                                if (oProduct.GetStatus(nObjectId) == CEnumerator.ProductStructure.Status.Release)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            // Supplier, NONCapitalizedExpenses and Customer break without setting
                            // bIsValid, so a run on any of these objects is rejected with message
                            // 30.
                            case CEnumerator.Objects.Supplier:
                                break;

                            case CEnumerator.Objects.NONCapitalizedExpenses:
                                break;

                            case CEnumerator.Objects.Customer:
                                break;
                        }

                        // Message 30 receives the enum member name as its parameter, produced by
                        // Convert.ToString on the cast value, for example "Document" or "Task".
                        if (!bIsValid)
                        {
                            //Object is not in a state to regret
                            oMsgParams = new List<string>();
                            oMsgParams.Add(Convert.ToString((CEnumerator.Objects)nObjectType));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 30, oMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                        else if (GetRunStageProperties(nRunId, nRouteId, ref oDTableStageProperties) != CEnumerator.ReturnCode.Successful)
                        {
                            //Error processing your request.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 136), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                        else if (Int32.Parse(oDTableStageProperties.Rows[0]["STATUS"].ToString()) != 0)
                        {
                            // Reached when the stage STATUS column is not 0. Int32.Parse throws if
                            // the value is not numeric or the table has no rows, and that
                            // exception is reported by the catch block instead.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 165), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                        else
                        {
                            // A held stage (IS_HELD equal to 1) is checked first; if the held user
                            // lookup fails or returns a blank name, control falls through to the
                            // checkout checks below.
                            if ((Int32.Parse(oDTableStageProperties.Rows[0]["IS_HELD"].ToString()) == 1))
                            {
                                //Check if this user is the hold place
                                if (GetStageHeldUser(nRunId, nRouteId, ref sUser) == CEnumerator.ReturnCode.Successful)
                                {
                                    // The name is trimmed before testing, so a value made only of
                                    // spaces counts as no held user.
                                    if (sUser.Trim().Length > 0)
                                    {
                                        // Message 175 receives the trimmed held user name as its
                                        // only parameter.
                                        oHeldUserParams = new List<string>();
                                        oHeldUserParams.Add(sUser.Trim());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 175, oHeldUserParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                                        // Returning from inside the try still runs the finally
                                        // block, and the result is still CommandError at this
                                        // point.
                                        return oReturnCode;
                                    }
                                }
                            }
                            //Check is the logged in user has already has this assigned to him/her. If the object Check-in By USER_ID is the same as logged (MOBATON.MSLOGIN NAME), In this case the document/WBS is assinged to the user himself
                            if (nObjectType == (int)CEnumerator.Objects.Document || nObjectType == (int)CEnumerator.Objects.Task)
                            {
                                // Documents have at most one checkout user, while tasks may list
                                // several in the rows read below.
                                if (nObjectType == (int)CEnumerator.Objects.Document)
                                {
                                    // sUser is cleared because it may still hold the held user
                                    // name from the block above, and IsDocCheckedOut writes into
                                    // it by reference.
                                    sUser = string.Empty;
                                    oDoc = new CDocument(ref moBaton);
                                    // The list is created only when the document is reported as
                                    // checked out, so a document that is not checked out leaves
                                    // oDocUserParams null and skips the block below.
                                    if (oDoc.IsDocCheckedOut(nObjectId, ref sUser))
                                    {
                                        oDocUserParams = new List<string>();
                                        oDocUserParams.Add(sUser);
                                    }
                                }
                                else if (nObjectType == (int)CEnumerator.Objects.Task)
                                {
                                    // The task query takes the object id first and then the
                                    // association type as its numeric value.
                                    oMsgParams = new List<string>();
                                    oMsgParams.Add(nObjectId.ToString());
                                    // The enum is converted to its integer value and then to text,
                                    // because the SQL parameters are passed as strings.
                                    oMsgParams.Add(Convert.ToInt32(CEnumerator.Task.AssosciationType.NONE).ToString());
                                    oDSetWbs = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, CEnumerator.WBSSql.GetTaskCompleteDetails, oMsgParams), false);
                                    // An empty or missing result leaves oDocUserParams null, so
                                    // the task is not blocked by checkout.
                                    if (oDSetWbs != null && oDSetWbs.Tables.Count > 0 && oDSetWbs.Tables[0].Rows.Count > 0)
                                    {
                                        // Every non-empty COUT_BY is collected into one list and
                                        // compared with the login name.
                                        for (Int32 iCountValue = 0; iCountValue < oDSetWbs.Tables[0].Rows.Count; iCountValue++)
                                        {
                                            // DBNull and empty COUT_BY values are skipped, so only
                                            // real user names reach the list.
                                            if ((oDSetWbs.Tables[0].Rows[iCountValue]["COUT_BY"] != DBNull.Value) && (oDSetWbs.Tables[0].Rows[iCountValue]["COUT_BY"].ToString().Length > 0))
                                            {
                                                // The list is created on the first name found, which
                                                // keeps it null when every row is blank.
                                                if (oDocUserParams == null)
                                                    oDocUserParams = new List<string>();
                                                oDocUserParams.Add(oDSetWbs.Tables[0].Rows[iCountValue]["COUT_BY"].ToString());
                                            }
                                        }
                                    }
                                }
                                // List.Contains uses the default string comparison, so the login
                                // name must match exactly, including case. Example: COUT_BY rows
                                // "A", blank, DBNull and "B" give the list ["A", "B"]; a login of
                                // "B" is blocked, "b" is not.
                                if (oDocUserParams != null && oDocUserParams.Count > 0 && oDocUserParams.Contains(moBaton.msLoginName))
                                {
                                    // Raised when the object is already checked out to the
                                    // logged-in user; the method then returns CommandError.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 54, oHeldUserParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                                    return oReturnCode;
                                }
                            }
                            // The only point where the result can become anything other than
                            // CommandError; the final permission decision for the Regret operation
                            // is delegated here.
                            oReturnCode = CanUserDoThisOperation(nRunId, nRouteId, nSubRouteId, CEnumerator.Workflow.Operations.Regret);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the generic failure message,
                // and the result stays CommandError.
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message.ToString());
                //Unexpected internal failure occurred. Please contact system administrator to resolve the problem.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, oMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so the exit
                // trace always pairs with the entry trace.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                // Every local reference is cleared before the method returns; the return value
                // itself is not affected.
                oDTableStageProperties = null; oDSet = null; oHeldUserParams = null; oDiag = null; oDocUserParams = null; oDoc = null; oMsgParams = null; oDSetWbs = null; oWbs = null;
            }
            // Reached after normal completion or a caught exception; the early returns above leave
            // before this line.
            return oReturnCode;
        }
        /// <summary>
        /// Validates a resume request for one workflow run; it shares the input, run status, object
        /// lookup and object status checks with ValidateRegret but accepts only a stage that is
        /// active and held by the logged-in user.
        /// </summary>
        private CEnumerator.ReturnCode ValidateResume(DataSet oDsInput)
        {
            // As in ValidateRegret, the diagnostics object sits outside the try so the finally
            // block can trace the exit.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Becomes the result of CanUserDoThisOperation only when the stage is held by the
            // logged-in user; every other path returns CommandError.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.CommandError;
            DataSet oDSet = null;
            DataTable oDTableStageProperties = null;
            // oUserParams carries the single parameter for messages 176 and 52.
            List<string> oMsgParams = null, oUserParams = null;
            CDocument oDoc = null;
            CWorkBreakdownStructure oWbs = null;
            int nRunId = 0,nObjectType = -1, nObjectId = 0, nRouteId = 0, nSubRouteId = 0;
            bool bIsValid = false;
            string sUser = string.Empty;
            // Created outside the try, so a failure in its constructor is not turned into a
            // message; it is used only to describe the object in message 52.
            Wrench_Utilities.CTools oCTool = new Wrench_Utilities.CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                // A null DataSet is rejected here; a missing INPUT_MAIN table or an empty row set
                // throws below and is reported by the catch block.
                if (oDsInput == null)
                {
                    //Invalid Input Parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                }
                else if (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunId) ||
                    !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRouteId) ||
                    !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nSubRouteId))
                {
                    //Invalid Input Parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                }
                else if (GetWFRunStatus(nRunId) != CEnumerator.Workflow.Status.InProgress)
                {
                    //Only started or in progress instance allows redirect.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 34), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                }
                else
                {
                    // The run id is again the sole query parameter.
                    oMsgParams = new List<string>();
                    oMsgParams.Add(nRunId.ToString());
                    // The same two-column run lookup as in ValidateRegret supplies the object id
                    // and type name.
                    oDSet = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, CEnumerator.BIZSql.GetRunInfo, oMsgParams), "OBJECT_ID,OBJECT_TYPE"), false);

                    // Same short-circuit order as in ValidateRegret: the row is read only after
                    // the table and row count are confirmed.
                    if (oDSet == null || oDSet.Tables.Count <= 0 || oDSet.Tables[0].Rows.Count <= 0 ||
                        !Int32.TryParse(oDSet.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjectId) ||
                        !Int32.TryParse(CSQLManager.GetObjectTypeId(oDSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out nObjectType))
                    {
                        //Object not found for regret.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                    }
                    else
                    {
                        // The accepted statuses per object type are identical to ValidateRegret,
                        // so an object that cannot be regretted cannot be resumed either.
                        switch ((CEnumerator.Objects)nObjectType)
                        {
                            case CEnumerator.Objects.Document:
                                oDoc = new CDocument(ref moBaton);
                                if (oDoc.GetStatus(nObjectId) == CEnumerator.Document.Status.Approved || oDoc.GetStatus(nObjectId) == CEnumerator.Document.Status.Released)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.Task:
                                oWbs = new CWorkBreakdownStructure(ref moBaton);
                                if (oWbs.GetStatus_Task(nObjectId) == CEnumerator.Task.Status.COmpleted || oWbs.GetStatus_Task(nObjectId) == CEnumerator.Task.Status.Paused || oWbs.GetStatus_Task(nObjectId) == CEnumerator.Task.Status.FailedSystemAbort)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.ChangeProposal:
                                CChangeManagement oChangebasis = new CChangeManagement(ref moBaton);
                                if (oChangebasis.GetStatus_CR(nObjectId) == CEnumerator.ChangeProposal.Status.Pending)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.ChangeNote:
                                CChangeManagement oChange = new CChangeManagement(ref moBaton);
                                if (oChange.GetStatus_CN(nObjectId) == CEnumerator.ChangeNote.Status.Pending)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.ActionItem:
                                CMinutesOfMeeting oMinute = new CMinutesOfMeeting(ref moBaton);
                                if (oMinute.GetStatus_ActionItem(nObjectId) == CEnumerator.ActionItem.Status.Open)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.MaterialMasterCard:
                                CPart oPart = new CPart(ref moBaton);
                                if (oPart.GetStatus(nObjectId) == 0)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.EngineeringBOMHeader:
                                CProductStructure oProduct = new CProductStructure(ref moBaton);
                                if (oProduct.GetStatus(nObjectId) == CEnumerator.ProductStructure.Status.Release)
                                {
                                    bIsValid = true;
                                }
                                else
                                {
                                    bIsValid = false;
                                }
                                break;

                            case CEnumerator.Objects.Supplier:
                                break;

                            case CEnumerator.Objects.NONCapitalizedExpenses:
                                break;

                            case CEnumerator.Objects.Customer:
                                break;
                        }

                        // Message 30 is reused here with the enum member name as its parameter.
                        if (!bIsValid)
                        {
                            //Object is not in a state to regret
                            oMsgParams = new List<string>();
                            oMsgParams.Add(Convert.ToString((CEnumerator.Objects)nObjectType));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 30, oMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                        else if (GetRunStageProperties(nRunId, nRouteId, ref oDTableStageProperties) != CEnumerator.ReturnCode.Successful)
                        {
                            //Error processing your request.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 136), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                        else if (Int32.Parse(oDTableStageProperties.Rows[0]["STATUS"].ToString()) != 0)
                        {
                            //Stage not Active
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 166), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                        else if (Int32.Parse(oDTableStageProperties.Rows[0]["IS_HELD"].ToString()) == 1)
                        {
                            //Resume requested for this user?
                            if (GetStageHeldUser(nRunId, nRouteId, ref sUser) == CEnumerator.ReturnCode.Successful)
                            {
                                // A failed lookup or a blank name ends validation here without
                                // adding any message, and the method returns CommandError.
                                if (sUser.Trim().Length > 0)
                                {
                                    // string.Equals compares ordinally and the stored name is not
                                    // trimmed, so a held user name with trailing spaces does not
                                    // match the login name.
                                    if (string.Equals(moBaton.msLoginName, sUser))
                                    {
                                        // The only path on which this method can succeed; the
                                        // final permission decision for the Resume operation is
                                        // delegated here.
                                        oReturnCode = CanUserDoThisOperation(nRunId, nRouteId, nSubRouteId, CEnumerator.Workflow.Operations.Resume);
                                    }
                                    else
                                    {
                                        // Message 176 names the user who holds the stage, which
                                        // differs from the logged-in user.
                                        oUserParams = new List<string>();
                                        oUserParams.Add(sUser);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 176, oUserParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                                        // The early return still runs the finally block and yields
                                        // CommandError.
                                        return oReturnCode;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when the stage is active but not held; message 52 receives a
                            // readable description of the object type from the tools class.
                            oUserParams = new List<string>();
                            oUserParams.Add(oCTool.GetObjectDescription((CEnumerator.Objects)nObjectType, false));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 52, oUserParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in ValidateRegret, the exception text is the only message parameter.
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message.ToString());
                //Unexpected internal failure occurred. Please contact system administrator to resolve the problem.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, oMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CommandError);
            }
            finally
            {
                // Traces the exit on every path, including the early return above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                // Clears the local references; the constructed tools object is not among them.
                oDTableStageProperties = null; oDSet = null; oMsgParams = null; oDiag = null; oDoc = null; oWbs = null; oUserParams = null;
            }
            // Returns CommandError unless the held-user branch assigned the permission check's
            // result.
            return oReturnCode;
        }
    }
}
