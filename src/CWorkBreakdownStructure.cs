/*
 * Answers read-only questions about work breakdown structures and their tasks, and runs their
 * create, update and remove operations. The query methods check the id, read rows or a single
 * field through CDBManager, and throw NucleusException with a module message when the input is bad
 * or nothing is found; their catch blocks rethrow, so callers see the exception. The operation
 * methods instead add errors to the baton's message list and return a ReturnCode. ManageWBS ties
 * these together: it checks the input, opens a transaction, calls ValidateManageWBS, dispatches to
 * the matching create, update or remove routine, then commits or rolls back. Each method other
 * than the constructor resets a CDiagnostics timer at entry and notifies it in finally, so timing
 * also covers failed calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Context handed to every helper this class creates, and the place where ReturnCode-style
        /// methods report errors through Messages. Because helpers receive it with ref, a helper is
        /// able to replace this field.
        /// </summary>
        private CBaton moBaton;

        /// <summary>
        /// Keeps the caller's baton so every helper created later works with the same one; roBaton
        /// is never reassigned, so the ref modifier has no effect on the caller here.
        /// </summary>
        public CWorkBreakdownStructure(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
        }

        /// <summary>
        /// Decides whether a task revision may take progress or be closed by looking at its action
        /// items whose STATUS_INT is 0. A null or empty result means the task has no action items,
        /// and the answer is true. For PROGRESS, any such item flagged CLOSURE_APPROVED blocks it.
        /// For CLOSURE, any such item with a flag other than NONE blocks it. Any other
        /// eProgressClosure value leaves the result false.
        /// </summary>
        public bool IsTaskProgressClosureAllowed(int iTaskId, int iTaskRevNo, CEnumerator.Task.ProgressClosure eProgressClosure)
        {
            bool bReturn = false;
            CDiagnostics oTimer = null;
            DataSet oDs = null;

            try
            {
                oTimer = new CDiagnostics(ref this.moBaton);

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                // Revision 0 is accepted, so the revision test is > -1, while the task id must be
                // positive; anything else throws message 2 of the module.
                if (iTaskId > 0 && iTaskRevNo > -1)
                {
                    //Get the task action items
                    oDs = this.GetTaskActionItems(iTaskId, iTaskRevNo, false);

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        if (eProgressClosure == CEnumerator.Task.ProgressClosure.PROGRESS)
                        {
                            // The enum's short value is concatenated into the DataTable.Select
                            // filter. Example: items (STATUS_INT 0, NONE) and (STATUS_INT 1,
                            // CLOSURE_APPROVED) match nothing, because the approved item has
                            // another status, so progress is allowed.
                            if (oDs.Tables[0].Select("STATUS_INT=0 AND PROGRESS_AND_CLOSURE = " + Convert.ToInt16(CEnumerator.Task.ProgressClosureValues.CLOSURE_APPROVED).ToString())
                                .Length == 0)
                                bReturn = true;
                            else
                                bReturn = false;
                        }
                        else if (eProgressClosure == CEnumerator.Task.ProgressClosure.CLOSURE)
                        {
                            // Stricter than the progress test. An item (STATUS_INT 0,
                            // CLOSURE_APPROVED) blocks both. An item (STATUS_INT 0) with any other
                            // flag that is not NONE blocks closure but not progress.
                            if (oDs.Tables[0].Select("STATUS_INT=0 AND PROGRESS_AND_CLOSURE <> " + Convert.ToInt16(CEnumerator.Task.ProgressClosureValues.NONE).ToString())
                                .Length == 0)
                                bReturn = true;
                            else
                                bReturn = false;
                        }
                    }
                    else
                        bReturn = true;
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));
            }
            catch (Exception e)
            {
                // A bare throw rethrows with the original stack trace; the finally block still
                // stops the timer.
                throw;
            }
            finally
            {
                // oTimer is created inside the try, so it can still be null here if its
                // construction threw.
                if (oTimer != null)
                    oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);

                oDs = null;
                oTimer = null;
            }

            return bReturn;
        }


        /// <summary>
        /// Reports whether any document associated with the task is checked out, meaning at least
        /// one returned row has a non-null COUT_BY. With a user name, query 88 runs with the name
        /// as the third SQL parameter; without one, query 3 runs with only the first two. sUserName
        /// must not be null, because its Length is read.
        /// </summary>
        public bool IsTaskDocsCheckedOut(int iTaskId, string sUserName = "")
        {
            bool bReturn = false;
            CDiagnostics oTimer = null;
            CDBManager oDBManager = null;
            DataSet oDs = null;
            List<string> aoSqlData = null;

            try
            {
                oTimer = new CDiagnostics(ref this.moBaton);
                oDBManager = new CDBManager(ref this.moBaton);

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                if (iTaskId > 0)
                {
                    // The SQL templates take their parameters in this order: the task id, then the
                    // TASK association type as an int.
                    aoSqlData = new List<string>() { iTaskId.ToString(), Convert.ToInt32(CEnumerator.Task.AssosciationType.TASK).ToString() };
                    if (sUserName.Length > 0)
                    {
                        aoSqlData.Add(sUserName);
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK_MANAGER, 88, aoSqlData));
                    }
                    else
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK_MANAGER, 3, aoSqlData));

                    // A null DataSet, no tables or no rows leave the result false.
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        bReturn = oDs.Tables[0].Select("COUT_BY IS NOT NULL").Length > 0 ? true : false;
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (oTimer != null)
                    oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);

                oDBManager = null;
                oTimer = null;
                oDs = null;
                aoSqlData = null;
            }

            return bReturn;
        }


        /// <summary>
        /// Returns the first table of WBS query 1 for the id. An id below 1 throws message 2, and
        /// an empty result throws message 383, so a returned table always has at least one row.
        /// </summary>
        public DataTable GetProperties_WBS(Int32 iObjectId)            
        {
            CDiagnostics oTimer = null;
            CDBManager oDBManager = null;

            DataSet oDs = null;
            
            List<String> aoSqlData = null;

            try
            {
                oTimer = new CDiagnostics(ref this.moBaton);
                oDBManager = new CDBManager(ref this.moBaton);

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                if (iObjectId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));

                aoSqlData = new List<String>();
                aoSqlData.Add(iObjectId.ToString());

                oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 1, aoSqlData));
                if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 383, null, 1));
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (oTimer != null)
                    oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);

                aoSqlData = null;
                oTimer = null;
                oDBManager = null;
            }

            // Unlike the other locals, oDs is not cleared in finally, and that is what keeps this
            // read valid after the try block.
            return oDs.Tables[0];
        }


        /// <summary>
        /// Same flow as GetProperties_WBS, but it runs query 4 and throws message 515 when the task
        /// yields no rows.
        /// </summary>
        public DataTable GetProperties_Task(Int32 iObjectId)
        {
            CDiagnostics oTimer = null;
            CDBManager oDBManager = null;

            DataSet oDs = null;

            List<String> aoSqlData = null;

            try
            {
                oTimer = new CDiagnostics(ref this.moBaton);
                oDBManager = new CDBManager(ref this.moBaton);

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                if (iObjectId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));

                aoSqlData = new List<String>();
                aoSqlData.Add(iObjectId.ToString());

                oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 4, aoSqlData));
                if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 515, null, 1));
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (oTimer != null)
                    oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);

                aoSqlData = null;
                oTimer = null;
                oDBManager = null;
            }

            return oDs.Tables[0];
        }


        /// <summary>
        /// Reads the single STATUS field of WBS_DETAILS for the task and casts it to the task
        /// status enum. iStatus starts at -1 as a sentinel. If it is still -1 after a successful
        /// read, message 11 is thrown. If the read itself does not return SUCCESS, message 515 is
        /// thrown.
        /// </summary>
        public CEnumerator.Task.Status GetStatus_Task(Int32 iObjectId)
        {
            CDiagnostics oTimer = null;
            CDBManager oDBManager = null;

            DataSet oDs = null;

            CEnumerator.Task.Status eStatus = CEnumerator.Task.Status.NONE;
            Int32 iStatus = -1;

            try
            {
                oTimer = new CDiagnostics(ref this.moBaton);
                oDBManager = new CDBManager(ref this.moBaton);

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                if (iObjectId > 0)
                {
                    oDs = new DataSet();
                    // MakeParm puts a TASK_ID-equals condition into the fresh DataSet, which is
                    // then passed to GetFieldValue as its filter.
                    CSQLManager.MakeParm(ref oDs, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);                    
                    if (oDBManager.GetFieldValue<Int32>("WBS_DETAILS", "STATUS", ref iStatus, oDs) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // The enum cast does not check range, so a stored number with no matching
                        // member is returned unchanged.
                        if (iStatus != -1)
                            eStatus = (CEnumerator.Task.Status)iStatus;
                        else
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 11, null, 1));
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 515, null, 1));
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (oTimer != null)
                    oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);

                oDs = null;
                oDBManager = null;
                oTimer = null;
            }

            return eStatus;
        }


        /// <summary>
        /// Same pattern as GetStatus_Task, but against WBS_HEADER filtered on WBS_ID. The sentinel
        /// case passes "WBS" into message 11 as its parameter, and a failed read throws message 3.
        /// </summary>
        public CEnumerator.WorkBreakdownStructure.Status GetStatus_WBS(Int32 iObjectId)
        {
            CDiagnostics oTimer = null;
            CDBManager oDBManager = null;

            DataSet oDs = null;
            List<String> oParam = null;

            CEnumerator.WorkBreakdownStructure.Status eReturn = CEnumerator.WorkBreakdownStructure.Status.NONE;
            Int32 iStatus = -1;

            try
            {
                oTimer = new CDiagnostics(ref this.moBaton);
                oDBManager = new CDBManager(ref this.moBaton);

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                if (iObjectId > 0)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "WBS_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);                    
                    if (oDBManager.GetFieldValue<Int32>("WBS_HEADER", "STATUS", ref iStatus, oDs) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        if (iStatus != -1)
                            eReturn = (CEnumerator.WorkBreakdownStructure.Status)iStatus;
                        else
                        {
                            oParam = new List<string>();
                            oParam.Add("WBS");
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 11, oParam, 1));
                        }
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 3, null, 1));
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (oTimer != null)
                    oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);

                oDs = null;
                oDBManager = null;
                oTimer = null;
                oParam = null;
            }

            return eReturn;
        }
        
        /// <summary>
        /// Fills roDsSchema with the input schema for the chosen operation and returns SUCCESS only
        /// when that schema has at least one table. Nothing is thrown to the caller. An unknown
        /// operation adds message 2 to the baton and leaves an empty DataSet, which has no tables
        /// and so yields FAILED. An exception adds message 1 carrying its text.
        /// </summary>
        public CEnumerator.ReturnCode GetInputSchemaManageWBS(CEnumerator.WorkBreakdownStructure.Operations eOperation, ref DataSet roDsSchema)
        {
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            // Created outside the try, unlike in the query methods, so finally can notify it
            // without a null check.
            CDiagnostics oTimer = new CDiagnostics(ref this.moBaton);
            List<String> oParam = null;

            try
            {
                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                // Replaced up front so the caller never gets its old DataSet back, even on the
                // default branch or after an exception.
                roDsSchema = new DataSet();

                switch (eOperation)
                {
                    //create wbs for a project
                    case CEnumerator.WorkBreakdownStructure.Operations.CREATE:
                        roDsSchema = this.GetSchemaCreateWBS();
                        break;

                    case CEnumerator.WorkBreakdownStructure.Operations.UPDATE:
                        roDsSchema = this.GetSchemaUpdateWBS();
                        break;

                    case CEnumerator.WorkBreakdownStructure.Operations.REMOVE:
                        roDsSchema = this.GetSchemaRemoveWBS();
                        break;

                    default:
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1), String.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);
                        break;
                }

                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                    eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                oParam = new List<string>();
                oParam.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 1, oParam, 1), String.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);
            }
            finally
            {
                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);
                oTimer = null;
                oParam = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Checks a ManageWBS input DataSet, which must hold an INPUT_MAIN table with at least one
        /// row, then runs the validation for that operation. Input whose Prefix is
        /// "SchemaValidated" skips ValidateInputData; any other input goes through it first and
        /// stops with FAILED if it fails. Exceptions, including the missing-table one thrown here,
        /// become message 1 in the baton and FAILED.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageWBS(CEnumerator.WorkBreakdownStructure.Operations eOperations, ref DataSet roDsInput)
        {
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            CDiagnostics oTimer = new CDiagnostics(ref this.moBaton);
            List<String> oParam = null;

            try
            {
                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);

                if (roDsInput == null || !roDsInput.Tables.Contains("INPUT_MAIN") || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));

                if (roDsInput.Prefix != "SchemaValidated")
                {
                    if (this.ValidateInputData(eOperations, ref roDsInput) == CEnumerator.ReturnCode.FAILED)
                        return eReturn;
                }

                // An operation outside these three adds message 2 and keeps the initial FAILED.
                switch (eOperations)
                {

                    case CEnumerator.WorkBreakdownStructure.Operations.CREATE:
                        eReturn = this.ValidateCreateWBS(roDsInput);
                        break;
                        
                    case CEnumerator.WorkBreakdownStructure.Operations.UPDATE :
                        eReturn = this.ValidateUpdateWBS(roDsInput);
                        break;

                    case CEnumerator.WorkBreakdownStructure.Operations.REMOVE:
                        eReturn = this.ValidateRemoveWBS(roDsInput);
                        break;

                    default:
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1), String.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);
                        break;
                }

            }
            catch (Exception e)
            {
                // An exception with empty text adds no message, so the caller only sees FAILED.
                // Returning from catch still runs finally.
                if (e.Message.Length > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(e.Message);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 1, oParam, 1), String.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);
                }
                eReturn = CEnumerator.ReturnCode.FAILED;
                return eReturn;

            }
            finally
            {
                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);
                oTimer = null;
                oParam = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Entry point for changing a WBS. The steps run in this order: check INPUT_MAIN, run
        /// ValidateInputData, open a transaction, run ValidateManageWBS inside it, dispatch to
        /// CreateWBS, UpdateWBS or RemoveWBS, then commit on SUCCESS or roll back otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ManageWBS(CEnumerator.WorkBreakdownStructure.Operations eOperations, ref DataSet roDsInput)
        {
            CDiagnostics oTimer = new CDiagnostics(ref this.moBaton);
            CTools oTools = new CTools(ref this.moBaton);
            CDBManager oDBManager = new CDBManager(ref this.moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            CEnumerator.ReturnCode eReturnManage = CEnumerator.ReturnCode.NONE;
            CEnumerator.ReturnCode eTransactionStarted = CEnumerator.ReturnCode.NONE;
            List<String> oParam = null;
            // Prefix for TransactionErrorLogger entries; a tab character (char 9) separates it
            // from the failure text.
            String sCallingMethodName = "Method Name : ManageWBS";
            String sOtherParam = String.Empty;

            try
            {
                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RESET_TIMER);
                // The same INPUT_MAIN check as in ValidateManageWBS, made here so a bad DataSet
                // fails before any transaction starts.
                if (roDsInput == null || !roDsInput.Tables.Contains("INPUT_MAIN") || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 2, null, 1));

                // Runs before the transaction opens, so rejected input never starts one.
                if (this.ValidateInputData(eOperations, ref roDsInput) == CEnumerator.ReturnCode.FAILED)
                    return eReturn;

                //Start Database transaction
                eTransactionStarted = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.INITIATE);
                // Only FAILED stops here. If INITIATE returns a code that is neither FAILED nor
                // SUCCESS, the work still runs, but no commit or rollback is issued, because both
                // are guarded by eTransactionStarted being SUCCESS.
                if (eTransactionStarted == CEnumerator.ReturnCode.FAILED)
                    return CEnumerator.ReturnCode.FAILED;

                //validate send parameter
                if (this.ValidateManageWBS(eOperations, ref roDsInput) == CEnumerator.ReturnCode.SUCCESS)
                {
                    // ValidateManageWBS returns FAILED for any operation outside these three, so
                    // no other value reaches this switch.
                    switch (eOperations)
                    {
                        case CEnumerator.WorkBreakdownStructure.Operations.CREATE:
                            eReturn = this.CreateWBS(ref roDsInput);
                            break;

                        case CEnumerator.WorkBreakdownStructure.Operations.UPDATE:
                            eReturn = this.UpdateWBS(ref roDsInput);
                            break;

                        case CEnumerator.WorkBreakdownStructure.Operations.REMOVE:
                            eReturn = this.RemoveWBS(roDsInput);
                            break;
                    }

                    //commit/rollback
                    if (eReturn == CEnumerator.ReturnCode.SUCCESS)
                    {
                        if (eTransactionStarted == CEnumerator.ReturnCode.SUCCESS)
                        {
                            // Cleared before committing so the finally block does not roll back
                            // afterwards, even when the commit itself fails.
                            eTransactionStarted = CEnumerator.ReturnCode.NONE;
                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                oTools.TransactionErrorLogger(sCallingMethodName + (Char)(9) + " Transaction Commit Failed", null);
                                return CEnumerator.ReturnCode.FAILED;
                            }
                        }
                    }
                    else if (eTransactionStarted == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // Cleared first for the same reason as above: the finally block must not
                        // try a second rollback.
                        eTransactionStarted = CEnumerator.ReturnCode.NONE;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger(sCallingMethodName + (Char)(9) + " Transaction Rollback Failed", null);
                            return CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }
                else
                {
                    // Validation failed inside the open transaction, so it is rolled back and the
                    // method returns FAILED.
                    eReturn = CEnumerator.ReturnCode.FAILED;
                    eReturnManage = CEnumerator.ReturnCode.NONE;

                    if (eTransactionStarted == CEnumerator.ReturnCode.SUCCESS)
                    {
                        eTransactionStarted = CEnumerator.ReturnCode.NONE;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger(sCallingMethodName + (Char)(9) + " Transaction Rollback Failed", null);
                            return CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }

                // Codes other than FAILED fall through to the check after the finally block.
                if (eReturn == CEnumerator.ReturnCode.FAILED)
                    return eReturn;

            }
            catch (Exception e)
            {
                // Exceptions become message 1 with their text instead of being rethrown; a
                // transaction that is still open is rolled back in finally.
                oParam = new List<string>();
                oParam.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 1, oParam, 1), String.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED, null);
                eReturn = CEnumerator.ReturnCode.FAILED;
            }

            finally
            {
                if (sOtherParam != null && sOtherParam.Length > 0)
                    this.moBaton.Messages.Add(sOtherParam);

                // Still SUCCESS only when an exception skipped the explicit commit or rollback
                // above, so this is the last chance to undo the open transaction. A failed
                // rollback here is logged but does not change the result.
                if (eTransactionStarted == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        oTools.TransactionErrorLogger(sCallingMethodName + (Char)(9) + " Transaction Rollback Failed", null);
                }

                oTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NOTIFY_TIMER);
                oParam = null;
                oDBManager = null;
                oTimer = null;
            }

            if (eReturnManage == CEnumerator.ReturnCode.NO_CHANGE)
            {
                if (eReturn != CEnumerator.ReturnCode.FAILED)
                    eReturn = CEnumerator.ReturnCode.NO_CHANGE;
            }

            return eReturn;
        }
    }
}
