/*
 * Two private helpers of the partial CRequestForInformation class both load the RFI header row
 * through SQL template 1 of the RFI module, keyed by the RFI id, and share the moBaton context for
 * diagnostics and messages. ValidateManageRFIConversations checks a conversation request in order:
 * the RFI must exist, the conversation must have content, attachments must be unique, must not
 * already be stored and must point at existing documents or files. It records each problem in
 * moBaton.Messages and reports the result as a return code. CanUserDoThisOperation decides whether
 * moBaton.iUserId may perform an operation by trying creator, coordinator, origin and recipient
 * rules in turn, and it returns a second flag through bCheckSecurity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.RequestForInformation;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {

        #region Helper Methods

        /// <summary>
        /// Validate Manage RFI Conversation Details
        /// </summary>
        /// <param name="oRfi"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageRFIConversations(RequestForInformation.RFI oRfi)
        {

            #region Variables

            // The code starts as SystemError and becomes Successful only at the end, when no check
            // has cleared bRetCode. Every early return and every caught exception therefore
            // reports SystemError, and the reason is left in moBaton.Messages.
            CEnumerator.ReturnCode nRetCode = CEnumerator.ReturnCode.SystemError;
            // Each helper receives moBaton by ref, so all diagnostics, database calls and messages
            // work against the same caller context.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oDS = null;
            DataSet oDsRFI = null;
            List<string> sValues = null;
            List<string> sValueList = null;
            string strOPERATOR_NAME = string.Empty;
            string strREPLY_BY = string.Empty;
            bool bRetCode = true;
            // A value of -1 means not yet known. iConversationId stays -1 when the request has no
            // conversation id, and that skips the database check for already-attached objects.
            int iRFIID = -1;
            int iOrderID = -1;
            int iConversationId = -1;
            #endregion

            #region Validate Manage RFI Conversation Details

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A null oRfi or rfiDetails throws here. The catch below turns that into message 1
                // carrying the exception text.
                iRFIID = (int)oRfi.rfiDetails.RFI_ID;
                sValueList = new List<string>();
                sValueList.Add(iRFIID.ToString());
                // This is the same template-1 lookup that CanUserDoThisOperation uses to read the
                // RFI row.
                oDsRFI = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 1, sValueList));
                // A missing dataset, table or row all mean the RFI was not found. Message 2 is
                // recorded and the method falls through to return SystemError without checking the
                // conversation.
                if (oDsRFI == null || oDsRFI.Tables.Count == 0 || oDsRFI.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 2),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error);
                    bRetCode = false;
                }
                else
                {
                    // A DBNull column gives an empty string, and Convert.ToInt32 then throws
                    // FormatException, which is reported as message 1.
                    iOrderID = Convert.ToInt32(oDsRFI.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    int iCategoryID = Convert.ToInt32(oDsRFI.Tables[0].Rows[0]["RFI_CATEGORY"].ToString());
                    // A request counts as empty when the conversation object or its details are
                    // missing, or when OPERATION_ID is 0 and CONVERSATION_TEXT is null. For
                    // example, OPERATION_ID 0 with text "Hi" passes, and OPERATION_ID 3 with null
                    // text also passes.
                    if (oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails == null || (oRfi.rfiConversations.conversationDetails.OPERATION_ID == 0 && oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 52),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error);
                        bRetCode = false;
                        // Returning here skips every attachment check. The finally block still
                        // runs, so the exit diagnosis is still logged.
                        return nRetCode;
                    }
                    
                    if (oRfi.rfiConversations.conversationDetails != null)
                    {
                        // Only a request that carries a conversation id sets iConversationId. That
                        // id is later used to look for attachments already stored against the
                        // conversation.
                        if (oRfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID.HasValue)
                        {
                            iConversationId = (int)oRfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID;
                        }
                    }
                    if (oRfi.rfiConversations.conversationAttachments != null && oRfi.rfiConversations.conversationAttachments.Count > 0)
                    {
                        // The grouping key uses all five fields, so a group of two or more means
                        // the same attachment is listed twice. For example, two entries with
                        // OBJECT_ID 5, OBJECT_TYPE 1, the same name and URL, and OPERATION_ID 0
                        // form one group of count 2. Entries that differ only in OPERATION_ID are
                        // not duplicates.
                        var results = from i in oRfi.rfiConversations.conversationAttachments
                                      group i by  new{ i.OBJECT_ID, i.OBJECT_TYPE,i.FILE_NAME,i.FILE_URL,i.OPERATION_ID } into g 
                                      where g.Count() > 1 
                                      select g.Key;

                        // The LINQ query is never null, and Count() is what runs the grouping.
                        // After the duplicate error, the loop below still runs, so further
                        // messages can be added.
                        if(results != null && results.Count() > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 7),
                               "",
                               -1,
                               -1,
                               "",
                               1,
                               null,
                               CEnumerator.MessageType.Error);
                            bRetCode = false;
                        }
                        // Only entries with OPERATION_ID 0 are checked, and any other entry passes
                        // untouched. Each failed check adds one message and breaks, so the loop
                        // reports at most one attachment error and leaves the remaining entries
                        // unchecked.
                        for (int i = 0; i < oRfi.rfiConversations.conversationAttachments.Count; i++)
                        {
                            if (oRfi.rfiConversations.conversationAttachments[i].OPERATION_ID == 0)
                            {
                                // The stored-attachment check needs both an existing conversation
                                // (id > 0) and a positive OBJECT_ID.
                                if (iConversationId > 0)
                                {
                                    if (oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID != null && oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID > 0) // only internal documents and external files is added
                                    {
                                        oDS = new DataSet();
                                        // This finds rows in RFI_CONVERSATION_ATTACHMENTS that
                                        // match the conversation, object id and object type.
                                        // OBJECT_TYPE.Value throws if the type is null while the
                                        // id is set, and that ends as message 1.
                                        CSQLManager.MakeParm(ref oDS, "RFI_CONVERSATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iConversationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oRfi.rfiConversations.conversationAttachments[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                        // Any matching row means the object is already attached to
                                        // this conversation, so message 8 is recorded.
                                        if (oDBManager.GetRowCount("RFI_CONVERSATION_ATTACHMENTS", "RFI_CONVERSATION_ID", oDS) > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 8),
                                            "",
                                            -1,
                                            -1,
                                            "",
                                            1,
                                            null,
                                            CEnumerator.MessageType.Error);
                                            bRetCode = false;
                                            break;
                                        }
                                    }
                                }
                                
                                // An ORDER-type attachment needs an OBJECT_ID that
                                // CDocument.IsDocumentExists confirms. A null id short-circuits to
                                // message 9 without calling the document check.
                                if (oRfi.rfiConversations.conversationAttachments[i].OBJECT_TYPE != null && oRfi.rfiConversations.conversationAttachments[i].OBJECT_TYPE == (int)CEnumerator.OrderDocumentType.ORDER)
                                {
                                    CDocument oDocument = new CDocument(ref moBaton);

                                    if (oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID == null || !oDocument.IsDocumentExists(oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID.Value))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 9),
                                           "",
                                           -1,
                                           -1,
                                           "",
                                           1,
                                           null,
                                           CEnumerator.MessageType.Error);
                                        bRetCode = false;
                                        break;
                                    }
                                }
                                // A FILE-type attachment either names a positive OBJECT_ID that
                                // must exist in FILE_INDEX, or, when it has no usable id, must
                                // carry both a non-empty FILE_NAME and a non-empty FILE_URL.
                                if(oRfi.rfiConversations.conversationAttachments[i].OBJECT_TYPE!=null && oRfi.rfiConversations.conversationAttachments[i].OBJECT_TYPE == (int)CEnumerator.OrderDocumentType.FILE)
                                {
                                    if (oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID != null && oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID > 0)
                                    {
                                        oDS = new DataSet();
                                        CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oRfi.rfiConversations.conversationAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDS) >= 1)
                                        {
                                            // A file found in FILE_INDEX is valid, and continue
                                            // moves straight to the next attachment.
                                            continue;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 10),
                                                "",
                                                -1,
                                                -1,
                                                "",
                                                1,
                                                null,
                                                CEnumerator.MessageType.Error);
                                            bRetCode = false;
                                            break;
                                        }
                                    }
                                    else if (oRfi.rfiConversations.conversationAttachments[i].FILE_NAME == null
                                        || oRfi.rfiConversations.conversationAttachments[i].FILE_URL == null
                                        || oRfi.rfiConversations.conversationAttachments[i].FILE_NAME.Length <= 0
                                        || oRfi.rfiConversations.conversationAttachments[i].FILE_URL.Length <= 0
                                        )
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 10),
                                               "",
                                               -1,
                                               -1,
                                               "",
                                               1,
                                               null,
                                               CEnumerator.MessageType.Error);
                                        bRetCode = false;
                                        break;
                                    }
                                }
                                

                            }
                            
                        }
                    }

                    // bRetCode collects every failure from the RFI lookup, the duplicate grouping
                    // and the attachment loop. Any one of them keeps nRetCode at SystemError.
                    if (bRetCode)
                        nRetCode = CEnumerator.ReturnCode.Successful;
                }

                #endregion
            }
            #region Catch and Finally
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and nRetCode keeps its
                // SystemError value.
                sValues = new List<string>();
                sValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 1, sValues),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    CEnumerator.MessageType.Error);
            }
            finally
            {
                // The finally block logs the exit for normal completion, early returns and caught
                // exceptions alike.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                sValues = null;
            }
            #endregion
            return nRetCode;
        }

        /// <summary>
        /// Authenticate users privilege to do a operation
        /// </summary>
        /// <param name="iRfiID"></param>
        /// <param name="eOperation"></param>
        /// <param name="bCheckSecurity"> if true security check is required</param>
        /// <returns></returns>
        private bool CanUserDoThisOperation(int iRfiID, CEnumerator.RequestForInformation.Operations eOperation, ref bool bCheckSecurity)
        {
            #region Variable Declaration
            // The method returns true only when one of its rules grants the operation. Database or
            // lookup failures are thrown to the caller rather than recorded as messages, except
            // for the RFI-not-found case.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            
            DataSet oDSRFIDetails = new DataSet();
            DataSet oDSCheckCount = null;
            DataSet oDSCheck = null;
            List<string> sValueList = null;
            List<string> sSQLList = null;
            bool bDoThis = false;
            int iUserOriginID = -1;
            int iOrderID = -1;
            #endregion

            #region Authenticate users privilege to do a operation
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                 // bCheckSecurity is reset to true on every call, so the caller's earlier value is
                 // never kept. Only the template-20 path in the add-conversation branch clears it.
                 bCheckSecurity = true;
                // get the rfi details
                sSQLList = new List<string>();
                sValueList = new List<string>();
                sValueList.Add(iRfiID.ToString());
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 1, sValueList));
                oDSRFIDetails = oDBManager.GetData(sSQLList);
                // A missing dataset or table is treated as a hard failure. It is thrown as message
                // 6 and reaches the caller through the catch below.
                if (oDSRFIDetails == null || oDSRFIDetails.Tables.Count == 0)
                {
                    throw new Exception((string)CMsgManager.GetMessage(CEnumerator.Modules.RFI, 6));
                }
                else if(oDSRFIDetails.Tables.Count>0 && oDSRFIDetails.Tables[0].Rows.Count == 0)
                {
                    oDSCheckCount = new DataSet();
                    CSQLManager.MakeParm(ref oDSCheckCount, "RFI_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRfiID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDSCheckCount, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.RFIOperationType.CANCEL).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("RFI_OPERATION_LOG", "RFI_ID", oDSCheckCount) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 68),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error);
                    }else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 6),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error);
                    }
                    return bDoThis;
                }
                else
                {
                    iOrderID = Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    // For adding a conversation, the creator is allowed at once. Otherwise
                    // template 2 is tried with the order id, the user id, an extra clause limited
                    // to this RFI and two language-specific column names. If that finds no row,
                    // template 20 is tried with the user and RFI ids. Any row found grants access.
                    if (eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_ADD_CONVERSATION)
                    {
                        if (moBaton.iUserId == Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                        {
                            bDoThis = true;
                        }
                        else
                        {
                            sSQLList = new List<string>();
                            sValueList = new List<string>();
                            sValueList.Add(iOrderID.ToString());
                            sValueList.Add(moBaton.iUserId.ToString());
                            // This value is a SQL fragment placed into the template text. It is
                            // built only from the integer RFI id.
                            sValueList.Add(" AND RH.RFI_ID = " + iRfiID.ToString());
                            sValueList.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                            sValueList.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                            oDSCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 2, sValueList));
                            if (oDSCheck != null && oDSCheck.Tables.Count > 0 && oDSCheck.Tables[0].Rows.Count > 0)
                            {
                                bDoThis = true;
                            }                           
                            else
                            {
                                sSQLList = new List<string>();
                                sValueList = new List<string>();
                                sValueList.Add(moBaton.iUserId.ToString());
                                sValueList.Add(iRfiID.ToString());
                                oDSCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 20, sValueList));
                                if (oDSCheck != null && oDSCheck.Tables.Count > 0 && oDSCheck.Tables[0].Rows.Count > 0)
                                {
                                    bDoThis = true;
                                    // Access granted through template 20 is the only path that
                                    // returns false in bCheckSecurity.
                                    bCheckSecurity = false;
                                }
                            }
                        }
                        // The add-conversation operation always leaves here and never reaches the
                        // rules below.
                        return bDoThis;
                    }
                    else
                    {
                        // For every other operation, the rules are tried in order and the first
                        // grant returns. The creator may do anything except CANCEL, and except
                        // RECEIVE on a CLOSED RFI. For example, a creator asking RECEIVE on a
                        // CLOSED RFI falls through to the later rules.
                        if (moBaton.iUserId == Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["CREATED_BY"].ToString()) && eOperation != CEnumerator.RequestForInformation.Operations.OPERATION_CANCEL)
                        {
                            if (!(Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["RFI_STATUS"].ToString()) == (int)CEnumerator.RequestForInformationStatus.CLOSED && eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_RECEIVE))
                            {
                                bDoThis = true;
                                return bDoThis;
                            }
                        }

                        // The coordinator, when the column is not null, may do anything except
                        // CANCEL as long as the RFI status is not CANCELLED.
                        if (oDSRFIDetails.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            if (moBaton.iUserId == Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["RFI_COORDINATOR"].ToString()) &&
                            Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["RFI_STATUS"].ToString()) != (int)CEnumerator.RequestForInformationStatus.CANCELLED && eOperation != CEnumerator.RequestForInformation.Operations.OPERATION_CANCEL)
                            {
                                bDoThis = true;
                                return bDoThis;
                            }
                        }

                        // FORWARD_RFI is granted only by the creator or coordinator rules above,
                        // so it returns false here.
                        if (eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_FORWARD_RFI)
                        {
                            return bDoThis;
                        }

                        oDSCheck = new DataSet();
                        CSQLManager.MakeParm(ref oDSCheck, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // The current user's ORIGIN_ID is read from USER_MSTR. It is compared
                        // below with the creator's and the coordinator's origin ids.
                        oDBManager.GetFieldValue<Int32>("USER_MSTR", "ORIGIN_ID", ref iUserOriginID, oDSCheck);

                        // A user from the creator's origin gets the creator's rights (no CANCEL,
                        // no RECEIVE on CLOSED), but only when IS_CONFIDENTIAL is 0.
                        if (iUserOriginID == Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["CREATOR_ORIGIN_ID"].ToString()) && Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["IS_CONFIDENTIAL"].ToString()) == 0 && eOperation != CEnumerator.RequestForInformation.Operations.OPERATION_CANCEL)
                        {
                            if (!(Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["RFI_STATUS"].ToString()) == (int)CEnumerator.RequestForInformationStatus.CLOSED && eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_RECEIVE))
                            {
                                bDoThis = true;
                                return bDoThis;
                            }
                        }

                        // A user from the coordinator's origin gains only CLOSE. The method does
                        // not return here, so that grant is returned by the check that follows.
                        if (oDSRFIDetails.Tables[0].Rows[0]["RFI_COORDINATOR_ORIGIN_ID"] != DBNull.Value)
                        {
                            if (iUserOriginID == Convert.ToInt32(oDSRFIDetails.Tables[0].Rows[0]["RFI_COORDINATOR_ORIGIN_ID"].ToString()))
                            {
                                if (eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_CLOSE)
                                {
                                    bDoThis = true;
                                }
                            }
                        }

                        // These four operations end here. CLOSE may already be true from the
                        // origin rule, while REMIND, TERMINATE and HOLD return false at this
                        // point.
                        if (eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_REMIND
                            || eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_CLOSE
                            || eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_TERMINATE
                            || eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_HOLD)
                        {
                            return bDoThis;
                        }

                        // CANCEL is excluded from every earlier rule. It is granted only to a user
                        // listed in RFI_RECIPIENTS for this RFI with the NORMAL recipient type.
                        if (eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_CANCEL)
                        {
                            oDSCheck = new DataSet();
                            CSQLManager.MakeParm(ref oDSCheck, "RFI_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRfiID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDSCheck, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDSCheck, "RECIPIENT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.RFIRecipientType.NORMAL).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBManager.GetRowCount("RFI_RECIPIENTS", "USER_ID", oDSCheck) > 0)
                            {
                                bDoThis = true;
                            }
                        }

                        // ATTACHMENT is granted to any recipient row for this user on this RFI,
                        // whatever its recipient type.
                        if (eOperation == CEnumerator.RequestForInformation.Operations.OPERATION_ATTACHMENT)
                        {
                            oDSCheck = new DataSet();
                            CSQLManager.MakeParm(ref oDSCheck, "RFI_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRfiID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDSCheck, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBManager.GetRowCount("RFI_RECIPIENTS", "USER_ID", oDSCheck) > 0)
                            {
                                bDoThis = true;
                            }
                        }
                    }
                }
                #endregion
            }
            #region Catch and Throw exception
            catch (Exception ex)
            {
                // Every exception, including the message-6 exception thrown above, is passed to
                // the caller. The finally block still logs the exit.
                throw ex;
            }
            #endregion
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
            }
            // Operations not settled earlier, such as RECEIVE by a user matched by no rule, reach
            // this point. bDoThis is false here unless the CANCEL or ATTACHMENT recipient check
            // set it.
            return bDoThis;
        }

        #endregion
    }
}
