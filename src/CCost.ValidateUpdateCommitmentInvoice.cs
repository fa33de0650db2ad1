/*
 * Checks a requested commitment invoice update against stored data and business rules, and returns
 * Success only when every check passes. The stored invoice row is read first for its payment
 * status and commitment id, which drive the GRN lock and the security check. The incoming header's
 * reference number, commitment, payment term, payment status and invoice date are then checked.
 * Attachments marked for adding are checked last. Each failed check adds one message to the shared
 * baton's message list and returns at once, so the caller sees at most one validation message from
 * this method.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Data;

using WrenchDocument = PelvaNix.CDocument;
using WrenchSecurity = PelvaNix.CSecurity;

using CBaton = Wrench_Shared.CBaton;
using CEnumerator = Wrench_Shared.CEnumerator;
using CiEnumerator = Wrench_Shared.CiEnumerator;
using CGlobal = Wrench_Shared.CGlobal;
using CMessage = Wrench_Shared.CMessage;
using CMessages = Wrench_Shared.CMessages;

using WrenchUtilities = Wrench_Utilities;
using WrenchMessageBank = Wrench_MessageBank;
using WrenchSQLBank = Wrench_SQLBank;
using PCNCommitment = Wrench_DataContract.Cost.CommitmentInvoice;
using Wrench_DataContract.Cost;
#endregion
namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Only reads the database and the baton and writes nothing to the invoice. A BizLogicError
        /// return means the baton holds the reason, apart from the security branch, which adds no
        /// message here.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateCommitmentInvoice(PCNCommitment oCommitmentInvoice)
        {
            // Starts as a failure code so every early return reports failure without setting it
            // again. Only the last line of the try block changes it to Success.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.BizLogicError;
            // Created before the try block so the finally block can always log the exit, even when
            // the database manager constructor throws.
            WrenchUtilities.CDiagnostics oDiagnostics = new WrenchUtilities.CDiagnostics(ref moBaton);
            WrenchUtilities.CDBManager oCDBManager = null;
            DataSet oDataSetRef = null;
            DataSet oDataSetResources = null;
            List<string> arrErrorParams = null;
            List<string> moParams = null;
            string msSQL = string.Empty;
            DataSet oDS = null;
            int iCommitID = 0;
            int iISPALid = -1;
            int iPaymentStatus = -1, iExist = -1, iOrder_Status = -1;
            DateTime dtExcpectedPaymentDate = DateTime.MinValue;
            string strMessage = string.Empty;
            DataSet oDataSet = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);
                oCDBManager = new WrenchUtilities.CDBManager(ref moBaton);
                WrenchUtilities.CTools oCTools = new WrenchUtilities.CTools(ref moBaton);

              

                // A null invoice is rejected before any member is read. A null invoiceHeader is
                // not checked here; it throws on the next line and the catch block reports it.
                if (oCommitmentInvoice == null)
                {
                    moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.InputMissingFileCorruption), "");
                    return iRetVal;
                }
                // Uses the nullable ToString, so an invoice with no id gives an empty string here
                // instead of throwing.
                int.TryParse(oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString(), out iISPALid);
                moParams = new List<string>();
                moParams.Add(oCommitmentInvoice.invoiceHeader.INVOICE_ID.ToString());
                //to get commitment id
                oDS = new DataSet();
                // The stored row for this invoice id supplies the current payment status and
                // commitment id. If that row is missing, the edit is refused as record corruption.
                oDS = oCDBManager.GetData(WrenchSQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CostManagement, CEnumerator.CCostSQL.GetCommitmentIDFromCommitmentInvoiceID, moParams));
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse sets its out value to 0 on failure, so a null or non-numeric
                    // column becomes 0 rather than keeping the initial -1.
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrder_Status);
                    int.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_STATUS"].ToString(), out iPaymentStatus);
                    int.TryParse(oDS.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out iCommitID);
                }
                else
                {
                    moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.RecordCorruption), "");
                    return iRetVal;
                }
                // Uses the stored payment status, not the incoming one. An invoice already in GRN
                // status cannot be edited, whatever the request asks for.
                if (iPaymentStatus == (int)CEnumerator.Cost.CommitmentInvoicePaymentStatus.GRN)
                {
                    moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.CannotEditGRN), "");
                    return iRetVal;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Security is checked on the invoice object with the commitment id read from the
                // stored row. Any access level other than Enabled stops validation.
                if (oSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.CommitmentInvoice, iCommitID, CEnumerator.Cost.Security.UpdateCommitmentInvoicePaymentStatus, moBaton.msLoginName) != CEnumerator.SecurityAccess.Enabled)
                {
                    return iRetVal;
                }

                // validation check To see proper exist
                if (!string.IsNullOrEmpty(oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO))
                {
                    moParams = new List<string>();
                    moParams.Add(oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO);
                    // INVOICE_ID.Value throws when the id is null. The catch block turns that into
                    // an unhandled-processing message.
                    moParams.Add(oCommitmentInvoice.invoiceHeader.INVOICE_ID.Value.ToString());
                    msSQL = WrenchSQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CostManagement, CEnumerator.CCostSQL.GetRowfromCommitmentInvoice, moParams);
                    oDataSet = new DataSet();
                    oDataSet = oCDBManager.GetData(msSQL);
                    // A missing result set is reported as a database issue, not a duplicate,
                    // because the count query should always return one row.
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.DataBaseIssue), "");
                        return iRetVal;
                    }
                    // The query receives the reference number and this invoice's id. A COUNT of 1
                    // or more rejects the update as a duplicate reference, while 0 or an
                    // unparsable value lets it pass.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["COUNT"].ToString(), out iExist);
                    if (iExist > 0)
                    {
                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.InvoiceReferenceAlreadyExists), "");
                        return iRetVal;
                    }
                }
                // validation check To see Commitment Exist
                if (oCommitmentInvoice.invoiceHeader.COMMITMENT_ID != null)
                {
                    if (oCommitmentInvoice.invoiceHeader.COMMITMENT_ID != null)
                    {
                        if (oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.ToString().Length > 0)
                        {
                            oDataSetRef = new DataSet();
                            WrenchSQLBank.CSQLManager.MakeParm(ref oDataSetRef, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.NumberTypePk, oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // GetFieldValue fills iCommitID through its ref argument. The
                            // commitment id from the stored row is replaced here, after the
                            // security check has already used it. Any result other than Success is
                            // treated as a missing commitment.
                            if (oCDBManager.GetFieldValue("COST_COMMITMENT", "COMMITMENT_ID", ref iCommitID, oDataSetRef) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.RecordCorruption), "");
                                return iRetVal;
                            }
                        }
                    }
                }
                // validation check To see Payment Term Exist
                if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID != null)
                {
                    if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID != null)
                    {
                        if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.ToString().Length > 0)
                        {
                            oDataSetRef = new DataSet();
                            WrenchSQLBank.CSQLManager.MakeParm(ref oDataSetRef, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.NumberTypePk, oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // Also writes into iCommitID through ref, so after this lookup the
                            // variable holds the payment term value, not a commitment id. Nothing
                            // later in the method reads it.
                            if (oCDBManager.GetFieldValue("COST_COMMITMENT_PAYMENT_TERMS", "PAYMENT_TERM_ID", ref iCommitID, oDataSetRef) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.PaymentTrmNotExist), "");
                                return iRetVal;
                            }
                        }
                    }
                }
                // validation check To see Payment Status Exist
                if (oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS != null)
                {
                    // Rejects any incoming payment status that is not a named member of the
                    // payment-status enum. A null status skips this check and is left for the
                    // update itself.
                    if (!Enum.IsDefined(typeof(CEnumerator.Cost.CommitmentInvoicePaymentStatus), oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS.Value))
                    {
                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.PaymentStatusNotExist), "");
                        return iRetVal;
                    }
                }
                // validation check for Reference date should be lesser than system date
                if (oCommitmentInvoice.invoiceHeader.INVOICE_DATE != null)
                {
                    // Compares against local DateTime.Now. A date equal to the current moment
                    // passes, and any later date fails; a missing date skips the check.
                    if (oCommitmentInvoice.invoiceHeader.INVOICE_DATE.Value > DateTime.Now)
                    {
                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CostManagement, CEnumerator.CCostMessage.InvalidReferenceDate), "");
                        return iRetVal;
                    }
                }
                // validation check for attachments
                if (oCommitmentInvoice.invoiceAttachments !=null && oCommitmentInvoice.invoiceAttachments.Count >0)
                {
                    // Attachments with any operation other than Add are not validated here. The
                    // first failing attachment ends the loop and the method.
                    for (int i = 0; i < oCommitmentInvoice.invoiceAttachments.Count; i++)
                    {
                            // to check link attachment exist (an added attachment: UpdateCommitmentInvoice writes it as Operations.Add)
                            if (oCommitmentInvoice.invoiceAttachments[i].OPERATION_ID == (int) CEnumerator.Operations.Add)
                            {
                                    // A fresh DataSet is used so this lookup's parameters are only
                                    // the three added below and not ones left over from an earlier
                                    // attachment.
                                    oDataSetResources = new DataSet();
                                    WrenchSQLBank.CSQLManager.MakeParm(ref oDataSetResources, "INVOICE_ID", CEnumerator.DBManager.DataTypes.NumberTypePk, oCommitmentInvoice.invoiceHeader.INVOICE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    // OBJECT_ID.Value and OBJECT_TYPE.Value are read before any
                                    // null test. A null id or type throws here and is reported
                                    // through the catch block.
                                    WrenchSQLBank.CSQLManager.MakeParm(ref oDataSetResources, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NumberTypePk, oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    WrenchSQLBank.CSQLManager.MakeParm(ref oDataSetResources, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NumberTypePk, oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    // One or more link rows with the same invoice, object id and
                                    // object type mean the attachment is already linked, so adding
                                    // it again is refused.
                                    if (oCDBManager.GetRowCount("COST_COMMITMENT_INVOICE_ATTACHMENTS", "INVOICE_ID", oDataSetResources) > 0)
                                    {
                                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, CEnumerator.CDocumentMessage.DataAlreadyExists), "");
                                        return iRetVal;
                                    }
                                // Document attachments must point to an existing document. File
                                // tracker attachments are checked against FILE_INDEX and must
                                // carry remarks. Other object types need only pass the
                                // duplicate-link check above.
                                if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE == (int)CEnumerator.Cost.Object.Document)
                                {
                                    CDocument oCDocument = new CDocument(ref moBaton);
                                    if (oCDocument.IsDocumentExists(oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value) == false)
                                    {
                                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, CEnumerator.CDocumentMessage.NoRecord), "");
                                        return iRetVal;
                                    }
                                }
                                else if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE == (int)CEnumerator.Cost.Object.File_Tracker)
                                {
                                    // The file lookup runs only for a positive id. An id of 0 or
                                    // less skips it and goes straight to the remarks check.
                                    if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID != null && oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID > 0)
                                    {
                                        oDataSetResources = new DataSet();
                                        WrenchSQLBank.CSQLManager.MakeParm(ref oDataSetResources, "FILE_ID", CEnumerator.DBManager.DataTypes.NumberTypePk, oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        if (oCDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDataSetResources) < 1)
                                        {
                                            moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, CEnumerator.CDocumentMessage.FileNoRecord), "");
                                            return iRetVal;
                                        }
                                    }
                                    // Null and empty remarks both fail, but whitespace-only
                                    // remarks have length of at least 1 and pass.
                                    if (oCommitmentInvoice.invoiceAttachments[i].INVOICE_ATTACHMENTS_REMARKS == null || oCommitmentInvoice.invoiceAttachments[i].INVOICE_ATTACHMENTS_REMARKS.Length < 1)
                                    {
                                        moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, CEnumerator.CDocumentMessage.NullReferenceDescription), "");
                                        return iRetVal;
                                    }
                                }
                            }

                    }
                }
                // Reached only when no check above returned, so Success means every applicable
                // check passed.
                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // The exception text becomes the message parameter. iRetVal keeps its failure
                // code, so the caller gets BizLogicError with the error in the baton.
                arrErrorParams = new List<string>();
                arrErrorParams.Add(oEx.Message);
                moBaton.Messages.Add(WrenchMessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CiEnumerator.BizLogicErrors.UnhandledProcessingException, arrErrorParams), "");
            }
            finally
            {
                // Runs on every early return as well as on the normal exit and the catch path, so
                // each Entering log entry gets a matching Exiting entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
                oCDBManager = null;
                arrErrorParams = null;
                moParams = null;
            }
            // Reached after the normal path or the catch block. Early returns inside try leave
            // through finally with the same failure code.
            return iRetVal;
        }
    }
}
