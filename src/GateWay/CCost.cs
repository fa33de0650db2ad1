/*
 * Wraps the business-layer cost operations (budget line items, baselines, commitments, payment
 * terms, change requests, change orders, cashflow views and commitment invoices) as
 * request/response calls, each gated by a login check for one module. Most write calls walk the
 * request's item list in order. They set the baton's ProcessId from each item's PROCESS_ID before
 * the business call and set ProcessStatus from its return code after it, so every code is recorded
 * while that item's id is current. Calls returning DataResponse mostly run as a single operation
 * under process id 1 and copy back only the DataList of the business result. CreateBudgetLineItem,
 * UpdateBudgetLineItem, CreateCommitment, UpdateCommitment and UpdatePaymentTerms also push
 * progress rows for a bulk job through PelvaNix.CUtility. Every helper is built on the moBaton
 * field, which each call replaces first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Cost;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Gateway in front of the business-layer class PelvaNix.CCost. Every public method has
    /// the same shape. It replaces the baton, checks the caller's login for one module, does its
    /// work on that baton, and in finally turns what the baton collected into ProcessDetails. A
    /// response object comes back on every path, including a refused login and a caught exception.
    /// </summary>
    public class CCost
    {
        /// <summary>
        /// Baton shared by every helper a call builds. Each public method assigns a new CBaton here
        /// and then constructs CAccessControl, CDiagnostics and PelvaNix.CCost with ref moBaton.
        /// The finally blocks build CTools and CUtility on the same field to read back what was
        /// gathered. Because it is a field and not a local, it keeps referring to the last call's
        /// baton after that call returns, until the next call replaces it.
        /// </summary>
        Wrench_Shared.CBaton moBaton;

        /// <summary>
        /// Creates each budget line item in budgetLineItems, one at a time, after a Cost_Budgeten
        /// login check. When BULK_OPERATION_ID gives a positive job id, it also sends the job's
        /// total, its running progress and a final outcome. A ReturnCode that reports failure does
        /// not stop the loop, but an exception ends it at the failing item, so later items are not
        /// attempted. Nothing here undoes the items already sent before the exception.
        /// </summary>
        public ProcessResponse CreateBudgetLineItem(BudgetLineItemRequest oBudgetLineItemRequest)
        {
            // The new baton has to exist before the helpers below are constructed, because they
            // take the field by ref. Assigning it first also keeps messages from an earlier call
            // on this instance out of this call's ProcessDetails.
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            // All three helpers get the baton by ref, so the access check, the diagnostics and the
            // business calls work against the baton created just above.
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            // Starts as EXCEPTION. If the login check refuses the caller before any business call,
            // this untouched value is what gets written as the process status.
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            // Declared outside the loop so its value survives the loop. After the loop it equals
            // budgetLineItems.Count, and the failure tally compares against it.
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            // -1 means no bulk job. Only a value above 0 turns on the progress writes, so a
            // BULK_OPERATION_ID of 0 or below behaves like a missing one.
            int intJobid = -1;
            DataSet oSchema = null;
            DataRow drow = null;
            PelvaNix.CUtility objUtility = null;
            // Overall job status sent to the bulk record at the end: 1, -3 or -1, chosen after the
            // loop from the failure count.
            Int32 intProcessStatus = -1;
            int intFailedcount = 0;
            try
            {
                // The ENTER trigger fires first and the EXIT trigger fires in finally, so both
                // fire on every path once the try block is entered, including the early return.
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                // The caller's token is copied into the response before the check, so a successful
                // call hands it straight back. A refused login may blank it just below.
                oProcessResponse.Token = oBudgetLineItemRequest.Token;
                // Only a FAILED result stops the call; any other ReturnCode lets it go on.
                // ManageLogin sets blnIsTokenModified through ref, and that flag decides whether
                // the returned token is cleared.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    // When ManageLogin reports that it changed the token, the response carries an
                    // empty token instead of the one the caller sent.
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    // enuReturnCode is still EXCEPTION here, so a refused login is recorded with
                    // that code. The return still passes through finally, which builds
                    // ProcessDetails from the baton.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                objUtility = new PelvaNix.CUtility(ref moBaton);
                // A null id leaves intJobid at -1 and turns off every bulk write. A value
                // Convert.ToInt32 cannot convert throws, and the catch turns that into a failed
                // call before any item runs.
                if (oBudgetLineItemRequest.BULK_OPERATION_ID != null)
                {
                    intJobid = Convert.ToInt32(oBudgetLineItemRequest.BULK_OPERATION_ID);
                }
                // Items go in list order. An empty list skips the loop and leaves intIdx at 0. If
                // the baton then holds no -1 entries, the job status comes out as 1.
                for (intIdx = 0; intIdx < oBudgetLineItemRequest.budgetLineItems.Count; intIdx++)
                {
                    // PROCESS_ID.Value throws when an item has no PROCESS_ID, and that exception
                    // ends the whole loop. Setting ProcessId before the call means the status set
                    // afterwards is recorded while this item's id is current.
                    moBaton.Messages.ProcessId = oBudgetLineItemRequest.budgetLineItems[intIdx].PROCESS_ID.Value;
                    // TOTAL_COUNT is sent before every item, not once. The value is the same on
                    // each pass, for example 4 on all four passes of a 4-item request.
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        //udpate bulk ops
                        oSchema = objUtility.GetSchemaBulkOperation();
                        // GetSchemaBulkOperation replaces the DataSet created just above, so every
                        // update is built on its own DataSet. NewRow only shapes a row to
                        // INPUT_MAIN's columns. The row is not in the table until Rows.Add, and
                        // columns left unset keep their DataTable defaults.
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID on the bulk row is always 1, whatever the item's own
                        // PROCESS_ID is.
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["TOTAL_COUNT"] = oBudgetLineItemRequest.budgetLineItems.Count;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                    // The business object was built on the same baton, so it runs under the
                    // ProcessId set above. Its ReturnCode is only recorded here, and is never
                    // checked to decide whether to continue.
                    enuReturnCode = objBizLogicCost.CreateBudgetLineItem(oBudgetLineItemRequest.budgetLineItems[intIdx]);
                    // Stored as an int for the current ProcessId. The tally after the loop scans
                    // ResponseProcessStatus for entries of -1.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    // After each item, PROCESS_COUNT is the 1-based number of items done so far. A
                    // 3-item request sends 1, 2 and 3.
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["PROCESS_COUNT"] = intIdx + 1;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                }
                // Counts the entries in ResponseProcessStatus whose value is -1, and treats that
                // count as the number of failed items.
                intFailedcount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (intFailedcount > 0)
                {
                    // After the loop intIdx equals the item count, so equality means every item
                    // failed. With 4 items: 4 entries of -1 give -1, 1 entry gives -3, and none
                    // give 1.
                    if (intFailedcount == intIdx)
                    {
                        intProcessStatus = -1; //Failed
                    }
                    else
                    {
                        intProcessStatus = -3; //PartialSuccess
                    }
                }
                else
                {
                    intProcessStatus = 1; //Success
                }

                // The final PROCESS_STATUS write only happens when the try block completes. An
                // exception jumps to the catch and skips it, so the job then gets no final status
                // from this call.
                if (intJobid > 0)
                {
                    oSchema = new DataSet();
                    oSchema = objUtility.GetSchemaBulkOperation();
                    drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["BULK_OPERATION_ID"] = intJobid;
                    drow["PROCESS_STATUS"] = intProcessStatus;
                    oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                    objUtility.UpdateBulkOperation(oSchema);
                }
            }
            catch (Exception e)
            {
                // Only the exception's message text goes onto the baton.
                moBaton.Messages.Add(e.Message);
                // Records Failure under whatever ProcessId is current, which is the last id the
                // loop set, or its initial value if the exception came before the loop.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                // finally also runs after the early return on a refused login, so EXIT fires and
                // ProcessDetails is filled on that path too.
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                // CTools and CUtility are built again here instead of reusing the ones from the
                // try block. Those may never have been created if the login check failed or an
                // exception came first.
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                // Runs before ExitHandler, so anything it adds to the baton is in the
                // ProcessDetails built next.
                Utility.ManageScheduledProcess(false);
                // ExitHandler fills oProcessDetails through ref from what the baton gathered
                // during the call.
                objTools.ExitHandler(null, ref oProcessDetails);
                // The response takes the list reference before the local is set to null, so
                // nulling the local does not empty the response.
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            // Reached after normal completion and after a caught exception. The refused-login path
            // has already returned this same object from inside the try block.
            return oProcessResponse;
        }
        
        /// <summary>
        /// Sends each item in budgetLineItems to the business layer's UpdateBudgetLineItem under
        /// the Cost_Budgeten check, with the same bulk-job reporting as the create call when
        /// BULK_OPERATION_ID is above 0. No ObjectInfo is filled, so per-item outcomes reach the
        /// caller only through ProcessDetails.
        /// </summary>
        public ProcessResponse UpdateBudgetLineItem(BudgetLineItemRequest oBudgetLineItemRequest)
        {
            // Replacing the field first also drops the baton left by whichever method ran last on
            // this instance.
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            // Stays EXCEPTION until the first item returns. That is the value written if the login
            // check refuses the call.
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            // Stays -1 unless BULK_OPERATION_ID is present. Any value of 0 or below also leaves
            // every bulk branch skipped.
            int intJobid = -1;
            DataSet oSchema = null;
            DataRow drow = null;
            PelvaNix.CUtility objUtility = null;
            Int32 intProcessStatus = -1;
            int intFailedcount = 0;

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oBudgetLineItemRequest.Token;
                // The module checked is Cost_Budgeten, the same one the create and remove calls
                // for budget line items use.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                // CUtility is created only after the login check passes, so on a refused login
                // objUtility stays null. The bulk branches are never reached on that path, and
                // finally builds its own CUtility.
                objUtility = new PelvaNix.CUtility(ref moBaton);
                CTools ooTools = new CTools(ref moBaton);
                if (oBudgetLineItemRequest.BULK_OPERATION_ID != null)
                {
                    intJobid = Convert.ToInt32(oBudgetLineItemRequest.BULK_OPERATION_ID);
                }

                // Three kinds of bulk write surround the work: TOTAL_COUNT before each item,
                // PROCESS_COUNT after each item, and PROCESS_STATUS once after the loop. For 2
                // items that is 2 + 2 + 1 = 5 calls to UpdateBulkOperation.
                for (intIdx = 0; intIdx < oBudgetLineItemRequest.budgetLineItems.Count; intIdx++)
                {
                    // Nullable PROCESS_ID: .Value throws on a missing id, which ends the loop and
                    // sends the call to the catch.
                    moBaton.Messages.ProcessId = oBudgetLineItemRequest.budgetLineItems[intIdx].PROCESS_ID.Value;
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        //udpate bulk ops
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["TOTAL_COUNT"] = oBudgetLineItemRequest.budgetLineItems.Count;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                    // A failing ReturnCode for one item does not stop the items after it; only an
                    // exception does.
                    enuReturnCode = objBizLogicCost.UpdateBudgetLineItem(oBudgetLineItemRequest.budgetLineItems[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        // Index 0 reports 1, so the last item reports the full count, for example
                        // 5 for a 5-item request.
                        drow["PROCESS_COUNT"] = intIdx + 1;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                }
                // The comparison below relies on one -1 entry per failed item. The count is taken
                // over the whole baton, not only the entries this loop wrote.
                intFailedcount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (intFailedcount > 0)
                {
                    // -3 is chosen when at least one item failed but not all of them, for example
                    // 1 failure out of 3.
                    if (intFailedcount == intIdx)
                    {
                        intProcessStatus = -1; //Failed
                    }
                    else
                    {
                        intProcessStatus = -3; //PartialSuccess
                    }
                }
                else
                {
                    intProcessStatus = 1; //Success
                }
                if (intJobid > 0)
                {
                    // Sends the overall status computed above to the job, on a DataSet fetched
                    // fresh like the earlier writes.
                    oSchema = new DataSet();
                    oSchema = objUtility.GetSchemaBulkOperation();
                    drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["BULK_OPERATION_ID"] = intJobid;
                    drow["PROCESS_STATUS"] = intProcessStatus;
                    oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                    objUtility.UpdateBulkOperation(oSchema);
                }
            }
            catch (Exception e)
            {
                // The catch sends nothing to the bulk job, so after an exception the last value it
                // received is a TOTAL_COUNT or PROCESS_COUNT row.
                moBaton.Messages.Add(e.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                // ManageScheduledProcess(false) runs on every exit path, including the refused
                // login.
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Returns budget line item details after a Cost_Budgeten check. The whole DataRequest goes
        /// to the business layer unchanged, and only the DataList of its result is copied back. On
        /// a refused login or an exception, DataList keeps whatever the new DataResponse started
        /// with.
        /// </summary>
        public DataResponse GetBudgetLineItemDetails(DataRequest getBudgetLineItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            // Created before the try block, so every path, including an exception while reading
            // the request, has an object to attach ProcessDetails to.
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                // A null request throws here, inside the try block, so the caller still gets a
                // response that carries only ProcessDetails.
                oDataResponse.Token = getBudgetLineItemRequest.Token;
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // A read is one operation, so its messages are filed under process id 1 instead of
                // an id from the request.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the business result, and its other properties are
                // discarded. A null result throws NullReferenceException here and ends in the
                // catch.
                oDataResponse.DataList = objBizLogicCost.GetBudgetLineItemDetails(getBudgetLineItemRequest).DataList;
            }
            catch (Exception e)
            {
                // Unlike the item-by-item write calls, this catch adds the message but sets no
                // ProcessStatus.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the budget line item list under the Cost_Budgeten check. The gateway steps match
        /// GetBudgetLineItemDetails, and only the business method differs.
        /// </summary>
        public DataResponse GetBudgetLineItemList(DataRequest getBudgetLineItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getBudgetLineItemRequest.Token;
                // Any result other than FAILED lets the read go ahead, with the token echoed
                // unchanged.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    // A refused read records EXCEPTION as its status, because enuReturnCode is
                    // never assigned anywhere else in this method.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The DataList is handed over as returned. The Token set from the request stays on
                // the response.
                oDataResponse.DataList = objBizLogicCost.GetBudgetLineItemList(getBudgetLineItemRequest).DataList;
            }
            catch (Exception e)
            {
                // DataList stays unassigned when the business call throws. The message is the
                // caller's only sign of the error.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns project cost codes for the request. It is gated by the same Cost_Budgeten check
        /// as the budget line item reads, not by a module of its own.
        /// </summary>
        public DataResponse GetProjectCostCodes(DataRequest getCostCodeItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                // The token comes from getCostCodeItemRequest, so a null request throws here and
                // is caught before any login check.
                oDataResponse.Token = getCostCodeItemRequest.Token;
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Messages from the cost code lookup go under process id 1, and only the DataList
                // of its result is used.
                oDataResponse.DataList = objBizLogicCost.GetProjectCostCodes(getCostCodeItemRequest).DataList;
            }
            catch (Exception e)
            {
                // The exception text is the only trace kept; the response still leaves with
                // ProcessDetails set by finally.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }


        /// <summary>
        /// Removes each budget line item in the list under the Cost_Budgeten check. There is no
        /// bulk-job tracking and no overall status, so each item only gets its own ProcessStatus
        /// and the caller reads outcomes per item from ProcessDetails.
        /// </summary>
        public ProcessResponse RemoveBudgetLineItem(BudgetLineItemRequest oBudgetLineItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            // Only Token and ProcessDetails are ever set on this response; ObjectInfo stays as
            // constructed.
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oBudgetLineItemRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Only an exception ends the loop early. With 3 items and an exception on the
                // second, the third is never sent.
                for (intIdx = 0; intIdx < oBudgetLineItemRequest.budgetLineItems.Count; intIdx++)
                {
                    // If PROCESS_ID.Value itself throws, ProcessId still holds the previous item's
                    // id, so the Failure status in the catch is filed under that id.
                    moBaton.Messages.ProcessId = oBudgetLineItemRequest.budgetLineItems[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.RemoveBudgetLineItem(oBudgetLineItemRequest.budgetLineItems[intIdx]);
                    // The last item's code is the last status written; earlier items keep the
                    // codes recorded under their own ids.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Failure is written under the ProcessId current at the throw, normally the item
                // whose removal threw.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Returns budget data for the request under the Cost_Budgeten check, as a single operation
        /// under process id 1.
        /// </summary>
        public DataResponse GetBudget(DataRequest getBudgetLineItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getBudgetLineItemRequest.Token;
                // A refused login keeps the caller's token unless ManageLogin reports that it
                // changed it.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList of the business result is returned; the request object is
                // passed through untouched.
                oDataResponse.DataList = objBizLogicCost.GetBudget(getBudgetLineItemRequest).DataList;
            }
            catch (Exception e)
            {
                // No status is set here, so what ProcessDetails reports for the failure depends on
                // the message just added.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns distribution details for budget line items under the Cost_Budgeten check. The
        /// gateway adds nothing beyond the login check, process id 1 and the DataList copy.
        /// </summary>
        public DataResponse GetBudgetLineItemDistributionDetails(DataRequest getBudgetLineItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getBudgetLineItemRequest.Token;
                // Same Cost_Budgeten gate as the other budget line item calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A null business result throws on .DataList and ends up in the catch.
                oDataResponse.DataList = objBizLogicCost.GetBudgetLineItemDistributionDetails(getBudgetLineItemRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns DataResponse like the reads but hands the request to
        /// BetaDistributeBudgetLineItem. Whatever that call stores is decided in the business
        /// layer. The gateway treats it as one operation under process id 1 and returns only the
        /// resulting DataList.
        /// </summary>
        public DataResponse BetaDistributeBudgetLineItem(DataRequest oBetaDistributionRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                // The request here is named for distribution, but only its Token is read at
                // gateway level.
                oDataResponse.Token = oBetaDistributionRequest.Token;
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Result rows come back through DataList only, with no ProcessStatus set on
                // success.
                oDataResponse.DataList = objBizLogicCost.BetaDistributeBudgetLineItem(oBetaDistributionRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Applies each entry in budgetDistributions through ManageBudgetLineItemDistribution under
        /// the Cost_Budgeten check. Each entry gets its own ProcessId and ProcessStatus. There is
        /// no bulk tracking and no ObjectInfo.
        /// </summary>
        public ProcessResponse ManageBudgetLineItemDistribution(BudgetDistributionRequest oBudgetDistributionRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oBudgetDistributionRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Iterates budgetDistributions, not budgetLineItems. An empty list makes no
                // business call and leaves ProcessStatus unset on success.
                for (intIdx = 0; intIdx < oBudgetDistributionRequest.budgetDistributions.Count; intIdx++)
                {
                    // Each distribution entry has to carry a PROCESS_ID; a missing one throws and
                    // ends the loop.
                    moBaton.Messages.ProcessId = oBudgetDistributionRequest.budgetDistributions[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.ManageBudgetLineItemDistribution(oBudgetDistributionRequest.budgetDistributions[intIdx]);
                    // Recorded after every entry, so a mix of outcomes shows up per process id and
                    // not as a single summary.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // The exception stops the remaining distribution entries, and Failure is recorded
                // under the current ProcessId.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Creates each baseline in costBaselineDetails. Access is checked against Claim_Bascoming,
        /// not the Cost_Budgeten module used by the budget line item calls. No ObjectInfo is
        /// filled, so new baseline ids are not returned here.
        /// </summary>
        public ProcessResponse CreateBaseline(CostBaselineRequest oCostBaselineRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCostBaselineRequest.Token;
                // Claim_Bascoming gates all the baseline calls and, below, the commitment and
                // payment term calls as well.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Baselines are created in list order; a failing return code still lets the next
                // one run.
                for (intIdx = 0; intIdx < oCostBaselineRequest.costBaselineDetails.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oCostBaselineRequest.costBaselineDetails[intIdx].PROCESS_ID.Value;
                    // Whatever the business layer records for this baseline lands under the
                    // ProcessId set just above.
                    enuReturnCode = objBizLogicCost.CreateBaseline(oCostBaselineRequest.costBaselineDetails[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // ReturnCode.Failure is a separate member from the FAILED code that ManageLogin is
                // compared with.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Lists baselines under the Claim_Bascoming check as a single read under process id 1.
        /// </summary>
        public DataResponse GetBaselines(DataRequest getBaselineRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getBaselineRequest.Token;
                // A FAILED result ends the call here; any other code lets the read run.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the business result.
                oDataResponse.DataList = objBizLogicCost.GetBaselines(getBaselineRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the details of baselines under the Claim_Bascoming check; the request is passed
        /// whole to the business layer.
        /// </summary>
        public DataResponse GetBaselineDetails(DataRequest getBaselineDetailRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getBaselineDetailRequest.Token;
                // Checked against the same module as GetBaselines.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A failure inside GetBaselineDetails reaches the caller only as the message added
                // in the catch.
                oDataResponse.DataList = objBizLogicCost.GetBaselineDetails(getBaselineDetailRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns a summary under the Cost_Budgeten check; unlike the baseline reads next to it,
        /// it uses the budget module.
        /// </summary>
        public DataResponse GetSummary(DataRequest oBudgetSummaryRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oBudgetSummaryRequest.Token;
                // Cost_Budgeten here, even though it sits between the Claim_Bascoming baseline
                // calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The summary rows come back through DataList; nothing else from the business
                // result is kept.
                oDataResponse.DataList = objBizLogicCost.GetSummary(oBudgetSummaryRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns baseline item details under the Claim_Bascoming check as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetBaselineItemDetails(DataRequest oBaselineItemRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oBaselineItemRequest.Token;
                // Same module as the other baseline calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The DataRequest is forwarded as received; any filtering it carries is applied in
                // the business layer.
                oDataResponse.DataList = objBizLogicCost.GetBaselineItemDetails(oBaselineItemRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Creates each commitment under the Claim_Bascoming check, with bulk-job reporting when
        /// BULK_OPERATION_ID is above 0. It reports every commitment that came back SUCCESSFUL or
        /// PARTIAL_SUCCESS in ObjectInfo, pairing its COMMITMENT_ID with its PROCESS_ID.
        /// </summary>
        public ProcessResponse CreateCommitment(CommitmentRequest oCommitmentRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            int intJobid = -1;
            DataSet oSchema = null;
            DataRow drow = null;
            PelvaNix.CUtility objUtility = null;
            Int32 intProcessStatus = -1;
            int intFailedcount = 0;
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCommitmentRequest.Token;
                // Commitments are gated by Claim_Bascoming, the same module as baselines and
                // payment terms.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Built once and reused for every bulk write in the loop; it is only needed when
                // intJobid ends up above 0.
                objUtility = new PelvaNix.CUtility(ref moBaton);
                if (oCommitmentRequest.BULK_OPERATION_ID != null)
                {
                    intJobid = Convert.ToInt32(oCommitmentRequest.BULK_OPERATION_ID);
                }

                // Each pass does, in order: TOTAL_COUNT, the create call, ObjectInfo,
                // ProcessStatus, then PROCESS_COUNT.
                for (intIdx = 0; intIdx < oCommitmentRequest.commitments.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oCommitmentRequest.commitments[intIdx].PROCESS_ID.Value;
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        //udpate bulk ops
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["TOTAL_COUNT"] = oCommitmentRequest.commitments.Count;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                    enuReturnCode = objBizLogicCost.CreateCommitment(oCommitmentRequest.commitments[intIdx]);
                    // Both SUCCESSFUL and PARTIAL_SUCCESS count as created, so a partly successful
                    // commitment still has its id reported.
                    if (enuReturnCode == ReturnCode.SUCCESSFUL || enuReturnCode == ReturnCode.PARTIAL_SUCCESS)
                    {
                        // ObjectInfo is created only on the first success. If no commitment
                        // succeeds it stays null, not an empty list.
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // ObjectId is read from the request item after the business call, so it
                        // reports whatever COMMITMENT_ID the item holds at that moment, and a null
                        // id converts to 0. For 3 items where only the second succeeds, ObjectInfo
                        // holds one entry with that item's ids.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oCommitmentRequest.commitments[intIdx].COMMITMENT_ID), ProcessId = Convert.ToInt32(oCommitmentRequest.commitments[intIdx].PROCESS_ID) });
                    }

                    // Set after ObjectInfo is updated. An exception from the conversions above
                    // skips this line, and the catch records Failure instead.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["PROCESS_COUNT"] = intIdx + 1;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                }
                // PARTIAL_SUCCESS commitments count as failed here only if the baton holds -1 for
                // them; the tally looks at the baton, not at enuReturnCode.
                intFailedcount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (intFailedcount > 0)
                {
                    // Equality with intIdx, the number of commitments looped, selects -1. Fewer
                    // failures select -3.
                    if (intFailedcount == intIdx)
                    {
                        intProcessStatus = -1; //Failed
                    }
                    else
                    {
                        intProcessStatus = -3; //PartialSuccess
                    }
                }
                else
                {
                    intProcessStatus = 1; //Success
                }
                // Final job status write, skipped when intJobid is 0 or below.
                if (intJobid > 0)
                {
                    oSchema = new DataSet();
                    oSchema = objUtility.GetSchemaBulkOperation();
                    drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["BULK_OPERATION_ID"] = intJobid;
                    drow["PROCESS_STATUS"] = intProcessStatus;
                    oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                    objUtility.UpdateBulkOperation(oSchema);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // ObjectInfo entries added before the exception remain on the response.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Updates each commitment under the Claim_Bascoming check, with the same bulk-job
        /// reporting as CreateCommitment. It returns no ObjectInfo.
        /// </summary>
        public ProcessResponse UpdateCommitment(CommitmentRequest oCommitmentRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            int intJobid = -1;
            DataSet oSchema = null;
            DataRow drow = null;
            PelvaNix.CUtility objUtility = null;
            Int32 intProcessStatus = -1;
            int intFailedcount = 0;

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCommitmentRequest.Token;
                // A refused login returns before objUtility is built, so no bulk row is ever sent
                // for that request.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                // Created before the bulk id is read, so it is ready for the first TOTAL_COUNT
                // write.
                objUtility = new PelvaNix.CUtility(ref moBaton);
                CTools ooTools = new CTools(ref moBaton);
                if (oCommitmentRequest.BULK_OPERATION_ID != null)
                {
                    intJobid = Convert.ToInt32(oCommitmentRequest.BULK_OPERATION_ID);
                }
                // A return code of failure for one commitment does not stop the next one from
                // being updated.
                for (intIdx = 0; intIdx < oCommitmentRequest.commitments.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oCommitmentRequest.commitments[intIdx].PROCESS_ID.Value;
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        //udpate bulk ops
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        // The total is the size of the commitments list, the same on every pass.
                        drow["TOTAL_COUNT"] = oCommitmentRequest.commitments.Count;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                    // The status recorded just below is the only per-item result; nothing is added
                    // to ObjectInfo.
                    enuReturnCode = objBizLogicCost.UpdateCommitment(oCommitmentRequest.commitments[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["PROCESS_COUNT"] = intIdx + 1;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                }
                // Counted only after all commitments have been tried, so one early failure doesn't
                // change how the rest are handled.
                intFailedcount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (intFailedcount > 0)
                {
                    // Example: 2 of 2 failed gives -1; 1 of 2 gives -3.
                    if (intFailedcount == intIdx)
                    {
                        intProcessStatus = -1; //Failed
                    }
                    else
                    {
                        intProcessStatus = -3; //PartialSuccess
                    }
                }
                else
                {
                    intProcessStatus = 1; //Success
                }
                if (intJobid > 0)
                {
                    oSchema = new DataSet();
                    oSchema = objUtility.GetSchemaBulkOperation();
                    drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["BULK_OPERATION_ID"] = intJobid;
                    drow["PROCESS_STATUS"] = intProcessStatus;
                    oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                    objUtility.UpdateBulkOperation(oSchema);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // The bulk job gets no final PROCESS_STATUS after an exception, because that write
                // is inside the try block.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Removes each commitment under the Claim_Bascoming check, with per-item statuses only:
        /// there is no bulk tracking and no ObjectInfo.
        /// </summary>
        public ProcessResponse RemoveCommitment(CommitmentRequest oCommitmentRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCommitmentRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // An empty commitments list makes no business call and writes no ProcessStatus.
                for (intIdx = 0; intIdx < oCommitmentRequest.commitments.Count; intIdx++)
                {
                    // PROCESS_ID has to be present on every commitment; a missing one throws and
                    // stops the loop.
                    moBaton.Messages.ProcessId = oCommitmentRequest.commitments[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.RemoveCommitment(oCommitmentRequest.commitments[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Commitments after the one that threw are not removed by this call.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Returns commitment details under the Claim_Bascoming check, returning the business
        /// result's DataList only.
        /// </summary>
        public DataResponse GetCommitmentDetails(DataRequest getCommitmentRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getCommitmentRequest.Token;
                // Same Claim_Bascoming gate as the commitment writes.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Runs as process 1; a null business result throws here and is caught.
                oDataResponse.DataList = objBizLogicCost.GetCommitmentDetails(getCommitmentRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the commitment list under the Claim_Bascoming check; it differs from
        /// GetCommitmentDetails only in the business method called.
        /// </summary>
        public DataResponse GetCommitmentList(DataRequest getCommitmentRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getCommitmentRequest.Token;
                // FAILED from ManageLogin ends the call with status EXCEPTION.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList survives from the business result.
                oDataResponse.DataList = objBizLogicCost.GetCommitmentList(getCommitmentRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns commitments for the request under the Claim_Bascoming check, as one operation
        /// under process id 1.
        /// </summary>
        public DataResponse GetCommitments(DataRequest getCommitmentRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getCommitmentRequest.Token;
                // The check uses the token already copied onto the response.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList is left unassigned if GetCommitments throws.
                oDataResponse.DataList = objBizLogicCost.GetCommitments(getCommitmentRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the vendor list for commitments under the Claim_Bascoming check. Unlike the
        /// other reads, it hands the whole response to the business layer by ref and uses the
        /// returned ReturnCode to decide whether to leave early.
        /// </summary>
        public DataResponse GetCommitmentVendorList(DataRequest odataRequest) 
            {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = odataRequest.Token;
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The status is set to FAILED before the business call, so that is the recorded
                // status unless the business layer records another one.
                moBaton.Messages.ProcessStatus = Convert.ToInt32(ReturnCode.FAILED);
                // Passed by ref, so the business layer can fill this response or replace it. Token
                // was set on the object before the call.
                if (objBizLogicCost.GetCommitmentVendorList(odataRequest, ref oDataResponse) != ReturnCode.SUCCESSFUL)
                {
                    // Any result other than SUCCESSFUL returns at once, but finally still adds
                    // ProcessDetails. Both exits return the same oDataResponse.
                    return oDataResponse;
                }
            }
            catch (Exception e)
            {
                // The catch sets no status, so the FAILED preset above stays unless something
                // later on the baton changes it.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        
        /// <summary>
        /// Creates each payment term under the Claim_Bascoming check. Unlike CreateCommitment, only
        /// a SUCCESSFUL result adds an ObjectInfo entry, so a PARTIAL_SUCCESS payment term is not
        /// reported there. There is no bulk tracking.
        /// </summary>
        public ProcessResponse CreatePaymentTerms(PaymentTermsRequest oPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oPaymentTermRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Payment terms are created in list order, one business call each.
                for (intIdx = 0; intIdx < oPaymentTermRequest.paymentTerms.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oPaymentTermRequest.paymentTerms[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.CreatePaymentTerms(oPaymentTermRequest.paymentTerms[intIdx]);
                    // Only SUCCESSFUL counts here. PARTIAL_SUCCESS, which the commitment and
                    // change request creates accept, is left out.
                    if (enuReturnCode == ReturnCode.SUCCESSFUL)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // PAYMENT_TERM_ID is read through paymentTermDetail, so an item without a
                        // paymentTermDetail throws NullReferenceException here and stops the loop.
                        // A null id converts to 0.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oPaymentTermRequest.paymentTerms[intIdx].paymentTermDetail.PAYMENT_TERM_ID), ProcessId = Convert.ToInt32(oPaymentTermRequest.paymentTerms[intIdx].PROCESS_ID) });
                    }
                    // Recorded after the ObjectInfo step, so an exception from the conversions
                    // above leaves this item with the catch's Failure status instead.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // ObjectInfo entries collected before the exception are kept on the response.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }
        
        /// <summary>
        /// Updates each payment term under the Claim_Bascoming check. It has the same total,
        /// progress and final-status reporting to a bulk job as the commitment writes, and it
        /// returns no ObjectInfo.
        /// </summary>
        public ProcessResponse UpdatePaymentTerms(PaymentTermsRequest oPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            int intJobid = -1;
            DataSet oSchema = null;
            DataRow drow = null;
            PelvaNix.CUtility objUtility = null;
            Int32 intProcessStatus = -1;
            int intFailedcount = 0;
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oPaymentTermRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Needed only for the bulk writes; created after the login check passes.
                objUtility = new PelvaNix.CUtility(ref moBaton);
                if (oPaymentTermRequest.BULK_OPERATION_ID != null)
                {
                    // The bulk id comes from the request, not from any payment term.
                    intJobid = Convert.ToInt32(oPaymentTermRequest.BULK_OPERATION_ID);
                }
                // For 3 payment terms with a job id, UpdateBulkOperation is called 7 times: 3
                // totals, 3 progress counts and 1 final status.
                for (intIdx = 0; intIdx < oPaymentTermRequest.paymentTerms.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oPaymentTermRequest.paymentTerms[intIdx].PROCESS_ID.Value;
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        //udpate bulk ops
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["TOTAL_COUNT"] = oPaymentTermRequest.paymentTerms.Count;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                    // A failing code is recorded but does not stop the loop.
                    enuReturnCode = objBizLogicCost.UpdatePaymentTerms(oPaymentTermRequest.paymentTerms[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    if (intJobid > 0)
                    {
                        oSchema = new DataSet();
                        oSchema = objUtility.GetSchemaBulkOperation();
                        drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["BULK_OPERATION_ID"] = intJobid;
                        drow["PROCESS_COUNT"] = intIdx + 1;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                        objUtility.UpdateBulkOperation(oSchema);
                    }
                }
                // The tally runs once, after every payment term has been tried.
                intFailedcount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (intFailedcount > 0)
                {
                    // All failed gives -1, some gives -3, and none falls through to 1 below.
                    if (intFailedcount == intIdx)
                    {
                        intProcessStatus = -1; //Failed
                    }
                    else
                    {
                        intProcessStatus = -3; //PartialSuccess
                    }
                }
                else
                {
                    intProcessStatus = 1; //Success
                }
                if (intJobid > 0)
                {
                    oSchema = new DataSet();
                    oSchema = objUtility.GetSchemaBulkOperation();
                    drow = oSchema.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["BULK_OPERATION_ID"] = intJobid;
                    drow["PROCESS_STATUS"] = intProcessStatus;
                    oSchema.Tables["INPUT_MAIN"].Rows.Add(drow);
                    objUtility.UpdateBulkOperation(oSchema);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Failure goes under the ProcessId current when the exception was thrown.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }
        
        /// <summary>
        /// Removes each payment term under the Claim_Bascoming check, with no bulk tracking and no
        /// ObjectInfo.
        /// </summary>
        public ProcessResponse RemovePaymentTerms(PaymentTermsRequest oPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oPaymentTermRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Each payment term needs its PROCESS_ID; the loop has no check before .Value.
                for (intIdx = 0; intIdx < oPaymentTermRequest.paymentTerms.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oPaymentTermRequest.paymentTerms[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.RemovePaymentTerms(oPaymentTermRequest.paymentTerms[intIdx]);
                    // The status is overwritten per item, but each write happens under that item's
                    // own ProcessId.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Payment terms after the one that threw are not removed.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }
        
        /// <summary>
        /// Returns payment term details under the Claim_Bascoming check as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetPaymentTermsDetails(DataRequest getPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getPaymentTermRequest.Token;
                // Same module as the payment term writes.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is returned; a null result from the business call throws here and
                // is caught.
                oDataResponse.DataList = objBizLogicCost.GetPaymentTermsDetails(getPaymentTermRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        
        /// <summary>
        /// Returns payment terms for the request under the Claim_Bascoming check; the gateway steps
        /// match GetPaymentTermsDetails.
        /// </summary>
        public DataResponse GetPaymentTerms(DataRequest getPaymentTermRequest)
        {   
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getPaymentTermRequest.Token;
                // A FAILED check returns the response with no DataList.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList is copied from the business result; its other fields are dropped.
                oDataResponse.DataList = objBizLogicCost.GetPaymentTerms(getPaymentTermRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        
        /// <summary>
        /// Hands the whole payment term request to the business layer's
        /// BulkImportCommitmentPaymentTerms after a Claim_Bascoming check, and returns the
        /// ProcessResponse that call builds, with Token and ProcessDetails set here. It sets no
        /// ProcessId or ProcessStatus of its own.
        /// </summary>
        public ProcessResponse BulkImportPaymentTerms(PaymentTermsRequest oPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                // The token is passed straight from the request and is not copied onto the
                // response first. On a refused login, the response's Token is either cleared or
                // left as the new ProcessResponse had it.
                if (objAccess.ManageLogin(oPaymentTermRequest.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // The business layer's ProcessResponse replaces the one created above, so Token
                // has to be set again on it, and anything it already has in ObjectInfo is kept.
                oProcessResponse = objBizLogicCost.BulkImportCommitmentPaymentTerms(oPaymentTermRequest);
                oProcessResponse.Token = oPaymentTermRequest.Token;
            }
            catch (Exception e)
            {
                // Neither ProcessId nor ProcessStatus is set on this path; the catch only records
                // the message.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }


        /// <summary>
        /// Runs BetaDistributeCommitmentPeymentTerm for the request under the Claim_Bascoming check
        /// and returns the DataList it produces, treating the call as one operation under process
        /// id 1.
        /// </summary>
        public DataResponse BetaDistributeCommitmentPeymentTerm(DataRequest getPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getPaymentTermRequest.Token;
                // Same module as the other payment term calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Whatever the business call returns besides DataList is not passed on.
                oDataResponse.DataList = objBizLogicCost.BetaDistributeCommitmentPeymentTerm(getPaymentTermRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Forwards the whole payment term request to ManageCommitmentPaymentTermDistribution under
        /// the Claim_Bascoming check and returns that call's ProcessResponse, with the request's
        /// token and this call's ProcessDetails added.
        /// </summary>
        public ProcessResponse ManageCommitmentPaymentTermDistribution(PaymentTermsRequest oPaymentTermRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                // As in BulkImportPaymentTerms, the token is not copied onto the response before
                // the check.
                if (objAccess.ManageLogin(oPaymentTermRequest.Token, ref blnIsTokenModified, true, Modules.Claim_Bascoming, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // The returned object replaces oProcessResponse, so everything the business layer
                // put on it reaches the caller. Token and ProcessDetails are set on it afterwards.
                oProcessResponse = objBizLogicCost.ManageCommitmentPaymentTermDistribution(oPaymentTermRequest);
                oProcessResponse.Token = oPaymentTermRequest.Token;
            }
            catch (Exception e)
            {
                // On an exception the response is whichever object oProcessResponse held at that
                // moment: the original one if the business call itself threw.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Creates each change request under the CVM_Changerequest check. Every change request that
        /// returns SUCCESSFUL or PARTIAL_SUCCESS is listed in ObjectInfo with its CHANGE_REQUEST_ID
        /// and PROCESS_ID. There is no bulk tracking.
        /// </summary>
        public ProcessResponse CreateChangeRequest(ChangeRequestRequest oChangeRequestRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oChangeRequestRequest.Token;
                // Change requests have their own module, CVM_Changerequest, used by every change
                // request call here.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changerequest, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // An empty ChangeRequests list leaves ObjectInfo null and writes no status.
                for (intIdx = 0; intIdx < oChangeRequestRequest.ChangeRequests.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oChangeRequestRequest.ChangeRequests[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.CreateChangeRequest(oChangeRequestRequest.ChangeRequests[intIdx]);
                    // Same acceptance rule as CreateCommitment: a partial success still counts as
                    // created.
                    if (enuReturnCode == ReturnCode.SUCCESSFUL || enuReturnCode == ReturnCode.PARTIAL_SUCCESS)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // The id is read through changeRequestHeader after the business call; a
                        // missing header throws and stops the loop, and a null id converts to 0.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oChangeRequestRequest.ChangeRequests[intIdx].changeRequestHeader.CHANGE_REQUEST_ID), ProcessId = Convert.ToInt32(oChangeRequestRequest.ChangeRequests[intIdx].PROCESS_ID) });
                    }
                    // Written after ObjectInfo, under this change request's ProcessId.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Change requests already reported in ObjectInfo before the exception stay there.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Updates each change request under the CVM_Changerequest check, recording one status per
        /// item; no ObjectInfo and no bulk tracking.
        /// </summary>
        public ProcessResponse UpdateChangeRequest(ChangeRequestRequest oChangeRequestRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oChangeRequestRequest.Token;
                // Same CVM_Changerequest gate as the create call.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changerequest, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // A failing ReturnCode does not end the loop; the next change request is still
                // updated.
                for (intIdx = 0; intIdx < oChangeRequestRequest.ChangeRequests.Count; intIdx++)
                {
                    // A change request without PROCESS_ID throws here before its update is
                    // attempted.
                    moBaton.Messages.ProcessId = oChangeRequestRequest.ChangeRequests[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.UpdateChangeRequest(oChangeRequestRequest.ChangeRequests[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // The updates already sent before the exception are not undone here.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Removes each change request under the CVM_Changerequest check, with per-item statuses
        /// only.
        /// </summary>
        public ProcessResponse RemoveChangeRequest(ChangeRequestRequest oChangeRequestRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oChangeRequestRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changerequest, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Change requests are removed in list order; only an exception stops the sequence.
                for (intIdx = 0; intIdx < oChangeRequestRequest.ChangeRequests.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oChangeRequestRequest.ChangeRequests[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.RemoveChangeRequest(oChangeRequestRequest.ChangeRequests[intIdx]);
                    // Each removal's code is stored under its own ProcessId.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Failure is recorded under the current ProcessId, and the remaining change
                // requests are skipped.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Returns change request details under the CVM_Changerequest check as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetChangeRequestDetails(DataRequest getChangeRequestRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getChangeRequestRequest.Token;
                // A FAILED result returns with status EXCEPTION and no DataList.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changerequest, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList of the business result is returned.
                oDataResponse.DataList = objBizLogicCost.GetChangeRequestDetails(getChangeRequestRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the change request list under the CVM_Changerequest check; the gateway steps
        /// match GetChangeRequestDetails.
        /// </summary>
        public DataResponse GetChangeRequestList(DataRequest getChangeRequestRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getChangeRequestRequest.Token;
                // Same module as the other change request calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changerequest, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A null business result throws on .DataList and is caught.
                oDataResponse.DataList = objBizLogicCost.GetChangeRequestList(getChangeRequestRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Creates each change order under the CVM_Changeorder check. Every change order that comes
        /// back SUCCESSFUL or PARTIAL_SUCCESS is listed in ObjectInfo with its CHANGE_ORDER_ID and
        /// PROCESS_ID.
        /// </summary>
        public ProcessResponse CreateChangeOrder(ChangeOrderRequest oChangeOrderRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oChangeOrderRequest.Token;
                // Change orders use their own module, CVM_Changeorder, separate from change
                // requests.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changeorder, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Change orders are created in list order, one business call each.
                for (intIdx = 0; intIdx < oChangeOrderRequest.ChangeOrders.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oChangeOrderRequest.ChangeOrders[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.CreateChangeOrder(oChangeOrderRequest.ChangeOrders[intIdx]);
                    // Partial success counts as created, as for change requests and commitments.
                    if (enuReturnCode == ReturnCode.SUCCESSFUL || enuReturnCode == ReturnCode.PARTIAL_SUCCESS)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // The id is read through changeOrderHeader after the call; a missing
                        // header throws NullReferenceException and ends the loop.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = Convert.ToInt32(oChangeOrderRequest.ChangeOrders[intIdx].changeOrderHeader.CHANGE_ORDER_ID), ProcessId = Convert.ToInt32(oChangeOrderRequest.ChangeOrders[intIdx].PROCESS_ID) });
                    }
                    // The status goes under this change order's ProcessId, after any ObjectInfo
                    // entry.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // ObjectInfo keeps the change orders reported before the exception.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Updates each change order under the CVM_Changeorder check, with one status per item and
        /// no ObjectInfo.
        /// </summary>
        public ProcessResponse UpdateChangeOrder(ChangeOrderRequest oChangeOrderRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oChangeOrderRequest.Token;
                // Same module as the change order create.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changeorder, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // An empty ChangeOrders list makes no business call.
                for (intIdx = 0; intIdx < oChangeOrderRequest.ChangeOrders.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oChangeOrderRequest.ChangeOrders[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.UpdateChangeOrder(oChangeOrderRequest.ChangeOrders[intIdx]);
                    // The last write in the loop holds the final change order's code; earlier
                    // codes stay under their own ids.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // The change orders after the one that threw are not updated.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Removes each change order under the CVM_Changeorder check, with per-item statuses only.
        /// </summary>
        public ProcessResponse RemoveChangeOrder(ChangeOrderRequest oChangeOrderRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oChangeOrderRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changeorder, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Only an exception breaks out of this loop early.
                for (intIdx = 0; intIdx < oChangeOrderRequest.ChangeOrders.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oChangeOrderRequest.ChangeOrders[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.RemoveChangeOrder(oChangeOrderRequest.ChangeOrders[intIdx]);
                    // Each removal result is recorded under the ProcessId set just above.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Failure goes under the current ProcessId, which can be the previous item's if
                // PROCESS_ID.Value was what threw.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Returns change order details under the CVM_Changeorder check as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetChangeOrderDetails(DataRequest getChangeOrderRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getChangeOrderRequest.Token;
                // A FAILED result ends the call before the business layer is called.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changeorder, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList is taken from the business result; nothing else is.
                oDataResponse.DataList = objBizLogicCost.GetChangeOrderDetails(getChangeOrderRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the change order list under the CVM_Changeorder check; the gateway steps match
        /// GetChangeOrderDetails.
        /// </summary>
        public DataResponse GetChangeOrderList(DataRequest getChangeOrderRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getChangeOrderRequest.Token;
                // Same module as the other change order calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.CVM_Changeorder, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A throw here leaves DataList unset, and the message is added to the baton.
                oDataResponse.DataList = objBizLogicCost.GetChangeOrderList(getChangeOrderRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns spent cashflow data under the Cost_Budgeten check as one operation under process
        /// id 1.
        /// </summary>
        public DataResponse GetSpentCashflow(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Spent, budget and payment cashflows use Cost_Budgeten, while the VOWD cashflows
                // use Cost_Report.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList of the business result is returned.
                oDataResponse.DataList = objBizLogicCost.GetSpentCashflow(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns budget cashflow data under the Cost_Budgeten check; the gateway steps match
        /// GetSpentCashflow.
        /// </summary>
        public DataResponse GetBudgetCashflow(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Cost_Budgeten, like the spent cashflow.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A null business result throws on .DataList and is caught.
                oDataResponse.DataList = objBizLogicCost.GetBudgetCashflow(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns VOWD converted cashflow data under the Cost_Report check, as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetVOWDConvertedCashFlow(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // The VOWD cashflow calls are gated by Cost_Report, not by the budget module.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Report, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is passed back to the caller.
                oDataResponse.DataList = objBizLogicCost.GetVOWDConvertedCashFlow(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        /// <summary>
        /// Returns VOWD cashflow data under the Cost_Report check; it differs from
        /// GetVOWDConvertedCashFlow only in the business method called.
        /// </summary>
        public DataResponse GetVOWDCashFlow(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Same Cost_Report gate as the other VOWD calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Report, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A failure inside GetVOWDCashFlow reaches the caller only as the message added in
                // the catch.
                oDataResponse.DataList = objBizLogicCost.GetVOWDCashFlow(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns spent cashflow detail rows under the Cost_Budgeten check, as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetSpentCashFlowDetails(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Same module as GetSpentCashflow.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The DataList is returned as the business layer built it.
                oDataResponse.DataList = objBizLogicCost.GetSpentCashFlowDetails(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns budget cashflow detail rows under the Cost_Budgeten check.
        /// </summary>
        public DataResponse GetBudgetCashFlowDetails(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Cost_Budgeten, like the budget cashflow summary.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList stays unset if the business call throws.
                oDataResponse.DataList = objBizLogicCost.GetBudgetCashFlowDetails(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns VOWD cashflow detail rows under the Cost_Report check.
        /// </summary>
        public DataResponse GetVOWDCashFlowDetails(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Same module as GetVOWDCashFlow.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Report, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList of the business result is kept.
                oDataResponse.DataList = objBizLogicCost.GetVOWDCashFlowDetails(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns VOWD converted cashflow detail rows under the Cost_Report check, as one
        /// operation under process id 1.
        /// </summary>
        public DataResponse GetVOWDConvertedCashFlowDetails(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Cost_Report, like the other VOWD calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Report, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A null result from the business call throws here and ends in the catch.
                oDataResponse.DataList = objBizLogicCost.GetVOWDConvertedCashFlowDetails(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }




        /// <summary>
        /// Returns payment cashflow data under the Cost_Budgeten check.
        /// </summary>
        public DataResponse GetPaymentCashflow(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Payment cashflow shares the Cost_Budgeten gate with spent and budget cashflow.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList comes back from the business result.
                oDataResponse.DataList = objBizLogicCost.GetPaymentCashflow(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns VOWD receivable cashflow data under the Cost_Report check.
        /// </summary>
        public DataResponse GetVOWDReceivableCashFlow(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Same module as the other VOWD calls.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Report, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList is left unset when this call throws.
                oDataResponse.DataList = objBizLogicCost.GetVOWDReceivableCashFlow(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns payment cashflow detail rows under the Cost_Budgeten check.
        /// </summary>
        public DataResponse GetPaymentCashFlowDetails(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Same module as GetPaymentCashflow.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A failure inside the business call reaches the caller only as the message added
                // in the catch.
                oDataResponse.DataList = objBizLogicCost.GetPaymentCashFlowDetails(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns VOWD receivable cashflow detail rows under the Cost_Report check, as one
        /// operation under process id 1.
        /// </summary>
        public DataResponse GetVOWDReceivableCashFlowDetails(DataRequest oDataRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = oDataRequest.Token;
                // Same Cost_Report gate as GetVOWDReceivableCashFlow.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Report, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList of the business result is returned.
                oDataResponse.DataList = objBizLogicCost.GetVOWDReceivableCashFlowDetails(oDataRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Hands the whole invoice request to the business layer's BulkImportCommitmentInvoice
        /// after a Cost_Budgeten check, and returns the ProcessResponse it builds. Unlike
        /// BulkImportPaymentTerms, it copies the token onto the response before the login check, so
        /// a refused login still echoes it unless ManageLogin changed it.
        /// </summary>
        public ProcessResponse CreateCommitmentInvoice(CommitmentInvoiceRequest oCommitmentInvoiceRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            
            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCommitmentInvoiceRequest.Token;
                // Commitment invoices are gated by Cost_Budgeten, not by the Claim_Bascoming
                // module used for commitments.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // The business layer's response replaces the one created above, so the token
                // copied earlier is lost and has to be set again.
                oProcessResponse = objBizLogicCost.BulkImportCommitmentInvoice(oCommitmentInvoiceRequest);
                oProcessResponse.Token = oCommitmentInvoiceRequest.Token;
            }
            catch (Exception e)
            {
                // No status is set here, and ProcessId was never set in this method.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Updates each invoice in the request's Invoice list under the Cost_Budgeten check, with
        /// one status per invoice and no bulk tracking or ObjectInfo.
        /// </summary>
        public ProcessResponse UpdateCommitmentInvoice(CommitmentInvoiceRequest oCommitmentInvoiceRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCommitmentInvoiceRequest.Token;
                // Same module as the invoice create.
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Invoices are updated in list order; an empty list makes no business call.
                for (intIdx = 0; intIdx < oCommitmentInvoiceRequest.Invoice.Count; intIdx++)
                {
                    // Each invoice needs a PROCESS_ID; a missing one throws and stops the loop.
                    moBaton.Messages.ProcessId = oCommitmentInvoiceRequest.Invoice[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.UpdateCommitmentInvoice(oCommitmentInvoiceRequest.Invoice[intIdx]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // The invoices after the one that threw are not updated.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Removes each invoice in the Invoice list under the Cost_Budgeten check, with per-item
        /// statuses only.
        /// </summary>
        public ProcessResponse RemoveCommitmentInvoice(CommitmentInvoiceRequest oCommitmentInvoiceRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            Int32 intIdx = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oProcessResponse.Token = oCommitmentInvoiceRequest.Token;
                if (objAccess.ManageLogin(oProcessResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oProcessResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oProcessResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                // Only an exception stops the removals early; a failing return code does not.
                for (intIdx = 0; intIdx < oCommitmentInvoiceRequest.Invoice.Count; intIdx++)
                {
                    moBaton.Messages.ProcessId = oCommitmentInvoiceRequest.Invoice[intIdx].PROCESS_ID.Value;
                    enuReturnCode = objBizLogicCost.RemoveCommitmentInvoice(oCommitmentInvoiceRequest.Invoice[intIdx]);
                    // Each code is stored while that invoice's ProcessId is current.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
                // Failure goes under the current ProcessId, and the remaining invoices are
                // skipped.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Returns commitment invoice details under the Cost_Budgeten check, as one operation under
        /// process id 1.
        /// </summary>
        public DataResponse GetCommitmentInvoiceDetails(DataRequest getCommitmentInvoiceRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getCommitmentInvoiceRequest.Token;
                // Same module as the invoice writes.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only the DataList of the business result is returned.
                oDataResponse.DataList = objBizLogicCost.GetCommitmentInvoiceDetails(getCommitmentInvoiceRequest).DataList;
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the commitment invoice list under the Cost_Budgeten check; the gateway steps
        /// match GetCommitmentInvoiceDetails.
        /// </summary>
        public DataResponse GetCommitmentInvoiceList(DataRequest getCommitmentInvoiceRequest)
        {
            moBaton = new Wrench_Shared.CBaton();
            Boolean blnIsTokenModified = false;
            String strAssignedToken = String.Empty;
            String strCurrentModule = String.Empty;
            String strCurrentProcess = String.Empty;
            CAccessControl objAccess = new CAccessControl(ref moBaton);
            CDiagnostics objDiagnosis = new CDiagnostics(ref moBaton);
            PelvaNix.CCost objBizLogicCost = new PelvaNix.CCost(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode enuReturnCode = ReturnCode.EXCEPTION;
            List<String> ErrorMessageCollection = new List<String>();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.ENTER);
                oDataResponse.Token = getCommitmentInvoiceRequest.Token;
                // A FAILED result returns with status EXCEPTION and no DataList.
                if (objAccess.ManageLogin(oDataResponse.Token, ref blnIsTokenModified, true, Modules.Cost_Budgeten, SubModules.UnretrievableSubModule, false) == ReturnCode.FAILED)
                {
                    if (blnIsTokenModified)
                        oDataResponse.Token = String.Empty;
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(enuReturnCode);
                    return oDataResponse;
                }
                CTools ooTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A null business result throws on .DataList and ends in the catch, leaving
                // DataList unset.
                oDataResponse.DataList = objBizLogicCost.GetCommitmentInvoiceList(getCommitmentInvoiceRequest).DataList;
            }
            catch (Exception e)
            {
                // The message is the only trace of the failure; no status is set.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                objDiagnosis.WrenchDiagnosis(DiagnosisTrigger.EXIT);
                var objTools = new CTools(ref moBaton);
                PelvaNix.CUtility Utility = new PelvaNix.CUtility(ref moBaton);
                Utility.ManageScheduledProcess(false);
                objTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccess = null;
                objDiagnosis = null;
                objBizLogicCost = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
    }
}
