/*
 * Updates and removes commitment invoices. Each public method validates its input first, then
 * collects SQL statements in a list and runs them in one CDBManager.ExecuteSQL call. A log entry
 * is written only when that call succeeds. UpdateCommitmentInvoice builds the batch from each
 * attachment's operation code (delete, edit or add) and from the header fields that carry a value.
 * RemoveCommitmentInvoice calls ValidateRemoveCommitmentInvoice to confirm that the invoice's
 * details row exists and that the login may edit the owning commitment, then deletes the register
 * row and its attachments. Problems are reported through moBaton.Messages, and moBaton is also
 * handed to every helper that is created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Cost;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.BizLogic;
using static Wrench_Shared.CEnumerator.Cost;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.FilingManager;
using static Wrench_Shared.CEnumerator.GenericFlow;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator.PurchaseOrder;
using static Wrench_Shared.CEnumerator.Reports;
using static Wrench_Shared.CEnumerator.Security;
using static Wrench_Shared.CEnumerator.SourceInputMethod;
using static Wrench_Shared.CEnumerator.Utilities;


namespace PelvaNix
{
    /// <summary>
    /// Summary description for Cost.
    /// </summary>
    /// 
    public partial class CCost
    {
        /// <summary>
        /// BackBone method to Update a Cost Commitment Invoice
        /// </summary>
        /// 

        #region Commitment Invoice
        public CEnumerator.ReturnCode UpdateCommitmentInvoice(Wrench_DataContract.Cost.CommitmentInvoice oCommitmentInvoice)
        {
            // The Entry trace is written inside the try and the Exit trace in the finally block,
            // so Exit is recorded even on the early returns below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            CTools oTools = null;
            List<string> arrSQLs = null;
            List<string> arrValues = null;
            string ssSQLs = string.Empty;
            List<string> arrFields = null;
            string ssDocNo = string.Empty;
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
            int iDocId = -1;
            // The Edit branch reuses iRevNo to hold the attachment's stored OBJECT_TYPE, not a
            // revision number. prevRevNo receives the DOC_INFO revision for document register
            // attachments that are being added.
            int prevRevNo = -1;
            DataSet oPrevData = null;
            int iRevNo = -1;
        



            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                // A null invoice raises Commitment message 2 and returns Failed before validation
                // is reached.
                if (oCommitmentInvoice == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Commitment, 2), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
                    return oResult;
                }

                // A failed validation returns Failed without adding a message of its own here.
                if (ValidateUpdateCommitmentInvoice(oCommitmentInvoice) != CEnumerator.ReturnCode.Success)
                {
                    return oResult;
                }

                // Every attachment and header statement is collected here and executed once at the
                // end. An early return before that point, such as a failed revision lookup,
                // therefore writes nothing to the database.
                arrSQLs = new List<string>();

                if (oCommitmentInvoice.invoiceAttachments != null)
                {
                    // Each attachment is handled by its OPERATION_ID. Rows with no operation code
                    // are skipped, and a code can match at most one of the three branches below.
                    for (int iAttachment = 0; iAttachment < oCommitmentInvoice.invoiceAttachments.Count; iAttachment++)
                    {
                        oDataSet = new DataSet();
                        if (oCommitmentInvoice.invoiceAttachments[iAttachment].OPERATION_ID.HasValue)
                        {
                            // A delete needs only the existing INVOICE_ATTACHMENT_ID, which
                            // becomes the single value of the delete statement.
                            if (oCommitmentInvoice.invoiceAttachments[iAttachment].OPERATION_ID == (int)CEnumerator.Operations.Delete)
                            {
                                arrValues = new List<string>();
                                arrValues.Add(oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENT_ID.ToString());
                                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Commitment, (int)CSQLManager.SQLIndex.kDeleteCOST_COMMITMENT_INVOICE_ATTACHMENTS, arrValues));
                            }

                            if (oCommitmentInvoice.invoiceAttachments[iAttachment].OPERATION_ID == (int)CEnumerator.Operations.Edit)
                            {
                                oDataSet = new DataSet();
                                // The INVOICE_ATTACHMENT_ID parameter is the key for reading the
                                // stored OBJECT_TYPE. If the ID is null, .Value throws, and the
                                // catch reports it as Commitment message 1.
                                CSQLManager.MakeParm(ref oDataSet, "INVOICE_ATTACHMENT_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENT_ID.Value.ToString());
                                oDBManager.GetFieldValue("COST_COMMITMENT_INVOICE_ATTACHMENTS", "OBJECT_TYPE", ref iRevNo, oDataSet);
                                // Remarks are edited only for attachments whose stored type is a
                                // commitment invoice. Attachments of any other type pass through
                                // without a statement.
                                if (iRevNo == (int)CEnumerator.Documents.CommitmentInvoice)
                                {
                                    // This check is only for null, so an empty string still
                                    // becomes a parameter, unlike the non-empty check used for new
                                    // attachments.
                                    if (oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENTS_REMARKS != null)
                                        CSQLManager.MakeParm(ref oDataSet, "INVOICE_ATTACHMENTS_REMARKS", CEnumerator.DBManager.DataTypes.Str, oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENTS_REMARKS.ToString());

                                    // The SET clause is built from the parameters collected in
                                    // oDataSet, using the client time zone. When it comes back
                                    // empty, no edit statement is added for this attachment.
                                    ssSQLs = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                                    arrValues = new List<string>();
                                    if (ssSQLs.Length > 0)
                                    {
                                        arrValues.Add(ssSQLs);
                                        arrValues.Add(oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENT_ID.ToString());
                                        arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Commitment, (int)CSQLManager.SQLIndex.kEditCOST_COMMITMENT_INVOICE_ATTACHMENTS_REMARKS, arrValues));
                                    }
                                }
                            }

                            if (oCommitmentInvoice.invoiceAttachments[iAttachment].OPERATION_ID == (int)CEnumerator.Operations.Add)
                            {
                                // GetNextId supplies the primary key for the new attachment row
                                // before any of its columns are set.
                                iDocId = GetNextId(CEnumerator.Cost.Identifiers.kiCostCommitmentInvoiceAttachmentsID, 1);

                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "INVOICE_ATTACHMENT_ID", CEnumerator.DBManager.DataTypes.Int, iDocId.ToString());

                                // INVOICE_ID is read through .Value, so a null throws. OBJECT_ID
                                // and OBJECT_TYPE use ToString on the nullable, which gives an
                                // empty string for null.
                                CSQLManager.MakeParm(ref oDataSet, "INVOICE_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ID.Value.ToString());

                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceAttachments[iAttachment].OBJECT_ID.ToString());

                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceAttachments[iAttachment].OBJECT_TYPE.ToString());
                                // For a document register attachment, the current INT_REV_NO of
                                // the DOC_INFO row whose IDOC_ID equals OBJECT_ID is stored as
                                // OBJECT_REV_NO. If that lookup fails, Document message 26 is
                                // raised and the whole update returns Failed before any statement
                                // runs.
                                if (oCommitmentInvoice.invoiceAttachments[iAttachment].OBJECT_TYPE == (int)CEnumerator.Documents.DocumentRegister)
                                {
                                    oPrevData = new DataSet();
                                    CSQLManager.MakeParm(ref oPrevData, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceAttachments[iAttachment].OBJECT_ID.Value.ToString());
                                    if (oDBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref prevRevNo, oPrevData) != CEnumerator.ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 26), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
                                        return oResult;
                                    }
                                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Int, prevRevNo.ToString());
                                }
                                // Remarks are included only when non-empty, so a new attachment
                                // with blank remarks leaves that column out of its statement.
                                if (!string.IsNullOrEmpty(oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENTS_REMARKS))
                                    CSQLManager.MakeParm(ref oDataSet, "INVOICE_ATTACHMENTS_REMARKS", CEnumerator.DBManager.DataTypes.Str, oCommitmentInvoice.invoiceAttachments[iAttachment].INVOICE_ATTACHMENTS_REMARKS.ToString());

                                // The attaching user comes from the baton, and the timestamp comes
                                // from CTools.GetDate at second accuracy. Both are set for every
                                // added attachment.
                                CSQLManager.MakeParm(ref oDataSet, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString());

                                CSQLManager.MakeParm(ref oDataSet, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second));
                                // This GetSQL overload takes the table name and the parameter set
                                // and builds the statement for the new row.
                                arrSQLs.Add(CSQLManager.GetSQL("COST_COMMITMENT_INVOICE_ATTACHMENTS", oDataSet));
                            }
                        }
                    }
                }


                // A fresh parameter set keeps attachment parameters from carrying over into the
                // header update.
                oDataSet = new DataSet();
                // Each header field is passed only when it has a value, so the SET clause names
                // only the columns supplied by the caller.
                if (oCommitmentInvoice.invoiceHeader != null)
                {

				
                    if (oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO != null)
                        CSQLManager.MakeParm(ref oDataSet, "INVOICE_REF_NO", CEnumerator.DBManager.DataTypes.Str, oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO);

                    if (oCommitmentInvoice.invoiceHeader.INVOICE_DESC != null)
                        CSQLManager.MakeParm(ref oDataSet, "INVOICE_DESC", CEnumerator.DBManager.DataTypes.Str, oCommitmentInvoice.invoiceHeader.INVOICE_DESC.ToString());
                    
                    if (oCommitmentInvoice.invoiceHeader.INVOICE_DATE.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "INVOICE_DATE", CEnumerator.DBManager.DataTypes.Date, oCommitmentInvoice.invoiceHeader.INVOICE_DATE.ToString());

                    if (oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.ToString());
                    
                    if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.ToString());

                    if (oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "PAYMENT_STATUS", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS.ToString());

                    if (oCommitmentInvoice.invoiceHeader.EXPECTED_PAYMENT_DATE.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "EXPECTED_PAYMENT_DATE", CEnumerator.DBManager.DataTypes.Date, oCommitmentInvoice.invoiceHeader.EXPECTED_PAYMENT_DATE.ToString());
                    
                    if (oCommitmentInvoice.invoiceHeader.INVOICE_AMOUNT.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "INVOICE_AMOUNT", CEnumerator.DBManager.DataTypes.Dbl, oCommitmentInvoice.invoiceHeader.INVOICE_AMOUNT.ToString());
                    if (oCommitmentInvoice.invoiceHeader.PAID_AMOUNT.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "PAID_AMOUNT", CEnumerator.DBManager.DataTypes.Dbl, oCommitmentInvoice.invoiceHeader.PAID_AMOUNT.ToString());

                    if (oCommitmentInvoice.invoiceHeader.CONVERSION_RATE.HasValue)
                        CSQLManager.MakeParm(ref oDataSet, "CONVERSION_RATE", CEnumerator.DBManager.DataTypes.Dbl, oCommitmentInvoice.invoiceHeader.CONVERSION_RATE.ToString());

                   
                    // The editing user and the edit timestamp are passed on every header update,
                    // whichever other fields were supplied.
                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString());

                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second));
                    ssSQLs = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                    arrValues = new List<string>();
                    if (ssSQLs.Length > 0)
                    {
                        arrValues.Add(ssSQLs);
                        // The invoice ID follows the SET clause as the second value of the
                        // register edit statement.
                        arrValues.Add(oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString());
                        arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Commitment, (int)CSQLManager.SQLIndex.kEditCOST_COMMITMENT_INVOICE_REGISTER, arrValues));
                    }
                }


                // A second CDBManager is created for execution. An empty batch skips ExecuteSQL
                // and leaves the result as Failed with no message. This happens, for example, with
                // no header and only attachments that lack an operation code.
                oDBManager = new CDBManager(ref moBaton);
                if (arrSQLs.Count > 0 && oDBManager.ExecuteSQL(arrSQLs) == CEnumerator.ReturnCode.Success)
                {
                    oResult = CEnumerator.ReturnCode.Success;
                    // The log text uses the request's INVOICE_REF_NO when one is given. Otherwise
                    // it uses the stored value, read back after the batch has run.
                    if (!string.IsNullOrEmpty(oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO))
                    {
                        ssDocNo = oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO;
                    }
                    else
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "INVOICE_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString());
                        oDBManager.GetFieldValue("COST_COMMITMENT_INVOICE_REGISTER", "INVOICE_REF_NO", ref ssDocNo, oDataSet);
                    }
                    // oResult is already Success at this point. An exception here or in the
                    // reference-number lookup is reported through the catch, but the method still
                    // returns Success.
                    LogOperation(CEnumerator.Cost.Operations.Edit, Convert.ToInt32(oCommitmentInvoice.invoiceHeader.INVOICE_ID), "Commitment invoice " + ssDocNo + " has been Edited.");
                    
                }
                return oResult;
            }
            catch (Exception oError)
            {
                // Any exception becomes Commitment message 1 carrying the exception text. The
                // returned result stays at whatever value it held when the exception was thrown.
                arrValues = new List<string>();
                arrValues.Add(oError.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Commitment, 1, arrValues), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                arrValues = null;
                oTools = null;
                arrSQLs = null;
                oDataSet = null;
            }
            return oResult;
        }
        #endregion Commitment Invoice

        





        #region temporary commitment
        /// <summary>
        /// Returns Success only when the invoice is non-null, its INVOICE_ID returns at least one
        /// row from the child-details query, and the current login has Edit access to the
        /// commitment found in that row. Every other path returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveCommitmentInvoice(Wrench_DataContract.Cost.CommitmentInvoice oCommitmentInvoice)
        {
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> arrValues = null;
            DateTime dtGoodDate = DateTime.MinValue;
            List<string> arrFields = null;
            DataSet oData = new DataSet();
            int iOrderId = 0;
            int iCommitmentId= 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

          
                if (oCommitmentInvoice == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Commitment, 2), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
                    return oResult;
                }

                arrFields = new List<string>();
                // The INVOICE_ID from the header is the only value passed to the child-details
                // query.
                arrFields.Add(oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString());

                oData = new DataSet();
                oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Commitment, (int)CSQLManager.SQLIndex.kGetCommitmentInvoiceChildDetails, arrFields), false);

                if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read. TryParse leaves 0 when a column is empty or not
                    // numeric, so a row without a COMMITMENT_ID is checked against commitment 0.
                    int.TryParse(oData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(oData.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out iCommitmentId);
                }
                else
                {
                    // A null result, no table or no rows raises Commitment message 107 and stops
                    // before any security check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Commitment, 107), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
                    return oResult;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any access result other than Allow returns Failed without a message from this
                // method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Commitment, iCommitmentId, CEnumerator.Cost.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    return oResult;
                }

                oResult = CEnumerator.ReturnCode.Success;
            }

            catch (Exception oError)
            {

                arrValues = new List<string>();
                arrValues.Add(oError.Message);
                // Exceptions here are reported as message 1 of the Purchase_Order module, not the
                // Commitment message used by the other two methods.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Purchase_Order, 1, arrValues), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                arrValues = null;
            }
            return oResult;
        }
        #endregion


        /// <summary>
        /// BackBone method to Remove a Cost Commitment Invoice
        /// </summary>
        /// 
        #region Commitment Invoice Remove
        public CEnumerator.ReturnCode RemoveCommitmentInvoice(Wrench_DataContract.Cost.CommitmentInvoice oCommitmentInvoice)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> arrValues = null;
            List<string> arrSQLs = null;
            List<string> arrFields = null;
            string ssDocNo = string.Empty;
            string ssSQLs = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                
                // The validator returns only Failed or Success, so comparing against Failed covers
                // every rejection, including a null invoice.
                if (ValidateRemoveCommitmentInvoice(oCommitmentInvoice) == CEnumerator.ReturnCode.Failed)
                    return oResult;


                arrSQLs = new List<string>();


                // One value list, holding only INVOICE_ID, feeds both deletes. The register
                // statement is queued before the attachment statement.
                arrFields = new List<string>();
                arrFields.Add(oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString());
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Commitment, (int)CSQLManager.SQLIndex.kDeleteCOST_COMMITMENT_INVOICE_REGISTER_WITH_ID, arrFields));
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Commitment, (int)CSQLManager.SQLIndex.kDeleteCOST_COMMITMENT_INVOICE_ATTACHMENTS_WITH_ID, arrFields));

                // The reference number is read before ExecuteSQL because the register row no
                // longer exists afterwards. It is used only in the log text, so a failed read
                // leaves the logged number empty.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "INVOICE_ID", CEnumerator.DBManager.DataTypes.Int, oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString());
                oDBManager.GetFieldValue("COST_COMMITMENT_INVOICE_REGISTER", "INVOICE_REF_NO", ref ssDocNo, oDataSet);

                // If the batch fails, the method returns Failed, no log entry is written, and this
                // method adds no message of its own.
                if (oDBManager.ExecuteSQL(arrSQLs) == CEnumerator.ReturnCode.Success)
                {
                    LogOperation(CEnumerator.Cost.Operations.Delete, Convert.ToInt32(oCommitmentInvoice.invoiceHeader.INVOICE_ID), "Invoice has been '" + ssDocNo + "' removed");
                    oResult = CEnumerator.ReturnCode.Success;
                }

            }

            catch (Exception oError)
            {

                arrValues = new List<string>();
                arrValues.Add(oError.Message);
                // Exceptions, including a null header or INVOICE_ID reached after validation, are
                // reported as Commitment message 1 with the exception text, and the result stays
                // Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Commitment, 1, arrValues), string.Empty, -1, -1, string.Empty, CEnumerator.Priority.Low);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                arrValues = null;
                arrSQLs = null;
                arrFields = null;
                oDataSet = null;
            }
            return oResult;
        }
        #endregion

    }
}
