/*
 * Creates a commitment invoice by inserting one header row and then, as a separate batch, one row
 * per supplied attachment. Each row is built as a parameter DataSet through CSQLManager.MakeParm,
 * rendered from a named SQL template with GetSQL, and run through CDBManager.ExecuteSQL.
 * Attachments of object type 0 first read a revision number from DOC_INFO. The header insert runs
 * before any attachment is processed, so a later attachment problem lowers the result to Warning
 * and leaves the header in place. moBaton supplies the user id and collects the messages returned
 * to the caller.
 */
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    /// <summary>
    /// Handles the biz logic for the costing module
    /// </summary>
    public partial class CCost
    {
        #region Commitment Supporting documents
        /// <summary>
        /// Created an invoice in Wrench for the given commitment
        /// </summary>               
        /// <param name="oCommitmentInvoice">Invoice header and attachment details</param>            
        /// <returns>Success / Failure</returns>
        public CEnumerator.ReturnCode CreateCommitmentInvoice(CommitmentInvoice oCommitmentInvoice)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // This is the default result. Every early return before the header insert yields it.
            // The catch block only adds a message, so the result is whatever ReturnCode held when
            // the exception was raised.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.GenericErrorDisplay;
            CDBManager oDB = null;
            System.Data.DataSet oDataSet = null;
            System.Data.DataSet oDataSet1 = null;
            CTools oTools = null;
            List<string> oMessageParams = null;
            List<string> oSQLs = null;
            // These -1 values are placeholders. iInvoiceID and iAttachmentID come from GetNextId,
            // and iRevNo is filled by reference from DOC_INFO.
            int iInvoiceID = -1;
            int iAttachmentID = -1;
            int iRevNo = -1;
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                oTools = new CTools(ref moBaton);

                // A null argument adds Cost message 2 and returns the default error code without
                // touching the database.
                if (oCommitmentInvoice == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2, null));
                    return ReturnCode;
                }

                if (ValidateCreateCommitmentInvoice(oCommitmentInvoice) != CEnumerator.ReturnCode.Success)
                {
                    // Message already added by ValidateCreateCommitmentInvoice
                    return ReturnCode;
                }

                // The id is reserved before the insert, and the same value is reused as the
                // foreign key on every attachment row.
                iInvoiceID = GetNextId(CEnumerator.Cost.Identifiers.CommitmentInvoice);

                // Each value is passed to MakeParm as a string together with a data type tag,
                // which is why every field is converted with ToString.
                CSQLManager.MakeParm(ref oDataSet, "INVOICE_ID", CEnumerator.DBManager.DataTypes.Number, iInvoiceID.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "INVOICE_REF_NO", CEnumerator.DBManager.DataTypes.String, oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "INVOICE_DESC", CEnumerator.DBManager.DataTypes.String, oCommitmentInvoice.invoiceHeader.INVOICE_DESC.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "INVOICE_DATE", CEnumerator.DBManager.DataTypes.Date, oCommitmentInvoice.invoiceHeader.INVOICE_DATE.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitmentInvoice.invoiceHeader.COMMITMENT_ID.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "PAYMENT_STATUS", CEnumerator.DBManager.DataTypes.Number, oCommitmentInvoice.invoiceHeader.PAYMENT_STATUS.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "INVOICE_AMOUNT", CEnumerator.DBManager.DataTypes.Decimal, oCommitmentInvoice.invoiceHeader.INVOICE_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "CONVERSION_RATE", CEnumerator.DBManager.DataTypes.Decimal, oCommitmentInvoice.invoiceHeader.CONVERSION_RATE.ToString(), CEnumerator.DBManager.DBOperators.equals);

                // The three optional columns get a parameter only when the header carries a value.
                // Otherwise the column is simply left out of the parameter set.
                if (oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.HasValue)
                {
                    CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.Number, oCommitmentInvoice.invoiceHeader.PAYMENT_TERM_ID.ToString(), CEnumerator.DBManager.DBOperators.equals);
                }

                if (oCommitmentInvoice.invoiceHeader.EXPECTED_PAYMENT_DATE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "EXPECTED_PAYMENT_DATE", CEnumerator.DBManager.DataTypes.Date, oCommitmentInvoice.invoiceHeader.EXPECTED_PAYMENT_DATE.ToString(), CEnumerator.DBManager.DBOperators.equals);
                }

                if (oCommitmentInvoice.invoiceHeader.PAID_AMOUNT != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "PAID_AMOUNT", CEnumerator.DBManager.DataTypes.Decimal, oCommitmentInvoice.invoiceHeader.PAID_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.equals);
                }

                
                // CREATED and LAST_EDITED both take the current user and the time at minute
                // accuracy, so a new invoice starts with matching audit values.
                CSQLManager.MakeParm(ref oDataSet, "CREATED_USER_ID", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.equals);

                oSQLs = new List<string>();
                // "COST_COMMITMENT_INVOICE_REGISTER" names the statement template that GetSQL
                // fills from oDataSet.
                oSQLs.Add(CSQLManager.GetSQL("COST_COMMITMENT_INVOICE_REGISTER", oDataSet)); // Insert the new invoice
                oDB = new CDBManager(ref moBaton);

                // If this insert fails, no message is added here and the method returns the
                // default error code with no attachment work done.
                if (oSQLs.Count > 0 && oDB.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Success)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                    // The operation is logged only after the header insert succeeds.
                    LogOperation(CEnumerator.Cost.Operations.CreateInvoice, iInvoiceID, "Invoice " + oCommitmentInvoice.invoiceHeader.INVOICE_REF_NO + " has been created");

                    // Attachments
                    if (oCommitmentInvoice.invoiceAttachments != null && oCommitmentInvoice.invoiceAttachments.Count > 0)
                    {
                        // INVOICE_ID is written back to the caller's header only in this branch.
                        // With no attachments, the header object keeps its original INVOICE_ID.
                        oCommitmentInvoice.invoiceHeader.INVOICE_ID = iInvoiceID;
                        // A new list is needed so the second ExecuteSQL call does not run the
                        // header insert again.
                        oSQLs = new List<string>();

                        for (int i = 0; i < oCommitmentInvoice.invoiceAttachments.Count; i++)
                        {
                            // A fresh id is reserved for each attachment, even if the loop later
                            // stops early.
                            iAttachmentID = GetNextId(CEnumerator.Cost.Identifiers.CommitmentInvoiceAttachments);

                            // A new DataSet per attachment keeps one row's parameters from
                            // carrying over into the next row's statement.
                            oDataSet = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "INVOICE_ATTACHMENT_ID", CEnumerator.DBManager.DataTypes.Number, iAttachmentID.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            CSQLManager.MakeParm(ref oDataSet, "INVOICE_ID", CEnumerator.DBManager.DataTypes.Number, iInvoiceID.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            // For type 0 the OBJECT_ID is treated as an IDOC_ID, and its
                            // INT_REV_NO is stored as OBJECT_REV_NO. For example, OBJECT_ID 42
                            // gives the INT_REV_NO of DOC_INFO row 42. Other types get no revision
                            // parameter. OBJECT_ID.Value throws when OBJECT_ID is null, and that
                            // exception ends up in the catch block.
                            if (oCommitmentInvoice.invoiceAttachments[i].OBJECT_TYPE == 0)
                            {
                                oDataSet1 = new System.Data.DataSet();
                                CSQLManager.MakeParm(ref oDataSet1, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oCommitmentInvoice.invoiceAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.equals);
                                // If the revision cannot be read, the method stops here. By this
                                // point the invoice row is already committed, so the result is
                                // lowered to Warning and the caller gets it together with the
                                // Document message.
                                if (oDB.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iRevNo, oDataSet1) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 26, null));
                                    ReturnCode = CEnumerator.ReturnCode.Warning;
                                    // Attachment statements are only collected inside the loop, so
                                    // returning here writes no attachment rows at all, including
                                    // those already prepared.
                                    return ReturnCode;
                                }
                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iRevNo.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            }
                            // A remark is added only when it is non-empty, so null and "" are
                            // treated the same.
                            if (!string.IsNullOrEmpty(oCommitmentInvoice.invoiceAttachments[i].INVOICE_ATTACHMENTS_REMARKS))
                            {
                                CSQLManager.MakeParm(ref oDataSet, "INVOICE_ATTACHMENTS_REMARKS", CEnumerator.DBManager.DataTypes.String, oCommitmentInvoice.invoiceAttachments[i].INVOICE_ATTACHMENTS_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            }                            
                            CSQLManager.MakeParm(ref oDataSet, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.equals);
                            CSQLManager.MakeParm(ref oDataSet, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.equals);

                            // "COST_COMMITMENT_INVOICE_ATTACHMENTS" names the template for one
                            // attachment row, and all rows are executed together after the loop.
                            oSQLs.Add(CSQLManager.GetSQL("COST_COMMITMENT_INVOICE_ATTACHMENTS", oDataSet)); // Insert the Attachment for given Invoice
                        }

                        // A failed attachment batch lowers the result to Warning. The header row
                        // from the earlier call is not undone here.
                        if (oSQLs.Count > 0 && oDB.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Success)
                        {
                            ReturnCode = CEnumerator.ReturnCode.Warning;
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                // The exception text goes in as the single parameter of Cost message 1.
                oMessageParams = new List<string>() { oEx.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, oMessageParams));
            }
            finally
            {
                // The finally block runs on every exit, including the early returns, so each
                // StartMethod diagnosis is matched by an EndMethod.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDB = null;
                oMessageParams = null;
                oTools = null;
                oSQLs = null;
                oDataSet = null;            
            }
            return ReturnCode;
        }
        #endregion
    }
}
