/*
 * Checks a commitment invoice before it is created and returns Success only when every check
 * passes, otherwise GenericError. Checks run in a fixed order: the commitment must resolve to an
 * order, then the payment term, the caller's create permission and invoice reference uniqueness,
 * the payment status, date and amount, and finally each attachment being added. Each failure
 * except the permission check adds one error message to the shared moBaton message list and
 * returns at once, so the caller sees only the first problem found. Database lookups go through
 * one CDBManager, and filters are built as parameter DataSets with CSQLManager.MakeParm.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {
        public CEnumerator.ReturnCode ValidateCreateCommitmentInvoice(CommitmentInvoice oCommitmentInvoice)
        {
            // Diagnostics are started inside the try and ended in the finally block, so the End
            // trace is written on every path, including the early returns and the exception path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // The result starts as GenericError, so each early return reports failure without
            // setting it, and only the assignment after the last check turns it into Success.
            CEnumerator.ReturnCode mnResult = CEnumerator.ReturnCode.GenericError;
            CDBManager oDBManager = null;

            DataSet oDataSet = null;
            DataSet oDataSet2 = null;
            DataSet oDataSet3 = null;

            List<string> oParm = null;
            List<string> oParm1 = null;

            // Both ids start at -1; iOrderId becomes 0 instead if the ORDER_ID column is present
            // but not a valid integer, because int.TryParse writes 0 on failure.
            int iOrderId = -1;
            int iPaymentTermId = -1;

            string sSelectFields = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                CUtility oUtility = new CUtility(ref moBaton);
                // Runs the shared input validation first; if it fails, this method returns
                // GenericError without adding a message of its own.
                if (oUtility.ValidateInputData(oCommitmentInvoice) == CEnumerator.ReturnCode.GenericError)
                {
                    return mnResult;
                }

                //Get Order Id
                oParm1 = new List<string>();
                oParm1.Add(oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.ToString());
                oDataSet3 = new DataSet();
                oDataSet3 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.Cost.SQL.spGetCommitmentOrderId, oParm1), false);

                // A missing table or an empty result for the commitment's order lookup is treated
                // as an unknown commitment and stops validation with ValueNotFound.
                if (oDataSet3 != null && oDataSet3.Tables.Count > 0 && oDataSet3.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDataSet3.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.ValueNotFound, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                    return mnResult;
                }

                //Check is Payment Term Id Valid.
                if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.HasValue)
                {
                    // The payment term is only checked when one is supplied; a null term passes
                    // this step.
                    if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.ToString().Length > 0)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.DataTypeInteger, oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);

                        // Any return other than Success from the field lookup in
                        // COST_COMMITMENT_PAYMENT_TERMS is reported as a missing payment term.
                        if (oDBManager.GetFieldValue<int>("COST_COMMITMENT_PAYMENT_TERMS", "PAYMENT_TERM_ID", ref iPaymentTermId, oDataSet) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.MissingPaymentTerm, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                            return mnResult;
                        }
                    }
                }

                //Check Invoice No Already Exists.
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Only the NoSpecificDeny result lets validation continue; any other access result
                // returns GenericError without adding a message, and the duplicate reference check
                // below is reached only after this permission check.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.CostCommitment, oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.Value, CEnumerator.Cost.Security.Create, moBaton.msLoginName) == CEnumerator.SecurityAccess.NoSpecificDeny)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "INVOICE_REF_NO", CEnumerator.DBManager.DataTypes.DataTypeString, oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                    // Counts existing register rows with the same INVOICE_REF_NO across the whole
                    // table; any match, even a single one, rejects the invoice as a duplicate.
                    if (oDBManager.GetRowCount("COST_COMMITMENT_INVOICE_REGISTER", "INVOICE_ID", oDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.DuplicateInvoice, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                        return mnResult;
                    }
                }
                else
                {
                    return CEnumerator.ReturnCode.GenericError;
                }



                //Check is Payment Status Valid.
                if (oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS.HasValue)
                {
                    // Enum.IsDefined accepts only values declared in
                    // CommitmentInvoicePaymentStatus, so a status outside that enum is rejected
                    // while a null status is skipped.
                    if (!(Enum.IsDefined(typeof(CEnumerator.Cost.CommitmentInvoicePaymentStatus), oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS.Value)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.InvalidPaymentStatus, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                        return mnResult;
                    }
                }

                //Check IS INVOICE_DATE VALID.
                if (oCommitmentInvoice.invoiceHeader.INVOICE_DATE.HasValue)
                {
                    // Compared against local DateTime.Now, so an invoice dated tomorrow is
                    // rejected, while a date earlier today passes.
                    if (oCommitmentInvoice.invoiceHeader.INVOICE_DATE.Value > DateTime.Now)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.InvalidInvoiceDate, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                        return mnResult;
                    }
                }

                //Check If INVOICE_AMOUNT IS Valid
                if (oCommitmentInvoice.invoiceHeader.INVOICE_AMOUNT.HasValue)
                {
                    // Amounts below 1 are rejected, for example 0 or a negative amount, while 1
                    // and above pass; a null amount skips this check.
                    if (oCommitmentInvoice.invoiceHeader.INVOICE_AMOUNT.Value < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.InvalidInvoiceAmount, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                        return mnResult;
                    }
                }

                //Check Invoice Attachement
                if (oCommitmentInvoice.invoiceAttachments != null)
                {
                    if (oCommitmentInvoice.invoiceAttachments.Count > 0)
                    {
                        for (int i = 0; i < oCommitmentInvoice.invoiceAttachments.Count; i++)
                        {
                            // Only attachments marked with the AddInvoiceAttachment operation are
                            // validated; entries with any other operation id are not checked here.
                            if (oCommitmentInvoice.invoiceAttachments[i].OPERATION_ID == (int)CEnumerator.Operation.AddInvoiceAttachment)
                            {
                                //Check if Same OBJECT Already attached to this invoice
                                if (oCommitmentInvoice.invoiceHeader.INVOICE_ID != null)
                                {
                                    // The duplicate attachment check needs an existing invoice id
                                    // above 0; for a new invoice with no id, attachments are not
                                    // compared with stored ones.
                                    if (oCommitmentInvoice.invoiceHeader.INVOICE_ID.Value > 0)
                                    {
                                        oDataSet2 = new DataSet();
                                        // A stored attachment counts as a duplicate only when
                                        // invoice id, object id and object type all match; reading
                                        // OBJECT_ID.Value or OBJECT_TYPE.Value on a null throws,
                                        // and the catch below turns that into an Exception
                                        // message.
                                        CSQLManager.MakeParm(ref oDataSet2, "INVOICE_ID", CEnumerator.DBManager.DataTypes.DataTypeInteger, oCommitmentInvoice.invoiceHeader.INVOICE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                                        CSQLManager.MakeParm(ref oDataSet2, "OBJECT_ID", CEnumerator.DBManager.DataTypes.DataTypeInteger, oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                                        CSQLManager.MakeParm(ref oDataSet2, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.DataTypeInteger, oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                                        if (oDBManager.GetRowCount("COST_COMMITMENT_INVOICE_ATTACHMENTS", "INVOICE_ID", oDataSet2) > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Message.DuplicateAttachment, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                                            return mnResult;
                                        }
                                    }
                                }

                                //Check Id Document Attachment of Type Document is Attached Whether It does exists or not.
                                if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE == (int)CEnumerator.DocumentObjectType.InvoiceDocument)
                                {
                                    CDocument oDocument = new CDocument(ref moBaton);
                                    // Attachments of the invoice document type must refer to a
                                    // document that CDocument reports as existing.
                                    if (!(oDocument.IsDocumentExists(oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value)))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Message.MissingDocument, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                                        return mnResult;
                                    }
                                }

                                //Check if OBJECT IS OF TYPE FILE ATTACHED THEN IT SHOULD BE EXISTING IN FILE_INDEX TABLE.
                                if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE == (int)CEnumerator.DocumentObjectType.Attachments)
                                {
                                    if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID != null)
                                    {
                                        // File attachments are checked against FILE_INDEX only
                                        // when the object id is above 0; a null or non-positive id
                                        // skips the lookup but still reaches the remarks check
                                        // below.
                                        if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value > 0)
                                        {
                                            oDataSet2 = new DataSet();
                                            CSQLManager.MakeParm(ref oDataSet2, "FILE_ID", CEnumerator.DBManager.DataTypes.DataTypeInteger, oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                                            if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDataSet2) < 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Message.MissingFile, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                                                return mnResult;
                                            }
                                        }
                                    }

                                    //Check attachment Name should not be null or 0 length.
                                    if (oCommitmentInvoice.invoiceAttachments[i].INVOICE_ATTACHMENTS_REMARKS == null || oCommitmentInvoice.invoiceAttachments[i].INVOICE_ATTACHMENTS_REMARKS.Length < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Message.FileNameRequired, null), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
                                        return mnResult;
                                    }

                                }
                            }
                        }
                    }
                }

                // Reached only after every check has passed; any attachment that returned early
                // above leaves the result as GenericError.
                mnResult = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception from the lookups or checks is reported with its message as the
                // parameter, and the method then returns the untouched GenericError result.
                oParm = new List<string>();
                oParm.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, (int)CEnumerator.Message.Exception, oParm), "", -1, -1, "", 1, null, (CEnumerator.MessageType)CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oParm = null;
                oDataSet = null;
            }
            return mnResult;
        }

    }
}
