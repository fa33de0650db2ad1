/*
 * Validates and records a response to a request for information (RFI), with a separate validator
 * for adding a clarification to a conversation. Both validators load the RFI header row by RFI_ID
 * through query 1. They then check its status, the caller's EDIT security on the response, the
 * user's permission for the operation, the project and the conversation text, adding any messages
 * to moBaton.Messages. UpdateRFIResponse runs ValidateUpdateRFIResponse first, then builds a
 * header update and audit entries. Inside one database transaction it adds the response
 * conversation and runs the update, optionally sends mail and writes the audit log. The finally
 * block commits or rolls back depending on retCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Runtime.CompilerServices;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.RequestForInformation;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region Validation Methods

        /// <summary>
        /// This method validates RFI save or RFI conversation
        /// </summary>
        /// <param name="oRfi">The RFI holding the clarification to validate</param>
        /// <returns>Enum ReturnCode</returns>

        private CEnumerator.ReturnCode ValidateAddRFIClarification(RFI oRfi)
        {
            // Stays Fail unless every check below passes, so each early return and the catch block
            // report failure.
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);

            DataSet dsData = null;

            List<string> lsMessageParameters = null;
            List<string> lsParms = null;

            string sSQL = string.Empty;

            bool bRetCode = true;
            bool bPass = true;

            int iOrderId = -1;
            int iRfiId = -1;
            int iRfiStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);

                #region Check Input Data

                #region Null Check
                // RFI_ID is nullable and is cast to int later, so a missing id has to stop here
                // before the header lookup.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 2));
                    return retCode;
                }
                #endregion

                if (oUtility.ValidateInputData(oRfi) != CEnumerator.ReturnCode.Pass)
                {
                    return retCode;
                }

                lsParms = new List<string>();
                lsParms.Add(oRfi.rfiDetails.RFI_ID.ToString());

                // Query 1 takes the RFI id as its only parameter and returns the header row whose
                // ORDER_ID and RFI_STATUS drive the checks below.
                dsData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 1, lsParms));

                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    iRfiId = (int)oRfi.rfiDetails.RFI_ID;
                    // If the column text does not parse, int.TryParse sets the out value to 0
                    // rather than keeping -1, so a non-numeric status becomes 0 and fails the
                    // status check below.
                    int.TryParse(dsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(dsData.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out iRfiStatus);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 6));
                    return retCode;
                }

                // A clarification may be added only while the stored status is 1, 2 or 3; any
                // other value, including 0 from a failed parse, is rejected with message 30.
                if(iRfiStatus != 2 && iRfiStatus !=3 && iRfiStatus != 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 30));
                    return retCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // On denial this returns Fail without adding a message of its own.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.RESPONSE, iRfiId, CEnumerator.RequestForInformation.Security.EDIT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Grant)
                {
                    return retCode;
                }
                // The operation checked here is ADD, unlike the UPDATE_STATUS check used when
                // validating a response.
                if (CanUserDoThisOperation(iRfiId, CEnumerator.RequestForInformation.Operations.ADD, ref bRetCode) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 62));
                    return retCode;
                }
                #endregion


                #region Validate
                // From here bPass gathers failures instead of returning, so a project problem and
                // missing text are both reported in one call.
                if (ValidateProject(iOrderId) != CEnumerator.ReturnCode.Pass)
                {
                    bPass = false;
                }

                // An empty string counts as missing text, so a clarification must carry at least
                // one character.
                if(oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null ||oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length<1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 31));
                    bPass = false;
                }

                if (bPass)
                {
                    retCode = CEnumerator.ReturnCode.Pass;
                }
                #endregion

            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of message 1, and retCode is still
                // Fail at this point.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 1, lsMessageParameters));
            }
            finally
            {
                // Runs on every path, early returns included, so each BeginFunction trace has a
                // matching EndFunction.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiag = null;
                oDB = null;
                oUtility = null;
                lsMessageParameters = null;
            }
            return retCode;
        }
        #endregion

        #region Update Method
        /// <summary>
        /// Returns Pass, PassWithError when only the mail step failed, or Fail; a Fail that arises
        /// after the transaction has started makes the finally block roll back the conversation
        /// insert and the header update together.
        /// </summary>
        public CEnumerator.ReturnCode UpdateRFIResponse(RFI orfi)
        {
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Fail;
            // Holds the result of starting the transaction; the finally block commits or rolls
            // back only when this is Pass, so failures before the start touch no transaction.
            CEnumerator.ReturnCode intTransaction = CEnumerator.ReturnCode.None;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);

            DataSet oDataSet;

            List<string> lsMessageParameters = null;
            List<string> lsParms = null;
            List<string> lsSqls = null;
            // Collects audit entries from this method and from ManageRFIConversations; they are
            // written only by LogOperation near the end.
            List<LogDetails> lstLogDetails = new List<LogDetails>();


            int iRfiId = -1;
            int intLastID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);

                oDBManager = new CDBManager(ref moBaton);

                #region Validate
                // ValidateUpdateRFIResponse has already checked that rfiDetails and RFI_ID are not
                // null, which makes the cast on the next line safe.
                if (ValidateUpdateRFIResponse(orfi) != CEnumerator.ReturnCode.Pass)
                {
                    return retCode;
                }
                #endregion

                iRfiId = (int)orfi.rfiDetails.RFI_ID;
                lsSqls = new List<string>();
                // Acts as a parameter collection: every MakeParm call adds one column, and the
                // same set feeds both the SET clause and the audit entry.
                oDataSet = new DataSet();

               
                if (orfi.rfiConversations != null && orfi.rfiConversations.conversationDetails != null)
                {
                    if (orfi.rfiConversations.conversationDetails.SEND != null)
                    {
                        // Only when SEND is 1 is the RFI marked Responded and stamped with the
                        // responder and time; a draft response (SEND null or any other value)
                        // updates only the last-edited columns.
                        if (orfi.rfiConversations.conversationDetails.SEND == 1)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "RFI_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.RequestForInformation.RFIStatus.Responded).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDataSet, "RESPONDED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDataSet, "RESPONDED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                }

                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.Equal);

               

                lsParms = new List<string>();
                // Query 1001 takes two parameters, the SET text built from oDataSet using the
                // client's time zone and the RFI id.
                lsParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                lsParms.Add(iRfiId.ToString());

                lsSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 1001, lsParms));

                // The audit entry is built from the same oDataSet as the update, so it records
                // exactly the columns being changed; it is only queued here, before the
                // transaction begins.
                oTools.AuditChange(lstLogDetails, CEnumerator.Objects.RESPONSE, (int)orfi.rfiDetails.RFI_ID, -1, (int)CEnumerator.RequestForInformation.Operations.UPDATE_STATUS, CEnumerator.Objects.NONE, -1, -1, "RFI_HDR", "" , "RFI_ID = " + ((int)orfi.rfiDetails.RFI_ID).ToString(), oDataSet);

                // If the start fails, intTransaction is Fail and not Pass, so the finally block
                // neither commits nor rolls back.
                intTransaction = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                if (intTransaction == CEnumerator.ReturnCode.Fail)
                {
                    return retCode;
                }

                // Adds the response as an ADD_RESPONSE conversation inside the transaction,
                // appends its audit entries, and sets intLastID, which the mail step uses.
                if (ManageRFIConversations(orfi, CEnumerator.RequestForInformation.ConversationTypes.ADD_RESPONSE, lstLogDetails, ref intLastID) != CEnumerator.ReturnCode.Pass)
                {
                    return retCode;
                }

                if (lsSqls.Count > 0)
                {
                    // The header update runs after the conversation insert in the same
                    // transaction, so a failure here rolls back the new conversation as well.
                    if (oDBManager.ExecuteSQL(lsSqls) != CEnumerator.ReturnCode.Pass)
                    {
                        return retCode;
                    }
                }
                                
                if (orfi.rfiConversations != null && orfi.rfiConversations.conversationDetails != null)
                {
                    if (orfi.rfiConversations.conversationDetails.SEND != null)
                    {
                        if (orfi.rfiConversations.conversationDetails.SEND == 1)
                        {
                            // A mail failure does not undo the update: retCode becomes
                            // PassWithError, which the finally block still commits.
                            if (SendMail(iRfiId,intLastID,CEnumerator.RequestForInformation.Operations.UPDATE_STATUS) != CEnumerator.ReturnCode.Pass)
                            {
                                retCode = CEnumerator.ReturnCode.PassWithError;
                            }
                        }
                    }

                }

               

                CUtility oUtility = new CUtility(ref moBaton);
                // If the audit log cannot be written, retCode returns as Fail and the whole update
                // is rolled back, even though mail may already have gone out.
                if (oUtility.LogOperation(lstLogDetails) != CEnumerator.ReturnCode.Pass)
                {
                    retCode = CEnumerator.ReturnCode.Fail;
                    return retCode;
                }

                // Keeps PassWithError from the mail step and otherwise promotes the result to
                // Pass.
                if (retCode != CEnumerator.ReturnCode.PassWithError)
                {
                    retCode = CEnumerator.ReturnCode.Pass;

                }
            }
            catch (Exception ex)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 1, lsMessageParameters));
            }
            finally
            {
                // Both Pass and PassWithError commit; on this success path the method reaches the
                // final return after the finally block, so a failed commit changes the returned
                // value to Fail.
                if (retCode != CEnumerator.ReturnCode.Fail)
                {
                    if (intTransaction == CEnumerator.ReturnCode.Pass)
                    {
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Pass)
                        {
                            oTools.TransactionErrorLogger("Method Name : UpdateRFIResponse" + "\t" + " Transaction Commit Failed");
                            retCode = CEnumerator.ReturnCode.Fail;
                        }
                        // Cleared after the commit attempt so the transaction is not treated as
                        // open any longer.
                        intTransaction = CEnumerator.ReturnCode.None;
                    }
                }
                else
                {
                    if (intTransaction == CEnumerator.ReturnCode.Pass)
                    {
                        // A failed rollback is only logged and retCode stays Fail.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Pass)
                        {
                            oTools.TransactionErrorLogger("Method Name : UpdateRFIResponse" + "\t" + " Transaction Rollback Failed");
                        }
                    }
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                lsMessageParameters = null;
            }
            return retCode;
        }
        #endregion

        #region Validate Method

        /// <summary>
        /// This method validates a RFI
        /// </summary>
        /// <param name="oRfi">The RFI holding the response to validate</param>
        /// <returns>Enum ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateUpdateRFIResponse(RFI oRfi)
        {
            // Stays Fail unless the status case runs every check and all of them pass.
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);

            DataSet dsData = null;
            DataSet dsData1 = null;

            List<string> lsMessageParameters = null;
            List<string> lsParms = null;

            string sSQL = string.Empty;

            bool bPass = true;
            bool bRetCode = true;

            int iOrderId = -1;
            int iRfiId = -1;
            int iRfiStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);

                #region Check Input Data

                #region Null Check
                // Validation stops here, so callers can rely on rfiDetails and RFI_ID being
                // non-null whenever this returns Pass.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 2));
                    return retCode;
                }
                #endregion

                if (oUtility.ValidateInputData(oRfi) != CEnumerator.ReturnCode.Pass)
                {
                    return retCode;
                }

                lsParms = new List<string>();
                lsParms.Add(oRfi.rfiDetails.RFI_ID.ToString());

                dsData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 1, lsParms));

                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    iRfiId = (int)oRfi.rfiDetails.RFI_ID;
                    // As in the clarification validator, an unparsable value leaves 0, which then
                    // falls to the default case and is rejected.
                    int.TryParse(dsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(dsData.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out iRfiStatus);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 6));
                    return retCode;
                }

                // A response can be validated only while the RFI is OnHold or Invalid; every other
                // status, including an unparsable one, gets message 28.
                switch (iRfiStatus)
                {
                    case (int)CEnumerator.RequestForInformation.RFIStatus.OnHold:
                    case (int)CEnumerator.RequestForInformation.RFIStatus.Invalid:

                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.RESPONSE, iRfiId, CEnumerator.RequestForInformation.Security.EDIT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Grant)
                        {
                            return retCode;
                        }

                        // The operation checked here is UPDATE_STATUS, and a refusal reports
                        // message 27.
                        if (CanUserDoThisOperation(iRfiId, CEnumerator.RequestForInformation.Operations.UPDATE_STATUS, ref bRetCode) == false)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 27));
                            return retCode;
                        }

                        #region Validate
                        if (ValidateProject(iOrderId) != CEnumerator.ReturnCode.Pass)
                        {
                            bPass = false;
                        }

                        // Text is required only when the response is being sent. For example, SEND
                        // = 1 with empty text fails, while SEND null with empty text passes, so a
                        // draft may be saved blank. A missing conversation object always fails.
                        if (oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails == null || (oRfi.rfiConversations.conversationDetails.SEND != null && oRfi.rfiConversations.conversationDetails.SEND == 1 && (oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length<1)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 29));
                            bPass = false;
                        }

                        if (oRfi.rfiConversations != null && oRfi.rfiConversations.conversationDetails != null)
                        {
                            // When OPERATION_ID is 1, the referenced RFI_CONVERSATION_ID must
                            // already exist and be of type ADD_RESPONSE, so only an existing
                            // response is accepted for that operation.
                            if (oRfi.rfiConversations.conversationDetails.OPERATION_ID == 1)
                            {
                                lsParms = new List<string>();
                                // The extra filter is appended to query 7 as text, so
                                // RFI_CONVERSATION_ID is inserted as it stands.
                                lsParms.Add(" AND RFI_CONVERSATION_ID = " + oRfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID);
                                dsData1 = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 7, lsParms));

                                if (dsData1 == null || dsData1.Tables.Count == 0 || dsData1.Tables[0].Rows.Count == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 29));
                                    bPass = false;
                                }
                                else
                                {
                                    string type = dsData1.Tables[0].Rows[0]["CONVERSATION_TYPE"].ToString();
                                    // CONVERSATION_TYPE is compared as text with the numeric value
                                    // of ADD_RESPONSE, so the column has to hold that number.
                                    if (!(type.Equals(((int)CEnumerator.RequestForInformation.ConversationTypes.ADD_RESPONSE).ToString())))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 29));
                                        bPass = false;
                                    }
                                }

                            }
                        }

                        if (bPass)
                        {
                            retCode = CEnumerator.ReturnCode.Pass;
                        }
                        #endregion

                        // Leaving the switch with bPass false keeps retCode at Fail, and the
                        // messages added above explain why.
                        break;

                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 28));
                        return retCode;

                }
                #endregion
            }
            catch (Exception ex)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);
                // The exception's message becomes the parameter of message 1, and the result
                // remains Fail.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 1, lsMessageParameters));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiag = null;
                oDB = null;
                oUtility = null;
                lsMessageParameters = null;
            }
            return retCode;
        }
        #endregion
    }
}
