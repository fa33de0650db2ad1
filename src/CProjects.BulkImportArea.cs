/*
 * Imports order areas and their resources in bulk, and reads rule, ruleset, group, user and vendor
 * data for orders. All of these are partial members of CProjects and share the moBaton context.
 * BulkImportArea works through each INPUT_MAIN row and takes out that row's process data. It opens
 * one database transaction per row and calls ManageArea twice for each area: first with an
 * ADD_AREA dataset, then with an ADD_AREA_RESOURCES dataset. The outcome of each row is written
 * into status columns on the caller's input. Database ids created for parent areas are written
 * back into child-area and resource rows so that later steps can use them. The reader methods
 * check their ids, build SQL text through CSQLManager, fetch it with GetData and rename the
 * returned tables by position; each one logs diagnostics on entry and exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Wrench_Radar;
using System.Runtime.Remoting.Messaging;
using System.DirectoryServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelvaNix;

namespace PelvaNix
{
#region Globals
    public partial class CProjects
    {
        #region ImportBulkProjects

        /// <summary>
        /// Returns Failure for bad input, a failed ValidateBulkImportArea, a failed transaction
        /// begin or any caught exception. Otherwise it returns Success once every INPUT_MAIN row
        /// has been visited, even if some rows failed. Per-row results are left in the
        /// _PROCESS_STATUS_ and _NUCLEUS_ERROR_MESSAGE_ columns it adds to oDsInput. The caller's
        /// dataset is changed in place: columns are added and id columns are filled in.
        /// </summary>
        public CEnumerator.ReturnCode BulkImportArea(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure so that the early returns and the catch path report failure
            // without setting it again.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            // Becomes Success only after a begin succeeds, and is reset once that row's
            // transaction is committed or rolled back. The finally block checks this value to
            // decide whether a transaction is still open.
            CEnumerator.ReturnCode iRetValTransaction = default(CEnumerator.ReturnCode);
            CDBManager oDBManager = null;
            CTools oTools = null;

            DataSet oDsAreaData = null;
            DataSet oDsSchemaMngArea = null;
            DataSet oDsOrderAreaData = null;
            DataSet oDSOldData = null;

            DataRow oNewRow = null;

            DataRow[] oDrAreaCollection = null;

            List<string> sParamArray;
            List<string> sFromList = null;
            int iProcessDetailId = -1;
            int iOrderId = -1;

            DataRow[] oDrResources = null;
            CUtility oCUtility = null;
            DataSet oDsBulkOperations = null;
            DataRow oBulkOperationsDR = null;
            // Stays 0 when the BULK_OPERATION_ID column is missing or its first-row value does not
            // parse, and 0 turns off every progress update below.
            int iBulkOperationId = 0;
            int iProcessStatus;
            string sErrorMessage = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                oCUtility = new CUtility(ref moBaton);

                #region Validations

                // Besides INPUT_MAIN, the method later reads INPUT_AREA_DTL and
                // INPUT_AREA_RESOURCES by name. The exception thrown here is caught below, so the
                // caller gets Failure and a message instead of an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 3 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                // No transaction has begun yet, so returning here leaves nothing for the finally
                // block to roll back.
                if (ValidateBulkImportArea(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return iRetVal;
                }

                #endregion Validations

                #region Preparing Main Data

                // This column must exist before the loop, because the parent id choice reads it
                // and the child-area step writes the new parent id into it with SetField.
                if (!oDsInput.Tables["INPUT_AREA_DTL"].Columns.Contains("PARENT_ORD_AREA_ID"))
                {
                    oDsInput.Tables["INPUT_AREA_DTL"].Columns.Add("PARENT_ORD_AREA_ID", typeof(int));
                }

                // Resource rows get the new area's id written here, and the resource step then
                // filters on this column.
                if (!oDsInput.Tables["INPUT_AREA_RESOURCES"].Columns.Contains("ORD_AREA_ID"))
                {
                    oDsInput.Tables["INPUT_AREA_RESOURCES"].Columns.Add("ORD_AREA_ID", typeof(int));
                }

                // set the sort order for the order area table
                oDsInput.Tables["INPUT_AREA_DTL"].DefaultView.Sort = "SL_NO_ORDER_AREA ASC";

                oTools = new CTools(ref moBaton);

                oDsAreaData = new DataSet();

                // Loaded once and cloned for every ManageArea call, so each call gets the same
                // table structure with no rows left over from the previous call.
                oDsSchemaMngArea = GetSchemaManageArea();

                oDBManager = new CDBManager(ref moBaton);

                // These status columns go on the caller's own table, so the per-row results are
                // visible to the caller after return.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                }

                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                {
                    // Only the first INPUT_MAIN row's BULK_OPERATION_ID is read, and it applies to
                    // the whole batch.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationId);

                    if (iBulkOperationId > 0)
                    {
                        oDsBulkOperations = new DataSet();
                        oDsBulkOperations = oCUtility.GetSchemaBulkOperation();
                        oBulkOperationsDR = oDsBulkOperations.Tables["INPUT_MAIN"].NewRow();
                        // The bulk-operation row follows one pattern three times: TOTAL_COUNT
                        // here, PROCESS_COUNT after each INPUT_MAIN row, and PROCESS_STATUS at the
                        // end. Each time, UpdateBulkOperation receives a one-row dataset.
                        oBulkOperationsDR["PROCESS_ID"] = 1;
                        oBulkOperationsDR["BULK_OPERATION_ID"] = iBulkOperationId;
                        oBulkOperationsDR["TOTAL_COUNT"] = oDsInput.Tables["INPUT_MAIN"].Rows.Count;
                        oDsBulkOperations.Tables["INPUT_MAIN"].Rows.Add(oBulkOperationsDR); ;

                        oCUtility.UpdateBulkOperation(oDsBulkOperations);
                    }
                }

                #endregion Preparing Main Data

                #region Adding Area details

                // Each INPUT_MAIN row is a separate unit of work with its own transaction, so a
                // failure in one row does not stop the rows after it.
                for (int i = 0; i < oDsInput.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    oDsOrderAreaData = new DataSet();
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessDetailId);

                    // Narrows the full input down to the rows for this PROCESS_ID. The area loop,
                    // the parent-id propagation and the resource matching all read this
                    // per-process dataset.
                    oDsOrderAreaData = oTools.GetSingleProcessInputData<DataSet>(iProcessDetailId, oDsInput,true);

                    // Read from the first row of the per-process subset; a value that fails to
                    // parse leaves iOrderId at 0.
                    int.TryParse(oDsOrderAreaData.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                    // A new manager per row pairs each begin with its own commit or rollback
                    // below.
                    oDBManager = new CDBManager(ref moBaton);
                    iRetValTransaction = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                    // A failed begin ends the whole batch here, and rows after this one are never
                    // processed. Because iRetValTransaction is not Success, the finally block does
                    // not try to commit or roll back.
                    if (iRetValTransaction == CEnumerator.ReturnCode.Failure)
                    {
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }

                    // Areas are handled in row order. A child's PARENT_ORD_AREA_ID is only set
                    // once its parent row has been handled, so parents must come before their
                    // children.
                    for (int iColIndex = 0; iColIndex < oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows.Count; iColIndex++)
                    {
                        oDsAreaData = new DataSet();
                        // Clone copies the schema without rows, so the new dataset starts empty.
                        oDsAreaData = oDsSchemaMngArea.Clone();

                        oNewRow = oDsAreaData.Tables["INPUT_MAIN"].NewRow();
                        oNewRow["PROCESS_ID"] = iProcessDetailId;
                        oNewRow["ORDER_ID"] = iOrderId;
                        oDsAreaData.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                        // Reading from the datarows
                        oNewRow = oDsAreaData.Tables["ADD_AREA"].NewRow();
                        oNewRow["PROCESS_ID"] = iProcessDetailId;
                        oNewRow["SL_NO"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["SL_NO_ORDER_AREA"];
                        oNewRow["AREA_CODE"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["AREA_CODE"];
                        oNewRow["AREA_DESCRIPTION"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["AREA_DESCRIPTION"];
                        oNewRow["FILTER_TASK_RES_AREA"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["FILTER_TASK_RES_AREA"];
                        oNewRow["WF_TEAM_ID"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["WF_TEAM_ID"];
                        // Chooses the parent area id. If the process-level PARENT_ORD_AREA_ID is
                        // empty, the detail row's value is used, even when that is empty too. If
                        // the process level has 40 and the detail has 17, 17 is used. If the
                        // process level has 40 and the detail is empty, 40 is used.
                        if (oDsOrderAreaData.Tables["INPUT_MAIN"].Rows[0]["PARENT_ORD_AREA_ID"].ToString().Length <= 0)
                        {
                            oNewRow["PARENT_ORD_AREA_ID"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["PARENT_ORD_AREA_ID"];
                        }
                        else if (oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["PARENT_ORD_AREA_ID"].ToString().Length > 0)
                        {
                            oNewRow["PARENT_ORD_AREA_ID"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["PARENT_ORD_AREA_ID"];
                        }
                        else
                        {
                            oNewRow["PARENT_ORD_AREA_ID"] = oDsOrderAreaData.Tables["INPUT_MAIN"].Rows[0]["PARENT_ORD_AREA_ID"];
                        }

                        oNewRow["WEIGHTAGE"] = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["WEIGHTAGE"];

                        oDsAreaData.Tables["ADD_AREA"].Rows.Add(oNewRow);
                        // After this, the rows reach GetProjectOldData and ManageArea with
                        // RowState Unchanged rather than Added.
                        oDsAreaData.AcceptChanges();

                        sFromList = new List<string>();
                        sFromList.Add("sOrderHeaderSuccess");
                        sFromList.Add("sOrderAreaSuccess");

                        oDSOldData = new DataSet();
                        // Called before ManageArea so that the old data is captured before the
                        // change, and ManageLog then receives both the before and after state.
                        GetProjectOldData(oDsAreaData, ref oDSOldData);

                        iRetVal = ManageArea(oDsAreaData);

                        // On failure, the message for this process is collected, the INPUT_MAIN
                        // row is marked and the area loop ends. The remaining areas of this
                        // process are skipped, and the row's transaction is rolled back below.
                        if (iRetVal == CEnumerator.ReturnCode.Failure)
                        {
                            sErrorMessage = string.Empty;
                            oTools.ManageMessage(iProcessDetailId, ref sErrorMessage);
                            oDsInput.Tables["INPUT_MAIN"].Rows[i]["_PROCESS_STATUS_"] = (int)iRetVal;
                            oDsInput.Tables["INPUT_MAIN"].Rows[i]["_NUCLEUS_ERROR_MESSAGE_"] = sErrorMessage;
                            oDsInput.AcceptChanges();
                            break;
                        }

                        // Logging runs only after ManageArea succeeds, using the before-image
                        // captured above and the dataset ManageArea worked on.
                        ManageLog(oDsAreaData, oDSOldData, sFromList);

                        // Finds the child areas of the area just saved and copies its ORD_AREA_ID,
                        // read back from the ADD_AREA row after ManageArea, into their
                        // PARENT_ORD_AREA_ID. For example, if the row with SL_NO_ORDER_AREA 1 gets
                        // ORD_AREA_ID 501, every row with PARENT_SL_NO_ORDER_AREA 1 gets parent id
                        // 501 before its own turn.
                        oDrAreaCollection = oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Select("PARENT_SL_NO_ORDER_AREA = " + oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["SL_NO_ORDER_AREA"]);
                        if (oDrAreaCollection != null && oDrAreaCollection.Length > 0)
                        {
                            oDrAreaCollection.ToList().ForEach(r => r.SetField("PARENT_ORD_AREA_ID", oDsAreaData.Tables["ADD_AREA"].Rows[0]["ORD_AREA_ID"]));
                        }

                        // Resources
                        if (oDsOrderAreaData.Tables["INPUT_AREA_RESOURCES"] != null && oDsOrderAreaData.Tables["INPUT_AREA_RESOURCES"].Rows.Count > 0)
                        {
                            // Resource rows are linked to the area by serial number and given the
                            // area's new ORD_AREA_ID.
                            oDrResources = oDsOrderAreaData.Tables["INPUT_AREA_RESOURCES"].Select("SL_NO_ORDER_AREA = " + oDsOrderAreaData.Tables["INPUT_AREA_DTL"].Rows[iColIndex]["SL_NO_ORDER_AREA"]);
                            if (oDrResources != null && oDrResources.Length > 0)
                            {
                                oDrResources.ToList().ForEach(r => r.SetField("ORD_AREA_ID", oDsAreaData.Tables["ADD_AREA"].Rows[0]["ORD_AREA_ID"]));
                            }
                            // Commits the SetField edits in the per-process dataset before those
                            // rows are selected again by ORD_AREA_ID.
                            oDsOrderAreaData.AcceptChanges();

                            // Add Resources
                            oDrResources = oDsOrderAreaData.Tables["INPUT_AREA_RESOURCES"].Select("ORD_AREA_ID = " + oDsAreaData.Tables["ADD_AREA"].Rows[0]["ORD_AREA_ID"]);

                            // The second Select matches on the id just written, so only this
                            // area's resources are included. An area with no matching resources
                            // skips the second ManageArea call.
                            if (oDrResources != null && oDrResources.Length > 0)
                            {
                                // Replacing oDsAreaData drops the ADD_AREA table, but the new
                                // ORD_AREA_ID has already been copied into the resource rows,
                                // which is all the rest of this step needs.
                                oDsAreaData = new DataSet();
                                oDsAreaData = oDsSchemaMngArea.Clone();

                                oNewRow = oDsAreaData.Tables["INPUT_MAIN"].NewRow();
                                oNewRow["PROCESS_ID"] = iProcessDetailId;
                                oNewRow["ORDER_ID"] = iOrderId;
                                oDsAreaData.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                                // One ADD_AREA_RESOURCES row is built per matched resource, and
                                // all of them go to ManageArea in a single call.
                                for (int iResourceRowIndex = 0; iResourceRowIndex < oDrResources.Length; iResourceRowIndex++)
                                {
                                    oNewRow = oDsAreaData.Tables["ADD_AREA_RESOURCES"].NewRow();
                                    oNewRow["PROCESS_ID"] = iProcessDetailId;
                                    oNewRow["ORD_AREA_ID"] = oDrResources[iResourceRowIndex]["ORD_AREA_ID"];
                                    oNewRow["USER_GROUP_ID"] = oDrResources[iResourceRowIndex]["USER_GROUP_ID"];
                                    oNewRow["LOGIN_NAME"] = oDrResources[iResourceRowIndex]["LOGIN_NAME"];
                                    oNewRow["RESOURCE_TYPE"] = oDrResources[iResourceRowIndex]["RESOURCE_TYPE"];
                                    oDsAreaData.Tables["ADD_AREA_RESOURCES"].Rows.Add(oNewRow);
                                }
                                sFromList = new List<string>();
                                sFromList.Add("sOrderHeaderSuccess");
                                sFromList.Add("sOrderAreaSuccess");

                                oDSOldData = new DataSet();
                                GetProjectOldData(oDsAreaData, ref oDSOldData);

                                // Same before-image, ManageArea and ManageLog order as for the
                                // area itself, now for the area's resources.
                                iRetVal = ManageArea(oDsAreaData);
                                if (iRetVal == CEnumerator.ReturnCode.Failure)
                                {
                                    sErrorMessage = string.Empty;
                                    oTools.ManageMessage(iProcessDetailId, ref sErrorMessage);
                                    oDsInput.Tables["INPUT_MAIN"].Rows[i]["_PROCESS_STATUS_"] = (int)iRetVal;
                                    oDsInput.Tables["INPUT_MAIN"].Rows[i]["_NUCLEUS_ERROR_MESSAGE_"] = sErrorMessage;
                                    // This break leaves the area loop, not only the resource step,
                                    // so the remaining areas of this process are skipped and the
                                    // row's transaction is rolled back.
                                    break;
                                }

                                ManageLog(oDsAreaData, oDSOldData, sFromList);
                            }
                        }

                        // Runs after each successful area, so the status and message columns are
                        // overwritten each time and end up holding the result of the last area
                        // handled.
                        sErrorMessage = string.Empty;
                        oTools.ManageMessage(iProcessDetailId, ref sErrorMessage);
                        oDsInput.Tables["INPUT_MAIN"].Rows[i]["_PROCESS_STATUS_"] = (int)iRetVal;
                        oDsInput.Tables["INPUT_MAIN"].Rows[i]["_NUCLEUS_ERROR_MESSAGE_"] = sErrorMessage;
                        oDsOrderAreaData.AcceptChanges();
                    }

                    // Reports progress after every INPUT_MAIN row, whatever its outcome. After the
                    // third row, for example, PROCESS_COUNT is 3.
                    if (iBulkOperationId > 0)
                    {
                        oDsBulkOperations = new DataSet();
                        oDsBulkOperations = oCUtility.GetSchemaBulkOperation();
                        oBulkOperationsDR = oDsBulkOperations.Tables["INPUT_MAIN"].NewRow();
                        oBulkOperationsDR["PROCESS_ID"] = 1;
                        oBulkOperationsDR["BULK_OPERATION_ID"] = iBulkOperationId;
                        oBulkOperationsDR["PROCESS_COUNT"] = i + 1;
                        oDsBulkOperations.Tables["INPUT_MAIN"].Rows.Add(oBulkOperationsDR); ;

                        oCUtility.UpdateBulkOperation(oDsBulkOperations);
                    }

                    // Decides between commit and rollback for this row. If the process had no area
                    // rows, iRetVal still holds the previous row's value, and for the first row
                    // that is the initial Failure.
                    if (iRetVal == CEnumerator.ReturnCode.Success)
                    {
                        if (iRetValTransaction == CEnumerator.ReturnCode.Success)
                        {
                            // The reset happens before the commit call, so the finally block's
                            // Success check does not act on this transaction again even if the
                            // commit fails.
                            iRetValTransaction = default(CEnumerator.ReturnCode);

                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                            {
                                oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Commit Failed", null);
                                iRetVal = CEnumerator.ReturnCode.Failure;
                                // A failed commit changes the row's status to Failure, while the
                                // message column keeps the text collected earlier.
                                oDsInput.Tables["INPUT_MAIN"].Rows[i]["_PROCESS_STATUS_"] = (int)iRetVal;
                            }
                        }
                    }
                    else
                    {
                        if (iRetValTransaction == CEnumerator.ReturnCode.Success)
                        {
                            iRetValTransaction = default(CEnumerator.ReturnCode);

                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                            {
                                oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Rollback Failed", null);
                                iRetVal = CEnumerator.ReturnCode.Failure;
                            }
                        }
                    }

                    #endregion Adding Area details

                }

                // The batch is reported as Success once the loop completes; individual failures
                // are visible only in the status columns and the bulk-operation status.
                iRetVal = CEnumerator.ReturnCode.Success;

                if (iBulkOperationId > 0)
                {
                    DataRow[] drRow = null;
                    // Classifies the batch by the rows not marked Success. For example, with 5
                    // rows: 2 failed gives Inprogress, 5 failed gives Failure, and 0 failed gives
                    // Success.
                    drRow = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)CEnumerator.ReturnCode.Success).ToString());
                    if (drRow.Length > 0)
                    {
                        if (drRow.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            iProcessStatus = (int)CEnumerator.ProcessStatus.Failure;
                        }
                        else
                        {
                            iProcessStatus = (int)CEnumerator.ProcessStatus.Inprogress;
                        }
                    }
                    else
                    {
                        iProcessStatus = (int)CEnumerator.ProcessStatus.Success;
                    }

                    oDsBulkOperations = oCUtility.GetSchemaBulkOperation();
                    oBulkOperationsDR = oDsBulkOperations.Tables["INPUT_MAIN"].NewRow();
                    oBulkOperationsDR["PROCESS_ID"] = 1;
                    oBulkOperationsDR["BULK_OPERATION_ID"] = iBulkOperationId;
                    oBulkOperationsDR["PROCESS_STATUS"] = iProcessStatus;
                    oDsBulkOperations.Tables["INPUT_MAIN"].Rows.Add(oBulkOperationsDR); ;

                    oCUtility.UpdateBulkOperation(oDsBulkOperations);
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the only parameter of the general exception message.
                sParamArray = new List<string>();
                sParamArray.Add(oEx.Message);
                // Exceptions are reported through moBaton.Messages and not rethrown. The return
                // value is set to Failure.
                iRetVal = CEnumerator.ReturnCode.Failure;
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                        (int)CEnumerator.BizLogicMessageID.sGENERALEXCEPTION,
                        forParams: sParamArray, subId: 1));
            }
            finally
            {
                // Acts only while a row's transaction is still open, which happens when an
                // exception interrupts a row between begin and commit. Iterations that finished
                // have already reset iRetValTransaction.
                if (iRetVal == CEnumerator.ReturnCode.Success)
                {
                    if (iRetValTransaction == CEnumerator.ReturnCode.Success)
                    {
                        iRetValTransaction = default(CEnumerator.ReturnCode);

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Commit Failed", null);
                            iRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    if (iRetValTransaction == CEnumerator.ReturnCode.Success)
                    {
                        iRetValTransaction = default(CEnumerator.ReturnCode);

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Rollback Failed", null);
                            iRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                // Finishing the diag
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                // Locals are cleared after the exit diagnostic is recorded, and the return value
                // is kept in iRetVal.
                oDiag = null;
                sParamArray = null;
                oDsAreaData = null;
                oDsSchemaMngArea = null;
                oDsOrderAreaData = null;
                oDBManager = null;
            }
            return iRetVal;
        }
        #endregion

        #region Rule Set
        /// <summary>
        /// Returns a ruleset's header and detail rows as RULE_SET_HEADER and RULE_SET_DETAILS.
        /// There is no catch, so validation and database exceptions reach the caller after the
        /// finally block records the exit.
        /// </summary>
        public DataSet GetRulesetDetails(int iRulesetId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = new CDBManager(ref moBaton);
            DataSet oDsReturn = null;
            List<string> sParamArray = null;
            List<string> sQueryList = new List<string>();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // Ids below 1 are rejected before any SQL is built.
                if (iRulesetId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                // The same one-element parameter list, holding the ruleset id, feeds both query
                // templates.
                sParamArray = new List<string>();
                sParamArray.Add(iRulesetId.ToString());
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sGET_RULESET_HEADER,
                    sParamArray));

                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sGET_RULESET_DETAILS,
                    sParamArray));

                // Both queries go through one GetData call. The renaming below treats the result
                // as one table per query, in query order.
                oDsReturn = oDBMngr.GetData(sQueryList);

                if (oDsReturn != null)
                {
                    // When fewer than two tables come back, the dataset is returned with its
                    // default table names, and a null result is returned as null.
                    if (oDsReturn.Tables.Count > 1)
                    {
                        oDsReturn.Tables[0].TableName = "RULE_SET_HEADER";
                        oDsReturn.Tables[1].TableName = "RULE_SET_DETAILS";
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sParamArray = null;
                oDiag = null;
                oDBMngr = null;
                sQueryList = null;
            }
            return oDsReturn;
        }

        /// <summary>
        /// Returns a rule's details plus two attribute tables: RULE_DETAILS, RULE_ATTRIBUTE_LIST
        /// and RULE_ATTRIBUTE_DETAILS. The rule must resolve to an order, because that order's id
        /// is built into the attribute subqueries. Date values are converted to the client's time
        /// zone before the dataset is returned.
        /// </summary>
        public DataSet GetRuleDetails(int iRuleId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = new CDBManager(ref moBaton);
            string sRuleHeaderSubQuery = string.Empty;
            string sRuleDetailSubQuery = string.Empty;
            DataSet oDsReturn = null;
            DataSet oDsOrderInfo = null;
            DataRow[] oDRDataRow = null;
            List<string> sParamArray = null;
            List<string> sQueryList = new List<string>();

            int iOrderId = 0; CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                CUtility objUtility = new CUtility(ref moBaton);
                if (iRuleId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                sParamArray = new List<string>();
                sParamArray.Add(iRuleId.ToString());
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sCHECK_RULEID_EXIST,
                    sParamArray));


                // The first GetData call is a lookup: it resolves the rule id to the order that
                // owns it.
                oDsOrderInfo = oDBMngr.GetData(sQueryList);
                // If no order in db throw exception
                if (oDsOrderInfo == null || oDsOrderInfo.Tables.Count == 0 ||
                    oDsOrderInfo.Tables[0].Rows.Count == 0 ||
                    oDsOrderInfo.Tables[0].Rows[0]["ORDER_ID"].ToString().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                // The existence check above ensures ORDER_ID is non-empty. A value that still
                // fails to parse leaves iOrderId at 0.
                int.TryParse(oDsOrderInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                sQueryList = new List<string>();
                sParamArray = new List<string>();
                sParamArray.Add(iOrderId.ToString());

                // The second parameter is the field name returned by GetLanguageSpecificField for
                // ATTRIBUTE_NAME. Both subquery templates get the same two parameters: the order
                // id and this field name.
                sParamArray.Add(oTools.GetLanguageSpecificField("ATTRIBUTE_NAME"));
                sRuleHeaderSubQuery = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                        (int)CEnumerator.BizLogicSQLID.sRULE_DETAILS_ATTRIABUTE_HEADER,
                        sParamArray);

                sRuleDetailSubQuery = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sRULE_DETAILS_ATTRIABUTE_DETAILS,
                    sParamArray);

                // Single quotes in the generated subquery text are replaced with a marker token
                // before the text is passed as a parameter into another query template.
                sRuleHeaderSubQuery = sRuleHeaderSubQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                sRuleDetailSubQuery = sRuleDetailSubQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                sParamArray = new List<string>();
                sParamArray.Add(iRuleId.ToString());

                // The parameter list is reused. Here it is just the rule id, then the rule id plus
                // the header subquery. After RemoveAt(1) it is the rule id plus the detail
                // subquery. Both attribute queries use the same template and differ only in that
                // second parameter.
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sGET_RULE_DETAIL,
                    sParamArray));

                sParamArray.Add(sRuleHeaderSubQuery.ToString());

                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sGET_RULE_ATTRIBUTE_LIST,
                    sParamArray));

                sParamArray.RemoveAt(1);
                sParamArray.Add(sRuleDetailSubQuery.ToString());
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicSQLID.sGET_RULE_ATTRIBUTE_LIST,
                    sParamArray));

                // The three queries come back in one dataset, and the renaming below depends on
                // their order: rule, attribute list from the header subquery, attribute details
                // from the detail subquery.
                oDsReturn = oDBMngr.GetData(sQueryList);

                oDsReturn.Tables[0].TableName = "RULE_DETAILS";
                oDsReturn.Tables[1].TableName = "RULE_ATTRIBUTE_LIST";
                oDsReturn.Tables[2].TableName = "RULE_ATTRIBUTE_DETAILS";

                if (oDsReturn.Tables["RULE_ATTRIBUTE_LIST"].Rows.Count > 0)
                {
                    // The list table is filtered by the ColumnDataType.DateTime enum value.
                    oDRDataRow = oDsReturn.Tables["RULE_ATTRIBUTE_LIST"].Select("ATTRIBUTE_DATA_TYPE =" + (int)CEnumerator.ColumnDataType.DateTime);
                    if (oDRDataRow != null && oDRDataRow.Length > 0)
                    {
                        for (int iDRDataRow = 0; iDRDataRow < oDRDataRow.Length; iDRDataRow++)
                        {
                            if (oDRDataRow[iDRDataRow]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                            {
                                // Non-empty values are converted from the server's local time zone
                                // to moBaton.clientTimeZone and written back into the returned
                                // row; empty values are left as they are.
                                oDRDataRow[iDRDataRow]["ATTRIBUTE_VALUE"] = CSQLManager.ConvertTimeZone(oDRDataRow[iDRDataRow]["ATTRIBUTE_VALUE"].ToString(), TimeZoneInfo.Local, moBaton.clientTimeZone);
                            }
                        }
                    }
                }

                if (oDsReturn.Tables["RULE_ATTRIBUTE_DETAILS"].Rows.Count > 0)
                {
                    // The details table is filtered with the literal 3 instead of the enum; the
                    // conversion below is the same as for the list table.
                    oDRDataRow = oDsReturn.Tables["RULE_ATTRIBUTE_DETAILS"].Select("ATTRIBUTE_DATA_TYPE = 3");
                    if (oDRDataRow != null && oDRDataRow.Length > 0)
                    {
                        for (int iDRDataRow = 0; iDRDataRow < oDRDataRow.Length; iDRDataRow++)
                        {
                            if (oDRDataRow[iDRDataRow]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                            {
                                oDRDataRow[iDRDataRow]["ATTRIBUTE_VALUE"] = CSQLManager.ConvertTimeZone(oDRDataRow[iDRDataRow]["ATTRIBUTE_VALUE"].ToString(), TimeZoneInfo.Local, moBaton.clientTimeZone);
                            }
                        }
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sParamArray = null;
                oDiag = null;
                oDBMngr = null;
                sQueryList = null;
            }
            return oDsReturn;
        }
        #endregion

        #region TMO (Get System Resource and Get Area Resource)
        /// <summary>
        /// Returns the GROUPS and USERS tables for one system of an order. It throws the
        /// invalid-order message when fewer than two tables come back.
        /// </summary>
        public DataSet GetSystemResources(int iOrderId, int iOrderSysId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = new CDBManager(ref moBaton);
            DataSet oDsReturn = null;
            List<string> sParamArray = null;
            List<string> sQueryList = new List<string>();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // Only iOrderId is checked; iOrderSysId is passed into the second query as given.
                if (iOrderId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                sParamArray = new List<string>();
                sParamArray.Add(iOrderId.ToString());
                // SQL 152 takes only the order id. GetAreaResources and GetOrderGroups also run
                // it, and each names its result GROUPS.
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT, 152, sParamArray));

                sParamArray = new List<string>();

                // Sys Id
                sParamArray.Add(iOrderId.ToString());
                sParamArray.Add(iOrderSysId.ToString());

                // The second query takes the order id and the system id, in that order.
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT, 153, sParamArray));

                oDsReturn = oDBMngr.GetData(sQueryList);
                // Both tables are required. A null dataset or a single table is treated as an
                // invalid order id.
                if (oDsReturn != null && oDsReturn.Tables.Count > 1)
                {
                    oDsReturn.Tables[0].TableName = "GROUPS";
                    oDsReturn.Tables[1].TableName = "USERS";
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    (int)CEnumerator.BizLogicMessageID.sINVALIDORDERID,
                    forParams: null, subId: 1));
                }

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sParamArray = null;
                oDiag = null;
                oDBMngr = null;
                sQueryList = null;
            }
            return oDsReturn;
        }


        /// <summary>
        /// Returns the order's GROUPS together with the USERS for the given order areas. It throws
        /// message 364 when fewer than two tables come back.
        /// </summary>
        public DataSet GetAreaResources(int iOrderId, List<int> iOrderAreaIds)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = new CDBManager(ref moBaton);
            DataSet oDsReturn = null;
            List<string> sParamArray = null;
            List<string> sQueryList = new List<string>();
            string sAreaIds = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                if (iOrderId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                // The ids are joined with commas into one parameter; for example, 4, 9 and 12
                // become "4,9,12". An empty list gives an empty string, and a null list makes
                // string.Join throw ArgumentNullException.
                sAreaIds = string.Join(",", iOrderAreaIds);
                sParamArray = new List<string>();
                sParamArray.Add(iOrderId.ToString());
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT, 152, sParamArray));

                sParamArray = new List<string>();

                sParamArray.Add(iOrderId.ToString());
                sParamArray.Add(sAreaIds);
                // SQL 154 receives the order id and the joined area id list.
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT, 154, sParamArray));

                oDsReturn = oDBMngr.GetData(sQueryList);
                if (oDsReturn != null && oDsReturn.Tables.Count > 1)
                {
                    oDsReturn.Tables[0].TableName = "GROUPS";
                    oDsReturn.Tables[1].TableName = "USERS";
                }
                else
                {
                    // The message id is passed as a number here, unlike the enum ids used in the
                    // other methods.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                    364,
                    forParams: null, subId: 1));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sParamArray = null;
                oDiag = null;
                oDBMngr = null;
                sQueryList = null;
            }
            return oDsReturn;
        }
        #endregion

        #region TMO

        /// <summary>
        /// Returns only the order's GROUPS table, from the same SQL 152 that the two resource
        /// methods use as their first query.
        /// </summary>
        public DataSet GetOrderGroups(int iOrderId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = new CDBManager(ref moBaton);
            DataSet oDsReturn = null;
            List<string> sParamArray = null;
            List<string> sQueryList = new List<string>();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // Ids below 1 are rejected before the query is built.
                if (iOrderId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                sParamArray = new List<string>();
                sParamArray.Add(iOrderId.ToString());
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT, 152, sParamArray));

                oDsReturn = oDBMngr.GetData(sQueryList);
                // At least one table must be returned, otherwise an exception is thrown.
                if (oDsReturn != null && oDsReturn.Tables.Count > 0)
                {
                    oDsReturn.Tables[0].TableName = "GROUPS";
                }
                else
                {
                    // This error comes from the WRENCH_WR_TMO message module, not
                    // WRENCH_WR_CLIENT, which is used for the parameter check above.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_TMO,
                    365,
                    forParams: null, subId: 1));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sParamArray = null;
                oDiag = null;
                oDBMngr = null;
                sQueryList = null;
            }
            return oDsReturn;
        }

        /// <summary>
        /// Returns the vendors for one system of an order as a VENDORS table. Unlike
        /// GetSystemResources, it requires both ids to be at least 1.
        /// </summary>
        public DataSet GetSystemVendors(int iOrderId, int iOrderSysId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = new CDBManager(ref moBaton);
            DataSet oDsReturn = null;
            List<string> sParamArray = null;
            List<string> sQueryList = new List<string>();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                if (iOrderId < 1 || iOrderSysId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_CLIENT,
                         (int)CEnumerator.BizLogicMessageID.sINVALIDMETHODPARAMS,
                         forParams: null, subId: 1));
                }

                sParamArray = new List<string>();
                sParamArray.Add(iOrderId.ToString());
                sParamArray.Add(iOrderSysId.ToString());
                // SQL 155 receives the order id and the system id, in that order.
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WR_CLIENT, 155, sParamArray));

                oDsReturn = oDBMngr.GetData(sQueryList);
                // Only the first table is renamed; a null dataset or one with no tables throws
                // message 366 from the TMO module.
                if (oDsReturn != null && oDsReturn.Tables.Count > 0)
                {
                    oDsReturn.Tables[0].TableName = "VENDORS";
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WR_TMO,
                    366,
                    forParams: null, subId: 1));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sParamArray = null;
                oDiag = null;
                oDBMngr = null;
                sQueryList = null;
            }
            return oDsReturn;
        }
        #endregion
    }
    #endregion
}
