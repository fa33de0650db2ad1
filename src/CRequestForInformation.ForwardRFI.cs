/*
 * Validates requests to close an RFI and carries out the forwarding of an RFI, reporting problems
 * as business-logic messages added to moBaton.Messages. ValidateCloseRFI reads the RFI's order and
 * status from the database, then runs security, permission, project and conversation checks.
 * ForwardRFI validates the input, builds an update that stamps the last editor and edit time, and
 * opens a transaction. Inside it, the method saves the conversation, runs the update, sends mail
 * and logs the operation. Its finally block commits or rolls back depending on the final return
 * code, and only when the transaction began successfully.
 */
using Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using RFI = Wrench_DataContract.RequestForInformation.RFI;

namespace PelvaNix
{
    /// <summary>
    /// CRequestForInformation Class
    /// </summary>
    public partial class CRequestForInformation
    {
        /// <summary>
        /// Returns Successful only when every check passes. The early checks return Failure at
        /// once, while the project and conversation checks only clear bResult, so both of their
        /// messages can be reported in one call.
        /// </summary>
        private ReturnCode ValidateCloseRFI(RFI oRfi)
        {
            ReturnCode iReturnCode = ReturnCode.Failure;
            CDiagnostics Diagnosis = new CDiagnostics(ref moBaton);
            CUtility Utility = new CUtility(ref moBaton);
            CDBManager DbManager = new CDBManager(ref moBaton);
            DataSet DsOrderInformation = null;
            List<string> oErrors = null;
            List<string> sParms = null;
            string sClientId = string.Empty;
            bool bResult = true;
            bool bSecResult = true;
            int iOrderId = -1;
            int RFIId = -1;
            int RFIStatus = -1;
            try
            {
                Diagnosis.WrenchDiagnosis(DiagnosisTrigger.Enter);
                // Because of the null-conditional, a null rfiDetails is treated the same as a
                // missing RFI_ID.
                if (oRfi == null || oRfi.rfiDetails?.RFI_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.RFIDETAILEMPTY),
                          string.Empty,
                          -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);
                    return iReturnCode;
                }
                // A failing input validation returns Failure without adding a message in this
                // method.
                if (Utility.ValidateInputData(oRfi) != ReturnCode.Successful)
                {
                    return iReturnCode;
                }
                sParms = new List<string>();
                sParms.Add(oRfi.rfiDetails.RFI_ID.ToString());
                // An empty result, or a result with no tables, is treated as an unknown RFI.
                DsOrderInformation = DbManager.GetData(CSQLManager.GetSQL(Modules.RFI, SQLTasks.VALIDATE_Rfi, sParms), false);
                if (DsOrderInformation != null && DsOrderInformation.Tables.Count > 0 && DsOrderInformation.Tables[0].Rows.Count > 0)
                {
                    RFIId = oRfi.rfiDetails.RFI_ID.Value;
                    // If a value fails to parse, TryParse sets the output to 0 rather than leaving
                    // the initial -1, so an unparsable ORDER_ID reaches ValidateProject as 0.
                    int.TryParse(DsOrderInformation.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(DsOrderInformation.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out RFIStatus);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.INVALIDRFI),
                          string.Empty,
                          -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);
                    return iReturnCode;
                }
                // A stored status of 5 is rejected with the ALREADYCLOSED message.
                if (RFIStatus == 5)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.ALREADYCLOSED),
                         string.Empty,
                         -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);

                    return iReturnCode;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied security check returns Failure without adding a message here.
                if (oSecurity.CheckSecurity<RequestForInformation.Security>(Objects.RFI,
                        RFIId, RequestForInformation.Security.CloseRFI, moBaton.msLoginName, false) != SecurityAccess.Allowed)

                {
                  return iReturnCode;
                }

                if (!CanUserDoThisOperation(RFIId,
                    RequestForInformation.Operations.Close,
                    ref bSecResult))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.USER_CANNOT_CLOSERFI),
                          string.Empty,
                          -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);
                    return iReturnCode;
                }

                // A project failure does not return, so the conversation check below still runs
                // and can add its own message.
                if (ValidateProject(iOrderId) != ReturnCode.Successful)
                {
                    bResult = false;
                }

                // The close must carry conversation text of at least one character. A single space
                // has Length 1 and therefore passes.
                if (oRfi.rfiConversations == null
                    || oRfi.rfiConversations.conversationDetails == null
                    || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null
                    || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.CONVERSATION_EMPTY),
                        string.Empty,
                        -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);
                    bResult = false;
                }

                if (bResult)
                {
                    iReturnCode = ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as a message parameter, and the result stays
                // Failure.
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.EXCEPTION_MESSAGE, oErrors),
                    string.Empty,
                    -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);
            }
            finally
            {
                // Runs on every path, including the early returns inside try.
                Diagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);
                Diagnosis = null;
                DbManager = null;
                Utility = null;
                oErrors = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Returns Failure, Warning (mail could not be sent) or Successful. All database changes
        /// made here commit or roll back together in the finally block.
        /// </summary>
        public ReturnCode ForwardRFI(RFI orfi)
        {
            ReturnCode iReturnCode = ReturnCode.Failure;
            // Starting at NothingToProcess means the finally block neither commits nor rolls back
            // when the method returns before the transaction begins.
            ReturnCode iTransactionCode = ReturnCode.NothingToProcess;
            CDiagnostics Diagnosis = new CDiagnostics(ref moBaton);
            CDBManager DbManager = null;
            CTools oTool = new CTools(ref moBaton);
            DataSet dstransaction;
            List<string> oErrors = null;
            List<string> sSQL = null;
            List<string> sParms = null;
            List<LogDetails> logDetailsList = new List<LogDetails>();
            int iConversationId = -1;
            int RFIId = -1;
            try
            {
                Diagnosis.WrenchDiagnosis(DiagnosisTrigger.Enter);
                DbManager = new CDBManager(ref moBaton);

                // Validation runs before any transaction is opened, so a rejected RFI touches
                // nothing.
                if (this.ValidateForwardRFI(orfi) != ReturnCode.Successful)
                {
                    return iReturnCode;
                }

                RFIId = orfi.rfiDetails.RFI_ID.Value;
                sSQL = new List<string>();
                dstransaction = new DataSet();
                // LAST_EDITED_BY and LAST_EDITED_ON are collected in dstransaction and turned into
                // a SET clause using the client's time zone. That clause and the RFI id fill the
                // UPDATE_RFI statement.
                CSQLManager.MakeParm(ref dstransaction, "LAST_EDITED_BY", DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref dstransaction, "LAST_EDITED_ON", DBManager.DataTypes.Date, oTool.GetDate(TimeAccuracy.MinuteAccuracy, false, Utilities.CustomDateFormat.NoFormat), DBManager.DBOperators.Equals);
                sParms = new List<string>();
                sParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dstransaction));
                sParms.Add(RFIId.ToString());
                // The statement is only built here. It runs later inside the transaction, after
                // the conversation has been saved.
                sSQL.Add(CSQLManager.GetSQL(Modules.RFI, SQLTasks.UPDATE_RFI, sParms));
                //Begin Transaction
                iTransactionCode = DbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // Only a Failure result aborts. Commit or rollback later require the code to be
                // exactly Successful.
                if (iTransactionCode == ReturnCode.Failure)
                {
                    return iReturnCode;
                }

                // Fills iConversationId, which SendMail uses below, and adds entries to
                // logDetailsList for LogOperation.
                if (this.ManageRFIConversations(orfi, RequestForInformation.ConversationTypes.Rfi, logDetailsList, ref iConversationId) != ReturnCode.Successful)
                {
                    return iReturnCode;
                }
                if (sSQL.Count > 0)
                {
                    // A failed update returns Failure, which makes the finally block roll back the
                    // saved conversation as well.
                    if (DbManager.ExecuteSQL(sSQL) != ReturnCode.Successful)
                    {
                        return iReturnCode;
                    }
                }
                // A mail failure downgrades the result to Warning but does not abort, so the
                // changes still commit.
                if (SendMail(RFIId, iConversationId, RequestForInformation.Operations.Update) != ReturnCode.Successful)
                {
                    iReturnCode = ReturnCode.Warning;
                }
                CUtility oUtility = new CUtility(ref moBaton);
                // A logging failure forces Failure and a rollback, even though the mail may
                // already have been sent.
                if (oUtility.LogOperation(logDetailsList) != ReturnCode.Successful)
                {
                    iReturnCode = ReturnCode.Failure;
                    return iReturnCode;
                }
                // Keeps a Warning set by the mail step instead of overwriting it.
                if (iReturnCode != ReturnCode.Warning)
                {
                    iReturnCode = ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // iReturnCode is not reset here. An exception thrown after a mail failure leaves
                // it at Warning, so the finally block still commits.
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, Messages.EXCEPTION_MESSAGE, oErrors),
                    string.Empty,
                    -1, -1, string.Empty, 1, null, MessageType.BizLogic, null);
            }
            finally
            {
                // Both Successful and Warning commit. A failed commit is logged and turns the
                // result into Failure.
                if (iReturnCode != ReturnCode.Failure)
                {
                    if (iTransactionCode == ReturnCode.Successful)
                    {
                        if (DbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != ReturnCode.Successful)
                        {
                            oTool.TransactionErrorLogger($"Method Name : {nameof(this.ForwardRFI)}\t Transaction Commit Failed");
                            iReturnCode = ReturnCode.Failure;
                        }
                        // Marks the transaction as closed.
                        iTransactionCode = ReturnCode.NothingToProcess;
                    }
                }
                else
                {
                    // A failed rollback is only logged, and the result stays Failure.
                    if (iTransactionCode == ReturnCode.Successful)
                    {
                        if (DbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != ReturnCode.Successful)
                        {
                            oTool.TransactionErrorLogger($"Method Name : {nameof(this.ForwardRFI)}\t Transaction Rollback Failed");
                        }
                    }
                }
                Diagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);
                Diagnosis = null;
                DbManager = null;
                oTool = null;
                oErrors = null;
            }
            return iReturnCode;
        }
    }
}
