/*
 * Validates and carries out a reply or forward of an RFI (request for information) as part of the
 * partial CRequestForInformation class. ValidateForwardRFI checks the RFI's status, the caller's
 * permission, recipient membership and the conversation payload, and records each problem in
 * moBaton.Messages. ReplyForwardedRFI checks its input with ValidateReplyForwardedRFI, then opens
 * a database transaction. Inside it, it stores the conversation, updates the RFI's last-edited
 * stamp, sends mail and writes the audit log. Its finally block commits or rolls back depending on
 * the result code. Both methods report failure through the ReturnCode value and messages added to
 * the shared moBaton, and never by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.RequestForInformation;
using static Wrench_Shared.CEnumerator.Utilities;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        /// <summary>
        /// Returns Success only when every check passes. Some failures return at once (missing RFI,
        /// denied permission, caller not a recipient). Others only clear the validation flag, so
        /// several messages can pile up before Failure is returned.
        /// </summary>
        private CEnumerator.ReturnCode ValidateForwardRFI(Wrench_DataContract.RequestForInformation.RFI oRfi)
        {

            // Starts as Failure so that every early return and the catch path report Failure
            // without setting it again.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CUtility utility = new CUtility(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            DataSet? oDs = null;
            DataSet? dsParms = null;
            DataSet? oDataSet = null;
            List<string>? Params = null;
            List<string>? arrSQL = null;
            bool validation = true;
            int orderId = -1;
            int rfiId = -1;
            int rfiStatus = -1;
            string loginName = string.Empty;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A null RFI or a missing RFI_ID stops validation here, because every later query
                // is keyed on that id.
                if (oRfi == null || oRfi.rfiDetails?.RFI_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                        (int)RequestForInformation.Messages.RFIServiceDataContractNull));
                    return nReturnCode;
                }
                // A failed generic input check returns Failure without adding an RFI message of
                // its own here.
                if (utility.ValidateInputData(oRfi) != CEnumerator.ReturnCode.Success)
                    return nReturnCode;

                arrSQL = new();
                arrSQL.Add(Convert.ToString(oRfi.rfiDetails.RFI_ID));
                // The RFI id is the only bookmark, and the first row returned supplies ORDER_ID
                // and RFI_STATUS; no rows means the RFI does not exist.
                oDs = oCDBManager.GetData(CSQLManager.GetSQL(Modules.RequestForInformation, (short)RequestForInformation.SQLBank.GetRFIOrderDetails, arrSQL),false);
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    rfiId = (int)oRfi.rfiDetails.RFI_ID;
                    // When the text does not parse, TryParse writes 0 to the out variable, so
                    // orderId or rfiStatus ends as 0. The ternary yields the same variable in both
                    // branches.
                    orderId=int.TryParse(oDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId) ? orderId : orderId;
                    rfiStatus=int.TryParse(oDs.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out rfiStatus) ? rfiStatus : rfiStatus;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                     (int)RequestForInformation.Messages.RFINotExisting));
                    return nReturnCode;
                }
                // Only Answered and Rejected RFIs can be forwarded; any other status value falls
                // to the default branch.
                switch((RFI_STATUS) rfiStatus)
                { 
                    case RFI_STATUS.Answered:
                    case RFI_STATUS.Rejected:
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // The current login needs ReAssign rights on this RFI. A denial returns
                    // Failure, and no message is added in this method.
                    if (oSecurity.CheckSecurity(Objects.RequestForInformation,
                        rfiId, RequestForInformation.Security.ReAssign, moBaton.msLoginName, false) !=
                        CEnumerator.SecurityAccess.Allow)
                    {
                        return nReturnCode;
                    }
                    // A failed project check does not stop validation, so the later checks still
                    // run and can add their own messages.
                    if (ValidateProject(orderId) != CEnumerator.ReturnCode.Success)
                    {
                        validation = false;
                    }
                    // Both parameters are equality filters, so the row count is the number of
                    // RFI_RECIPIENTS rows that pair this RFI with the current user. Zero means the
                    // caller was never a recipient.
                    dsParms = new DataSet();
                    CSQLManager.MakeParm(ref dsParms, CEnumerator.RequestForInformation.RFIColumnNames.RFI_ID.ToString(), CEnumerator.DBManager.DataTypes.INTEGER,
                    rfiId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsParms, RFIColumnNames.USER_ID.ToString(), CEnumerator.DBManager.DataTypes.INTEGER,
                    moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oCDBManager.GetRowCount(DatabaseTables.RFI_RECIPIENTS.ToString(), RFIColumnNames.RFI_ID.ToString(), dsParms) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                        (int)RequestForInformation.Messages.RFINotAssociatedByYou));
                        validation = false;
                        return nReturnCode;
                    }
                    // Conversation details must be present, and text is required only when SEND
                    // equals YES. For example, SEND YES with empty text fails, while any other
                    // SEND value with null text passes.
                    if (oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails ==null
                        || (oRfi.rfiConversations.conversationDetails.SEND == Convert.ToInt16(RFISend.YES) 
                        && (oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length < 1)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                        (int)RequestForInformation.Messages.RFIConversationsMissing));
                        validation = false;
                    }
                    // The conversation lookup and all recipient checks run only when an existing
                    // conversation is being modified; other operation ids skip them.
                    if (oRfi.rfiConversations != null && oRfi.rfiConversations.conversationDetails != null
                        && oRfi.rfiConversations.conversationDetails.OPERATION_ID == (int)RFI_OPERATION.Modify)
                    {
                        arrSQL = new();
                        // The conversation id is appended as an extra filter clause that
                        // GetRFIConversationDetails inserts as its bookmark.
                        arrSQL.Add(" AND RFI_CONVERSATION_ID = " + oRfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID);
                        oDataSet = oCDBManager.GetData(CSQLManager.GetSQL(Modules.RequestForInformation,
                        (short)RequestForInformation.SQLBank.GetRFIConversationDetails, arrSQL),false);
                        if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                (int)RequestForInformation.Messages.RFIConversationsMissing));
                            validation = false;
                        }
                        else
                        {
                            string conversationTypeCheck =oDataSet.Tables[0].Rows[0]["CONVERSATION_TYPE"].ToString();
                            // The column value is compared as text with the numeric value of NOTE,
                            // so only a stored note conversation passes this check.
                            if (!conversationTypeCheck.Equals(Convert.ToInt16(ConversationTypes.NOTE).ToString()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                 (int)RequestForInformation.Messages.RFIConversationsMissing));
                                validation = false;
                            }
                        }
                        if (oRfi.rfiConversations.conversationRecipients !=null && oRfi.rfiConversations.conversationRecipients.Count > 0)
                        {
                            // Recipients count as duplicates only when user, recipient type and
                            // operation all match. For example, user 7 listed twice with the same
                            // type and Add is a duplicate, but user 7 listed once with a different
                            // OPERATION_ID is not.
                            var duplicate = oRfi.rfiConversations.conversationRecipients.GroupBy(i => new
                            {
                                i.USER_ID,
                                i.RECIPIENT_TYPE,
                                i.OPERATION_ID
                            }).Where(g => g.Count() > 1).Select(i => i.Key);
                            if (duplicate != null && duplicate.Count() > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                         (int)RequestForInformation.Messages.RFIConversationRecipientDuplicate));
                                validation = false;
                            }

                            // This loop walks conversationRecipients and checks only entries marked Add. It
                            // stops at the first user who fails a check, so at most one such
                            // message is added.
                            for (int i = 0; i < oRfi.rfiConversations.conversationRecipients.Count; i++)
                            {
                                // Only recipients being added are checked against the user and
                                // project tables; entries with other operation ids are not looked
                                // up.
                                if (oRfi.rfiConversations.conversationRecipients[i].OPERATION_ID == (int)RFIOperation.Add)
                                {
                                    // A new DataSet is built for each query, so the parameters of
                                    // the previous lookup do not carry into this one.
                                    dsParms = new DataSet();
                                    CSQLManager.MakeParm(ref dsParms, DatabaseColumns.USER_ID.ToString(), CEnumerator.DBManager.DataTypes.INTEGER,
                    Convert.ToString(oRfi.rfiConversations.conversationRecipients[i].USER_ID), CEnumerator.DBManager.DBOperators.Equal);
                                    // The USERDISABLED = 0 filter means only enabled users are
                                    // found. On success, GetFieldValue fills loginName by ref for
                                    // the membership query below.
                                    CSQLManager.MakeParm(ref dsParms, DatabaseColumns.USERDISABLED.ToString(), CEnumerator.DBManager.DataTypes.INTEGER,
                    0.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    if (oCDBManager.GetFieldValue(DatabaseTables.USER_MSTR.ToString(), DatabaseColumns.LOGIN_NAME.ToString(), ref loginName, dsParms)!=CEnumerator.ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                 (int)RequestForInformation.Messages.UserNotExist));
                                        validation = false;
                                        break;
                                    }
                                    dsParms = new DataSet();
                                    // Membership is matched on the login name just read and the
                                    // order id taken from the RFI row, against ORDER_RESOURCES.
                                    CSQLManager.MakeParm(ref dsParms, DatabaseColumns.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.INTEGER,
                    orderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref dsParms, DatabaseColumns.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.STRING,
                    loginName, CEnumerator.DBManager.DBOperators.Equal);

                                    if (oCDBManager.GetRowCount(DatabaseTables.ORDER_RESOURCES.ToString(), DatabaseColumns.LOGIN_NAME.ToString(), dsParms) == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                (int)RequestForInformation.Messages.UserNotProjectMember));
                                        validation = false;
                                        break;
                                    }


                                }
                            }

                        }
                        else
                        {
                            // When a conversation is modified, a null or empty recipient list is
                            // rejected.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                        (int)RequestForInformation.Messages.RFIConversationRecipientMissing));
                            validation = false;
                        }

                    }

                    // Reached after every check that did not return early; any cleared flag leaves
                    // the result as Failure.
                    if (validation)
                        nReturnCode = CEnumerator.ReturnCode.Success;
                    break;

                    // Statuses other than Answered and Rejected add RFIStatusRestricted and return
                    // Failure.
                    default:
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                (int)RequestForInformation.Messages.RFIStatusRestricted));
                    break;
                }


            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. Success is set only just
                // before the break, so an exception always leaves Failure.
                Params = new List<string>();
                Params.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                        (int)RequestForInformation.Messages.RFIServiceError, Params));
            }
            finally
            {
                // Runs on every path, including the early returns, so each entry diagnosis is
                // paired with an exit.
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                oCDBManager = null;
                utility = null;
                Params = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// This function provide the reply and forward an RFI
        /// </summary>
        /// <param name="orfi">RFI details</param>
        /// <returns>Success if the record is get updated</returns>
        public CEnumerator.ReturnCode ReplyForwardedRFI(Wrench_DataContract.RequestForInformation.RFI orfi)
        {
            // Besides being the result, this value decides in finally whether the transaction is
            // committed or rolled back.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failure;
            // Becomes Success only once a transaction has started, so finally never commits or
            // rolls back a transaction that was not opened.
            CEnumerator.ReturnCode nTranactionReturn = CEnumerator.ReturnCode.Failure;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager? oCDBManager = null;
            CTools oCTools = new CTools(ref moBaton);
            DataSet? dsP;
            List<string>? Params = null;
            List<string>? arrSQL = null;
            List<string>? arrBookmarks = null;
            List<LogDetails> logDetails = new();
            int rfiId = -1;
            int conversationId = -1;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oCDBManager = new CDBManager(ref moBaton);
                // Validation runs before any transaction is opened, so a rejected request needs no
                // rollback.
                if(ValidateReplyForwardedRFI(orfi)!=CEnumerator.ReturnCode.Success) return nReturnCode;
                rfiId = (int)orfi.rfiDetails.RFI_ID;
                arrSQL = new();
                dsP  = new();
                // The SET clause stamps the current user and the current time, truncated to the
                // minute, as the last editor. GetSetStatement also receives the client time zone.
                CSQLManager.MakeParm(ref dsP, RFIColumnNames.LAST_EDITED_BY.ToString(), CEnumerator.DBManager.DataTypes.INTEGER,
                moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsP, Wrench_DataContract.RequestForInformation.RFIColumnNames.LAST_EDITED_ON.ToString(), CEnumerator.DBManager.DataTypes.DATETIME,
                oCTools.GetDate( TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.Equal);

                arrBookmarks =new List<string>();
                arrBookmarks.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,dsP));
                // The SET statement and the RFI id are passed to GetSQL in this order as the
                // bookmarks of UpdateReplyForwardRFI.
                arrBookmarks.Add(Convert.ToString(rfiId));
                // The update is only built here. It runs later, inside the transaction, after the
                // conversation is saved.
                arrSQL.Add(CSQLManager.GetSQL(Modules.RequestForInformation, (short)RequestForInformation.SQLBank.UpdateReplyForwardRFI, arrBookmarks));
                nTranactionReturn = oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // If the transaction cannot start, Failure is returned. nTranactionReturn is then
                // not Success, so finally attempts neither a commit nor a rollback.
                if ((int)nTranactionReturn == (int)CEnumerator.ReturnCode.Failure)
                {
                    return nReturnCode;
                }
                // Saves the conversation as REPLY_FORWARD, appends audit entries to logDetails and
                // sets conversationId by ref. SendMail needs that id.
                if (ManageRFIConversations(orfi, 
                    ConversationTypes.REPLY_FORWARD, logDetails, ref conversationId) != ReturnCode.Success)
                    return nReturnCode;
                // A failed update returns Failure, and finally then rolls back the conversation
                // work done in this transaction.
                if (arrSQL.Count > 0 && oCDBManager.ExecuteSQL(arrSQL) != CEnumerator.ReturnCode.Success)
                    return nReturnCode;

                // A failed mail does not abort. It sets Successful, which is distinct from
                // Success, so the caller can tell that the data was saved but the mail was not
                // sent.
                if (SendMail(rfiId, conversationId, RequestForInformation.Operations.REPLY_FORWARD) != CEnumerator.ReturnCode.Success)
                    nReturnCode = CEnumerator.ReturnCode.Successful;
                CUtility utility = new CUtility(ref moBaton);
                // If writing the audit log fails, the result is Failure and the transaction rolls
                // back, also after a failed mail.
                if (utility.LogOperation(logDetails) != ReturnCode.Success)
                {
                    nReturnCode = ReturnCode.Failure;
                    return nReturnCode;
                }
                // Maps the remaining case to Success, so callers see one of three outcomes:
                // Success, Successful (mail failed) or Failure.
                if(nReturnCode != CEnumerator.ReturnCode.Successful)
             {
                 nReturnCode = CEnumerator.ReturnCode.Success;
             }
            }
            catch (Exception ex)
            {
                Params = new List<string>();
                Params.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation,
                                        (int)RequestForInformation.Messages.RFIServiceError, Params));
            }
            finally
            {
                // Any result other than Failure commits. A failed commit is logged and turns the
                // result into Failure; on this path try has no return, so the changed value
                // reaches the caller at the final return.
                if (nReturnCode != CEnumerator.ReturnCode.Failure)
                {
                    //check everything is done correctly
                    if (nTranactionReturn == CEnumerator.ReturnCode.Success)
                    {
                        if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oCTools.TransactionErrorLogger("Method Name : ReplyForwardedRFI" + "\t" +
                              " Transaction Commit Failed", null);
                            nReturnCode = CEnumerator.ReturnCode.Failure;
                        }
                        nTranactionReturn = ReturnCode.Failure;
                    }
                }
                else
                {
                    // On Failure, a rollback is attempted only if the transaction started. A
                    // failed rollback is only logged, and the result stays Failure.
                    if (nTranactionReturn == CEnumerator.ReturnCode.Success)
                    {
                        if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oCTools.TransactionErrorLogger("Method Name : ReplyForwardedRFI" + "\t" +
                              " Transaction Rollback Failed", null);
                        }
                    }
                }
                // Exit diagnosis runs after the commit or rollback, on every path out of the
                // method.
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                oCDBManager = null;
                oCTools = null;
                Params = null;
            }
            return nReturnCode;
        }


    }
}
