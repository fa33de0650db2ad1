/*
 * Sends a request for information and adds clarifications to one, each inside a single database
 * transaction. SendRFI first runs ValidateSendRFI, then sets the RFI to Open with last-edited
 * stamps, reopens its conversation through ManageRFIConversations, mails the recipients and writes
 * the collected audit entries. AddRFIClarification follows the same path with a clarification
 * conversation, stamping only the last-edited fields. Both public methods gather audit entries in
 * a list that LogOperation writes at the end. Their finally blocks commit when the result is
 * Success or SuccessPartialFailure and roll back otherwise while a transaction is open.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        public CEnumerator.ReturnCode SendRFI(RequestForInformation.RFI orfi)
        {
            // Starts as Failure so that every early return reports failure; it becomes Success or
            // SuccessPartialFailure only at the end of the try block.
            CEnumerator.ReturnCode lRS = CEnumerator.ReturnCode.Failure;
            // Stays None until the transaction is opened; the finally block treats Success here as
            // the sign that a transaction is open and must be committed or rolled back.
            CEnumerator.ReturnCode lTRAN = CEnumerator.ReturnCode.None;

            //Instance lDiag
            CDiagnostics lDiag = new CDiagnostics(ref moBaton);

            //Instance lDB
            CDBManager lDB = null;

            //Instance lTOOLS
            CTools lTools = new CTools(ref moBaton);

            DataSet lDS;

            List<string> lsMsgs = null;
            List<string> laSQLs = null; 
            List<string> lsParams = null;

            // Collects audit entries from AuditChange and ManageRFIConversations; nothing is
            // written until LogOperation runs inside the transaction at the end.
            List<LogDetails> oLogDetails = new List<LogDetails>();

            int lRFIId = -1;
            int rfiConvId = -1;

            try
            {
                //Begin Diagnostic
                lDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Instanciate class CDBManager
                lDB = new CDBManager(ref moBaton);

                // Validation runs before any transaction is opened, so a rejected request needs no
                // rollback. Its messages are already in moBaton.Messages.
                if (ValidateSendRFI(orfi) != CEnumerator.ReturnCode.Success)
                    return lRS;

                // ValidateSendRFI has already rejected a null RFI_ID, so the cast has a value
                // here.
                lRFIId = (int)orfi.rfiDetails.RFI_ID;
                laSQLs = new List<string>();

                lDS = new DataSet();
                // Sets the status to Open; the next two fields stamp the current user and the time
                // to the second.
                CSQLManager.MakeParm(ref lDS, "RFI_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.RequestForInformation.Status.Open).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref lDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref lDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateWTime, lTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equals);

                lsParams = new List<string>();
                // GetSQL receives the SET clause built from lDS first and the RFI id second, in
                // the order of this list.
                lsParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, lDS));
                lsParams.Add(lRFIId.ToString());
                laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.API_RFI, CEnumerator.RequestForInformation.SQLRFI.Update_RFIStatus, lsParams));

                // Audits the same three field values held in lDS against the RFI_HDR row. It only
                // appends to oLogDetails at this point.
                lTools.AuditChange(oLogDetails, CEnumerator.Objects.RFI, lRFIId, -1, CEnumerator.AuditAction.Update, CEnumerator.Objects._NoValue, -1, -1, "RFI_HDR", "RFI_ID", "", lDS);

                // The transaction is opened only after the SQL and the audit entry are built, so
                // failures before this point leave nothing to undo.
                lTRAN = lDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Open);

                if (lTRAN == CEnumerator.ReturnCode.Failure)
                    return lRS;

                // laSQLs holds the single status update here, so this check always passes on this
                // path.
                if (laSQLs.Count > 0)
                {
                    if (lDB.ExecuteSQL(laSQLs) != CEnumerator.ReturnCode.Success)
                        return lRS;
                }

                // A fresh DataSet is used so that the update fields above don't become part of
                // this lookup's filter.
                lDS = new DataSet();
                CSQLManager.MakeParm(ref lDS, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, lRFIId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                // Finds the conversation row by RFI_ID alone. If the lookup fails, a not-found
                // message is added and the transaction is rolled back in finally.
                if (lDB.GetFieldValue("RFI_CONVERSATIONS", "RFI_CONVERSATION_ID", ref rfiConvId, lDS) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIRequestNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    return lRS;
                }

                // Any conversation data sent by the caller is replaced; only the found ID, the
                // Update operation and the show flag are used.
                orfi.rfiConversations = new RequestForInformation.RFIConversation()
                {
                    conversationDetails = new RequestForInformation.ConversationDetails()
                    {
                        RFI_CONVERSATION_ID = rfiConvId,
                        OPERATION_ID = (int)CEnumerator.Utilities.Operations.Update,
                        SEND = (int)CEnumerator.RequestForInformation.ConversationHistoryCode.ShowInConversation,
                    }
                };

                // ManageRFIConversations receives the rebuilt conversation and the shared audit
                // list. It may change rfiConvId through ref, and SendMail uses the value it
                // leaves.
                if (ManageRFIConversations(orfi, CEnumerator.RequestForInformation.ConversationTypes.OpenConversation, oLogDetails, ref rfiConvId) != CEnumerator.ReturnCode.Success)
                    return lRS;

                // A mail failure doesn't abort. The result becomes SuccessPartialFailure, and the
                // database changes are still committed.
                if (SendMail(lRFIId, rfiConvId, CEnumerator.RequestForInformation.Operations.Send) != CEnumerator.ReturnCode.Success)
                    lRS = CEnumerator.ReturnCode.SuccessPartialFailure;

                // Audit entries are written inside the open transaction, so they are committed or
                // rolled back together with the RFI changes.
                CUtility lUtility = new CUtility(ref moBaton);
                // If logging fails, the method returns Failure and the work is rolled back.
                if (lUtility.LogOperation(oLogDetails) != CEnumerator.ReturnCode.Success)
                {
                    lRS = CEnumerator.ReturnCode.Failure;
                    return lRS;
                }

                // Keeps SuccessPartialFailure from the mail step; otherwise the whole sequence
                // succeeded.
                if (lRS != CEnumerator.ReturnCode.SuccessPartialFailure)
                    lRS = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text goes into a generic message. lRS keeps whatever value it had
                // when the exception was thrown, and finally decides commit or rollback from that
                // value.
                lsMsgs = new List<string>();
                lsMsgs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIGenericMessage, lsMsgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
            }
            finally
            {
                // Success and SuccessPartialFailure commit; Failure falls to the rollback branch
                // while a transaction is open.
                if (lRS == CEnumerator.ReturnCode.Success || lRS == CEnumerator.ReturnCode.SuccessPartialFailure)
                {
                    // A commit is attempted only when the transaction was actually opened.
                    if (lTRAN == CEnumerator.ReturnCode.Success)
                    {
                        if (lDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            lTools.TransactionErrorLogger("Method Name : SendRFI" + "\t" + " Transaction Commit Failed", null);
                            // No return has run on this path, so the final return reports this
                            // Failure to the caller.
                            lRS = CEnumerator.ReturnCode.Failure;
                        }

                        // Marks the transaction closed whether or not the commit succeeded.
                        lTRAN = CEnumerator.ReturnCode.None;
                    }
                }
                else if (lTRAN == CEnumerator.ReturnCode.Success)
                {
                    // A failed rollback is only logged; the method still returns Failure.
                    if (lDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        lTools.TransactionErrorLogger("Method Name : SendRFI" + "\t" + " Transaction Rollback Failed", null);
                }

                // end diagnostics
                lDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lDiag = null;
                lDB = null;
                lTools = null;
                lsMsgs = null;
            }

            return lRS;
        }

        /// <summary>
        /// Returns Success only if the RFI exists, is Draft or Dispatched, the user may edit and
        /// send it, and its project, recipients and opening conversation text all pass. The three
        /// checks from the project onward do not return early: each failure clears
        /// lbIsConversationOpen and lets the rest run, so the caller can receive several messages
        /// at once. For example, an RFI with no eligible recipients and no conversation text adds
        /// both messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSendRFI(RequestForInformation.RFI oRfi)
        {
            CEnumerator.ReturnCode lRS = CEnumerator.ReturnCode.Failure;

            //Instance lDiag
            CDiagnostics lDiag = new CDiagnostics(ref moBaton);

            //Instance lCUtility
            CUtility lUtility = new CUtility(ref moBaton);
            //Instance lDB
            CDBManager lDB = new CDBManager(ref moBaton);

            DataSet lDS = null;
            DataSet lDS1 = null;
            List<string> lsMsgs = null;
            List<string> lsParams = null;

            string lConvText = string.Empty;

            bool lbCanSend = true;
            // Once false, stays false; it decides the result after all later checks have run.
            bool lbIsConversationOpen = true;

            int lProjectId = -1;
            int lRFIId = -1;
            int lRFIStatusId = -1;

            try
            {
                lDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // RFI_ID is checked for null here so that callers can cast it without a further
                // check.
                if ((oRfi == null) || (oRfi.rfiDetails == null) || (oRfi.rfiDetails.RFI_ID == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIDetailsNotProvided), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    //RFI ID Not Provided.
                    return lRS;
                }

                if (lUtility.ValidateInputData(oRfi) != CEnumerator.ReturnCode.Success)
                    return lRS;

                lsParams = new List<string>();
                lsParams.Add(oRfi.rfiDetails.RFI_ID.ToString());

                // Loads the RFI row with the id passed as the only parameter. No row means the RFI
                // does not exist, and a not-found message is added.
                lDS = lDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.API_RFI, CEnumerator.RequestForInformation.SQLRFI.GetRFIDetailsAndSend, lsParams), false);

                if ((lDS != null) && lDS.Tables.Count > 0 && lDS.Tables[0].Rows.Count > 0)
                {
                    lRFIId = (int)oRfi.rfiDetails.RFI_ID;
                    // ORDER_ID is read as the project id. int.TryParse leaves 0 in the variable
                    // when the text does not parse.
                    int.TryParse(lDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lProjectId);
                    int.TryParse(lDS.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out lRFIStatusId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIRequestNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    return lRS;
                }

                // Only Draft and Dispatched RFIs may be sent; any other status, including 0 from a
                // failed parse, gets the view-only message.
                if (!(lRFIStatusId == (int)CEnumerator.RequestForInformation.Status.Draft || lRFIStatusId == (int)CEnumerator.RequestForInformation.Status.Dispatched))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIIsViewOnly), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    return lRS;
                }

                CSecurity lSecTrade = new CSecurity(ref moBaton);
                // Anything less than Edit access ends validation with Failure, and no message is
                // added in this method.
                if (lSecTrade.CheckSecurity(CEnumerator.Objects.RFI, lRFIId, CEnumerator.RequestForInformation.Security.SendCompleteRFI, moBaton.msLoginName) != CEnumerator.SecurityAccess.Edit)
                    return lRS;

                // When the user may not send, a Dispatched RFI gets the view-only message and a
                // Draft one gets the no-edit-rights message.
                if (!CanUserDoThisOperation(lRFIId, CEnumerator.RequestForInformation.Operations.Send, ref lbCanSend))
                {
                    if (lRFIStatusId == (int)CEnumerator.RequestForInformation.Status.Dispatched)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIIsViewOnly), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    else
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFINoEditRights), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);

                    return lRS;
                }

                // A failing project check adds no message here, but it still blocks sending
                // through the flag.
                if (ValidateProject(lProjectId) != CEnumerator.ReturnCode.Success)
                    lbIsConversationOpen = false;

                lDS1 = new DataSet();
                CSQLManager.MakeParm(ref lDS1, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, lRFIId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Counts every recipient row of the RFI. The next line adds a recipient-type
                // filter to the same DataSet, so the second count covers only 'none will receive'
                // rows. For example, 3 rows with 1 such row leave 2 and pass, while 2 rows that
                // are both such rows leave 0 and fail.
                var lRecipientCount = lDB.GetRowCount("RFI_RECIPIENTS", "USER_ID", lDS1);
                CSQLManager.MakeParm(ref lDS1, "RECIPIENT_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.RequestForInformation.RecipientType.NoneWillReceive).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                // No recipient row other than 'none will receive' rows blocks sending.
                if (lRecipientCount - lDB.GetRowCount("RFI_RECIPIENTS", "USER_ID", lDS1) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIRecipientsNotAvailable), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    lbIsConversationOpen = false;
                }

                //Conversation Details
                lDS1 = new DataSet();
                CSQLManager.MakeParm(ref lDS1, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, lRFIId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref lDS1, "CONVERSATION_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.RequestForInformation.ConversationTypes.OpenConversation).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // The IsNot operator with "NULL" restricts the lookup to rows whose conversation
                // text is not null.
                CSQLManager.MakeParm(ref lDS1, "CONVERSATION_TEXT", CEnumerator.DBManager.DataTypes.NVarChar, "NULL", CEnumerator.DBManager.DBOperators.IsNot);

                // A failed lookup and an empty text are handled the same way: both mean there is
                // nothing to send.
                if (lDB.GetFieldValue("RFI_CONVERSATIONS", "CONVERSATION_TEXT", ref lConvText, lDS1) != CEnumerator.ReturnCode.Success || string.IsNullOrEmpty(lConvText))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFINoConversationToSend), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
                    lbIsConversationOpen = false;
                }

                if (lbIsConversationOpen)
                    lRS = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lsMsgs = new List<string>();
                lsMsgs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIGenericMessage, lsMsgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
            }
            finally
            {
                lDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lDiag = null;
                lUtility = null;
                lDB = null;
                lsMsgs = null;
            }

            return lRS;
        }

        /// <summary>
        /// Adds a clarification conversation to an RFI after ValidateAddRFIClarification passes.
        /// Unlike SendRFI, it uses the caller's conversation data and writes it through
        /// ManageRFIConversations before running the stamp update. Both steps run inside the same
        /// transaction, so they are committed or rolled back together.
        /// </summary>
        public CEnumerator.ReturnCode AddRFIClarification(RequestForInformation.RFI orfi)
        {
            CEnumerator.ReturnCode lRS = CEnumerator.ReturnCode.Failure;
            CEnumerator.ReturnCode lTRAN = CEnumerator.ReturnCode.None;

            //Instance lDiag
            CDiagnostics lDiag = new CDiagnostics(ref moBaton);

            //Instance lDB
            CDBManager lDB = null;

            //Instance lTOOLS
            CTools lTools = new CTools(ref moBaton);

            DataSet lDS;

            List<string> lsMsgs = null;
            List<string> laSQLs = null;
            List<string> lsParams = null;

            List<LogDetails> oLogDetails = new List<LogDetails>();

            int lRFIId = -1;
            int rfiConvId = -1;

            try
            {
                //Begin Diagnostic
                lDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Instanciate class CDBManager
                lDB = new CDBManager(ref moBaton);

                if (ValidateAddRFIClarification(orfi) != CEnumerator.ReturnCode.Success)
                    return lRS;

                // The RFI id is read only after validation has returned Success.
                lRFIId = (int)orfi.rfiDetails.RFI_ID;
                laSQLs = new List<string>();
                
                // No RFI_STATUS parameter is added, so the Update_RFIStatus statement here only
                // stamps the last-edited user and time.
                lDS = new DataSet();
                CSQLManager.MakeParm(ref lDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref lDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateWTime, lTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equals);

                lsParams = new List<string>();
                lsParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, lDS));
                lsParams.Add(lRFIId.ToString());
                laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.API_RFI, CEnumerator.RequestForInformation.SQLRFI.Update_RFIStatus, lsParams));

                // Audits the two last-edited fields held in lDS; the entry stays in oLogDetails
                // until LogOperation runs.
                lTools.AuditChange(oLogDetails, CEnumerator.Objects.RFI, lRFIId, -1, CEnumerator.AuditAction.Update, CEnumerator.Objects._NoValue, -1, -1, "RFI_HDR", "RFI_ID", "", lDS);

                // Changes the caller's own conversation object. If rfiConversations or
                // conversationDetails is null, the exception is caught below and a generic message
                // is returned with Failure.
                orfi.rfiConversations.conversationDetails.SEND = (int)CEnumerator.RequestForInformation.ConversationHistoryCode.ShowInConversation;

                // Opened after the SQL and audit data are prepared, so the earlier steps need no
                // rollback.
                lTRAN = lDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Open);

                if (lTRAN == CEnumerator.ReturnCode.Failure)
                    return lRS;

                // The clarification is written first, and rfiConvId gets the conversation id that
                // SendMail uses.
                if (ManageRFIConversations(orfi, CEnumerator.RequestForInformation.ConversationTypes.ClarificationConversation, oLogDetails, ref rfiConvId) != CEnumerator.ReturnCode.Success)
                    return lRS;

                // Holds the single stamp update here, so the statement always runs when this point
                // is reached.
                if (laSQLs.Count > 0)
                {
                    if (lDB.ExecuteSQL(laSQLs) != CEnumerator.ReturnCode.Success)
                        return lRS;
                }


                // A mail failure gives SuccessPartialFailure, and the clarification is still
                // committed.
                if (SendMail(lRFIId, rfiConvId, CEnumerator.RequestForInformation.Operations.AddClarification) != CEnumerator.ReturnCode.Success)
                    lRS = CEnumerator.ReturnCode.SuccessPartialFailure;

                // Audit entries for both the stamp and the conversation are written in the same
                // transaction.
                CUtility lUtility = new CUtility(ref moBaton);
                // If logging fails, the method returns Failure and the work is rolled back.
                if (lUtility.LogOperation(oLogDetails) != CEnumerator.ReturnCode.Success)
                {
                    lRS = CEnumerator.ReturnCode.Failure;
                    return lRS;
                }

                if (lRS != CEnumerator.ReturnCode.SuccessPartialFailure)
                    lRS = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lsMsgs = new List<string>();
                lsMsgs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API_RFI, CEnumerator.MessageTypes.MsgRFIGenericMessage, lsMsgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Inline);
            }
            finally
            {
                // Same commit and rollback rule as SendRFI: Success or SuccessPartialFailure
                // commits an open transaction, and any other result rolls it back.
                if (lRS == CEnumerator.ReturnCode.Success || lRS == CEnumerator.ReturnCode.SuccessPartialFailure)
                {
                    if (lTRAN == CEnumerator.ReturnCode.Success)
                    {
                        if (lDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            lTools.TransactionErrorLogger("Method Name : AddRFIClarification" + "\t" + " Transaction Commit Failed", null);
                            // This Failure is what the caller receives, because the try block
                            // reached its end without returning.
                            lRS = CEnumerator.ReturnCode.Failure;
                        }

                        lTRAN = CEnumerator.ReturnCode.None;
                    }
                }
                else if (lTRAN == CEnumerator.ReturnCode.Success)
                {
                    // A failed rollback is logged under this method's name; the result stays
                    // Failure.
                    if (lDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        lTools.TransactionErrorLogger("Method Name : AddRFIClarification" + "\t" + " Transaction Rollback Failed", null);
                }

                // end diagnostics
                lDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lDiag = null;
                lDB = null;
                lTools = null;
                lsMsgs = null;
            }

            return lRS;
        }
    }
} 
