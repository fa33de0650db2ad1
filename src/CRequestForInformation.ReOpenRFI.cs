/*
 * Reopens a closed RFI or closes an RFI, each method doing its database work inside one
 * transaction. ReOpenRFI first calls ValidateReopenRFI, which reads the RFI's status and order ID,
 * requires the RFI to be Closed, checks security and the project, and requires conversation text.
 * CloseRFI relies on ValidateCloseRFI in the same way. Each public method then builds UPDATE
 * statements from parameter datasets, begins a transaction, runs them along with the conversation
 * insert done by ManageRFIConversations, sends mail for the new conversation, and writes the audit
 * entries collected in logDetails. The finally block commits when returnCode is not Failed and
 * rolls back when it is, but only if Begin succeeded.
 */
#region advance options

using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region public_methods

        /// <summary>
        /// Moves a Closed RFI to Reopened and bumps its revision number. It adds a reopening
        /// conversation, mails it, and logs the audit trail. It returns AOK, AMAlert when only the
        /// mail failed, or Failed, with messages added to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ReOpenRFI(RequestForInformation.RFI orfi)
        {
            // Stays Failed on every early return. The finally block reads this to choose rollback,
            // so only the end of the try block may set it to success.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failed;
            // AOK - 1 is a marker for "no transaction begun". Because it differs from AOK, the
            // finally block neither commits nor rolls back until Begin has succeeded.
            CEnumerator.ReturnCode dbTransaction = CEnumerator.ReturnCode.AOK - 1;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            CTools tools = new CTools(ref moBaton);
            DataSet dataSet, dataSetRev = null;
            List<string> lstStrParams = null;
            List<string> lstSQL = null;
            List<string> lstParams = null;
            // Audit entries collect here from AuditChange and ManageRFIConversations. They are
            // written only once, by LogOperation near the end.
            List<LogDetails> logDetails = new List<LogDetails>();
            int iRfiID = -1;
            int iNewRev = -1;
            int convID = -1;
            string sRev = string.Empty;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beginning);
                dbManager = new CDBManager(ref moBaton);

                #region validating input received from User Interface.
                // Validation runs before any transaction is opened. A rejection returns Failed
                // with dbTransaction still at its marker, so the finally block only closes the
                // diagnostics.
                if (this.ValidateReopenRFI(orfi) != CEnumerator.ReturnCode.AOK)
                    return returnCode;
                #endregion

                // The Value access relies on ValidateReopenRFI having already rejected a null
                // RFI_ID.
                iRfiID = orfi.rfiDetails.RFI_ID.Value;
                lstParams = new List<string>();
                lstParams.Add(iRfiID.ToString());
                // Reads the current INT_REV_NO and REVISION of the RFI. Without a row the RFI
                // cannot be revised, so the method stops with GetRFIIDErr.
                dataSetRev = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, CEnumerator.RequestForInformation.SQL.GetRevNoDetails, lstParams), false);
                if (dataSetRev != null && dataSetRev.Tables.Count > 0 && dataSetRev.Tables[0].Rows.Count > 0)
                {
                    // If INT_REV_NO is empty or not numeric, TryParse sets iNewRev to 0, so the
                    // new revision becomes 1. The REVISION string read below is replaced later by
                    // the padded new number.
                    _ = int.TryParse(dataSetRev.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iNewRev);
                    sRev = dataSetRev.Tables[0].Rows[0]["REVISION"].ToString();
                }
                else
                {
                    moBaton.Messages.Add(messages: CMsgManager.
                      GetMessage(CEnumerator.Modules.RequestForInformation,
                        CEnumerator.RequestForInformation.MSG.GetRFIIDErr,
                        CEnumerator.MessageType.Error));
                    return returnCode;
                }


                lstSQL = new List<string>();
                dataSet = new DataSet();

                // For example, a stored INT_REV_NO of 3 becomes 4 and REVISION "04", while 12
                // becomes 13 and "13". PadLeft only ever adds zeros up to two characters, so 100
                // stays "100".
                iNewRev++;
                // Converting 0 to 00, 1 to 01...
                sRev = iNewRev.ToString().PadLeft(2, '0');


                #region update status in rfi_hdr
                // Each MakeParm call adds one column/value pair to dataSet. The status is stored
                // as the integer value of the Reopened enum member.
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "RFI_STATUS",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: CEnumerator.RequestForInformation.RFIStatuses.Reopened.GetHashCode().ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "INT_REV_NO",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: iNewRev.ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "REVISION",
                                  oDataType: CEnumerator.DBManager.DataTypes.STRING,
                                  strValue: sRev,
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "REOPENED_BY",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: moBaton.iUserId.ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "REOPENED_ON",
                                  oDataType: CEnumerator.DBManager.DataTypes.DateTime,
                                  strValue: tools.GetDate(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "LAST_EDITED_BY",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: moBaton.iUserId.ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "LAST_EDITED_ON",
                                  oDataType: CEnumerator.DBManager.DataTypes.DateTime,
                                  strValue: tools.GetDate(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);

                // The UPDATE is queued only when the parameter dataset has at least one row. The
                // parameter order, SET text then RFI ID, must match the placeholders of the
                // UpdateRFIDetails template.
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    lstParams = new List<string>();
                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dataSet));
                    lstParams.Add(iRfiID.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation,
                                  CEnumerator.RequestForInformation.SQL.UpdateRFIDetails, lstParams));
                }
                // editing for reopened time
                tools.AuditChange(logDetails,
                                CEnumerator.Objects.RFIManage,
                                orfi.rfiDetails.RFI_ID.Value,
                                -1, // Doesn't have SWO Id.
                                (int)CEnumerator.RequestForInformation.LogHeader.ReOpenedTime,
                                CEnumerator.Objects.Nothing, -1, -1,
                                "RFI_HDR", "", "RFI_ID = " + orfi.rfiDetails.RFI_ID.Value.ToString(), dataSet);
                #endregion

                #region update conversation type to changed status
                // A fresh dataset stops the header columns from being added to the conversation
                // UPDATE's SET clause.
                dataSet = new DataSet();
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "CONVERSATION_TYPE",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: CEnumerator.RequestForInformation.ConversationTypes.ChangedStatus.GetHashCode().ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    // Parameters are the SET text, the RFI ID and the integer value of the New
                    // status, in the order the UpdateRFIConvConvType template expects.
                    lstParams = new List<string>();
                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dataSet));
                    lstParams.Add(iRfiID.ToString());
                    lstParams.Add(CEnumerator.RequestForInformation.RFIStatuses.New.GetHashCode().ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation,
                                  CEnumerator.RequestForInformation.SQL.UpdateRFIConvConvType, lstParams));
                }
                #endregion


                // The transaction begins only after all reads and statement building are done. A
                // failed Begin returns before any write, and the finally block then skips commit
                // and rollback.
                dbTransaction = dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (dbTransaction == CEnumerator.ReturnCode.Failed)
                    return returnCode;

                // Both queued UPDATEs run as one batch inside the transaction. An empty list skips
                // execution instead of failing.
                if (lstSQL.Count > 0 && dbManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.AOK)
                    return returnCode;

                // SEND is set on the caller's object before the conversation is saved.
                // ValidateReopenRFI has already ensured conversationDetails is not null.
                orfi.rfiConversations.conversationDetails.SEND = 1;
                // Saves the reopening conversation in the same transaction and fills convID by
                // reference. SendMail below needs that ID, so the order must stay.
                if (this.ManageRFIConversations(orfi,
                                          CEnumerator.RequestForInformation.ConversationTypes.ReOpenedRFI,
                                          logDetails,
                                          ref convID) != CEnumerator.ReturnCode.AOK)
                    return returnCode;

                // A mail failure does not undo the reopening. It only downgrades the result to
                // AMAlert, which the finally block still commits.
                if (this.SendMail(iRfiID, convID, CEnumerator.RequestForInformation.Operations.ReOpen)
                  != CEnumerator.ReturnCode.AOK)
                    returnCode = CEnumerator.ReturnCode.AMAlert;

                CUtility oUtility = new CUtility(ref moBaton);

                // If logging the audit trail fails, returnCode is set to Failed, so the finally
                // block rolls back, also after a failed mail.
                if (oUtility.LogOperation(logDetails) != CEnumerator.ReturnCode.AOK)
                {
                    returnCode = CEnumerator.ReturnCode.Failed;
                    return returnCode;
                }

                // Keeps an AMAlert from the mail step. Otherwise this is the only place success is
                // set.
                if (returnCode != CEnumerator.ReturnCode.AMAlert)
                    returnCode = CEnumerator.ReturnCode.AOK;
            }
            catch (Exception ex)
            {
                // The exception text goes into the UnHandledException message. returnCode is left
                // unchanged, so whether the finally block commits or rolls back depends on the
                // value it held when the exception was thrown.
                lstStrParams = new List<string>();
                lstStrParams.Add(ex.Message);
                moBaton.Messages.Add(messages: CMsgManager.
                        GetMessage(CEnumerator.Modules.RequestForInformation,
                                  (int)CEnumerator.RequestForInformation.MSG.UnHandledException,
                                  lstStrParams, CEnumerator.MessageType.Error));
            }
            finally
            {
                // Both AOK and AMAlert lead to a commit. A failed commit is logged and turns the
                // result into Failed.
                if (returnCode != CEnumerator.ReturnCode.Failed)
                {
                    if (dbTransaction == CEnumerator.ReturnCode.AOK)
                    {
                        if (dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit)
                          != CEnumerator.ReturnCode.AOK)
                        {
                            tools.TransactionErrorLogger("Method Name : ReOpenRFI\t Transaction Commit Failed",
                                                          null);
                            returnCode = CEnumerator.ReturnCode.Failed;
                        }
                        // Resets the marker after the commit attempt so the transaction is never
                        // treated as still open.
                        dbTransaction = CEnumerator.ReturnCode.AOK - 1;
                    }
                }
                else
                if (dbTransaction == CEnumerator.ReturnCode.AOK)
                {
                    // A rollback failure is only logged; the method still returns Failed.
                    if (dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.AOK)
                        tools.TransactionErrorLogger("Method Name : ReOpenRFI\t Transaction Rollback Failed",
                                                          null);
                }

                // Runs on every exit path, including early returns and exceptions, so each
                // Beginning diagnosis is paired with an End.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                dbManager = null;
                tools = null;
                lstStrParams = null;
            }

            return returnCode;
        }

        #endregion

        #region private_methods

        /// <summary>
        /// Checks that a reopen request may proceed. It returns Failed at the first fatal problem:
        /// missing ID, invalid input, unknown RFI, status not Closed, or failed security. Project
        /// and conversation problems are only recorded, so both of their messages can be reported
        /// together.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReopenRFI(RequestForInformation.RFI oRfi)
        {
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager dbcDBManager = new CDBManager(ref moBaton);
            DataSet dataSet = null;
            List<string> lstStrParams = null, lstParams = null;
            // bRFIStatus gathers the non-fatal checks and decides the final result.
            bool bRFIStatus = true, bSecurity = true;

            int iProjId = -1, iRFIId = -1, iRFIStatus = -1;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beginning);
                #region validate input fields.
                // These null checks come before any dereference. Later code, including ReOpenRFI,
                // relies on RFI_ID having a value.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    moBaton.Messages.Add(messages: CMsgManager.
                                    GetMessage(CEnumerator.Modules.RequestForInformation,
                                    (int)CEnumerator.RequestForInformation.MSG.IDNotPresent,
                                    CEnumerator.MessageType.Error));
                    return returnCode;
                }
                if (oUtility.ValidateInputData(oRfi) != CEnumerator.ReturnCode.AOK)
                    return returnCode;
                #endregion

                #region Fetching RFI details
                lstParams = new List<string>();
                lstParams.Add(oRfi.rfiDetails.RFI_ID.ToString());
                // GetRFIStatus returns the RFI's ORDER_ID and RFI_STATUS. No row means the ID does
                // not match an RFI, reported as GetRFIIDErr.
                dataSet = dbcDBManager.GetData(CSQLManager.
                           GetSQL(CEnumerator.Modules.RequestForInformation,
                                  CEnumerator.RequestForInformation.SQL.GetRFIStatus, lstParams),
                                  false);
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    iRFIId = (int)oRfi.rfiDetails.RFI_ID;
                    // When a column is empty or not numeric, TryParse sets the output to 0, not to
                    // the -1 it started with. An empty RFI_STATUS therefore becomes 0 and fails
                    // the Closed check below unless Closed is 0.
                    _ = int.TryParse(dataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(),
                                    out iProjId);
                    _ = int.TryParse(dataSet.Tables[0].Rows[0]["RFI_STATUS"].ToString(),
                                    out iRFIStatus);
                }
                else
                {
                    moBaton.Messages.Add(messages: CMsgManager.
                           GetMessage(CEnumerator.Modules.RequestForInformation,
                                     CEnumerator.RequestForInformation.MSG.GetRFIIDErr,
                                     CEnumerator.MessageType.Error));
                    return returnCode;
                }
                #endregion

                #region check rfi is closed
                // Only a Closed RFI can be reopened. The stored integer is compared with the
                // Closed enum member's integer value.
                if (iRFIStatus != CEnumerator.RequestForInformation.RFIStatuses.Closed.GetHashCode())
                {
                    moBaton.Messages.Add(messages: CMsgManager.
                          GetMessage(CEnumerator.Modules.RequestForInformation,
                                   CEnumerator.RequestForInformation.MSG.CheckRFIClosed,
                                   CEnumerator.MessageType.Error));
                    return returnCode;
                }
                #endregion

                #region check for security

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Failing this check returns Failed without adding a message here. The
                // object-level check and the operation-level check below must both pass.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.RFIManage,
                                             iRFIId,
                                             CEnumerator.RequestForInformation.Security.Operation,
                                             moBaton.msLoginName,
                                             false) != CEnumerator.SecurityAccess.Authorised)
                    return returnCode;
                // Check if logged in user is authorised for this particular operation
                if (!this.CanUserDoThisOperation(iRFIId, CEnumerator.RequestForInformation.Operations.ReOpen, ref bSecurity))
                {
                    moBaton.Messages.Add(messages: CMsgManager.
                          GetMessage(CEnumerator.Modules.RequestForInformation,
                                    CEnumerator.RequestForInformation.MSG.OperationNotAuthorized,
                                    CEnumerator.MessageType.Error));
                    return returnCode;
                }
                #endregion

                #region project status is active
                // An invalid project does not return at once. The conversation check still runs so
                // its message can be added as well.
                if (this.ValidateProject(iProjId) != CEnumerator.ReturnCode.AOK)
                    bRFIStatus = false;
                #endregion

                #region Validate conversation
                // Requires at least one character of conversation text. This null check also
                // protects the SEND assignment in ReOpenRFI.
                if (oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails == null ||
                    oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null
                    || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length < 1)
                {
                    moBaton.Messages.Add(messages: CMsgManager.
                                   GetMessage(CEnumerator.Modules.RequestForInformation,
                                              CEnumerator.RequestForInformation.MSG.ProvideConversation,
                                              CEnumerator.MessageType.Error));
                    // Conversation is mandatory for reopening rfi. so if conversation is empty add a mssg to get added along with any existing error.
                    bRFIStatus = false;
                }

                #endregion

                // Only when both the project and conversation checks passed does the result become
                // AOK.
                if (bRFIStatus)
                    returnCode = CEnumerator.ReturnCode.AOK;
            }
            catch (Exception ex)
            {
                // Any exception leaves returnCode at Failed and adds the UnHandledException
                // message with its text.
                lstStrParams = new List<string>();
                lstStrParams.Add(ex.Message);
                moBaton.Messages.Add(messages: CMsgManager.
                                        GetMessage(CEnumerator.Modules.RequestForInformation,
                                                 (int)CEnumerator.RequestForInformation.MSG.UnHandledException,
                                                 lstStrParams, CEnumerator.MessageType.Error));
            }
            finally
            {
                // Always closes the diagnostics opened at the start, whichever way the method
                // exits.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                dbcDBManager = null;
                oUtility = null;
                lstStrParams = null;
            }

            return returnCode;
        }

        /// <summary>
        /// Closes a rfi.
        /// Operations update, insert conversation, send mail.
        /// </summary>
        /// <param name="oRFI">RequestForInformation.RFI object, which has RFI details and conversation that has to be added.</param>
        /// <returns>Returns AOK, Failed or AMAlert.</returns>
        public CEnumerator.ReturnCode CloseRFI(RequestForInformation.RFI orfi)
        {
            // The result, transaction marker and cleanup work as in ReOpenRFI. Closing has no
            // revision bump and no conversation-type update.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failed;
            CEnumerator.ReturnCode dbTransaction = CEnumerator.ReturnCode.AOK - 1;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            CTools tools = new CTools(ref moBaton);
            DataSet dataSet;
            List<string> lstStrParams = null;
            List<string> lstSQL = null;
            List<string> lstParams = null;
            List<LogDetails> logDetails = new List<LogDetails>();
            int iRfiID = -1;
            int convID = -1;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beginning);
                dbManager = new CDBManager(ref moBaton);

                #region validating input received from User Interface.
                if (this.ValidateCloseRFI(orfi) != CEnumerator.ReturnCode.AOK)
                    return returnCode;
                #endregion

                // Relies on ValidateCloseRFI having rejected a missing RFI_ID before this Value
                // access.
                iRfiID = orfi.rfiDetails.RFI_ID.Value;
                lstSQL = new List<string>();
                dataSet = new DataSet();


                #region update status in rfi_hdr
                // Sets the status to the integer value of Closed and records who closed the RFI
                // and when. Both timestamps come from tools.GetDate.
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "RFI_STATUS",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: CEnumerator.RequestForInformation.RFIStatuses.Closed.GetHashCode().ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "CLOSED_BY",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: moBaton.iUserId.ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "CLOSED_ON",
                                  oDataType: CEnumerator.DBManager.DataTypes.DateTime,
                                  strValue: tools.GetDate(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "LAST_EDITED_BY",
                                  oDataType: CEnumerator.DBManager.DataTypes.INT,
                                  strValue: moBaton.iUserId.ToString(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(oDataSet: ref dataSet,
                                  strParameter: "LAST_EDITED_ON",
                                  oDataType: CEnumerator.DBManager.DataTypes.DateTime,
                                  strValue: tools.GetDate(),
                                  oDBOperator: CEnumerator.DBManager.DBOperators.Equal);

                // Queues the header UPDATE only when parameters exist. The SET text and RFI ID
                // fill the UpdateRFIDetails template.
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    lstParams = new List<string>();
                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dataSet));
                    lstParams.Add(iRfiID.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation,
                                  CEnumerator.RequestForInformation.SQL.UpdateRFIDetails, lstParams));
                }

                // editing for closedtime
                tools.AuditChange(logDetails,
                                CEnumerator.Objects.RFIManage,
                                orfi.rfiDetails.RFI_ID.Value,
                                -1, // Doesn't have SWO Id.
                                (int)CEnumerator.RequestForInformation.LogHeader.ClosedTime,
                                CEnumerator.Objects.Nothing, -1, -1,
                                "RFI_HDR", "", "RFI_ID = " + orfi.rfiDetails.RFI_ID.Value.ToString(), dataSet);

                // Here the transaction begins before the conversation is saved. A failed Begin
                // returns with nothing written.
                dbTransaction = dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (dbTransaction == CEnumerator.ReturnCode.Failed)
                    return returnCode;
                #endregion

                #region manage conversation
                // SEND is set on the caller's conversation before ManageRFIConversations stores it
                // and returns its ID in convID.
                orfi.rfiConversations.conversationDetails.SEND = 1;
                if (this.ManageRFIConversations(orfi,
                                          CEnumerator.RequestForInformation.ConversationTypes.CloseRFI,
                                          logDetails,
                                          ref convID) != CEnumerator.ReturnCode.AOK)
                    return returnCode;
                #endregion

                // In this method the header UPDATE runs after the conversation insert, still
                // inside the same transaction. A failure returns Failed, which rolls back both.
                if (lstSQL.Count > 0 && dbManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.AOK)
                    return returnCode;

                // A mail failure only turns the result into AMAlert. The closed status is still
                // committed.
                if (this.SendMail(iRfiID, convID, CEnumerator.RequestForInformation.Operations.Close)
                  != CEnumerator.ReturnCode.AOK)
                    returnCode = CEnumerator.ReturnCode.AMAlert;


                CUtility oUtility = new CUtility(ref moBaton);

                // A failure to write the audit entries makes the result Failed, so the finally
                // block rolls back even after a failed mail.
                if (oUtility.LogOperation(logDetails) != CEnumerator.ReturnCode.AOK)
                {
                    returnCode = CEnumerator.ReturnCode.Failed;
                    return returnCode;
                }


                // Preserves AMAlert. Otherwise the close has succeeded.
                if (returnCode != CEnumerator.ReturnCode.AMAlert)
                    returnCode = CEnumerator.ReturnCode.AOK;
            }
            catch (Exception ex)
            {
                // Records the exception text. returnCode is not touched here, so the finally block
                // decides commit or rollback from its current value.
                lstStrParams = new List<string>();
                lstStrParams.Add(ex.Message);
                moBaton.Messages.Add(messages: CMsgManager.
                        GetMessage(CEnumerator.Modules.RequestForInformation,
                                  (int)CEnumerator.RequestForInformation.MSG.UnHandledException,
                                  lstStrParams, CEnumerator.MessageType.Error));
            }
            finally
            {
                // Commits when the result is AOK or AMAlert and a transaction was begun. A failed
                // commit is logged and turns the result into Failed.
                if (returnCode != CEnumerator.ReturnCode.Failed)
                {
                    if (dbTransaction == CEnumerator.ReturnCode.AOK)
                    {
                        if (dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit)
                          != CEnumerator.ReturnCode.AOK)
                        {
                            tools.TransactionErrorLogger("Method Name : CloseRFI\t Transaction Commit Failed",
                                                          null);
                            returnCode = CEnumerator.ReturnCode.Failed;
                        }
                        dbTransaction = CEnumerator.ReturnCode.AOK - 1;
                    }
                }
                else
                if (dbTransaction == CEnumerator.ReturnCode.AOK)
                {
                    // Rolls back only when Begin succeeded. A rollback failure is logged but does
                    // not change the returned value.
                    if (dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.AOK)
                        tools.TransactionErrorLogger("Method Name : CloseRFI\t Transaction Rollback Failed",
                                                          null);
                }

                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                dbManager = null;
                tools = null;
                lstStrParams = null;
            }

            return returnCode;
        }
        #endregion
    }
}
