/*
 * Groups rows of CONSOLIDATED_MAIL_DTLS into one queued mail per set of process ids that share
 * object type, operation type and recipient string, and writes a status back onto the matching
 * INPUT_MAIN rows. Two dispatchers pass a mail operation to CDocument, one to fetch an input
 * schema and one to run a bulk send. ConfigureMailSettings builds one update statement per mail
 * operation, for the user or for the whole system, and runs them in a single ExecuteSQL call;
 * GetMailSettings reads them back. Every method reports through the shared moBaton message list
 * and wraps its work in entry and exit diagnosis calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using CEnumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Public_Methods

        #region Send_Consolidated_Mail

        /// <summary>
        /// Needs INPUT_MAIN with a PROCESS_ID column and a CONSOLIDATED_MAIL_DTLS table. It returns
        /// SUCCESS only if no group failed. Every INPUT_MAIN row found for a handled group gets
        /// _PROCESS_STATUS_ 1 when queued, or -1 plus _NUCLEUS_ERROR_MESSAGE_ when its group
        /// failed.
        /// </summary>
        public CEnumerator.ReturnCode ConsolidateAndSendMail(ref DataSet roDsInput, ref string rsErr)
        {
            CTools roTools = null;
            CDocument oDocument = null;
            CUtility oUtility = null;
            // Besides being the result, this carries the outcome of
            // GetDocumentModificationMailDetails into the check below. On the first group, a row
            // whose OPERATION_ID is not 44 therefore still sees FAILURE and is marked failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> asTempErrors = null;
            List<string> asObjectIds = null;
            List<string> asProcessIds = null;
            List<string> asCleanedProcessIds = null;
            List<string>[] asRecipientIds = null;
            DataSet roDsMailParams = null;
            DataRow[] rows = null;
            DataRow drTemp = null;
            string sRecipients = string.Empty;
            string sMailBody = string.Empty;
            string sMailSubject = string.Empty;
            int iObjectId = 0, iObjectType = 0, iProcesssId = 0, iOpId = 0, iOpType = 0;
            // Stays true until some group fails. One failed group makes the method return FAILURE,
            // even though other groups may already be queued and marked 1.
            bool bErrorFlag = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                roTools = new CTools(ref moBaton);
                oDocument = new CDocument(ref moBaton);

                // Only the table and column names are checked here. The detail columns read later
                // are not checked, and a missing one throws into the catch below.
                if (roDsInput == null || roDsInput.Tables.Contains("INPUT_MAIN") == false || roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") == false || (roDsInput.Tables.Contains("CONSOLIDATED_MAIL_DTLS") == false))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                    eReturnCode = CEnumerator.ReturnCode.FAILURE; /// Input Consolidate Mail table not present Exit program
                    return (eReturnCode);
                }

                // An empty detail table skips all grouping. The method then still accepts changes
                // and returns SUCCESS, because bErrorFlag is never cleared.
                if (roDsInput.Tables["CONSOLIDATED_MAIL_DTLS"].Rows.Count > 0)
                {
                    /// Initialize the lists
                    asCleanedProcessIds = new List<String>();
                    // The detail rows are read and selected from this merged copy, while statuses
                    // are written to roDsInput's own INPUT_MAIN rows.
                    roDsMailParams = new DataSet();
                    roDsMailParams.Merge(roDsInput);

                    // Indexed in step with the detail rows. Later the loop over k reads entry k,
                    // so each mail uses the recipient list of its group's first row.
                    asRecipientIds = new List<string>[roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows.Count];
                    for (int i = 0; i < roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows.Count; i++)
                    {
                        sRecipients = "";
                        asRecipientIds[i] = new List<string>();
                        sRecipients = roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[i]["RECIPIENTS"].ToString();
                        if (sRecipients.Length > 0)
                        {
                            // Splits on commas and keeps each distinct entry once, in first-seen
                            // order. For example, "a,b,a" gives [a, b]. Entries are not trimmed,
                            // so "a, b" gives "a" and " b". An empty entry from "a,,b" is kept and
                            // later skipped by the length check.
                            if (sRecipients.Contains(",") == true)
                            {
                                foreach (var sTempRecipient in sRecipients.Split(','))
                                {
                                    if (!asRecipientIds[i].Contains(sTempRecipient))
                                    {
                                        asRecipientIds[i].Add(sTempRecipient);
                                    }
                                }
                            }
                            else
                            {
                                if (!asRecipientIds[i].Contains(sRecipients))
                                {
                                    asRecipientIds[i].Add(sRecipients);
                                }
                            }
                        }
                    }
                    /// To clean consolidated mails
                    for (int k = 0; k < roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows.Count; k++)
                    {
                        sRecipients = "";
                        asObjectIds = new List<string>();
                        asProcessIds = new List<string>();
                        // TryParse sets the value to 0 when the text is not a number, so such rows
                        // group under process id 0 or object id 0.
                        int.TryParse(roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[k]["PROCESS_ID"].ToString(), out iProcesssId);
                        int.TryParse(roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[k]["OBJECT_ID"].ToString(), out iObjectId);
                        int.TryParse(roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[k]["OBJECT_TYPE"].ToString(), out iObjectType);
                        int.TryParse(roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[k]["OPERATION_ID"].ToString(), out iOpId);
                        int.TryParse(roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[k]["OPERATION_TYPE"].ToString(), out iOpType);
                        
                        // asCleanedProcessIds spans the whole loop, so each process id joins at
                        // most one mail. For example, with rows P1 and P2 both (type 5, op 2,
                        // "a,b") and P3 (type 5, op 2, "c"): k=0 sends one mail for P1+P2, k=1 is
                        // skipped because P2 is already cleaned, and k=2 sends P3 alone.
                        if (!asCleanedProcessIds.Contains(iProcesssId.ToString()))
                        {
                            asCleanedProcessIds.Add(iProcesssId.ToString());
                            asProcessIds.Add(iProcesssId.ToString());
                            asObjectIds.Add(iObjectId.ToString());
                            sRecipients = roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Rows[k]["RECIPIENTS"].ToString();
                            // A row with empty RECIPIENTS is still marked cleaned, but it sends
                            // nothing and its INPUT_MAIN status is left unset.
                            if (sRecipients.Length > 0)
                            {
                                // The filter matches other process ids with the same OBJECT_TYPE
                                // and OPERATION_TYPE and exactly the same RECIPIENTS text, run
                                // through roTools.CompileSQL. So "a,b" and "b,a" form separate
                                // groups. OPERATION_ID and OBJECT_ID are not compared, and the
                                // group uses row k's values for both.
                                rows = roDsMailParams.Tables["CONSOLIDATED_MAIL_DTLS"].Select("PROCESS_ID <>" + iProcesssId + " AND OBJECT_TYPE =" + iObjectType + " AND OPERATION_TYPE =" + iOpType + " AND RECIPIENTS = '" + roTools.CompileSQL(sRecipients) + "'");
                                if (rows != null && rows.Length > 0)
                                {
                                    for (int l = 0; l < rows.Length; l++)
                                    {
                                        // Rows already taken by an earlier group are not pulled in
                                        // again, so which group a row lands in depends on row
                                        // order.
                                        if (!asCleanedProcessIds.Contains(rows[l]["PROCESS_ID"].ToString()))
                                        {
                                            asCleanedProcessIds.Add(rows[l]["PROCESS_ID"].ToString());
                                            asProcessIds.Add(rows[l]["PROCESS_ID"].ToString());
                                            asObjectIds.Add(rows[l]["OBJECT_ID"].ToString());
                                        }
                                    }
                                }

                                // Only operation id 44 fills the subject and body. It passes every
                                // object id in the group, and the operation type is cast to the
                                // document modification type.
                                if (iOpId == 44)
                                {
                                    eReturnCode = oDocument.GetDocumentModificationMailDetails(asObjectIds, (CEnumerator.Document.ModificationType)iOpType, ref sMailSubject, ref sMailBody);
                                }

                                if (eReturnCode == CEnumerator.ReturnCode.SUCCESS)
                                {
                                    // A fresh dataset per group, filled with the ADD_MAIL_TO_QUEUE
                                    // input layout. The main row and recipient rows below are
                                    // added to it.
                                    DataSet oDsInput = new DataSet();
                                    /// To get mail schema.
                                    if (GetInputSchema(CEnumerator.Mail.Operations.ADD_MAIL_TO_QUEUE, ref oDsInput) == CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        drTemp = null;
                                        /// Input for send mail
                                        drTemp = oDsInput.Tables["INPUT_MAIN"].NewRow();
                                        // k + 1 only links the main row to its recipient rows
                                        // inside oDsInput. It is not a caller's process id; for
                                        // example, the group started at k=0 uses 1.
                                        drTemp["PROCESS_ID"] = k + 1;
                                        drTemp["SUBJECT"] = sMailSubject;
                                        drTemp["MESSAGE"] = sMailBody;
                                        // A single-object group records that row's object id. A
                                        // group covering several objects records -1.
                                        if (asObjectIds.Count == 1)
                                        {
                                            drTemp["OBJECT_ID"] = iObjectId;
                                        }
                                        else
                                        {
                                            drTemp["OBJECT_ID"] = -1;
                                        }
                                        drTemp["OBJECT_TYPE"] = iObjectType;
                                        drTemp["PRIORITY"] = 0;
                                        drTemp["OPERATION_ID"] = iOpId;
                                        drTemp["EXT_MAIL_TYPE"] = CEnumerator.Mail.ExternalMailType._PLAINTEXT;
                                        oDsInput.Tables["INPUT_MAIN"].Rows.Add(drTemp);
                                        oUtility = new CUtility(ref moBaton);

                                        // Every row in a group has identical RECIPIENTS text, so
                                        // row k's split list stands for the whole group.
                                        foreach (var recipient in asRecipientIds[k])
                                        {
                                            if (recipient.Length > 0)
                                            {
                                                // A recipient that IsValidUser accepts is queued as
                                                // an internal login name; any other recipient is
                                                // queued as an external mail address.
                                                bool bIsValidUser = oUtility.IsValidUser(recipient);
                                                if (bIsValidUser)
                                                {                                                    
                                                    /// Internal User   
                                                    drTemp = oDsInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    drTemp["PROCESS_ID"] = k + 1;
                                                    drTemp["LOGIN_NAME"] = recipient;
                                                    drTemp["MAIL_MODE"] = 0;
                                                    oDsInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(drTemp);
                                                }
                                                else
                                                {
                                                    /// External User
                                                    drTemp = oDsInput.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                                    drTemp["PROCESS_ID"] = k + 1;
                                                    drTemp["EXTERNAL_MAIL_ID"] = recipient;
                                                    drTemp["MAIL_MODE"] = 0;
                                                    oDsInput.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(drTemp);
                                                }
                                            }
                                        }

                                        // Any result from MailOperations other than -1 counts as
                                        // queued. Every process id in the group is then marked 1.
                                        if ((int)MailOperations(CEnumerator.Mail.Operations.ADD_MAIL_TO_QUEUE, ref oDsInput, true) != -1)
                                        {
                                            foreach (var iRowCtr1 in asProcessIds)
                                            {
                                                // Only the first INPUT_MAIN row with that PROCESS_ID
                                                // is updated. An id with no INPUT_MAIN row is
                                                // skipped without error.
                                                rows = roDsInput.Tables["INPUT_MAIN"].Select("PROCESS_ID=" + iRowCtr1);
                                                if (rows != null && rows.Length > 0)
                                                {
                                                    rows[0]["_PROCESS_STATUS_"] = 1;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A failed queue call marks every row of the group -1
                                            // with ENGINE message 3, and the method as a whole
                                            // returns FAILURE.
                                            bErrorFlag = false;

                                            foreach (var iRowCtr1 in asProcessIds)
                                            {
                                                rows = roDsInput.Tables["INPUT_MAIN"].Select("PROCESS_ID=" + iRowCtr1);
                                                if (rows != null && rows.Length > 0)
                                                {
                                                    rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = CMsgManager.GetMessage(CEnumerator.Modules.ENGINE, 3, null, 1);
                                                    rows[0]["_PROCESS_STATUS_"] = -1;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When the mail details could not be produced, the group's
                                    // rows get ENGINE message 53 and status -1.
                                    bErrorFlag = false;

                                    foreach (var iRowCtr1 in asProcessIds)
                                    {
                                        rows = roDsInput.Tables["INPUT_MAIN"].Select("PROCESS_ID=" + iRowCtr1);
                                        if (rows != null && rows.Length > 0)
                                        {
                                            rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = CMsgManager.GetMessage(CEnumerator.Modules.ENGINE, 53, null, 1);
                                            rows[0]["_PROCESS_STATUS_"] = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Commits the status and message edits on roDsInput, so the caller receives them
                // as current values rather than pending changes.
                roDsInput.AcceptChanges();

                if (bErrorFlag)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }

            catch (Exception e)
            {
                // The exception text goes into WRENCH_UTILITIES message 1. The result is whatever
                // eReturnCode last held, normally FAILURE.
                asTempErrors = new List<string>();
                asTempErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 1, asTempErrors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                asTempErrors = null;
                oUtility = null;
            }
            return eReturnCode;
        }
        #endregion


        /// <summary>
        /// Only APRROVE_DOCUMENT_MODIFICATION is supported, taking its schema from CDocument. Any
        /// other operation logs ENGINE message 2 and leaves rdsSchema as an empty DataSet. The
        /// result is SUCCESS only when the returned schema is non-null and has at least one table.
        /// </summary>
        public CEnumerator.ReturnCode GetSchemaSendConsolidatedMail(CEnumerator.Mail.MailOperationList eOperation, ref DataSet rdsSchema)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDocument oDoc = null;
            DataSet roDsInput = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // Replaced before the switch, so an unsupported operation hands back an empty
                // DataSet, not whatever the caller passed in.
                rdsSchema = new DataSet();

                switch (eOperation)
                {
                    case CEnumerator.Mail.MailOperationList.APRROVE_DOCUMENT_MODIFICATION:
                        oDoc = new CDocument(ref moBaton);
                        rdsSchema = oDoc.GetSchemaSendMailForDocumentModification();
                        break;
                    default:
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ENGINE, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                        break;
                }
                if ((rdsSchema != null) && (rdsSchema.Tables.Count > 0))
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // Unlike the other methods, this adds only the raw exception message, not a
                // formatted module message.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDoc = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Passes a non-empty INPUT_MAIN to the CDocument bulk sender for
        /// APRROVE_DOCUMENT_MODIFICATION. Any other operation returns FAILURE without adding a
        /// message.
        /// </summary>
        public CEnumerator.ReturnCode SendConsolidatedMail(CEnumerator.Mail.MailOperationList eOperation, ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> asTempErrors = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            string sErr = string.Empty;
            CDBManager oDbManager = new CDBManager(ref moBaton);
            DataSet roDsMailParams = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // A null dataset, a missing INPUT_MAIN or zero rows throws. The catch below turns
                // that into UTILITIES message 1 and FAILURE.
                if ((oDsInput == null) || (oDsInput.Tables.Contains("INPUT_MAIN") == false) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0))
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, 1)));
                }

                switch (eOperation)
                {
                    case CEnumerator.Mail.MailOperationList.APRROVE_DOCUMENT_MODIFICATION:
                        CDocument oDoc = new CDocument(ref moBaton);

                        eReturnCode = oDoc.SendMailForDocumentModificationBulk(ref oDsInput, ref sErr);
                        break;
                }
            }
            catch (Exception e)
            {
                asTempErrors = new List<string>();
                asTempErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, asTempErrors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                eReturnCode = CEnumerator.ReturnCode.FAILURE;
            }
            finally/* release all object */
            {
                // Text the bulk sender put in sErr is added to the messages even when the send
                // returned SUCCESS.
                if (sErr != null && sErr.Length > 0)
                {
                    moBaton.Messages.Add(sErr);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                asTempErrors = null;
                oDiagnostics = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// After validation, builds one statement per entry in mailSettings and runs the whole list
        /// in one ExecuteSQL call. With bUserSetting each entry becomes statement 3002, saving the
        /// three flags in asParms for the current login and user id. Otherwise each entry becomes a
        /// SET statement for statement 1013, and a non-empty SUBJECT_PREFIX adds statement 1001.
        /// </summary>
        public CEnumerator.ReturnCode ConfigureMailSettings(ConfigMailSettings oConfigMailSettings, bool bUserSetting)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = new CDBManager(ref moBaton);
            DataSet roDsInput = null;
            List<string> asTempErrors = null;
            List<string> asParms = null;
            List<String> oParms = new List<string>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // A failed validation returns FAILURE before any statement is built or run.
                if (ValidateConfigureMailSettings(oConfigMailSettings, bUserSetting) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                }

                if (bUserSetting)
                {
                    for (int i = 0; i < oConfigMailSettings.mailSettings.Count; i++)
                    {
                        // GetSQL receives the values in this list order: operation id, login name,
                        // user id, internal mail flag, external mail flag, immediate external mail
                        // flag. The other setting fields are not saved on this path.
                        asParms = new List<string> { oConfigMailSettings.mailSettings[i].MAIL_OPERATION_ID.ToString(), moBaton.msLoginName, moBaton.iUserId.ToString(), oConfigMailSettings.mailSettings[i].ENABLE_INT_MAIL.ToString() ,
                            oConfigMailSettings.mailSettings[i].ENABLE_EXT_MAIL.ToString(), oConfigMailSettings.mailSettings[i].IMMEDIATE_EXT_MAIL_REQD.ToString()};


                        oParms.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ENGINE, 3002, asParms));
                    }
                }
                else
                {
                    for (int i = 0; i < oConfigMailSettings.mailSettings.Count; i++)
                    {
                        // A new parameter dataset per entry keeps each SET clause limited to that
                        // operation's own columns.
                        roDsInput = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "ENABLE_INT_MAIL", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].ENABLE_INT_MAIL.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "ENABLE_EXT_MAIL", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].ENABLE_EXT_MAIL.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "IMMEDIATE_EXT_MAIL_REQD", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].IMMEDIATE_EXT_MAIL_REQD.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "ENABLE_SMS", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].ENABLE_SMS.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "ENABLE_SUBJECT_PREFIX", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].ENABLE_SUBJECT_PREFIX.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "ENABLE_LINK_IN_INT_MAIL", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].ENABLE_LINK_IN_INT_MAIL.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "ENABLE_LINK_IN_EXT_MAIL", CEnumerator.DBManager.DataTypes._NUMBER, oConfigMailSettings.mailSettings[i].ENABLE_LINK_IN_EXT_MAIL.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        // When MAIL_SUBJECT is null it is left out of the SET clause instead of
                        // being written as a value.
                        if (oConfigMailSettings.mailSettings[i].MAIL_SUBJECT != null)
                        {
                            // The operation's subject, which GetMailSettings (#36) gives back and a mail reply takes.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.STRING, oConfigMailSettings.mailSettings[i].MAIL_SUBJECT, CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        }
                        asParms = new List<string>();
                        // The SET clause is built with the client time zone and is followed by the
                        // operation id, in the order statement 1013 takes them.
                        asParms.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDsInput));
                        asParms.Add(oConfigMailSettings.mailSettings[i].MAIL_OPERATION_ID.ToString());
                        oParms.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ENGINE, 1013, asParms));
                    }

                    // A null or empty prefix adds no statement, so the prefix cannot be cleared
                    // through this method.
                    if (oConfigMailSettings.SUBJECT_PREFIX != null && oConfigMailSettings.SUBJECT_PREFIX.Length > 0)
                    {
                        roDsInput = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref roDsInput, "SUBJECT_PREFIX", CEnumerator.DBManager.DataTypes.STRING, oConfigMailSettings.SUBJECT_PREFIX.ToString(), CEnumerator.DBManager.DBOperators.SET_STATEMENT);
                        asParms = new List<string>();
                        asParms.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDsInput));

                        oParms.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ENGINE, 1001, asParms));
                    }
                }
                // Statement 1007 wraps each collected statement; they run all or none.
                eReturnCode = oDbManager.ExecuteSQL(oParms.ConvertAll(s => Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ENGINE, 1007, new List<string> { s })));

            }
            catch (Exception e)
            {
                asTempErrors = new List<string>();
                asTempErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, asTempErrors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                // On an exception, ProcessStatus is set to -1 and the result stays FAILURE.
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oParms = null;
                asTempErrors = null;
                oDiagnostics = null;
                asParms = null;
                oDbManager = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Reads mail settings through GetData for one mail operation id, taken from the request's
        /// MAIL_OPERATION_ID property. A missing id or one at or below zero is sent as "-1". The
        /// user form adds the login name and uses statement 37; the system form uses statement 36.
        /// </summary>
        public DataResponse GetMailSettings(DataRequest oDataRequest, bool bUserSetting)
        {
            DataResponse oDataResponse = new DataResponse();
            CDBManager oDbManager = new CDBManager(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<String> oParms = new List<string>();
            List<string> asTempErrors = new List<string>();
            Dictionary<string, string> oSQLParms = null;
            int iMailOperationId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                // The token is set before the null check, so even a failed request returns a
                // response that carries it.
                oDataResponse.Token = moBaton.msToken;
                oDbManager = new CDBManager(ref moBaton);
                oSQLParms = new Dictionary<string, string>();
                if (oDataRequest == null)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ENGINE, 2, null, 1)));
                }
                // The loop does not stop at the first match, so if MAIL_OPERATION_ID appears more
                // than once the last non-empty value wins. A non-numeric value throws in
                // Convert.ToInt32 and ends in the catch.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    /// assuming only one property will be passed 
                    for (int j = 0; j < oDataRequest.objectProperties.Count; j++)
                    {
                        /// mail operation id
                        if (Convert.ToString(oDataRequest.objectProperties[j].PROPERTY) == "MAIL_OPERATION_ID" && Convert.ToString(oDataRequest.objectProperties[j].PROPERTY_VALUE).Length > 0)
                        {
                            iMailOperationId = Convert.ToInt32(oDataRequest.objectProperties[j].PROPERTY_VALUE);
                        }
                    }
                }
                oParms = new List<string>();
                if (iMailOperationId > 0)
                {
                    oParms.Add(iMailOperationId.ToString());
                }
                else
                {
                    oParms.Add("-1");
                }
                if (bUserSetting)
                {
                    oParms.Add(moBaton.msLoginName);
                    oSQLParms.Add("MailSettings", Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ENGINE, 37, oParms));
                }
                else
                {
                    oSQLParms.Add("MailSettings", Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ENGINE, 36, oParms));
                }
                oDataResponse = oDbManager.GetData(oSQLParms);
                // ProcessStatus 1 is set only on this successful path. A failure leaves it as it
                // was and returns the response created at the start.
                moBaton.Messages.ProcessStatus = 1;
                return oDataResponse;
            }
            catch (Exception e)
            {
                asTempErrors = new List<string>();
                // This logs e.ToString(), so the stack trace is included, unlike the other
                // methods, which log only e.Message.
                asTempErrors.Add(e.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, asTempErrors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                asTempErrors = null;
                oParms = null;
                oSQLParms = null;
                oDbManager = null;
            }
            return (oDataResponse);
        }
        #endregion
    }
}
