/*
 * Three Cost-module entry points share the moBaton message and status state and follow one
 * pattern. Each logs a diagnosis at start, checks its input and on bad input adds a message and
 * sets ProcessStatus to -1. Each then does its work, jumps to PROCESS_EXIT, and logs the end
 * diagnosis in finally. GetCommitmentInvoiceList turns ORDER_ID, CATEGORY_ID and optional filter
 * criteria into one COST query. BulkImportCommitmentInvoice calls CreateCommitmentInvoice for each
 * invoice and, when a bulk operation id is given, reports total, progress and final status to that
 * operation. ManageTenderStatus runs six FINANCE statements for one tender through a single
 * ExecuteSQL call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Diagnostics;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{

    /// <summary>
    /// This class provides the methods to perform CRUD operations on Cost module
    /// </summary>
    public partial class CCost
    {

        /// <summary>
        /// This method is used to get commitment invoice list

        /// Module's             :   Cost
        /// </summary>
        public DataResponse GetCommitmentInvoiceList(DataRequest oCommitmentInvoice)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            string sFilterCondition = string.Empty;
            CUtility oUtility = null;
            List<string> oSQLCollection;
            DataResponse oResult = null;
            List<SQLClass> oGetSQLData;
            // Both ids start at -1. A missing category id is passed to the query as "-1", while a
            // missing order id stops the method below.
            long lOrderId = -1;
            long lCategoryId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A null request or property list returns null, not an empty DataResponse, with
                // COST message 2 and status -1.
                if (oCommitmentInvoice == null || oCommitmentInvoice.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResult;
                }

                //Read Order Id and Category Id
                for (int i = 0; i < oCommitmentInvoice.objectProperties.Count; i++)
                {
                    // Only values boxed as Int64 are taken, so an int or string ORDER_ID is
                    // ignored. If a key appears more than once, the last matching entry wins.
                    if (oCommitmentInvoice.objectProperties[i].PROPERTY is String && (oCommitmentInvoice.objectProperties[i].PROPERTY).ToUpper() == "ORDER_ID" && oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE is Int64)
                    {
                        lOrderId = oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE;
                    }

                    if (oCommitmentInvoice.objectProperties[i].PROPERTY is String && (oCommitmentInvoice.objectProperties[i].PROPERTY).ToUpper() == "CATEGORY_ID" && oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE is Int64)
                    {
                        lCategoryId = oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                oUtility = new CUtility(ref moBaton);

                // A non-empty condition is wrapped so it can be joined with AND. For example, "A =
                // 1" becomes " AND ( A = 1 )". An empty result from MakeFilterCondition leaves
                // sFilterCondition empty.
                if (oCommitmentInvoice.filterCriteria != null && oCommitmentInvoice.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oCommitmentInvoice.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                // The order id is checked only after the filter is built. A missing or
                // non-positive order id returns null with status -1.
                if (lOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResult;
                }

                oGetSQLData = new List<SQLClass>();
                oDBManager = new CDBManager(ref moBaton);
                oResult = new DataResponse();

                // GetSQL receives the values in this order: order id, then category id, then the
                // wrapped filter condition.
                oSQLCollection = new List<string>();
                oSQLCollection.Add(lOrderId.ToString());
                oSQLCollection.Add(lCategoryId.ToString());                
                oSQLCollection.Add(sFilterCondition);

                oGetSQLData.Add(new SQLClass
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.COST, 58, oSQLCollection),
                    TableName = "COMMITMENT_INVOICE_LIST",
                    FilterCriteria = sFilterCondition
                });


                // The list always holds one entry here, so GetData always runs.
                if (oGetSQLData.Count > 0)
                {
                    oResult = oDBManager.GetData(oGetSQLData);
                }
                // Status 1 is set whatever GetData returned.
                moBaton.Messages.ProcessStatus = 1;

                goto PROCESS_EXIT;
            }
            catch (Exception ex)
            {
                // The exception text goes into COST message 1. ProcessStatus is not changed here,
                // and oResult is null, empty or filled, depending on how far the try got.
                oSQLCollection = new List<string>();
                oSQLCollection.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 1, oSQLCollection), "", -1, -1, "", 1);
                goto PROCESS_EXIT;
            }
            finally
            {
                // This runs on the early returns as well, so every MethodStart is paired with a
                // MethodEnd.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;
                oSQLCollection = null;
                oGetSQLData = null;
                oUtility = null;
            }
        PROCESS_EXIT:

            return oResult;
        }
    /// <summary>
    /// This method is used to import Commitment Invoice.
    /// </summary>
    public ProcessResponse BulkImportCommitmentInvoice(Wrench_DataContract.Cost.CommitmentInvoiceRequest oCommitmentInvoice)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ProcessResponse oBulkImportGLAccountResponse = null;
            CUtility oUtility = null;
            ObjectInfo oObjectInfo = null;

            DataSet oInputDataSet = null;
            DataRow oInputMainRow = null;

            int iBulkOperationId = -1;
            int iTotalCount = -1;
            int iProcessStatus = -1;
            int iFailRecords = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A null request returns null with GL_ACCOUNT message 2 and status -1.
                if (oCommitmentInvoice == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GL_ACCOUNT, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oBulkImportGLAccountResponse;
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);

                CTools oTools = new CTools(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                oBulkImportGLAccountResponse = new ProcessResponse();
                oBulkImportGLAccountResponse.ObjectInfo = new List<ObjectInfo>();

                // Without a BULK_OPERATION_ID the id stays -1, and all three bulk-operation
                // updates are skipped.
                if (oCommitmentInvoice.BULK_OPERATION_ID != null)
                    iBulkOperationId = oCommitmentInvoice.BULK_OPERATION_ID.Value;

                // A null Invoice list throws here, and the exception is handled by the catch
                // below.
                iTotalCount = oCommitmentInvoice.Invoice.Count;

                //Update Bulk Operation Process
                if (iBulkOperationId > 0)
                {
                    // The first update records TOTAL_COUNT before any invoice is processed. All
                    // three updates set PROCESS_ID to 1 in the input row.
                    oInputDataSet = new DataSet();
                    oInputDataSet = oUtility.GetSchemaBulkOperation();
                    oInputMainRow = oInputDataSet.Tables["INPUT_MAIN"].NewRow();
                    oInputMainRow["PROCESS_ID"] = 1;
                    oInputMainRow["BULK_OPERATION_ID"] = iBulkOperationId;
                    oInputMainRow["TOTAL_COUNT"] = iTotalCount;
                    oInputDataSet.Tables["INPUT_MAIN"].Rows.Add(oInputMainRow);
                    oUtility.UpdateBulkOperation(oInputDataSet);
                }


                for (int i = 0; i < oCommitmentInvoice.Invoice.Count; i++)
                {
                    // ProcessId is set before CreateCommitmentInvoice so that the messages and
                    // status for this invoice belong to its own process id.
                    moBaton.Messages.ProcessId = (Int32)oCommitmentInvoice.Invoice[i].PROCESS_ID;

                    if (CreateCommitmentInvoice(oCommitmentInvoice.Invoice[i]) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.ProcessStatus = 1;

                        // ObjectInfo is added only for invoices created successfully. It pairs the
                        // item's PROCESS_ID with its header's INVOICE_ID, so failed items are
                        // missing from the response list.
                        oObjectInfo = new ObjectInfo();
                        oObjectInfo.ProcessId = Convert.ToInt32(oCommitmentInvoice.Invoice[i].PROCESS_ID);
                        oObjectInfo.ObjectId = Convert.ToInt32(oCommitmentInvoice.Invoice[i].invoiceHeader.INVOICE_ID);

                        oBulkImportGLAccountResponse.ObjectInfo.Add(oObjectInfo);
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = -1;
                    }

                    //Update Bulk Operation Process
                    if (iBulkOperationId > 0)
                    {
                        oInputDataSet = new DataSet();
                        oInputDataSet = oUtility.GetSchemaBulkOperation();
                        oInputMainRow = oInputDataSet.Tables["INPUT_MAIN"].NewRow();
                        oInputMainRow["PROCESS_ID"] = 1;
                        oInputMainRow["BULK_OPERATION_ID"] = iBulkOperationId;
                        // Progress counts every item, whether it succeeded or failed. For example,
                        // after the third invoice PROCESS_COUNT is 3.
                        oInputMainRow["PROCESS_COUNT"] = i + 1;
                        oInputDataSet.Tables["INPUT_MAIN"].Rows.Add(oInputMainRow);
                        oUtility.UpdateBulkOperation(oInputDataSet);
                    }
                }

                // The count of failures is taken from ResponseProcessStatus entries whose value is
                // -1.
                iFailRecords = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();

                // With 10 invoices, 0 failures give 1, 3 failures give -3 (partial), and 10
                // failures give -1.
                if (iFailRecords > 0)
                {
                    if (iFailRecords == iTotalCount)
                        iProcessStatus = -1;
                    else
                        iProcessStatus = -3;
                }
                else
                {
                    iProcessStatus = 1;
                }

                //Update Bulk Operation Process
                if (iBulkOperationId > 0)
                {
                    oInputDataSet = new DataSet();
                    oInputDataSet = oUtility.GetSchemaBulkOperation();
                    oInputMainRow = oInputDataSet.Tables["INPUT_MAIN"].NewRow();
                    oInputMainRow["PROCESS_ID"] = 1;
                    oInputMainRow["BULK_OPERATION_ID"] = iBulkOperationId;
                    // The last update writes only PROCESS_STATUS, using the overall result
                    // computed above.
                    oInputMainRow["PROCESS_STATUS"] = iProcessStatus;
                    oInputDataSet.Tables["INPUT_MAIN"].Rows.Add(oInputMainRow);
                    oUtility.UpdateBulkOperation(oInputDataSet);
                }

                goto PROCESS_EXIT;
            }
            catch (Exception ex)
            {
                // Only the exception message is recorded. No final PROCESS_STATUS is written, and
                // the partly filled response is returned.
                moBaton.Messages.Add(ex.Message);
                goto PROCESS_EXIT;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oUtility = null;
            }
        PROCESS_EXIT:

            return oBulkImportGLAccountResponse;
        }

        #region TREASURY
        /// <summary>
        /// This method is used to manage tender status.
        /// </summary>
        public ProcessResponse ManageTenderStatus(int iTenderID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            ProcessResponse oResult = new ProcessResponse();
            List<string> sSQLCollection = null;
            List<string> psParam;
            CUtility oUtility = new CUtility(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                oDBManager = new CDBManager(ref moBaton);

                // A non-positive id returns the empty ProcessResponse created above, not null,
                // with FINANCE message 2 and status -1.
                if (iTenderID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FINANCE, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResult;
                }

                sSQLCollection = new List<string>();

                // This is always true after the check above, so all six statements are always
                // added.
                if (iTenderID > 0)
                {
                    psParam = new List<string>();
                    psParam.Add(iTenderID.ToString());
                    // The same tender id parameter fills each query. ExecuteSQL receives them in
                    // this order: 1009, 1010, 1012, 1014, 1011, 1013.
                    sSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.FINANCE, 1009, psParam));
                    sSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.FINANCE, 1010, psParam));
                    sSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.FINANCE, 1012, psParam));
                    sSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.FINANCE, 1014, psParam));
                    sSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.FINANCE, 1011, psParam));
                    sSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.FINANCE, 1013, psParam));
                }

                if (sSQLCollection.Count > 0)
                {
                    //Execute All SQL Collections
                    if (oDBManager.ExecuteSQL(sSQLCollection) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.ProcessStatus = 1;
                        goto PROCESS_EXIT;
                    }
                }

                goto PROCESS_EXIT;
            }
            catch (Exception ex)
            {
                // The exception message is added without setting a status, and the empty response
                // is still returned.
                moBaton.Messages.Add(ex.Message);
                goto PROCESS_EXIT;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;
            }
        PROCESS_EXIT:

            return oResult;
        }
        #endregion
    }
}
