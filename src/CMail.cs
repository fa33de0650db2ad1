/*
 * Routes mail requests by operation type through schema lookup, validation and handling.
 * GetInputSchema returns the expected input DataSet shape for an operation. ValidateInputData runs
 * that operation's validator and, on success, marks the DataSet. MailOperations validates one
 * process's input and then dispatches it to a handler. MailOperationsBulk loops over the
 * INPUT_MAIN rows: it splits out each process, calls MailOperations, writes status and message
 * columns back, and derives one overall Failed, PartialSuccess or Success. Errors are caught and
 * added to the baton's Messages list instead of being thrown, and diagnostics calls open and close
 * each method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Passed by reference into every helper created here (diagnostics, tools, database
        /// manager, utility), and its Messages list receives all error text these methods produce.
        /// </summary>
        CBaton moBaton;
        /// <summary>
        /// Static, so one mutex is shared by every CMail instance. MailOperationsBulk holds it for
        /// its whole run, so bulk runs execute one at a time even when started from different
        /// threads.
        /// </summary>
        private static Mutex oLock = new Mutex();
        public CMail(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
        }
        /// <summary>
        /// Builds the empty input shape for an operation; DELETE and RECYCLE share one schema. The
        /// result is Success only when a DataSet with at least one table comes back. An unknown
        /// operation adds a selector message and returns Failed, and an exception adds its text and
        /// returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode GetInputSchema(CEnumerator.Mail.Operations eOperation, ref DataSet rdsSchema)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDs = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClassMethod);
                // Reset before the switch so that an unmatched operation leaves an empty DataSet
                // with zero tables, which the check below turns into Failed instead of handing
                // back the caller's earlier set.
                rdsSchema = new DataSet();
                switch (eOperation)
                {
                    case CEnumerator.Mail.Operations.INTERNAL_MAIL:
                        rdsSchema = GetSchemaInternalMail();
                        break;
                    case CEnumerator.Mail.Operations.EXTERNAL_MAIL:
                        rdsSchema = GetSchemaExternalMail();
                        break;
                    case CEnumerator.Mail.Operations.DELETE:
                    case CEnumerator.Mail.Operations.RECYCLE:
                        rdsSchema = GetSchemaDeleteMail();
                        break;
                    case CEnumerator.Mail.Operations.MOVE_MAIL:
                        rdsSchema = GetSchemaChangeMailFolder();
                        break;
                    case CEnumerator.Mail.Operations.BATCH_MAIL:
                        rdsSchema = GetSchemaBatchMail();
                        break;
                    case CEnumerator.Mail.Operations.FETCH_EMAILS:
                        rdsSchema = GetSchemaFetchMails();
                        break;
                    case CEnumerator.Mail.Operations.TEST_MAIL:
                        rdsSchema = GetSchemaTestMail();
                        break;
                    case CEnumerator.Mail.Operations.RETRY_FAILED_EXTERNAL_MAIL:
                        rdsSchema = GetSchemaRetryFailedExternalMail();
                        break;
                    default:
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.GETSCHEMA_SELECTOR));
                        break;
                }
                // The null test guards against a builder returning null; a set with zero tables
                // also counts as failure.
                if (rdsSchema != null && rdsSchema.Tables.Count > 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {

                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Runs on every path, including exceptions, so the end diagnosis always pairs with
                // the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClassMethod);
                oDiagnostics = null;
            }

            return eReturnCode;
        }
        /// <summary>
        /// Rejects null or table-less input before any validator runs; after that, the operation's
        /// validator alone decides the code. If a validator throws, eReturnCode is still Failed,
        /// and the exception text is wrapped into a VALIDATE_SCHEMA_ERROR message.
        /// </summary>
        public CEnumerator.ReturnCode ValidateInputData(CEnumerator.Mail.Operations eOperation, ref DataSet rdsInputData)
        {

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            List<string> sMessageData = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClassMethod);
                // Empty input reports the same selector message as an unknown operation, so the
                // message alone does not tell these two cases apart.
                if (rdsInputData != null && (rdsInputData.Tables.Count > 0))
                {
                    switch (eOperation)
                    {
                        case CEnumerator.Mail.Operations.INTERNAL_MAIL:
                            eReturnCode = ValidateDataInternalMail(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.EXTERNAL_MAIL:
                            eReturnCode = ValidateDataExternalMail(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.DELETE:
                        case CEnumerator.Mail.Operations.RECYCLE:
                            eReturnCode = ValidateDataDeleteMail(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.MOVE_MAIL:
                            eReturnCode = ValidateDataChangeMailFolder(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.BATCH_MAIL:
                            eReturnCode = ValidateDataBatchMail(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.FETCH_EMAILS:
                            eReturnCode = ValidateDataFetchMail(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.TEST_MAIL:
                            eReturnCode = ValidateDataTestMail(rdsInputData);
                            break;
                        case CEnumerator.Mail.Operations.RETRY_FAILED_EXTERNAL_MAIL:
                            eReturnCode = ValidateDataRetryFailedExternalMail(rdsInputData);
                            break;
                        default:
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.GETSCHEMA_SELECTOR));
                            break;
                    }
                }
                else
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.GETSCHEMA_SELECTOR));
                }
                // Only an exact Success sets the prefix; any other code from a validator leaves
                // the DataSet unmarked.
                if (eReturnCode == CEnumerator.ReturnCode.Success)
                {
                    rdsInputData.Prefix = "SchemaValidated"; // to use union while inserting, it should be differentiate from physical table
                }
            }
            catch (Exception ex)
            {
                // The list exists only to carry the exception text into the message template as
                // its data.
                sMessageData = new List<string>();
                sMessageData.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.VALIDATE_SCHEMA_ERROR, sMessageData));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClassMethod);
                oDiagnostics = null;
                sMessageData = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Requires roDsMail to hold an INPUT_MAIN table with a PROCESS_ID column. If the table is
        /// missing, the name lookup returns null and the Rows access throws, so the method ends in
        /// the catch with Failed. bFailureMailRequired is passed on to each MailOperations call.
        /// isFromThread is passed to the per-process split, and it also turns on the per-process
        /// log and the exit handling in finally.
        /// </summary>
        public CEnumerator.ReturnCode MailOperationsBulk(CEnumerator.Mail.Operations eMailOperations, ref DataSet roDsMail, bool bFailureMailRequired = true, bool isFromThread = true)
        {
            /** Declaring Section */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools;
            CEnumerator.ReturnCode success = CEnumerator.ReturnCode.Failed;
            int iTotalProcessCount = 0;
            int iProcessId = 0;
            DataSet oDsInput;
            string sMessage = string.Empty;
            int iOperationId = -1;
            List<CMessageDetail> messageHandler = new List<CMessageDetail>();
            int iObjectId = -1;
            List<string> SQLParameters = null;
            Wrench_Shared.CEnumerator.Objects eObjectType = CEnumerator.Objects.All;
            List<BatchMailOutput> oBatchMailOutput = new List<BatchMailOutput>();
            BatchMailRequest oBatchMailRequest = new BatchMailRequest();
            int iMailId = -1;

            try
            {
                // Taken before any work and released in finally. Mutex has thread affinity, so the
                // release must happen on this same thread, which is why it sits in this method's
                // own finally.
                oLock.WaitOne();
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClassMethod);
                oTools = new CTools(ref moBaton);
                // The count is taken once, so any rows that Merge may add during the loop are not
                // visited by it.
                iTotalProcessCount = roDsMail.Tables["INPUT_MAIN"].Rows.Count;
                oBatchMailRequest.internalMailIds = new List<InternalMailId>();


                for (int iProcessCount = 0; iProcessCount < iTotalProcessCount; iProcessCount++)
                {
                    oDsInput = new DataSet();
                    // TryParse sets iProcessId to 0 on an unparsable id, and 0 is then used as the
                    // process id.
                    int.TryParse(roDsMail.Tables["INPUT_MAIN"].Rows[iProcessCount]["PROCESS_ID"].ToString(), out iProcessId);

                    // Everything below reads row 0 of this set's INPUT_MAIN, so the set returned
                    // for the process id must hold that process's row there.
                    oDsInput = oTools.GetSingleProcessInputData<DataSet>(iProcessId, roDsMail, isFromThread);

                    // Each process is validated and handled on its own; its return code becomes
                    // that row's status.
                    success = MailOperations(eMailOperations, ref oDsInput, bFailureMailRequired);

                    // Only in thread mode is a CMessageDetail collected; the list is written out
                    // in finally.
                    if (isFromThread)
                    {
                        if (eMailOperations == CEnumerator.Mail.Operations.INTERNAL_MAIL)
                        {
                            // iObjectId and eObjectType are not reset between iterations. An
                            // EXTERNAL_MAIL or BATCH_MAIL row without an id keeps the previous
                            // process's value, and eObjectType changes only for INTERNAL_MAIL.
                            iObjectId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"]);
                            eObjectType = (CEnumerator.Objects)Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"]);
                        }
                        else if (eMailOperations == CEnumerator.Mail.Operations.EXTERNAL_MAIL)
                        {

                            // The length test filters out DBNull, whose ToString is empty, before
                            // Convert.ToInt32, which throws on DBNull.
                            if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                            {
                                iObjectId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"]);
                            }
                        }
                        else if (eMailOperations == CEnumerator.Mail.Operations.BATCH_MAIL && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_MAIL_ID"].ToString().Length > 0)
                        {
                            iObjectId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_MAIL_ID"]);
                        }
                        // for Message
                        messageHandler.Add(new CMessageDetail
                        {
                            ProcessId = iProcessId,
                            ObjectId = iObjectId,
                            ObjectType = eObjectType,
                            ObjectDesc = eMailOperations.ToString(),
                            ProcessDesc = success.ToString()
                        });
                        // End  Message
                    }

                    // Successful internal mails are queued for batching, one entry per process,
                    // each with a single-element mailIds list.
                    if (success == CEnumerator.ReturnCode.Success && eMailOperations == CEnumerator.Mail.Operations.INTERNAL_MAIL)
                    {
                        iMailId = -1;
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        }
                        // A missing or empty MAIL_ID keeps -1 and an unparsable one becomes 0;
                        // either way the process is not queued.
                        if (iMailId > 0)
                        {
                            oBatchMailRequest.internalMailIds.Add(new InternalMailId { PROCESS_ID = iProcessId, mailIds = new List<int> { iMailId } });
                        }
                    }

                    // Cleared before ManageMessage fills it for this process id, so the previous
                    // process's text cannot carry over.
                    sMessage = string.Empty;
                    oTools.ManageMessage(iProcessId, ref sMessage);
                    // Both columns are added on demand and typed as string, so the numeric return
                    // code is stored as its decimal text.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)success;
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sMessage;
                    // Writes this process's row, including the new columns, back into the caller's
                    // INPUT_MAIN. Merge's default schema action also adds those columns to the
                    // target table when they are missing.
                    roDsMail.Tables["INPUT_MAIN"].Merge(oDsInput.Tables["INPUT_MAIN"]);
                }
                DataRow[] oDr = null;
                // Rows whose status text differs from Success's number count as not successful.
                // For example, 2 of 5 gives PartialSuccess, 5 of 5 gives Failed and 0 of 5 gives
                // Success. With zero input rows the status column never exists, so Select throws
                // and success stays Failed.
                oDr = roDsMail.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)CEnumerator.ReturnCode.Success).ToString());
                if (oDr.Length > 0)
                {
                    if (oDr.Length == roDsMail.Tables["INPUT_MAIN"].Rows.Count)
                    {
                        success = CEnumerator.ReturnCode.Failed;
                    }
                    else
                    {
                        success = CEnumerator.ReturnCode.PartialSuccess;
                    }

                }
                else
                {
                    success = CEnumerator.ReturnCode.Success;
                }
                // Read from the first row only. A missing column keeps -1, and an unparsable value
                // becomes 0.
                if (roDsMail.Tables["INPUT_MAIN"].Columns.Contains("OPERATION_ID"))
                {
                    int.TryParse(roDsMail.Tables["INPUT_MAIN"].Rows[0]["OPERATION_ID"].ToString(), out iOperationId);
                }

                // Batching runs only for INTERNAL_MAIL with more than one process in the input and
                // an operation id among the four listed values; a single-process call never
                // batches.
                if (iTotalProcessCount > 1 && eMailOperations == CEnumerator.Mail.Operations.INTERNAL_MAIL && (iOperationId == 52 || iOperationId == 90 || iOperationId == 93 || iOperationId == 96))
                {
                    if (oBatchMailRequest != null && oBatchMailRequest.internalMailIds != null && oBatchMailRequest.internalMailIds.Count > 0)
                    {
                        oBatchMailOutput = ManageBatchMail(oBatchMailRequest).ToList();
                        if (oBatchMailOutput != null && oBatchMailOutput.Count > 0)
                        {
                            if (roDsMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
                            {
                                if (!roDsMail.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_ID"))
                                {
                                    roDsMail.Tables["INPUT_MAIN"].Columns.Add("BATCH_MAIL_ID", typeof(int));
                                }
                                for (int iProcessCount = 0; iProcessCount < roDsMail.Tables["INPUT_MAIN"].Rows.Count; iProcessCount++)
                                {
                                    int.TryParse(roDsMail.Tables["INPUT_MAIN"].Rows[iProcessCount]["PROCESS_ID"].ToString(), out iProcessId);
                                    // SingleOrDefault throws if two outputs share a process id.
                                    // That lands in the catch after success has already been set
                                    // above, so the computed status is still returned, together
                                    // with the message.
                                    BatchMailOutput oBatchMailMapper = oBatchMailOutput.Where(x => Convert.ToInt32(x.PROCESS_ID) == iProcessId).SingleOrDefault();
                                    if (oBatchMailMapper != null)
                                    {
                                        // Only the first batch entry is compared, and
                                        // BATCH_MAIL_ID is written only when its mail id equals
                                        // the row's MAIL_ID. Joining one object yields just that
                                        // id's text, which the int column converts on assignment.
                                        if (oBatchMailMapper.internalBatchMail[0].mailId == Convert.ToInt32(roDsMail.Tables["INPUT_MAIN"].Rows[iProcessCount]["MAIL_ID"]))
                                        {
                                            roDsMail.Tables["INPUT_MAIN"].Rows[iProcessCount]["BATCH_MAIL_ID"] = string.Join(",", new object[] { oBatchMailMapper.internalBatchMail[0].batchMailId });

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Released first, so the lock is freed even when the loop threw.
                oLock.ReleaseMutex();
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClassMethod);

                oDiagnostics = null;
                oTools = new CTools(ref moBaton);

                if (isFromThread)
                {
                    oTools = new CTools(ref moBaton);
                    // Thread mode writes the collected per-process details labelled with this
                    // method's name. It then calls ManageScheduledProcess with false and
                    // ExitHandler with an empty parameter list, in that order.
                    oTools.FileWriteMechanism("Defect Analyser", "DefectAnalyser", System.Reflection.MethodInfo.GetCurrentMethod().Name, messageHandler); //Defect Analyser Message HAndler   

                    SQLParameters = new List<string>();
                    CUtility oParameter = new CUtility(ref moBaton);
                    oParameter.ManageScheduledProcess(false);
                    oTools.ExitHandler(null, ref SQLParameters, true);
                }

                SQLParameters = null;
                messageHandler = null;
                oDiagnostics = null;
                oBatchMailOutput = null;
                oBatchMailRequest = null;
            }
            return success;
        }

        /// <summary>
        /// Process Operations Listed Under MAIL in CSQLManager.cs
        /// </summary>
        /// <param name="eMailOperations">Mail Operation Type</param>
        /// <param name="oDsInput"></param>
        /// <returns>Success/Partial/Failed</returns>
        public CEnumerator.ReturnCode MailOperations(CEnumerator.Mail.Operations eMailOperations, ref DataSet oDsInput, bool bFailureMailRequired = true)
        {
            // Checks for null and validates before dispatching; every early return inside try
            // still runs finally. INTERNAL_MAIL saves first and may then send. EXTERNAL_MAIL may
            // notify and may then send. The other operations map INPUT_MAIN row 0 fields onto
            // their handler.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            string sMessage = string.Empty;
            string sFromEmailId = string.Empty;
            string sFromEmailPWD = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClassMethod);
                // Null input returns Failed with the selector message before validation is
                // attempted.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.GETSCHEMA_SELECTOR));
                    return eReturnCode;
                }

                // Any non-Success from validation returns Failed without reaching a handler;
                // validation also sets the Prefix on success.
                if (ValidateInputData(eMailOperations, ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                switch (eMailOperations)
                {
                    case CEnumerator.Mail.Operations.INTERNAL_MAIL: // Save Internal Mail - SP_INT_MAIL_REQ
                        // Parsed before the save, so a non-numeric EXT_MAIL_TYPE throws here and
                        // ends in the catch with Failed before anything is stored.
                        CEnumerator.Mail.ExternalMailType eExternalMailType = (CEnumerator.Mail.ExternalMailType)Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_TYPE"].ToString());
                        // Failed and NoChange are returned as they are; any other code means the
                        // save went through and sending is considered next.
                        eReturnCode = ProcessInternalMail(ref oDsInput, true);
                        if (eReturnCode == CEnumerator.ReturnCode.Failed || eReturnCode == CEnumerator.ReturnCode.NoChange)
                        {
                            return eReturnCode;
                        }
                        // Immediate Mail Sending
                        if (eExternalMailType == CEnumerator.Mail.ExternalMailType.EXTERNAL)
                        {
                            // For the EXTERNAL type, the IMMEDIATE_EXT_MAIL_REQD flag is read for
                            // this OPERATION_ID. A value other than 1 returns Success without
                            // sending, and only 1 falls through to the send below.
                            CDBManager oDBManager = new CDBManager(ref this.moBaton);
                            List<string> SQLParameters = new List<string>();
                            SQLParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION_ID"].ToString());
                            string sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, 2, SQLParameters), "IMMEDIATE_EXT_MAIL_REQD");
                            DataSet oDs = oDBManager.GetData(sSQL, false);
                            if ((oDs == null) || (oDs.Tables.Count == 0) || (oDs.Tables[0].Rows.Count == 0))
                            {
                                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.DATA_FETCH_FAILURE));
                                return CEnumerator.ReturnCode.PartialSuccess; // if nothing to sent and insert is success - partial success
                            }
                            else
                            {
                                int _exit;
                                int.TryParse(oDs.Tables[0].Rows[0]["IMMEDIATE_EXT_MAIL_REQD"].ToString(), out _exit);
                                if (_exit != 1)
                                {
                                    return CEnumerator.ReturnCode.Success;
                                }
                            }
                        }
                        else if (eExternalMailType == CEnumerator.Mail.ExternalMailType.INTERNAL)
                        {
                            // The INTERNAL type stops after the save. A type that is neither
                            // EXTERNAL nor INTERNAL skips the flag query and goes straight to
                            // sending.
                            return CEnumerator.ReturnCode.Success;
                        }
                        int iMailId = -1;
                        // MAIL_ID must exist and parse, otherwise Failed is returned even though
                        // the save already succeeded.
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.MAINID_EXTERNAL_MAIL_FAILED));
                            return eReturnCode;
                        }
                        int iAccessKeyType = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY_TYPE"].ToString(), out iAccessKeyType);
                        // The sender id and password are passed empty. A Failed send becomes
                        // PartialSuccess because the mail was already saved; any other result
                        // gives Success.
                        if (ProcessExternalMail(iMailId, "", "", bFailureMailRequired, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY"].ToString(), iAccessKeyType) == CEnumerator.ReturnCode.Failed)
                        {   // Process External mail for handling mail failure scenario while sending external mails
                            return CEnumerator.ReturnCode.PartialSuccess;
                        }
                        return CEnumerator.ReturnCode.Success;
                    case CEnumerator.Mail.Operations.EXTERNAL_MAIL:  //Process External Mail -SP_EXT_MAIL_REQ
                        // iMailId was declared in the INTERNAL_MAIL section; all switch sections
                        // share one scope, so later cases assign it before they use it.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        int iExternalType = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_TYPE"].ToString(), out iExternalType);
                        int iOperationType = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEND_RECEIVE"].ToString(), out iOperationType);
                        // Notification and the immediate flag apply only to the EXTERNAL type with
                        // a non-empty MAIL_ID. A throw from PushNotification is swallowed so that
                        // it cannot stop the send. A missing flag row returns Failed here, unlike
                        // the PartialSuccess in the internal path. A flag other than 1 returns
                        // Success without sending.
                        if (iExternalType == (int)CEnumerator.Mail.ExternalMailType.EXTERNAL && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                        {   // Push Notification
                            try
                            {
                                PushNotification(iMailId);
                            }
                            catch
                            {
                                // Written to avoid exception while sending notification
                            }
                            // Immediate Mail Sending
                            CDBManager oDBManager = new CDBManager(ref this.moBaton);
                            List<string> SQLParameters = new List<string>();
                            SQLParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString());
                            string sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, 17, SQLParameters), "IMMEDIATE_EXT_MAIL_REQD");
                            DataSet oDs = oDBManager.GetData(sSQL, false);
                            if ((oDs == null) || (oDs.Tables.Count == 0) || (oDs.Tables[0].Rows.Count == 0))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)Wrench_MessageBank.CEnumerator.Structure.DATA_FETCH_FAILURE));
                                return eReturnCode;
                            }
                            else
                            {
                                int _exit;
                                int.TryParse(oDs.Tables[0].Rows[0]["IMMEDIATE_EXT_MAIL_REQD"].ToString(), out _exit);
                                if (_exit != 1)
                                {
                                    return CEnumerator.ReturnCode.Success;
                                }
                            }
                        }

                        int iEncryptedMail = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY_TYPE"].ToString(), out iEncryptedMail);
                        // SEND_RECEIVE and EXT_MAIL_TYPE are cast straight to their enums; an
                        // unparsable value arrives as 0, because TryParse overwrites the -1 on
                        // failure. sMessage, the sender id and the password are all empty on this
                        // path.
                        eReturnCode = ExternalMailOperations(iMailId, sMessage, (CEnumerator.Mail.MailOperationType)iOperationType, (CEnumerator.Mail.ExternalMailType)iExternalType, sFromEmailId, sFromEmailPWD, bFailureMailRequired, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY"].ToString(), iEncryptedMail);
                        break;
                    case CEnumerator.Mail.Operations.DELETE:
                    case CEnumerator.Mail.Operations.RECYCLE:
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        // DELETE and RECYCLE both call DeleteMail, which receives the operation
                        // itself to tell them apart.
                        eReturnCode = DeleteMail(eMailOperations, iMailId);
                        break;
                    case CEnumerator.Mail.Operations.MOVE_MAIL:
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        int iFolderID = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLDER_ID"].ToString(), out iFolderID);
                        // An unparsable mail or folder id reaches ChangeFolder as 0.
                        eReturnCode = ChangeFolder(iMailId, iFolderID);
                        break;
                    case CEnumerator.Mail.Operations.BATCH_MAIL:
                        // The whole DataSet is passed by ref, so the batch handler can change what
                        // the caller sees.
                        eReturnCode = ProcessBatchMail(ref oDsInput, bFailureMailRequired);
                        break;
                    case CEnumerator.Mail.Operations.TEST_MAIL:
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        // TEST_MAIL is the only path that takes the sender id and password from
                        // the input; it always sends as SEND with the EXTERNAL type.
                        sFromEmailId = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FROM_EMAIL_ID"].ToString();
                        sFromEmailPWD = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FROM_EMAIL_PWD"].ToString();
                        int iAccessKeyType1 = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY_TYPE"].ToString(), out iAccessKeyType1);
                        eReturnCode = ExternalMailOperations(iMailId, sMessage, CEnumerator.Mail.MailOperationType.SEND, CEnumerator.Mail.ExternalMailType.EXTERNAL, sFromEmailId, sFromEmailPWD, bFailureMailRequired, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY"].ToString(), iAccessKeyType1);
                        break;
                    case CEnumerator.Mail.Operations.RETRY_FAILED_EXTERNAL_MAIL:
                        // The retry handler receives the whole DataSet by ref.
                        eReturnCode = RetryFailedExternalMail(ref oDsInput);
                        break;
                }
            }
            catch (Exception ex)
            {
                // If a handler already set eReturnCode before a later step throws, that code is
                // still returned along with the message.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClassMethod);
                oDiagnostics = null;
            }

            // An operation with no case in the switch, such as FETCH_EMAILS, which does have a
            // validator, returns the initial Failed.
            return eReturnCode;
        }
    }
}
