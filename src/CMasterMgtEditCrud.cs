/*
 * Business rules for removing cost codes, bulk-importing them and editing their order-type links,
 * all run on the shared moBaton context that carries messages, login and process status.
 * RemoveCostCode first calls ValidateRemoveCostCode, which checks Edit rights and whether the
 * database allows the delete, and then runs the delete statements. BulkImportCostCode calls
 * CreateCostCode once per request item, in SL_NO order, so that each new id can be passed on to
 * the items that name it as parent. Each method reports failure through moBaton.Messages and a
 * Failed return rather than by throwing, and starts and finishes a diagnostics trace around its
 * work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {

        /// <summary>
        /// Returns Passed only when a non-null cost code passes the Edit security check and neither
        /// lookup marks it as not deletable. If GetData returns null, the result stays Failed and
        /// no message is added. If the data set has no tables, the result is Passed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveCostCode(CostCodeMaster oRemoveCostCode)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            DataSet oDataSet = null;
            List<string> oParams = null;
            List<string> oDataParams = null;
            List<string> slSq = null;
            string sSQL = "";
            try
            {
                // Opens the diagnostics trace. The matching Finish call sits in the finally block,
                // so it also runs after the early returns below.
                oDiagnostics.WrenchDiagnosis();

                if (oRemoveCostCode == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                        57, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }


                CSecurity objSec = null;
                objSec = new CSecurity(ref moBaton);

                // The cost code is only read here, but removal is gated on the Master Edit right,
                // not on a separate delete right. A denied check returns Failed without adding a
                // message of its own.
                if (objSec.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Master, (int)CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Edit, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Access)
                {
                    return eReturnCode;
                }

                oDataParams = new List<string>();
                // COST_CODE_ID is read with .Value, so a cost code whose id is null throws here,
                // and the catch block turns that into the generic message.
                oDataParams.Add(oRemoveCostCode.COST_CODE_ID.Value.ToString());


                slSq = new List<string>();
                // Two stored statements, 69 and 163, are sent in one GetData call. Each one fills
                // a table in the returned set in list order, so Tables[0] holds the result of
                // statement 69.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 69, oDataParams);
                slSq.Add(sSQL);

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 163, oDataParams);
                slSq.Add(sSQL);
                oDataSet = new DataSet();

                CDBManager oDBManager = null;
                oDBManager = new CDBManager(ref moBaton);

                oDataSet = oDBManager.GetData(slSq);

                if (oDataSet != null)
                {


                    if (oDataSet.Tables.Count > 0)
                    {
                        // A CAN_DELETE value of "0" in the first row blocks removal with message
                        // 58. Any other value, or an empty table, lets the check go on.
                        if (oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["CAN_DELETE"].ToString().Equals("0"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                           58, null, 1), "", -1, -1, "", 1);
                            return eReturnCode;
                        }
                        if (oDataSet.Tables.Count > 1 && oDataSet.Tables[1].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["CAN_DELETE"].ToString().Equals("0"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                           58, null, 1), "", -1, -1, "", 1);
                            return eReturnCode;
                        }
                    }

                    // Reached only when no blocking row was found, including the case of a data
                    // set with no tables.
                    eReturnCode = CEnumerator.ReturnCode.Passed;
                }





            }
            catch (Exception exc)
            {
                // Any exception, including a null id, becomes message 1 of the base module
                // carrying the exception text, and the result stays Failed.
                oParams = new List<string>();
                oParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_BASE,
                    1, oParams, 1), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oParams = null;
                slSq = null;
                oDataParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Deletes one cost code and, only on success, writes an operation log entry that names it
        /// by its code. Returns Failed after a null input, a failed validation, a failed code
        /// lookup or a failed execution.
        /// </summary>
        public CEnumerator.ReturnCode RemoveCostCode(CostCodeMaster oRemoveCostCode)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDBManager oDBManager = null;
            string sSQL = string.Empty;
            DataSet oDataSet = null;
            List<string> slSq = null;
            List<string> oParams = null;
            List<string> oDataParams = null;
            string sCostCode = null;
            try
            {
                oDiagnostics.WrenchDiagnosis();

                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // This null check is repeated inside ValidateRemoveCostCode. Here it runs first,
                // so a null input gets message 57 without a security check being made.
                if (oRemoveCostCode == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                        57, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // Validation adds its own messages, so this method returns without adding another
                // one.
                if (ValidateRemoveCostCode(oRemoveCostCode) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int, oRemoveCostCode.COST_CODE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The COST_CODE text is read before the delete because the row will be gone when
                // the log entry is written. A failed lookup stops the removal with message 59.
                if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE", ref sCostCode, oDataSet) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                    59, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                oDataParams = new List<string>();
                oDataParams.Add(oRemoveCostCode.COST_CODE_ID.Value.ToString());

                slSq = new List<string>();
                // Statements 199 and 152 both take the cost code id and are run by one ExecuteSQL
                // call in list order, 199 first.
                slSq.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 199, oDataParams));
                slSq.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 152, oDataParams));

                // slSq always holds two statements at this point, so the result depends only on
                // ExecuteSQL.
                if (slSq.Count > 0 && oDBManager.ExecuteSQL(slSq) == CEnumerator.ReturnCode.Passed)
                {
                    eReturnCode = CEnumerator.ReturnCode.Passed;
                    // Operation 84 with the CostCodeRemove type is logged only after a Passed
                    // execution, so a failed delete leaves no log entry.
                    LogOperation(CEnumerator.Masters.Operations.CostCodeRemove, 84, oRemoveCostCode.COST_CODE_ID.Value, "Cost code " + sCostCode + " has been removed");
                }





            }
            catch (Exception exc)
            {
                oParams = new List<string>();
                oParams.Add(exc.Message);


                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_BASE,
                    1, oParams, 1), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                slSq = null;
                oDataParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Creates every cost code in the request and returns a ProcessResponse that pairs each
        /// successful item's PROCESS_ID with its new COST_CODE_ID. It returns null when
        /// costCodeMasters is null. When an exception is thrown, it returns the response built up
        /// to that point.
        /// </summary>
        public ProcessResponse BulkImportCostCode(CostCodeMasterRequest oCostCodeMasterRequest)

        {


            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = null;
            List<CostCodeMaster> oCostCodeSorted = null;
            ProcessResponse oProcessResponse = null;
            ObjectInfo oObjectInfo = null;
            DataSet oDataSet = null;
            DataRow oDataRow = null;
            int iBulkOperationID = -1;
            int itotalCount = -1;
            int iProcessStatus = -1;
            int iCount;
            var iErrorCount = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis();

                // Only the list is checked. The request object itself is dereferenced here without
                // a check.
                if (oCostCodeMasterRequest.costCodeMasters == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                        57, null, 1), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oProcessResponse;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                // Items are sorted by SL_NO because a child's COST_CODE_PARENT_ID holds its
                // parent's SL_NO until the parent is created. A parent is rewritten in time only
                // if it has a lower SL_NO than its children.
                var oCostCodeSortedoCostCode = from x in oCostCodeMasterRequest.costCodeMasters
                                               orderby x.SL_NO
                                               select x;
                oCostCodeSorted = new List<CostCodeMaster>();
                oCostCodeSorted = oCostCodeSortedoCostCode.ToList();


                oProcessResponse = new ProcessResponse();
                oProcessResponse.ObjectInfo = new List<ObjectInfo>();


                // A missing or non-positive BULK_OPERATION_ID leaves iBulkOperationID at -1, and
                // every progress update below is then skipped.
                if (oCostCodeMasterRequest.BULK_OPERATION_ID != null)
                {
                    iBulkOperationID = oCostCodeMasterRequest.BULK_OPERATION_ID.Value;
                }
                itotalCount = oCostCodeSorted.Count;
                if (iBulkOperationID > 0)
                {
                    // Progress is reported through a new copy of the bulk-operation schema each
                    // time, with one INPUT_MAIN row. This first row carries only TOTAL_COUNT, the
                    // number of items to process.
                    oDataSet = new DataSet();
                    oDataSet = oUtility.GetSchemaBulkOperation();
                    oDataRow = oDataSet.Tables["INPUT_MAIN"].NewRow();
                    oDataRow["PROCESS_ID"] = 1;
                    oDataRow["BULK_OPERATION_ID"] = iBulkOperationID;
                    oDataRow["TOTAL_COUNT"] = itotalCount;
                    oDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                    oUtility.UpdateBulkOperation(oDataSet);
                }

                for (iCount = 0; iCount < oCostCodeSorted.Count; iCount++)
                {
                    // Setting ProcessId tells moBaton which item the following messages and
                    // ProcessStatus belong to. A null PROCESS_ID throws here and ends the whole
                    // loop through the catch block.
                    moBaton.Messages.ProcessId = oCostCodeSorted[iCount].PROCESS_ID.Value;


                    if (CreateCostCode(oCostCodeSorted[iCount]) == CEnumerator.ReturnCode.Passed)
                    {
                        // After a successful create, each item whose parent reference equals this
                        // item's SL_NO is given this item's COST_CODE_ID as its parent. This
                        // relies on the id being set on the object by the time CreateCostCode
                        // returns.
                        var oCostCodeParentChild = oCostCodeSorted
                                                   .Where(p => p.COST_CODE_PARENT_ID == oCostCodeSorted[iCount].SL_NO)
                                                   .Select(p =>
                                                   {
                                                       p.COST_CODE_PARENT_ID = oCostCodeSorted[iCount].COST_CODE_ID;
                                                       return p;
                                                   });
                        // Select is lazy, so the parent rewrite above happens only because ToList
                        // enumerates it here. The list itself is thrown away, but the items it
                        // visits are changed in place. The lambda captures iCount, and this is
                        // correct only because it runs within the same pass of the loop.
                        oCostCodeParentChild.ToList();

                        // A status of 1 marks the current ProcessId as successful, and only
                        // successful items are added to the response.
                        moBaton.Messages.ProcessStatus = 1;
                        oObjectInfo = new ObjectInfo();
                        oObjectInfo.ProcessId = oCostCodeSorted[iCount].PROCESS_ID.Value;
                        oObjectInfo.ObjectId = oCostCodeSorted[iCount].COST_CODE_ID.Value;
                        oProcessResponse.ObjectInfo.Add(oObjectInfo);
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = -1;
                    }

                    // After each item, whether it passed or failed, PROCESS_COUNT is set to the
                    // number of items handled so far. For example, the third item reports 3.
                    if (iBulkOperationID > 0)
                    {
                        oDataSet = new DataSet();
                        oDataSet = oUtility.GetSchemaBulkOperation();
                        oDataRow = oDataSet.Tables["INPUT_MAIN"].NewRow();
                        oDataRow["PROCESS_ID"] = 1;
                        oDataRow["BULK_OPERATION_ID"] = iBulkOperationID;
                        oDataRow["PROCESS_COUNT"] = iCount + 1;
                        oDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                        oUtility.UpdateBulkOperation(oDataSet);
                    }
                }

                // Failures are counted from the per-process status entries set to -1. For example,
                // 2 failures out of 5 items give -3 (partial), 5 out of 5 give -1, and none give
                // 1. An empty list gives 0 errors and so status 1.
                iErrorCount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (iErrorCount > 0)
                {
                    if (iErrorCount == itotalCount)
                    {
                        iProcessStatus = -1;
                    }
                    else
                    {
                        iProcessStatus = -3;
                    }
                }
                else
                {
                    iProcessStatus = 1;
                }


                // The final bulk-operation update records only the overall PROCESS_STATUS worked
                // out above.
                if (iBulkOperationID > 0)
                {
                    oDataSet = new DataSet();
                    oDataSet = oUtility.GetSchemaBulkOperation();
                    oDataRow = oDataSet.Tables["INPUT_MAIN"].NewRow();
                    oDataRow["PROCESS_ID"] = 1;
                    oDataRow["BULK_OPERATION_ID"] = iBulkOperationID;
                    oDataRow["PROCESS_STATUS"] = iProcessStatus;
                    oDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                    oUtility.UpdateBulkOperation(oDataSet);
                }


            }
            catch (Exception exc)
            {
                // Unlike the other methods, this one adds the raw exception text instead of a
                // formatted base-module message.
                moBaton.Messages.Add(exc.Message);
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oCostCodeSorted = null;
            }
            return oProcessResponse;
        }


        /// <summary>
        /// Applies a batch of order-type link changes for one cost code and, when asked, statements
        /// 175 and 153 for its children, all in one ExecuteSQL call. Returns Passed only if at
        /// least one statement was built and the call succeeded.
        /// </summary>
        public CEnumerator.ReturnCode ManageCostCodeOrderTypeLink(CostCodeOrderTypeLink oCostCodeOrderTypeLink)
        {


            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDataSet = null;
            List<string> oParams = null;
            List<string> slSq = null;
            List<string> oDataParams = null;
            string sSQL = string.Empty;
            string sErrorMessage = string.Empty;
            string sCostCode = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis();

                if (oCostCodeOrderTypeLink == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                        57, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // The validator's result is compared with Valid, not Passed. Any other value stops
                // the method without adding a message here.
                if (ValidateManageCostCodeOrderTypeLink(oCostCodeOrderTypeLink) != CEnumerator.ReturnCode.Valid)
                {
                    return eReturnCode;
                }

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int, oCostCodeOrderTypeLink.COST_CODE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The cost code's COST_CODE text is looked up for the log entry. A failed lookup
                // ends the method with message 505.
                if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE", ref sCostCode, oDataSet) != CEnumerator.ReturnCode.Passed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_COST_CODE,
                             505, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                slSq = new List<string>();

                if ((oCostCodeOrderTypeLink.costCodeOrderTypes != null) && (oCostCodeOrderTypeLink.costCodeOrderTypes.Count > 0))
                {
                    for (int index = 0; index < oCostCodeOrderTypeLink.costCodeOrderTypes.Count; index++)
                    {
                        // OPERATION_ID selects the action for each entry. An entry with 0 builds a
                        // statement on COST_CODE_ORDER_TYPE_LINK, an entry with 2 uses stored
                        // statement 221, and entries with any other value add nothing.
                        if (oCostCodeOrderTypeLink.costCodeOrderTypes[index].OPERATION_ID == 0)
                        {
                            oDataSet = new DataSet();
                            // The parameters here are built from COST_CODE_ID.ToString() on the
                            // nullable id rather than from .Value. INHERITED_FROM_COST_CODE_ID is
                            // set to the cost code's own id.
                            CSQLManager.MakeParm(ref oDataSet, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int, oCostCodeOrderTypeLink.COST_CODE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDataSet, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Int, oCostCodeOrderTypeLink.costCodeOrderTypes[index].ORDER_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDataSet, "INHERITED_FROM_COST_CODE_ID", CEnumerator.DBManager.DataTypes.Int, oCostCodeOrderTypeLink.COST_CODE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            slSq.Add(CSQLManager.GetSQL("COST_CODE_ORDER_TYPE_LINK", oDataSet));
                        }
                        else if (oCostCodeOrderTypeLink.costCodeOrderTypes[index].OPERATION_ID == 2)
                        {
                            oDataParams = new List<string>();
                            // Statement 221 takes the cost code id first and the order type id
                            // second, in that order.
                            oDataParams.Add(oCostCodeOrderTypeLink.COST_CODE_ID.ToString());
                            oDataParams.Add(oCostCodeOrderTypeLink.costCodeOrderTypes[index].ORDER_TYPE_ID.ToString());
                            slSq.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 221, oDataParams));

                        }

                    }
                }

                if (oCostCodeOrderTypeLink.APPLY_TO_CHILDS != null)
                {
                    // Only a value of exactly 1 adds the child statements 175 and 153. They are
                    // appended after all the link statements, so they run after those in the same
                    // call.
                    if (oCostCodeOrderTypeLink.APPLY_TO_CHILDS.Value == 1)
                    {
                        oDataParams = new List<string>();
                        oDataParams.Add(oCostCodeOrderTypeLink.COST_CODE_ID.ToString());
                        slSq.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 175, oDataParams));
                        slSq.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_COST_CODE, 153, oDataParams));
                    }
                }

                // With no statements to run, eReturnCode stays Failed, so a request that changes
                // nothing returns Failed without a message.
                if (slSq.Count > 0)
                {
                    eReturnCode = oDBManager.ExecuteSQL(slSq);
                }

                if (eReturnCode == CEnumerator.ReturnCode.Passed)
                {


                    // The log entry uses operation 84 with the CostCodeEdit type. Its text names
                    // the cost code but not the order types that were changed.
                    LogOperation(CEnumerator.Masters.Operations.CostCodeEdit, 84, oCostCodeOrderTypeLink.COST_CODE_ID.Value, "Cost code " + sCostCode + " is linked with Order type : ");
                    eReturnCode = CEnumerator.ReturnCode.Passed;
                }


            }
            catch (Exception exc)
            {
                oParams = new List<string>();
                oParams.Add(exc.Message);


                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_BASE,
                    1, oParams, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // The finally block always ends the diagnostics trace, even after an early return
                // or an exception, and then clears the local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                oParams = null;
                slSq = null;
                oDataParams = null;
            }

            return eReturnCode;
        }

    }
}
