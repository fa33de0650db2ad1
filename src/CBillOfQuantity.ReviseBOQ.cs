/*
 * Two bill-of-quantities routines share the moBaton context and open with diagnostics that they
 * close in finally. BulkImportBOQ feeds each request item to ManageBOQ in list order. It points
 * later added child items at the database id of their newly added parent, and returns a
 * ProcessId-to-ObjectId pair for each item that succeeded. When a bulk operation id is given, it
 * also records the total count, per-item progress and a final status. ReviseBOQ validates the
 * request and reads the BOQ header. In one transaction it inserts a revision header and runs
 * history statements, then revises custom properties for every BOQ item. After the commit it logs
 * the operation and updates number-generation status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web.Security;

using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DC = Wrench_DataContract;


namespace PelvaNix
{
    public partial class CBillOfQuantity : CWBBizObject
    {
        /// <summary>
        /// Description: BulkImport BillOfQuantity
        /// Convention : Responsible for performing the Bulk BillOfQuantity Import.
        /// reference  : Table BILL_OF_QUANTITIES
        /// </summary>
        /// <param name="oBOQItemRequest"></param>
        /// <returns></returns>
        public Wrench_DC.Utilities.ProcessResponse BulkImportBOQ(Wrench_DC.BillOfQuantity.BOQItemRequest oBOQItemRequest)
        {
            // Diagnostics start here and end in finally, so the pair also closes on early return
            // or exception.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays null when the request is null, so that caller gets null together with an error
            // message and ProcessStatus -1.
            Wrench_DC.Utilities.ProcessResponse oProcessResponse = null;
            string strObjectName = string.Empty;
            // A value of -1 means no bulk-operation tracking. All three UpdateBulkOperation blocks
            // require a value above zero, so a null, zero or negative BULK_OPERATION_ID skips
            // every progress write.
            int iBuldOperationId = -1;
            int iItemCnt = -1;
            int iProcessStatus = -1;
            CUtility oUtility = null;
            int iErrCnt = 0;
            Wrench_DC.Utilities.ObjectInfo obj = null;
            DataSet odataSet = null;
            DataRow odataRow = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // Nothing else runs for a null request; the early return still passes through
                // finally.
                if (oBOQItemRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITIES, 2, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oProcessResponse;
                }
                CDBManager odbManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                oProcessResponse = new Wrench_DC.Utilities.ProcessResponse();
                oProcessResponse.ObjectInfo = new List<Wrench_DC.Utilities.ObjectInfo>();


                if (oBOQItemRequest.BULK_OPERATION_ID != null)
                {
                    iBuldOperationId = (int)oBOQItemRequest.BULK_OPERATION_ID;
                }
                // A null boqItem list throws here. The catch only records the exception message,
                // and the caller gets a response with an empty ObjectInfo list.
                iItemCnt = oBOQItemRequest.boqItem.Count;

                if (iBuldOperationId > 0)
                {
                    // The first tracking row sets only TOTAL_COUNT. The later rows at the progress
                    // and status steps set PROCESS_COUNT and PROCESS_STATUS for the same
                    // BULK_OPERATION_ID.
                    odataSet = new DataSet();
                    odataSet = oUtility.GetSchemaBulkOperation();
                    odataRow = odataSet.Tables["INPUT_MAIN"].NewRow();
                    odataRow["PROCESS_ID"] = 1;
                    odataRow["BULK_OPERATION_ID"] = iBuldOperationId;
                    odataRow["TOTAL_COUNT"] = iItemCnt;
                    odataSet.Tables["INPUT_MAIN"].Rows.Add(odataRow);
                    oUtility.UpdateBulkOperation(odataSet);
                }

                // Order matters: a parent's rewrite of its children's BOQ_PARENT_ITEM_ID happens
                // before the loop reaches any child placed after it. A child listed before its
                // parent has already been passed to ManageBOQ with the unrewritten value.
                for (int iCount = 0; iCount < oBOQItemRequest.boqItem.Count; iCount++)
                {
                    // ProcessId is set before ManageBOQ runs, and ProcessStatus is set afterwards
                    // to 1 or -1 for the same item.
                    moBaton.Messages.ProcessId = (int)oBOQItemRequest.boqItem[iCount].PROCESS_ID;
                    if (ManageBOQ(oBOQItemRequest.boqItem[iCount]) == CEnumerator.ReturnCode.Success)
                    {

                        // OPERATION_ID 0 is the add case, per the inline marker; only added items
                        // rewrite children.
                        if (oBOQItemRequest.boqItem[iCount].boqItemDetails.OPERATION_ID == 0)
                        { //ADD
                            // Added items name their parent by the parent's PROCESS_ID. Once the
                            // parent is saved, every added item whose BOQ_PARENT_ITEM_ID equals
                            // that PROCESS_ID gets the parent's BOQ_ITEM_ID instead. For example,
                            // a parent with PROCESS_ID 3 saved as BOQ_ITEM_ID 501 turns every such
                            // 3 into 501. The ToList is what forces the side-effecting Select to
                            // run; LINQ defers execution, so without it nothing would change.
                            oBOQItemRequest.boqItem.Where(p => p.boqItemDetails.OPERATION_ID == 0 && p.boqItemDetails.BOQ_PARENT_ITEM_ID == oBOQItemRequest.boqItem[iCount].PROCESS_ID)
                             .Select(u => { u.boqItemDetails.BOQ_PARENT_ITEM_ID = oBOQItemRequest.boqItem[iCount].boqItemDetails.BOQ_ITEM_ID; return u; })
                             .ToList();

                        }
                        moBaton.Messages.ProcessStatus = 1;
                        // Items that fail get no ObjectInfo entry, so the response lists only
                        // successful items.
                        obj = new Wrench_DC.Utilities.ObjectInfo();
                        obj.ProcessId = (int)oBOQItemRequest.boqItem[iCount].PROCESS_ID;
                        // BOQ_ITEM_ID is read after ManageBOQ has run for this item.
                        obj.ObjectId = (int)oBOQItemRequest.boqItem[iCount].boqItemDetails.BOQ_ITEM_ID;
                        oProcessResponse.ObjectInfo.Add(obj);
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = -1;
                    }

                    // Progress is written after every item, successful or not. PROCESS_COUNT is
                    // the 1-based position, so the third item writes 3.
                    if (iBuldOperationId > 0)
                    {
                        odataSet = new DataSet();
                        odataSet = oUtility.GetSchemaBulkOperation();
                        odataRow = odataSet.Tables["INPUT_MAIN"].NewRow();
                        odataRow["PROCESS_ID"] = 1;
                        odataRow["BULK_OPERATION_ID"] = iBuldOperationId;
                        odataRow["PROCESS_COUNT"] = (iCount + 1);
                        odataSet.Tables["INPUT_MAIN"].Rows.Add(odataRow);
                        oUtility.UpdateBulkOperation(odataSet);
                    }//if<>
                }//for

                
                // The error count is the number of ResponseProcessStatus entries equal to -1. With
                // 5 items: 0 errors gives Sucess, 2 errors give Completed_With_Errors, and 5
                // errors give Failed.
                iErrCnt = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                if (iErrCnt > 0)
                {
                    if (iErrCnt == iItemCnt)
                        iProcessStatus = (int)CEnumerator.BulkOperation.ProcessStatus.Failed;
                    else
                        iProcessStatus = (int)CEnumerator.BulkOperation.ProcessStatus.Completed_With_Errors;

                }
                else
                    iProcessStatus = (int)CEnumerator.BulkOperation.ProcessStatus.Sucess;

                //Update Bulk Operation Table
                if (iBuldOperationId > 0)
                {
                    // Final status is written only when the loop finishes. An exception skips this
                    // step, and the catch only adds the exception message.
                    odataSet = new DataSet();
                    odataSet = oUtility.GetSchemaBulkOperation();
                    odataRow = odataSet.Tables["INPUT_MAIN"].NewRow();
                    odataRow["PROCESS_ID"] = 1;
                    odataRow["BULK_OPERATION_ID"] = iBuldOperationId;
                    odataRow["PROCESS_STATUS"] = iProcessStatus;
                    odataSet.Tables["INPUT_MAIN"].Rows.Add(odataRow);
                    oUtility.UpdateBulkOperation(odataSet);
                }
            }
            catch (Exception ex)
            {

                // No status is written here, and the partly filled oProcessResponse is still
                // returned.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiagnostics = null;
                oBOQItemRequest = null;
                oUtility = null;
            }
            return oProcessResponse;
        }//BulkImportBOQ

        /// <summary>
        /// Description: Revise BillOfQuantities
        /// Convention : Public function to Revise BoQ Revision.
        /// reference  :  
        /// </summary>
        /// <param name="oBOQRevision"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ReviseBOQ(Wrench_DC.BillOfQuantity.BOQRevision oBOQRevision)
        {
            #region "Declarations"
            // functionReturnValue starts as Fail, so each early return reports Fail until the
            // success assignment near the end.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            CCustomProperties oCustomProperties = null;
            CNumberGenerator oNumberGenerator;
            List<string> strParam = new List<string>();
            List<string> strParam1 = new List<string>();
            List<string> strSQLs = new List<string>();
            DataSet odaDataset = null;
            DataSet odsDataSetSelect = null;
            DataSet odsDataSetSelect2 = null;
            DataRow dr = null;
            int iBOQRevisionNumberGenerationId;
            int iIntRev = 0;
            int iSpecId = -1;
            int iOrderSpecId = -1;
            int iOrderId = -1;
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.Fail;
            // Status becomes Success only when the transaction begins. It is set back to Fail just
            // before commit or rollback, and finally rolls back while it is still Success.
            CEnumerator.ReturnCode Status = CEnumerator.ReturnCode.Fail;
            string strComments = string.Empty;
            #endregion

            #region "Try Catch"
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);
                oDBManager = new CDBManager(ref moBaton);
                

                // A failed validation returns before any query or transaction.
                if (ValidateReviseBOQ(oBOQRevision)!= CEnumerator.ReturnCode.Success)
                {
                    return functionReturnValue;
                }
                odsDataSetSelect = new DataSet();
                strParam1 = new List<string>();
                strParam1.Add(oBOQRevision.BOQ_ID.ToString());
                // Query 24 is keyed by BOQ_ID and only its first row is read. An empty result
                // throws on indexing and ends in the catch.
                odsDataSetSelect = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 24, strParam1), false);

                // int.TryParse writes 0 on failure, so a null or non-numeric column leaves 0
                // rather than the -1 default.
                int.TryParse(odsDataSetSelect.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iSpecId);
                int.TryParse(odsDataSetSelect.Tables[0].Rows[0]["ORDER_SPECIALISATION_ID"].ToString(), out iOrderSpecId);
                int.TryParse(odsDataSetSelect.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                // INT_REV_NO is used as read; this method never increments it.
                int.TryParse(odsDataSetSelect.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRev);


                strParam1 = new List<string>();
                // The object type is passed twice, around the specialisation id. The result only
                // decides whether custom properties are revised later.
                strParam1.Add(((int)CEnumerator.NumberManagement.Object.BILL_OF_QUANTITIES).ToString());
                strParam1.Add(iSpecId.ToString());
                strParam1.Add(((int)CEnumerator.NumberManagement.Object.BILL_OF_QUANTITIES).ToString());
                odsDataSetSelect2 = new DataSet();
                odsDataSetSelect2 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTIL, 2, strParam1), false);

                odaDataset = new DataSet();
                // This one id serves as BOQ_REV_ID and is passed again to
                // UpdateNumberGenerationStatus once the transaction is finished.
                iBOQRevisionNumberGenerationId = GetNextId(CEnumerator.BillOfQuantity.Identifiers.BOQ_REV_NUMBER_GENERATION_ID, 1);

                //INSERT BOQ HEADER REV

                CSQLManager.MakeParm(ref odaDataset, "BOQ_REV_ID", CEnumerator.DBManager.DataTypes.MsNumeric, iBOQRevisionNumberGenerationId.ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "REV_NUMBER", CEnumerator.DBManager.DataTypes.MsVarChar, oBOQRevision.REVISION_NUMBER, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "REV_DESCRIPTION", CEnumerator.DBManager.DataTypes.MsVarChar, oBOQRevision.REVISION_DESCRIPTION, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "BOQ_ID", CEnumerator.DBManager.DataTypes.MsNumeric, oBOQRevision.BOQ_ID.ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "INT_REV_NO", CEnumerator.DBManager.DataTypes.MsNumeric, iIntRev.ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "REMARKS", CEnumerator.DBManager.DataTypes.MsVarChar, oBOQRevision.REMARKS, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "ORDER_SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.MsNumeric, iOrderSpecId.ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "ORDER_ID", CEnumerator.DBManager.DataTypes.MsNumeric, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref odaDataset, "CREATED_BY", CEnumerator.DBManager.DataTypes.MsNumeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Comma);
                // CREATED_ON comes from oTools.GetDate at millisecond accuracy in the web
                // date-time format.
                CSQLManager.MakeParm(ref odaDataset, "CREATED_ON", CEnumerator.DBManager.DataTypes.MsDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.DateTimeWebFormat), CEnumerator.DBManager.DBOperators.Comma);

                // The header insert is queued first, then history statements 3001 to 3004 with
                // (INT_REV_NO, BOQ_ID), then statement 1006 with BOQ_ID alone. All of them execute
                // together in one call.
                strSQLs.Add(CSQLManager.GetSQL("BOQ_HDR_REV", odaDataset));


                //REV History
                strParam = new List<string>();
                strParam.Add(iIntRev.ToString());
                strParam.Add(oBOQRevision.BOQ_ID.ToString());

                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 3001, strParam));
                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 3002, strParam));
                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 3003, strParam));
                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 3004, strParam));

                strParam = new List<string>();
                strParam.Add(oBOQRevision.BOQ_ID.ToString());
                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 1006, strParam));

                // The transaction begins only after every statement is built, so a failure while
                // building never leaves an open transaction.
                Status = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (Status == CEnumerator.ReturnCode.Fail)
                {
                    return functionReturnValue;
                }

                if (strSQLs.Count > 0)
                {
                    // On failure Status is still Success, so finally rolls back.
                    if (oDBManager.ExecuteSQL(strSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        return functionReturnValue;
                    }
                }


                #region CUSTOM PROPS for Child items
                // This block runs only when the UTIL query at step 217 returned a row.
                if (odsDataSetSelect2 != null && odsDataSetSelect2.Tables.Count > 0 && odsDataSetSelect2.Tables[0].Rows.Count > 0)
                {
                    oCustomProperties = new CCustomProperties(ref moBaton);

                    strParam1 = new List<string>();
                    strParam1.Add(oBOQRevision.BOQ_ID.ToString());
                    DataSet odsDataSetChilds = new DataSet();
                    // Query 1 lists rows by BOQ_ID; each row's BOQ_ITEM_ID becomes the OBJECT_ID
                    // for one custom-property revision.
                    odsDataSetChilds = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITIES, 1, strParam1), false);

                    if (odsDataSetChilds != null && odsDataSetChilds.Tables.Count > 0 && odsDataSetChilds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < odsDataSetChilds.Tables[0].Rows.Count; i++)
                        {
                            // Each item gets a fresh schema with a single INPUT_MAIN row.
                            // AcceptChanges runs on it before it is passed by ref.
                            odaDataset = new DataSet();
                            odaDataset = oCustomProperties.GetSchemaReviseCustomProperties();

                            dr = null;
                            dr = odaDataset.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["OBJECT_TYPE"] = (int)CEnumerator.Utilities.MappingObjectType.BILL_OF_QUANTITIES;
                            dr["OBJECT_ID"] = Convert.ToInt32(odsDataSetChilds.Tables[0].Rows[i]["BOQ_ITEM_ID"]);
                            odaDataset.Tables["INPUT_MAIN"].Rows.Add(dr);
                            odaDataset.AcceptChanges();
                            if (oCustomProperties.ReviseCustomProperties(ref odaDataset) == CEnumerator.ReturnCode.Fail)
                            {
                                // One failed item aborts the rest, and finally rolls back
                                // everything, including the header insert.
                                return functionReturnValue;
                            }
                        }
                    }

                }

                #endregion


                // Reached only when every queued statement and every custom-property revision has
                // succeeded.
                functionReturnValue = CEnumerator.ReturnCode.Success;

                if (functionReturnValue == CEnumerator.ReturnCode.Success)
                {
                    if (Status == CEnumerator.ReturnCode.Success)
                    {
                        // Status is reset before the commit attempt, so finally never rolls back
                        // after a commit, whether the commit succeeds or fails.
                        Status = CEnumerator.ReturnCode.Fail;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ReviseBOQ" + "\t" + " Transaction Commit Failed", null);
                            return CEnumerator.ReturnCode.Fail;
                        }

                        strComments = "BOQ revision created.";
                        // The log entry is written only after a successful commit and carries the
                        // INT_REV_NO read earlier.
                        LogOperation(CEnumerator.BillOfQuantity.Operations.BOQ_CLEAR, (int)oBOQRevision.BOQ_ID, -1, iIntRev, strComments);
                    }
                }
                else
                {
                    if (Status == CEnumerator.ReturnCode.Success)
                    {
                        Status = CEnumerator.ReturnCode.Fail;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : ReviseBOQ" + "\t" + " Transaction Rollback Failed", null);
                            return CEnumerator.ReturnCode.Fail;
                        }

                    }
                }

                //Increment the next running number
                oNumberGenerator = new CNumberGenerator(ref moBaton);


                // This runs after the commit. A failure here returns
                // Fail_But_No_Messages_To_Users, while the committed revision stays in place.
                if (oNumberGenerator.UpdateNumberGenerationStatus(oBOQRevision.REVISION_NUMBER, (int)CEnumerator.NumberManagement.Object.BILL_OF_QUANTITIES, iBOQRevisionNumberGenerationId, false) != CEnumerator.ReturnCode.Success)
                {
                    functionReturnValue = CEnumerator.ReturnCode.Fail_But_No_Messages_To_Users;
                }
            }
            catch (Exception ex)
            {
                List<string> asParam = new List<string>();
                asParam.Add(ex.Message);
                // The exception text is passed as parameter to module message 1. The return value
                // is whatever functionReturnValue held when the exception was thrown.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITIES, 1, asParam, 1), "", -1, -1, "", 1, null,
                       CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                // Status is still Success only if a transaction began and neither commit nor
                // rollback was attempted. This covers the early returns after Begin and any
                // exception raised in between.
                if (Status == CEnumerator.ReturnCode.Success)
                {
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : ReviseBOQ" + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);

                //Dispose Objects
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;

                strParam = null;
                strParam1 = null;
                strSQLs = null;
                odaDataset = null;
                odsDataSetSelect = null;
                odsDataSetSelect2 = null;
            }
            #endregion

            return functionReturnValue;

        }//ReviseBOQ
    }
}
