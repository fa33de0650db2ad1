/*
 * Validates a certificate-of-payment request before it is saved or its status changes, checking
 * the request against itself and against stored rows through database helpers built on moBaton.
 * ValidateManageCOP first resolves the COP id, the commitment id and the certification amount. It
 * then checks, in this order, attachments, linked objects with their invoice amounts, bank
 * instrument rows and item quantities. Each failed check adds a module message to moBaton.Messages
 * for the caller, and several checks keep going so one call can collect many messages, while a few
 * return at once. The result is Success only when no check failed, and any thrown exception is
 * reported as message 1 and yields Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.CertificateOfPayment;

namespace PelvaNix
{
    /// <summary>
    /// Class of Certificate Of Payment
    /// </summary>
    public partial class CCertificateOfPayment
    {
        #region ValidateManageCOP
        /// <summary>
        /// Function to validate COP Data contract for Create and Delete operation
        /// and Validation for Create and Submit operation
        /// </summary>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateManageCOP(COP ocop)
        {
            // Starts as Failure and is set to Success only at the end when lbValidationsOk is
            // still true, so every early return and the catch block report Failure.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            // moBaton is the shared state here: each helper is built over it by reference, and
            // every message goes into moBaton.Messages, where the caller reads it after this
            // method returns.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CUtility lcUtility = new CUtility(ref moBaton);
            CDBManager loDB = new CDBManager(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            // loDs serves two roles: it holds the GetCOPInfo result, and it is later rebuilt as
            // the parameter holder for each row-count and field-value call.
            DataSet loDs = null;
            DataSet loPODs = null;
            DataSet loJMSDs = null;
            DataSet loCODs = null;
            DataSet loSubmitCODs = null;
            DataSet loInvDataSet = null;
            List<string> lcParamList = null;
            List<TempCOPItems> lcOPItems = null;
            // A failing check that neither returns nor breaks only clears this flag, so validation
            // goes on and one call can report several problems.
            bool lbValidationsOk = true;

            // -1 stands for "not known" in these counters and quantities; the quantity loops reset
            // them per item, and the JMS checks test against -1 before using a JMS quantity.
            int lnIsRateOnlyItem = -1;
            int lnRefTranId = -1;
            int lnJOCId = -1;
            Decimal lnCertAmount = -1;
            Decimal lnCERTIFIED_AMOUNT = -1;
            Decimal lnSORCompletedLatestQty = -1;
            Decimal lnORQty = -1;
            Decimal lnJMSItemQty = -1;
            Decimal lnJMSCOPItemQty = -1;
            Decimal lnCOPQty = -1;
            Decimal remainAmount = -1;
            // Left unassigned here; DateTime.TryParse writes it before it is ever read.
            DateTime loCertifiedOn;
            String loCertifiedOnFormatted = string.Empty;
            // Collects invoice reference numbers that fail the invoice checks so they can be
            // reported together in one message 38.
            String strJOCInvoiceRefNos = string.Empty;
            // Receives SUM(CERTIFYING_AMOUNT) of the stored COP objects in the Submit and Cancel
            // branch.
            Decimal lnCOPAmountTotal = -1;

            try
            {
                // Entry is paired with the Exit call in the finally block, which runs on every
                // return path, including the early returns inside this try.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Without copDetails none of the ids can be resolved, so the method stops here
                // with Failure after adding message 2.
                if (ocop == null || ocop.copDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCertificateOfPayment, 2, null));
                    return lnReturnCode;
                }

                // Values sent in the request take precedence; the stored COP fills them below only
                // when they are left null.
                if (ocop.copDetails.COMMITMENT_ID != null)
                    lnRefTranId = ocop.copDetails.COMMITMENT_ID.Value;

                if (ocop.copDetails.CERTIFICATION_AMOUNT != null)
                    lnCertAmount = ocop.copDetails.CERTIFICATION_AMOUNT.Value;

                #region Get Commitment Id if not passed for non-create operation
                // For Create there is no stored COP yet, so lnJOCId stays -1 and every later
                // lookup keyed on COP_ID runs with -1.
                if (ocop.copDetails.OPERATION_ID != (int)CEnumerator.OperationType.Create)
                {
                    if (ocop.copDetails.COP_ID != null)
                        lnJOCId = ocop.copDetails.COP_ID.Value;

                    lcParamList = new List<string>();
                    // If COP_ID was not passed, the lookup runs with -1.
                    lcParamList.Add(lnJOCId.ToString());

                    loDs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                        (int)CEnumerator.Sql.GetCOPInfo, lcParamList), false);

                    // A missing stored COP ends validation at once with message 3, because the
                    // commitment id and the certification amount may depend on it.
                    if (loDs == null || loDs.Tables.Count == 0 || loDs.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage
                            (CEnumerator.Modules.CCertificateOfPayment, 3, null));
                        return lnReturnCode;
                    }
                    // int.TryParse writes 0 when the stored value does not parse, so lnRefTranId
                    // becomes 0 rather than keeping -1; Decimal.TryParse does the same for the
                    // amount below.
                    if (ocop.copDetails.COMMITMENT_ID == null)
                        int.TryParse(loDs.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out lnRefTranId);
                    if (ocop.copDetails.CERTIFICATION_AMOUNT == null)
                        Decimal.TryParse(loDs.Tables[0].Rows[0]["CERTIFICATION_AMOUNT"].ToString(), out lnCertAmount);
                }
                #endregion Get Commitment Id if not passed for non-create operation

                #region Create and Submit operation attachments validation
                // Attachment checks run whenever attachments are present, whatever the COP
                // operation is.
                if (ocop.copAttachments != null && ocop.copAttachments.Count > 0)
                {
                    // Finds attachments in this request that repeat all five fields. Example: two
                    // entries with the same OBJECT_ID, OBJECT_TYPE, FILE_NAME, FILE_URL and
                    // OPERATION_ID form one group of two and are flagged; if they differ only in
                    // FILE_URL, they are not flagged.
                    var duplicateAttach = ocop.copAttachments
                                            .GroupBy(i => new
                                            {
                                                i.OBJECT_ID,
                                                i.OBJECT_TYPE,
                                                i.FILE_NAME,
                                                i.FILE_URL,
                                                i.OPERATION_ID
                                            })
                                            .Where(g => g.Count() > 1)
                                            .Select(g => g.Key);
                    // The query is deferred, so Count() runs the grouping here, and a single
                    // repeated group is enough to add message 7.
                    if (duplicateAttach != null && duplicateAttach.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage
                                (CEnumerator.Modules.CCertificateOfPayment, 7, null));
                        lbValidationsOk = false;
                    }
                    // Only attachments being created get the per-item checks; attachments with any
                    // other operation id are left as sent.
                    for (int i = 0; i < ocop.copAttachments.Count; i++)
                    {
                        if (ocop.copAttachments[i].OPERATION_ID == (int)CEnumerator.OperationType.Create)
                        {
                            #region validate duplicate row inserts
                            // Counts COP_ATTACHMENTS rows that already link this COP to the same
                            // object id and type; any match means the attachment is already stored
                            // and is reported with message 8.
                            loDs = new DataSet();
                            CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                                lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            // A null OBJECT_ID is sent as -1 here. OBJECT_TYPE.Value on the next
                            // parameter throws when OBJECT_TYPE is null, and the catch block turns
                            // that into Failure with the exception text.
                            CSQLManager.MakeParm(ref loDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number,
                                (ocop.copAttachments[i].OBJECT_ID ?? -1).ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            CSQLManager.MakeParm(ref loDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number,
                                ocop.copAttachments[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);

                            if (loDB.GetRowCount("COP_ATTACHMENTS", "COP_ID", loDs) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                    (CEnumerator.Modules.CCertificateOfPayment, 8, null));
                                lbValidationsOk = false;
                            }
                            #endregion validate duplicate row inserts

                            #region Validation depending on attachment type

                            // A plain document must already exist as a document. OBJECT_ID.Value
                            // throws for a null id, which ends in the catch block.
                            if (ocop.copAttachments[i].OBJECT_TYPE == (int)CEnumerator.ObjectType.PlainDocumentFile)
                            {
                                CDocument oCDocument = new CDocument(ref moBaton);

                                if (!oCDocument.IsDocumentExists(ocop.copAttachments[i].OBJECT_ID.Value))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 9, null));
                                    lbValidationsOk = false;
                                }
                            }
                            else if (ocop.copAttachments[i].OBJECT_TYPE ==
                                (int)CEnumerator.ObjectType.IntegratedFile)
                            {
                                #region Validation for Imagenow
                                // An integrated file passes in one of two ways: it has a positive
                                // OBJECT_ID that has a FILE_INDEX row, or, with no usable id, it
                                // has a non-empty FILE_NAME and FILE_URL. Both kinds of failure
                                // add message 10.
                                if (ocop.copAttachments[i].OBJECT_ID != null &&
                                    ocop.copAttachments[i].OBJECT_ID.Value > 0)
                                {
                                    loDs = new DataSet();
                                    CSQLManager.MakeParm(ref loDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Number,
                                        ocop.copAttachments[i].OBJECT_ID.Value.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualsOperator);
                                    if (loDB.GetRowCount("FILE_INDEX", "FILE_ID", loDs) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                    (CEnumerator.Modules.CCertificateOfPayment, 10, null));
                                        lbValidationsOk = false;
                                    }
                                }
                                else if (ocop.copAttachments[i].FILE_NAME == null ||
                                    ocop.copAttachments[i].FILE_URL == null ||
                                    ocop.copAttachments[i].FILE_NAME.Length <= 0 ||
                                    ocop.copAttachments[i].FILE_URL.Length <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 10, null));
                                    lbValidationsOk = false;
                                }
                                #endregion Validation for Imagenow

                                #region Attachment Description validation
                                // A description of at least one character is required for
                                // integrated files only; plain documents skip this check.
                                if (ocop.copAttachments[i].DESCRIPTION == null
                                    || ocop.copAttachments[i].DESCRIPTION.Length < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                                    (CEnumerator.Modules.CCertificateOfPayment, 28, null));
                                    lbValidationsOk = false;
                                }
                                #endregion Attachment Description validation
                            }

                            #endregion Validation depending on attachment type
                        }
                    }
                }
                #endregion Create and Submit operation attachments validation

                #region Create and Submit operation Commitments/ JOCs Validation
                // When the request carries objects, this block replaces the stored-amount check of
                // the else branch below; that branch runs only when no objects are sent.
                if (ocop.copObjects != null && ocop.copObjects.Count > 0)
                {
                    for (int i = 0; i < ocop.copObjects.Count; i++)
                    {
                        // Creating a JOC link fails if COP_OBJECTS already holds the same COP,
                        // object id and object type; break stops checking the remaining objects
                        // after the first such failure.
                        if (ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Create
                            && ocop.copObjects[i].OBJECT_TYPE == (int)CEnumerator.ObjectType.JOC)
                        {
                            #region for duplicate inserts
                            loDs = new DataSet();
                            CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                                    lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            CSQLManager.MakeParm(ref loDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number,
                                    ocop.copObjects[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            CSQLManager.MakeParm(ref loDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number,
                                    ocop.copObjects[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            if (loDB.GetRowCount("COP_OBJECTS", "COP_ID", loDs) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                        (CEnumerator.Modules.CCertificateOfPayment, 16, null));
                                lbValidationsOk = false;
                                break;
                            }
                            #endregion for duplicate inserts
                        }
                        else if (ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                        {
                            #region cop identity validation for object update
                            // Updating an object of any type requires the matching COP_OBJECTS row
                            // to exist; a missing row adds message 15 and also ends the loop.
                            loDs = new DataSet();
                            CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                                    lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            CSQLManager.MakeParm(ref loDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number,
                                    ocop.copObjects[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            CSQLManager.MakeParm(ref loDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number,
                                    ocop.copObjects[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            if (loDB.GetRowCount("COP_OBJECTS", "COP_ID", loDs) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 15, null));
                                lbValidationsOk = false;
                                break;
                            }
                            #endregion cop identity validation for object update
                        }
                        // The amount checks apply to created and updated JOC objects only once the
                        // duplicate or existence check above has passed, since a failure there
                        // leaves the loop.
                        if (ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Create
                            || ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                        {
                            if (ocop.copObjects[i].OBJECT_TYPE == (int)CEnumerator.ObjectType.JOC)
                            {
                                // A null or Decimal.MinValue certifying amount counts as not
                                // supplied, so no invoice checks run for that object.
                                if (ocop.copObjects[i].CERTIFYING_AMOUNT != null
                                    && ocop.copObjects[i].CERTIFYING_AMOUNT.Value != Decimal.MinValue)
                                {
                                    // GetJOCInvoiceAmount takes the object id and the resolved
                                    // commitment id. No row, or a null INVOICE_AMOUNT, adds
                                    // message 15 and stops the object loop.
                                    lcParamList = new List<string>();
                                    lcParamList.Add(ocop.copObjects[i].OBJECT_ID.ToString());
                                    lcParamList.Add(lnRefTranId.ToString());
                                    loInvDataSet = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                        (int)CEnumerator.Sql.GetJOCInvoiceAmount, lcParamList), false);
                                    if (loInvDataSet == null || loInvDataSet.Tables.Count == 0 ||
                                        loInvDataSet.Tables[0].Rows.Count == 0 ||
                                        loInvDataSet.Tables[0].Rows[0]["INVOICE_AMOUNT"] == DBNull.Value)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 15, null));
                                        lbValidationsOk = false; break;
                                    }
                                    // A single object may not certify more than its invoice
                                    // amount. For example, 1200 against an invoice of 1000 adds
                                    // message 37 and skips the cumulative check below.
                                    if (ocop.copObjects[i].CERTIFYING_AMOUNT.Value >
                                        Convert.ToDecimal(loInvDataSet.Tables[0].Rows[0]["INVOICE_AMOUNT"].ToString()))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 37, null));
                                        lbValidationsOk = false;
                                    }
                                    else
                                    {
                                        // The running total is checked only when the amount fits
                                        // the invoice: the amount already certified against the
                                        // invoice plus this request's amount must not exceed
                                        // INVOICE_AMOUNT from the same row. Example: 700 already
                                        // certified plus 400 requested is 1100, which is above
                                        // 1000, so the invoice reference is collected.
                                        lcParamList = new List<string>();
                                        lcParamList.Add(ocop.copObjects[i].OBJECT_ID.ToString());
                                        loInvDataSet = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                            (int)CEnumerator.Sql.GetJOCInvoiceCOAmount, lcParamList), false);
                                        if (loInvDataSet != null && loInvDataSet.Tables.Count > 0 &&
                                            loInvDataSet.Tables[0].Rows.Count > 0 && loInvDataSet.Tables[0].Rows[0]["INV_CERTIFYING_AMOUNT"] != DBNull.Value)
                                        {
                                            Decimal lnInvCOAmount = Convert.ToDecimal(loInvDataSet.Tables[0].Rows[0]["INV_CERTIFYING_AMOUNT"]);
                                            if ((lnInvCOAmount + ocop.copObjects[i].CERTIFYING_AMOUNT.Value) >
                                                Convert.ToDecimal(loInvDataSet.Tables[0].Rows[0]["INVOICE_AMOUNT"]))
                                            {
                                                // References are gathered rather than reported one
                                                // by one, so each failing invoice appears in a
                                                // single message after the loop; for example, A and
                                                // then B give "A, B".
                                                strJOCInvoiceRefNos +=
                                                    (strJOCInvoiceRefNos.Length > 0 ? ", " : "") +
                                                    loInvDataSet.Tables[0].Rows[0]["INVOICE_REF_NO"].ToString();
                                                lbValidationsOk = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Message 38 receives the joined reference list as its only parameter.
                    if (strJOCInvoiceRefNos.Length > 0)
                    {
                        lcParamList = new List<string>();
                        lcParamList.Add(strJOCInvoiceRefNos);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCertificateOfPayment, 38,
                            lcParamList));
                    }

                    // This check runs only when at least one object is not being deleted. The sum
                    // covers every object not being deleted with a positive certifying amount.
                    // For example, 300 + 500 = 800 is rejected against a certification
                    // amount of 750.
                    if (ocop.copObjects.Where(x => x.OPERATION_ID != (int)CEnumerator.OperationType.Delete)
                        .ToList().Count > 0)
                    {
                        // The lifted comparison CERTIFYING_AMOUNT > 0 is false for null, so .Value
                        // in the sum sees only objects with a positive amount.
                        if (ocop.copObjects.Where(x => x.OPERATION_ID != (int)CEnumerator.OperationType.Delete
                            && x.CERTIFYING_AMOUNT > 0)
                        .Sum(x => x.CERTIFYING_AMOUNT.Value) > lnCertAmount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 36, null));
                            lbValidationsOk = false;
                        }
                    }
                }
                #endregion Create and Submit operation Commitments/ JOCs Validation

                else
                {
                    #region Submit/ Cancel operation Commitments/ JOCs Validation
                    // When no objects are in the request, only Submit, Cancel and
                    // CancelForModification are checked against stored data; other operations skip
                    // this part.
                    if (ocop.copDetails.OPERATION_ID == (int)CEnumerator.OperationType.Submit ||
                        ocop.copDetails.OPERATION_ID == (int)CEnumerator.OperationType.Cancel ||
                        ocop.copDetails.OPERATION_ID == (int)CEnumerator.OperationType.CancelForModification)
                    {
                        #region JOC Invoices Validation
                        // Any row from GetJOCInvoicesCompletetyPaid blocks the operation; all
                        // returned INVOICE_REF_NO values are joined with "," into message 38.
                        lcParamList = new List<string>();
                        lcParamList.Add(lnJOCId.ToString());
                        loSubmitCODs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                           (int)CEnumerator.Sql.GetJOCInvoicesCompletetyPaid, lcParamList), false);
                        if (loSubmitCODs != null && loSubmitCODs.Tables.Count > 0 &&
                            loSubmitCODs.Tables[0].Rows.Count > 0)
                        {
                            EnumerableRowCollection<string> invRefNoCol =
                                    loSubmitCODs.Tables[0].AsEnumerable().Select(r => r["INVOICE_REF_NO"].ToString());
                            strJOCInvoiceRefNos = string.Join(",", invRefNoCol);
                            lcParamList = new List<string>();
                            lcParamList.Add(strJOCInvoiceRefNos);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCertificateOfPayment, 38,
                                lcParamList));
                            lbValidationsOk = false;
                        }
                        #endregion JOC Invoices Validation

                        #region JOC Amounts Splitup Validation
                        // Sums CERTIFYING_AMOUNT over the stored COP_OBJECTS rows of this COP. A
                        // failed read adds message 15; otherwise a total above the certification
                        // amount adds message 36. For example, stored amounts of 400 and 500 give
                        // 900, which is above 750.
                        loDs = new DataSet();
                        CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                            lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                        if (loDB.GetFieldValue("COP_OBJECTS", "SUM(CERTIFYING_AMOUNT)",
                            ref lnCOPAmountTotal, loDs) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 15, null));
                            lbValidationsOk = false;
                        }
                        else if (lnCOPAmountTotal > lnCertAmount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 36, null));
                            lbValidationsOk = false;
                        }
                        #endregion JOC Amounts Splitup Validation
                    }
                    #endregion Submit/ Cancel operation Commitments/ JOCs Validation
                }

                #region Bank Instrument detail validation
                // Only bank instrument rows that carry an id are checked, and each must belong to
                // this COP in COP_BANK_INSTRUMENT_DTL; rows without an id pass. The first unknown
                // id adds message 31 and stops the loop.
                if (ocop.copBankInstrumentDetails != null && ocop.copBankInstrumentDetails.Count > 0)
                {
                    for (int i = 0; i < ocop.copBankInstrumentDetails.Count; i++)
                    {
                        if (ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID != null)
                        {
                            loDs = new DataSet();
                            CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                                    lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                            CSQLManager.MakeParm(ref loDs, "COP_BANK_INSTRUMENT_DTL_ID", CEnumerator.DBManager.DataTypes.Number,
                                    ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualsOperator);
                            if (loDB.GetRowCount("COP_BANK_INSTRUMENT_DTL", "COP_BANK_INSTRUMENT_DTL_ID", loDs) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 31, null));
                                lbValidationsOk = false;
                                break;
                            }
                        }
                    }
                }
                #endregion Bank Instrument detail validation

                #region Prepare Temp list for COPItems
                // lcOPItems becomes the item set as it would look after this request: stored items
                // first, then the request's deletes, updates and creates applied in that order.
                // The quantity checks below run on this merged list, not on the request alone.
                lcOPItems = new List<TempCOPItems>();
                lcParamList = new List<string>();
                lcParamList.Add(lnJOCId.ToString());
                lcParamList.Add(string.Empty);
                loCODs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                        (int)CEnumerator.Sql.GetCOPItems, lcParamList), false);
                // A missing result set is fatal: message 24 is added and the method returns
                // Failure without the item checks. An empty table is fine and just leaves the list
                // empty.
                if (loCODs == null || loCODs.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCertificateOfPayment, 24,
                        null));
                    lbValidationsOk = false;
                    return lnReturnCode;
                }
                if (loCODs.Tables.Count > 0 && loCODs.Tables[0].Rows.Count > 0)
                {
                    // Field<Int32> for COP_ITEM_ID and COMMITMENT_BOQ_ID throws on a database
                    // null, while the nullable columns keep their nulls.
                    lcOPItems.AddRange(loCODs.Tables[0].AsEnumerable()
                        .Select(x => new TempCOPItems
                        {
                            COP_ITEM_ID = x.Field<Int32>("COP_ITEM_ID"),
                            COMMITMENT_BOQ_ID = x.Field<Int32>("COMMITMENT_BOQ_ID"),
                            JMS_ITEM_ID = x.Field<Int32?>("JMS_ITEM_ID"),
                            OPENING_QUANTITY = x.Field<Decimal?>("OPENING_QUANTITY"),
                            QUANTITY = x.Field<Decimal?>("QUANTITY"),
                            ITEM_SLNO = x.Field<Int32?>("ITEM_SLNO")
                        }));
                }
                if (ocop.copItems != null && ocop.copItems.Count > 0)
                {
                    for (int i = 0; i < ocop.copItems.Count; i++)
                    {
                        // A delete drops the stored item with the same COP_ITEM_ID. An id that is
                        // not in the list is ignored, and SingleOrDefault throws if two list
                        // entries share the id.
                        if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Delete)
                        {
                            if (lcOPItems != null && lcOPItems.Count > 0)
                            {
                                TempCOPItems lcRemoveTemp = lcOPItems
                                       .SingleOrDefault(r => r.COP_ITEM_ID == ocop.copItems[i].COP_ITEM_ID);
                                if (lcRemoveTemp != null)
                                {
                                    lcOPItems.Remove(lcRemoveTemp);
                                }
                            }
                        }
                        else if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                        {
                            // Select is lazy, so the trailing ToList is what runs the lambda and
                            // writes the new values into the matching items. Null or
                            // Decimal.MinValue quantities become 0, and ITEM_SLNO.Value throws
                            // when ITEM_SLNO is null.
                            lcOPItems.Where(x => x.COP_ITEM_ID == ocop.copItems[i].COP_ITEM_ID.Value)
                                .ToList().Select(u =>
                                {
                                    u.OPENING_QUANTITY = ocop.copItems[i].OPENING_QUANTITY != null &&
                                        ocop.copItems[i].OPENING_QUANTITY.Value != Decimal.MinValue ? ocop.copItems[i].OPENING_QUANTITY.Value : 0;
                                    u.QUANTITY = ocop.copItems[i].QUANTITY != null &&
                                        ocop.copItems[i].QUANTITY.Value != Decimal.MinValue ? ocop.copItems[i].QUANTITY.Value : 0;
                                    u.ITEM_SLNO = ocop.copItems[i].ITEM_SLNO.Value;
                                    return u;
                                }).ToList();
                        }
                    }
                    // Creates are appended in a second pass, after all deletes and updates, so a
                    // delete or update in the same request never touches a newly created item.
                    if (ocop.copItems != null && ocop.copItems.Count > 0)
                    {
                        for (int i = 0; i < ocop.copItems.Count; i++)
                        {
                            if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Create)
                            {
                                // New items keep the request's nullable values as sent; unlike
                                // updates, a Decimal.MinValue here is not replaced by 0.
                                lcOPItems.Add(new TempCOPItems
                                {
                                    COP_ITEM_ID = ocop.copItems[i].COP_ITEM_ID,
                                    COMMITMENT_BOQ_ID = ocop.copItems[i].COMMITMENT_BOQ_ID,
                                    JMS_ITEM_ID = ocop.copItems[i].JMS_ITEM_ID,
                                    OPENING_QUANTITY = ocop.copItems[i].OPENING_QUANTITY,
                                    QUANTITY = ocop.copItems[i].QUANTITY,
                                    ITEM_SLNO = ocop.copItems[i].ITEM_SLNO
                                });
                            }
                        }
                        // Third pass: request items are checked one at a time against stored rows.
                        // Each failure adds a message tagged with the item's ITEM_SLNO, and
                        // continue skips the rest of that item's checks.
                        for (int i = 0; i < ocop.copItems.Count; i++)
                        {
                            lnJMSItemQty = -1; lnORQty = -1;
                            // Any item that carries a COP_ITEM_ID, whatever its operation, must
                            // already exist in COP_ITEMS for this COP; otherwise it gets message
                            // 18.
                            if (ocop.copItems[i].COP_ITEM_ID != null)
                            {
                                loDs = new DataSet();
                                CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                                        lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                                CSQLManager.MakeParm(ref loDs, "COP_ITEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                        ocop.copItems[i].COP_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                                if (loDB.GetRowCount("COP_ITEMS", "COP_ID", loDs) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                                    (CEnumerator.Modules.CCertificateOfPayment, 18, null),
                                                    "ValidateManageCOP", 110,
                                                    ocop.copItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                    continue;
                                }
                            }
                            // A created item may not repeat a stored row with the same COP, BOQ id
                            // and JMS item. A null JMS item is matched through
                            // ISNULL(JMS_ITEM_ID,-1) = -1, so stored rows without a JMS item count
                            // as the same.
                            if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Create)
                            {
                                loDs = new DataSet();
                                CSQLManager.MakeParm(ref loDs, "COP_ID", CEnumerator.DBManager.DataTypes.Number,
                                        lnJOCId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                                CSQLManager.MakeParm(ref loDs, "COMMITMENT_BOQ_ID", CEnumerator.DBManager.DataTypes.Number,
                                        ocop.copItems[i].COMMITMENT_BOQ_ID.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualsOperator);
                                if (ocop.copItems[i].JMS_ITEM_ID != null)
                                {
                                    CSQLManager.MakeParm(ref loDs, "JMS_ITEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                        ocop.copItems[i].JMS_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref loDs, "ISNULL(JMS_ITEM_ID,-1)", CEnumerator.DBManager.DataTypes.Number,
                                     "-1", CEnumerator.DBManager.DBOperators.EqualsOperator);
                                }
                                if (loDB.GetRowCount("COP_ITEMS", "COP_ID", loDs) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 17, null),
                                                "ValidateManageCOP", 110,
                                                ocop.copItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                    continue;
                                }

                                // A created item must carry a quantity; without one it gets
                                // message 19 and no JMS check.
                                if (ocop.copItems[i].QUANTITY == null)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 19, null),
                                                "ValidateManageCOP", 110,
                                                ocop.copItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                    continue;
                                }

                                #region Validation against JMS item
                                // When a JMS item is given, GetJMSItemForCommitmentItem must
                                // return a row for the commitment, the BOQ id and the JMS item;
                                // otherwise message 20 is added.
                                if (ocop.copItems[i].JMS_ITEM_ID != null)
                                {
                                    lcParamList = new List<string>();
                                    lcParamList.Add(lnRefTranId.ToString());
                                    lcParamList.Add(ocop.copItems[i].COMMITMENT_BOQ_ID.ToString());
                                    lcParamList.Add(ocop.copItems[i].JMS_ITEM_ID.ToString());
                                    loJMSDs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                                        (int)CEnumerator.Sql.GetJMSItemForCommitmentItem, lcParamList), false);
                                    if (loJMSDs == null || loJMSDs.Tables.Count == 0 ||
                                        loJMSDs.Tables[0].Rows.Count == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                    (CEnumerator.Modules.CCertificateOfPayment, 20, null),
                                                    "ValidateManageCOP", 110,
                                                    ocop.copItems[i].ITEM_SLNO.Value);
                                        lbValidationsOk = false;
                                        continue;
                                    }
                                }
                                #endregion Validation against JMS item
                            }
                            // For creates and updates, a supplied quantity must be positive: 0 or
                            // -5 adds message 19, while a null quantity on an update passes this
                            // check.
                            if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Create
                                || ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                            {
                                if (ocop.copItems[i].QUANTITY != null && ocop.copItems[i].QUANTITY.Value <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 19, null),
                                            "ValidateManageCOP", 110,
                                            ocop.copItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                }
                            }
                        }
                    }
                }
                #endregion Prepare Temp list for COPItems

                #region Validate Quantities

                // Two passes over the merged list run in a fixed order. The first records
                // ORIGINAL_OPENING_QUANTITY, which the second reads with .Value for items that are
                // not rate-only. Where the first pass did not set it, that .Value throws and the
                // catch block reports Failure.
                if (lcOPItems != null && lcOPItems.Count > 0)
                {
                    #region Validate Quantities against Opening quantity

                    for (int i = 0; i < lcOPItems.Count; i++)
                    {
                        // The counters are reset for each item so that values from the previous
                        // item do not carry over.
                        lnJMSItemQty = -1; lnORQty = -1;
                        lnCOPQty = -1; lnIsRateOnlyItem = 0;

                        // Items lacking either QUANTITY or OPENING_QUANTITY are skipped here, so
                        // they never get ORIGINAL_OPENING_QUANTITY.
                        if (lcOPItems[i].QUANTITY != null && lcOPItems[i].OPENING_QUANTITY != null)
                        {
                            loCertifiedOnFormatted = string.Empty;
                            // With a certified date, the opening quantity is checked as of that
                            // date; without one, loCertifiedOnFormatted stays empty and the query
                            // gets an empty third parameter.
                            if (ocop.copDetails.CERTIFIED_ON != null &&
                                ocop.copDetails.CERTIFIED_ON != DateTime.MinValue)
                            {
                                // The certified date must be earlier than the day returned by
                                // loTools.GetDate; a date on or after it adds message 32 and
                                // returns Failure at once. If that text does not parse,
                                // loCertifiedOn is DateTime.MinValue and every certified date
                                // fails.
                                DateTime.TryParse(loTools.GetDate(CEnumerator.TimeAccuracy.Days), out loCertifiedOn);
                                if (ocop.copDetails.CERTIFIED_ON.Value >= loCertifiedOn)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                 (CEnumerator.Modules.CCertificateOfPayment, 32, null));
                                    return lnReturnCode;
                                }
                                lcParamList = new List<string>();
                                // The date is written with the en-US culture as a four-digit year,
                                // an abbreviated English month name and a two-digit day, so the
                                // text does not depend on the server culture.
                                // GetWorkCompletedDateFormat wraps it in SQL text, whose single
                                // quotes are replaced by a marker string before it becomes the
                                // query's third parameter.
                                lcParamList.Add(Convert.ToDateTime(ocop.copDetails.CERTIFIED_ON.ToString())
                                                .ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                                loCertifiedOnFormatted = CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                       (int)CEnumerator.Sql.GetWorkCompletedDateFormat,
                                        lcParamList).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                            }

                            // A missing or non-positive JMS item is sent as -1 to
                            // GetCOCTotalQtyForJOItem.
                            lcParamList = new List<string>();
                            lcParamList.Add(lcOPItems[i].COMMITMENT_BOQ_ID.ToString());
                            lcParamList.Add(lcOPItems[i].JMS_ITEM_ID != null &&
                                lcOPItems[i].JMS_ITEM_ID.Value > 0 ?
                                lcOPItems[i].JMS_ITEM_ID.ToString() : "-1");
                            lcParamList.Add(loCertifiedOnFormatted);
                            loPODs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                            (int)CEnumerator.Sql.GetCOCTotalQtyForJOItem,
                                        lcParamList), false);
                            // A missing result set adds message 5; no row, or an empty COP_QTY,
                            // leaves the item unchecked and without ORIGINAL_OPENING_QUANTITY.
                            if (loPODs == null || loPODs.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 5, null),
                                                "ValidateManageCOP", 110,
                                                lcOPItems[i].ITEM_SLNO.Value);
                                lbValidationsOk = false;
                            }
                            else if (loPODs.Tables[0].Rows.Count > 0 &&
                                loPODs.Tables[0].Rows[0]["COP_QTY"] != DBNull.Value &&
                                loPODs.Tables[0].Rows[0]["COP_QTY"].ToString().Length > 0)
                            {
                                // The opening quantity may not be below the quantity already
                                // certified. Example: an opening of 8 against a COP_QTY of 10
                                // fails, with message 30 when a certified date is given and
                                // message 35 otherwise; both carry the 10 as a default value hint.
                                if (lcOPItems[i].OPENING_QUANTITY < Convert.ToDecimal(loPODs.Tables[0].Rows[0]["COP_QTY"]))
                                {
                                    if (ocop.copDetails.CERTIFIED_ON != null &&
                                ocop.copDetails.CERTIFIED_ON != DateTime.MinValue)
                                    {
                                        lcParamList = new List<string>();
                                        lcParamList.Add(loPODs.Tables[0].Rows[0]["COP_QTY"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 30, lcParamList),
                                                "ValidateManageCOP", 110,
                                                lcOPItems[i].ITEM_SLNO.Value,
                                                "Default value:" + loPODs.Tables[0].Rows[0]["COP_QTY"].ToString());
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                (CEnumerator.Modules.CCertificateOfPayment, 35, null),
                                                "ValidateManageCOP", 110,
                                                lcOPItems[i].ITEM_SLNO.Value,
                                                "Default value:" + loPODs.Tables[0].Rows[0]["COP_QTY"].ToString());
                                    }
                                    lbValidationsOk = false;
                                }
                                // Recorded whether or not the check passed, because the second
                                // pass reads it for every item that is not rate-only.
                                lcOPItems[i].ORIGINAL_OPENING_QUANTITY =
                                    Convert.ToDecimal(loPODs.Tables[0].Rows[0]["COP_QTY"].ToString());
                            }
                        }
                    }

                    #endregion Validate Quantities against Opening quantity

                    #region Validate Quantities against total quantity
                    // Second pass: each item's requested total is checked against the commitment
                    // or JMS quantity and, when a certified date is given, against completed work.
                    for (int i = 0; i < lcOPItems.Count; i++)
                    {
                        lnJMSItemQty = -1; lnORQty = -1;
                        lnCERTIFIED_AMOUNT = 0;
                        lnCOPQty = -1; lnIsRateOnlyItem = 0;

                        // Items without QUANTITY are skipped entirely in this pass.
                        if (lcOPItems[i].QUANTITY != null)
                        {
                            // The requested total counts the opening quantity only when it is
                            // positive. Example: QUANTITY 4 with OPENING_QUANTITY 6 gives 10; with
                            // OPENING_QUANTITY -2 or null it gives 4.
                            lnCERTIFIED_AMOUNT = lcOPItems[i].QUANTITY.Value + (lcOPItems[i].OPENING_QUANTITY != null &&
                                lcOPItems[i].OPENING_QUANTITY.Value > 0 ? lcOPItems[i].OPENING_QUANTITY.Value : 0);
                            lcParamList = new List<string>();
                            lcParamList.Add(lnRefTranId.ToString());
                            lcParamList.Add(lcOPItems[i].COMMITMENT_BOQ_ID.ToString());
                            lcParamList.Add(lcOPItems[i].JMS_ITEM_ID != null ?
                                            lcOPItems[i].JMS_ITEM_ID.ToString() : "-1");
                            // GetCOCTotalQtyForCommitmentItem must return a row; if it returns
                            // none, message 5 is added and the item is skipped.
                            loCODs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                                (int)CEnumerator.Sql.GetCOCTotalQtyForCommitmentItem,
                                                lcParamList), false);
                            if (loCODs == null || loCODs.Tables.Count == 0 || loCODs.Tables[0].Rows.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 5, null),
                                            "ValidateManageCOP", 110,
                                            lcOPItems[i].ITEM_SLNO.Value);
                                lbValidationsOk = false;
                                continue;
                            }

                            // IS_RATE_ONLY_ITEM "1" selects the JMS-based check; any other value
                            // reads COMMITMENT_QTY and checks against the commitment quantity.
                            if (loCODs.Tables[0].Rows[0]["IS_RATE_ONLY_ITEM"].ToString() == "1")
                            {
                                lnIsRateOnlyItem = 1;
                            }
                            else
                            {
                                lnIsRateOnlyItem = 0;
                                lnORQty = Convert.ToDecimal(loCODs.Tables[0].Rows[0]["COMMITMENT_QTY"].ToString());
                            }

                            if (lnIsRateOnlyItem == 1)
                            {
                                // For rate-only items, a null JMS_ITEM_QTY leaves lnJMSItemQty at
                                // -1, which turns off both JMS checks in this branch.
                                if (loCODs.Tables[0].Rows[0]["JMS_ITEM_QTY"] != DBNull.Value)
                                {
                                    lnJMSItemQty = Convert.ToDecimal(loCODs.Tables[0].Rows[0]["JMS_ITEM_QTY"].ToString());
                                }
                                if (loCODs.Tables[0].Rows[0]["JMS_COP_ITEM_QTY"] != DBNull.Value)
                                {
                                    lnCOPQty = Convert.ToDecimal(loCODs.Tables[0].Rows[0]["JMS_COP_ITEM_QTY"].ToString());
                                }
                                // First the item alone, then all merged items on the same BOQ id,
                                // must stay within the JMS quantity. Example: with a JMS quantity
                                // of 100, an item asking 70 passes alone, but if a second item on
                                // the same BOQ asks 40, the group sum of 110 fails. The message
                                // parameter is the JMS quantity minus JMS_COP_ITEM_QTY, for
                                // example 100 − 60 = 40.
                                if (lnJMSItemQty != -1 && lnCERTIFIED_AMOUNT > lnJMSItemQty)
                                {
                                    lcParamList = new List<string>();
                                    lcParamList.Add((lnJMSItemQty - lnCOPQty).ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                        (CEnumerator.Modules.CCertificateOfPayment, 23, lcParamList),
                                        "ValidateManageCOP", 110,
                                        lcOPItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                }
                                else
                                {
                                    // In this group sum a null opening quantity counts as 0, so
                                    // the group total may differ from lnCERTIFIED_AMOUNT, which
                                    // also drops negative openings.
                                    lnSORCompletedLatestQty = lcOPItems.Where
                                        (b => b.COMMITMENT_BOQ_ID.Value == lcOPItems[i].COMMITMENT_BOQ_ID.Value).
                                        Sum(x => (x.OPENING_QUANTITY ?? 0) + x.QUANTITY.Value);

                                    if (lnJMSItemQty != -1 && lnSORCompletedLatestQty > lnJMSItemQty)
                                    {
                                        lcParamList = new List<string>();
                                        lcParamList.Add((lnJMSItemQty - lnCOPQty).ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 23, lcParamList),
                                            "ValidateManageCOP", 110,
                                            lcOPItems[i].ITEM_SLNO.Value);
                                        lbValidationsOk = false;
                                    }
                                }
                            }
                            else
                            {
                                // A null COP_QTY leaves lnCOPQty at -1 in the sums below.
                                if (loCODs.Tables[0].Rows[0]["COP_QTY"] != DBNull.Value)
                                {
                                    lnCOPQty = Convert.ToDecimal(loCODs.Tables[0].Rows[0]["COP_QTY"].ToString());
                                }

                                // The stored certified quantity, minus this item's stored opening
                                // quantity, plus the requested total must fit the commitment
                                // quantity. Example: COP_QTY 50, original opening 20 and a request
                                // of 40 give 50 − 20 + 40 = 70, which exceeds a commitment of 60,
                                // so message 21 gets 60 − 50 = 10.
                                if (lnCOPQty - lcOPItems[i].ORIGINAL_OPENING_QUANTITY.Value
                                    + lnCERTIFIED_AMOUNT > lnORQty)
                                {
                                    lcParamList = new List<string>();
                                    lcParamList.Add((lnORQty - lnCOPQty).ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 21, lcParamList),
                                            "ValidateManageCOP", 110,
                                            lcOPItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                }
                                else
                                {
                                    // The same rule is then applied to the whole BOQ group.
                                    // Example: COP_QTY 50 and two items with original openings of
                                    // 10 each give remainAmount 30; requested totals of 15 and 20
                                    // give 35; 30 + 35 = 65 exceeds 60 and adds message 21.
                                    remainAmount = lnCOPQty - lcOPItems
                                        .Where(b => b.COMMITMENT_BOQ_ID.Value ==
                                        lcOPItems[i].COMMITMENT_BOQ_ID.Value)
                                        .Sum(x => x.ORIGINAL_OPENING_QUANTITY.Value);

                                    lnSORCompletedLatestQty = lcOPItems.Where
                                        (b => b.COMMITMENT_BOQ_ID.Value == lcOPItems[i].COMMITMENT_BOQ_ID.Value).
                                        Sum(x => x.OPENING_QUANTITY.Value + x.QUANTITY.Value);

                                    if (remainAmount + lnSORCompletedLatestQty > lnORQty)
                                    {
                                        lcParamList = new List<string>();
                                        lcParamList.Add((lnORQty - lnCOPQty).ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.CCertificateOfPayment, 21, lcParamList),
                                            "ValidateManageCOP", 110,
                                            lcOPItems[i].ITEM_SLNO.Value);
                                        lbValidationsOk = false;
                                    }
                                }
                            }

                            // Items linked to a JMS item are also checked against
                            // JMS_DTL.APPROVED_QTY for that JMS item and BOQ id; a failed read
                            // adds message 20 and skips the certified-date check.
                            if (lcOPItems[i].JMS_ITEM_ID != null)
                            {
                                loDs = new DataSet();
                                CSQLManager.MakeParm(ref loDs, "JMS_ITEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                        lcOPItems[i].JMS_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                                CSQLManager.MakeParm(ref loDs, "COMMITMENT_BOQ_ID", CEnumerator.DBManager.DataTypes.Number,
                                        lcOPItems[i].COMMITMENT_BOQ_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                                if (loDB.GetFieldValue("JMS_DTL", "APPROVED_QTY", ref lnJMSItemQty, loDs) !=
                                        CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                        (CEnumerator.Modules.CCertificateOfPayment, 20, null),
                                        "ValidateManageCOP", 110,
                                        lcOPItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                    continue;
                                }
                                else if (lnCERTIFIED_AMOUNT > lnJMSItemQty)
                                {
                                    lnJMSCOPItemQty = 0;
                                    if (loCODs.Tables[0].Rows[0]["JMS_COP_ITEM_QTY"] != DBNull.Value)
                                    {
                                        lnJMSCOPItemQty = Convert.ToDecimal(loCODs.Tables[0].Rows[0]["JMS_COP_ITEM_QTY"].ToString());
                                    }
                                    lcParamList = new List<string>();
                                    // lnJMSCOPItemQty is 0 when this row has no certified JMS
                                    // quantity.
                                    lcParamList.Add((lnJMSItemQty - lnJMSCOPItemQty).ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                        (CEnumerator.Modules.CCertificateOfPayment, 22, lcParamList),
                                        "ValidateManageCOP", 110,
                                        lcOPItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                }
                            }

                            // add validation for commitments approved in cop, amount applying should not exceed approved amount
                            if (ocop.copDetails.CERTIFIED_ON != null &&
                                ocop.copDetails.CERTIFIED_ON != DateTime.MinValue)
                            {
                                // GetWorkCompletedQtyCheck takes the BOQ id, the JMS item (or -1)
                                // and the certified date in the same en-US format. A missing
                                // result set adds message 5; no row, or an empty COP_QTY, skips
                                // the check.
                                lcParamList = new List<string>();
                                lcParamList.Add(lcOPItems[i].COMMITMENT_BOQ_ID.ToString());
                                lcParamList.Add(lcOPItems[i].JMS_ITEM_ID != null ?
                                                lcOPItems[i].JMS_ITEM_ID.ToString() : "-1");
                                lcParamList.Add(Convert.ToDateTime(ocop.copDetails.CERTIFIED_ON.ToString())
                                    .ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                                loCODs = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CCertificateOfPayment,
                                (int)CEnumerator.Sql.GetWorkCompletedQtyCheck,
                                lcParamList), false);
                                if (loCODs == null || loCODs.Tables.Count == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage
                                    (CEnumerator.Modules.CCertificateOfPayment, 5, null),
                                    "ValidateManageCOP", 110,
                                    lcOPItems[i].ITEM_SLNO.Value);
                                    lbValidationsOk = false;
                                }
                                else if (loCODs.Tables[0].Rows.Count > 0 &&
                                    loCODs.Tables[0].Rows[0]["COP_QTY"] != DBNull.Value &&
                                    loCODs.Tables[0].Rows[0]["COP_QTY"].ToString().Length > 0)
                                {
                                    // The requested total may not exceed that COP_QTY. For
                                    // example, a request of 12 against 10 adds message 29 with 10
                                    // as its parameter.
                                    if (lnCERTIFIED_AMOUNT > Convert.ToDecimal(loCODs.Tables[0].Rows[0]["COP_QTY"]))
                                    {
                                        lcParamList = new List<string>();
                                        lcParamList.Add(loCODs.Tables[0].Rows[0]["COP_QTY"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                        (CEnumerator.Modules.CCertificateOfPayment, 29, lcParamList),
                                        "ValidateManageCOP", 110,
                                        lcOPItems[i].ITEM_SLNO.Value);
                                        lbValidationsOk = false;
                                    }
                                }
                            }
                        }
                    }
                    #endregion Validate Quantities against total quantity

                }
                #endregion Validate Quantities

                // Success is reached only when no check cleared lbValidationsOk and no early
                // return or exception occurred.
                if (lbValidationsOk)
                {
                    lnReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception err)
            {
                // Any exception, such as a .Value on a null field or a failed conversion, ends
                // validation with message 1 carrying the exception text, and lnReturnCode stays
                // Failure.
                lcParamList = new List<string>();
                lcParamList.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCertificateOfPayment, 1,
                    lcParamList));
            }
            finally
            {
                // Runs on every exit and writes the Exit diagnosis before the local references are
                // dropped.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiag = null;
                loDB = null;
                lcParamList = null;
            }
            return lnReturnCode;
        }
        #endregion ValidateManageCOP
    }
}
