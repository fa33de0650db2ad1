/*
 * Saves one change to a conversation on a request for information: it inserts, edits or removes
 * the conversation record, then adds, edits or removes its attachments and recipients. Every
 * change becomes a SQL statement in one list, and the whole list is run with a single ExecuteSQL
 * call at the end, so nothing in the batch is written if validation, a lookup or an upload fails
 * first. Each queued change is also passed to AuditChange with the caller's log list. The
 * conversation id is returned to the caller through the ref parameter; on insert, it is the newly
 * generated id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Utilities = Wrench_DataContract.Utilities;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region Private Methods

        /// <summary>
        /// Method to manage RFI conversations.
        /// </summary>
        private CEnumerator.ReturnCode ManageRFIConversations(RequestForInformation.RFI orfi, CEnumerator.RequestForInformation.ConversationTypes eConversationTypes, List<Utilities.LogDetails> olstLogs, ref int iRfiConversationId)
        {
            // The result stays Failed until the final step succeeds, so every early return and the
            // catch block report failure without setting it again.
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failed;
            // The diagnostics object is told when the method starts and again in the finally
            // block, which runs on every exit, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager       = null;
            CTools oCTools              = new CTools(ref moBaton);
            // Created only when the request carries attachments or recipients, right before those
            // loops.
            CDocument oDocument;
            DataSet dsInfo              = null;
            DataSet dset                = null;
            List<string> arrError       = null;
            List<string> arrList        = null;
            List<string> arrSQL         = null;
            // Sentinel values: -1 marks an id or revision that has not been read or assigned yet.
            int iRfiId      = -1;
            int iRevNo      = -1;
            // Receives the id that CDocument.ManageFile assigns to an uploaded file, and becomes
            // the attachment's OBJECT_ID.
            int iTypeId     = -1;
            // Despite its name, this holds the revision number read from DOC_INFO.INT_REV_NO for a
            // linked document, and is stored as OBJECT_REV_NO.
            int iDocTypeId  = -1;
            string sConversationText = string.Empty;

            try
            {
                // Marks the start of the work for diagnostics; the matching call with the Ley
                // trigger is in the finally block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Program);
                oDBManager  = new CDBManager(ref moBaton);
                // The nullable RFI_ID is cast to int, so a null id throws here and is reported
                // through the catch block as an exception message.
                iRfiId      = (int)orfi.rfiDetails.RFI_ID;

                // Validate conversation details.
                if (ValidateManageRFIConversations(orfi) != CEnumerator.ReturnCode.Success)
                {
                    // Validation failed, so the method returns Failed without reading or writing
                    // anything.
                    return retCode;
                }

                //Start mainline code
                arrList = new List<string>();
                // The GetRfi query takes the RFI id as its only parameter.
                arrList.Add(iRfiId.ToString());
                dsInfo = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.GetRfi, arrList), false);

                // A missing data set, an empty table list or zero rows all mean the RFI could not
                // be read, so a ReadFail error is added and nothing is changed.
                if (dsInfo == null || dsInfo.Tables.Count == 0 || dsInfo.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.Msgs.ReadFail), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return retCode;
                }

                // The RFI's current revision is stored with each new conversation. A null database
                // value becomes an empty string, which Convert.ToInt32 rejects, so the catch block
                // reports it.
                iRevNo  = Convert.ToInt32(dsInfo.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                // Collects every statement this call queues; they run together only at the end.
                arrSQL  = new List<string>();
                iRfiId  = (int)orfi.rfiDetails.RFI_ID;

                // Attachments and recipients are handled only inside this block, so a request
                // without conversation details changes nothing and still returns Success.
                if (orfi.rfiConversations != null && orfi.rfiConversations.conversationDetails != null)
                {
                    // Add
                    if (orfi.rfiConversations.conversationDetails.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Insert)
                    {
                        // The new id is also written back to the caller's ref variable, and the
                        // attachment and recipient inserts below use it to link their rows to this
                        // conversation.
                        iRfiConversationId = GetNextId(CEnumerator.RequestForInformation.Identifiers.RfiConversation, 1);
                        dset = new DataSet();
                        // Each MakeParm call appends a column and value to dset; GetSQL then turns
                        // the set into an INSERT for the named table.
                        CSQLManager.MakeParm(ref dset, "RFI_CONVERSATION_ID",   CEnumerator.DBManager.DataTypes.Number, iRfiConversationId.ToString(),  CEnumerator.DBManager.DBOperators.None);
                        CSQLManager.MakeParm(ref dset, "RFI_ID",                CEnumerator.DBManager.DataTypes.Number, iRfiId.ToString(),              CEnumerator.DBManager.DBOperators.None);
                        CSQLManager.MakeParm(ref dset, "INT_REV_NO",            CEnumerator.DBManager.DataTypes.Number, iRevNo.ToString(),              CEnumerator.DBManager.DBOperators.None);
                        // The conversation type comes from the caller's argument, not from the
                        // request body.
                        CSQLManager.MakeParm(ref dset, "CONVERSATION_TYPE",     CEnumerator.DBManager.DataTypes.Number, ((int)eConversationTypes).ToString(),   CEnumerator.DBManager.DBOperators.None);
                        CSQLManager.MakeParm(ref dset, "CONVERSATION_TEXT",     CEnumerator.DBManager.DataTypes.String, orfi.rfiConversations.conversationDetails.CONVERSATION_TEXT,    CEnumerator.DBManager.DBOperators.None);

                        // The parent column is added only for a reply, so a top-level conversation
                        // gets no PARENT_RFI_CONVERSATION_ID value in the insert.
                        if (orfi.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID != null)
                        {
                            CSQLManager.MakeParm(ref dset, "PARENT_RFI_CONVERSATION_ID",    CEnumerator.DBManager.DataTypes.Number, orfi.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID.ToString(),   CEnumerator.DBManager.DBOperators.None);
                        }

                        // Both the creator and the sender are the current user from the shared
                        // baton.
                        CSQLManager.MakeParm(ref dset, "CREATED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(),                                       CEnumerator.DBManager.DBOperators.None);
                        CSQLManager.MakeParm(ref dset, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oCTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DbDate),    CEnumerator.DBManager.DBOperators.None);
                        // Any type other than Approval is stamped as sent at creation. An Approval
                        // is stamped only when SEND is 1; if SEND is null or 0, SEND_BY and
                        // SEND_ON are left out of the insert.
                        if (eConversationTypes != CEnumerator.RequestForInformation.ConversationTypes.Approval ||
                           (eConversationTypes == CEnumerator.RequestForInformation.ConversationTypes.Approval && orfi.rfiConversations.conversationDetails.SEND != null && orfi.rfiConversations.conversationDetails.SEND == 1))
                        {
                            CSQLManager.MakeParm(ref dset, "SEND_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(),                                       CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref dset, "SEND_ON", CEnumerator.DBManager.DataTypes.Date,   oCTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DbDate),    CEnumerator.DBManager.DBOperators.None);
                        }

                        // The INSERT is queued before the optional type update below. Because the
                        // list runs in order, that UPDATE finds the new row.
                        arrSQL.Add(CSQLManager.GetSQL("RFI_CONVERSATIONS", dset));
                        
                        // log changes
                        oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                            CEnumerator.Objects.ConversationLog, iRfiConversationId, 0, "RFI_CONVERSATIONS", "", "RFI_CONVERSATION_ID = " + iRfiConversationId.ToString(), dset, "", false);

                        // A Response sent right away (SEND is 1) is first inserted as Response and
                        // then changed by a second queued statement.
                        if (eConversationTypes == CEnumerator.RequestForInformation.ConversationTypes.Response && orfi.rfiConversations.conversationDetails.SEND != null && orfi.rfiConversations.conversationDetails.SEND == 1)
                        {
                            // Set conversation type to ‘Response with feedback’
                            dset = new DataSet();
                            // A fresh data set holds only the column to change, so GetSetStatement
                            // produces a SET clause for CONVERSATION_TYPE alone.
                            CSQLManager.MakeParm(ref dset, "CONVERSATION_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.RequestForInformation.ConversationTypes.ResponseWithFeedback).ToString(), CEnumerator.DBManager.DBOperators.None);
                            // The UpdateConversation query takes the SET clause first and the
                            // conversation id second; the same order is used in the edit branch.
                            if (dset != null && dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                            {
                                arrList = new List<string>();
                                arrList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dset));
                                arrList.Add(iRfiConversationId.ToString());
                                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.UpdateConversation, arrList));
                            }
                        }
                    }
                    // Delete
                    else if (orfi.rfiConversations.conversationDetails.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Delete)
                    {
                        // For delete and update, the id comes from the request, and it is also
                        // passed back through the ref parameter.
                        iRfiConversationId  = (int)orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID;
                        arrList             = new List<string>();
                        arrList.Add(orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID.ToString());
                        // The conversation row is queued for removal before its attachments. Both
                        // statements run in the same batch.
                        arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.RemoveConversation, arrList));

                        // log changes
                        oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                            CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Update, "RFI_CONVERSATIONS", "", "RFI_ID = " + iRfiId + " AND RFI_CONVERSATION_ID = " + orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID, dset, "", false);
                        
                        arrList = new List<string>();
                        arrList.Add(orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID.ToString());
                        // RemoveConversationAttachments takes only the conversation id, so it
                        // covers all of that conversation's attachment rows. dset is still null in
                        // this branch, so the audit calls get no column values.
                        arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.RemoveConversationAttachments, arrList));

                        // log changes
                        oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                            CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Delete, "RFI_CONVERSATIONS", "", "RFI_ID = " + iRfiId + " AND RFI_CONVERSATION_ID = " + orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID, dset, "", false);
                    }
                    // Update
                    else if (orfi.rfiConversations.conversationDetails.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Update)
                    {
                        // The stored text is read first so that an unchanged text does not trigger
                        // an edit stamp.
                        iRfiConversationId = (int)orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID;
                        dset = new DataSet();
                        CSQLManager.MakeParm(ref dset, "RFI_CONVERSATION_ID", CEnumerator.DBManager.DataTypes.Number, iRfiConversationId.ToString(), CEnumerator.DBManager.DBOperators.None);
                        // The lookup filters RFI_CONVERSATIONS by RFI_CONVERSATION_ID. If the read
                        // fails, ReadFail is reported and nothing is queued.
                        if (oDBManager.GetFieldValue<string>("RFI_CONVERSATIONS", "CONVERSATION_TEXT", ref sConversationText, dset) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.Msgs.ReadFail), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            return retCode;
                        }

                        // This fresh set collects only the columns that really change; if it stays
                        // empty, no UPDATE is queued.
                        dset = new DataSet();
                        // Texts are compared after trimming. For example, a stored "Noted " and a
                        // new "Noted" count as equal, so the text and LAST_EDITED columns are left
                        // alone. A null new text means no text change.
                        if (orfi.rfiConversations.conversationDetails.CONVERSATION_TEXT != null && !sConversationText.Trim().Equals(orfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Trim()))
                        {
                            CSQLManager.MakeParm(ref dset, "CONVERSATION_TEXT", CEnumerator.DBManager.DataTypes.String, orfi.rfiConversations.conversationDetails.CONVERSATION_TEXT, CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref dset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(),                                   CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref dset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,   oCTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DbDate), CEnumerator.DBManager.DBOperators.None);
                        }

                        // Setting SEND to 1 on an existing conversation stamps it as sent now,
                        // whether or not its text changed.
                        if (orfi.rfiConversations.conversationDetails.SEND != null && orfi.rfiConversations.conversationDetails.SEND == 1)
                        {
                            CSQLManager.MakeParm(ref dset, "SEND_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(),                                        CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref dset, "SEND_ON", CEnumerator.DBManager.DataTypes.Date,   oCTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DbDate),     CEnumerator.DBManager.DBOperators.None);
                        }

                        // If the text is unchanged and SEND is not 1, the set has no rows, so no
                        // statement and no audit entry are created.
                        if (dset != null && dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                        {
                            arrList = new List<string>();
                            arrList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dset));
                            arrList.Add(orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID.ToString());
                            arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.UpdateConversation, arrList));

                            // log changes
                            oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                                CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Update, "RFI_CONVERSATIONS", "", "RFI_ID = " + iRfiId + " AND RFI_CONVERSATION_ID = " + orfi.rfiConversations.conversationDetails.RFI_CONVERSATION_ID, dset, "", false);
                        }
                    }

                    // Manage attachments
                    if (orfi.rfiConversations.conversationAttachments != null && orfi.rfiConversations.conversationAttachments.Count > 0)
                    {
                        // Attachments and recipients use iRfiConversationId, which was set by
                        // whichever conversation branch ran above.
                        oDocument = new CDocument(ref moBaton);
                        foreach (RequestForInformation.ConversationAttachment oConversationAttachment in orfi.rfiConversations.conversationAttachments)
                        {
                            // Each attachment carries its own OPERATION_ID, separate from the
                            // conversation's operation.
                            if (oConversationAttachment.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Insert)
                            {
                                // Document out-of-the-box doesn't exist, check if the file has to be uploaded
                                if (oConversationAttachment.OBJECT_TYPE == (int)CEnumerator.RequestForInformation.ObjectTypes.FileUpload)
                                {
                                    iTypeId = -1;
                                    iDocTypeId = -1;
                                    // An OBJECT_ID that is null or 0 marks a new file. A positive
                                    // id refers to a document that already exists, so no upload is
                                    // done.
                                    if (oConversationAttachment.OBJECT_ID == null || oConversationAttachment.OBJECT_ID == 0)
                                    {
                                        // Only for new files to be uploaded (not for existing documents)
                                        if (oConversationAttachment.FILE_URL != null && oConversationAttachment.FILE_URL.Length > 0)
                                        {
                                            // ManageFile runs at once, outside the queued batch,
                                            // and returns the new document id through iTypeId. A
                                            // failed upload adds UploadFail and stops before any
                                            // SQL runs.
                                            if (oDocument.ManageFile(CEnumerator.Document.DocumentType.RequestForInformation, oConversationAttachment.FILE_NAME, oConversationAttachment.FILE_URL, "", 0, ref iTypeId, "", -1, "", "", 0M, 0M, 0, null, -1, -1) != CEnumerator.ReturnCode.Success)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.Msgs.UploadFail), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                                                return retCode;
                                            }

                                            // The new document id is written back into the
                                            // request's attachment object, and the insert below
                                            // uses it as OBJECT_ID.
                                            oConversationAttachment.OBJECT_ID = iTypeId;
                                        }
                                    }
                                }
                                else
                                {
                                    // Get document revision for out-of-the-box-document
                                    dset = new DataSet();
                                    // For a linked document, OBJECT_ID is used as IDOC_ID to read
                                    // that document's current revision.
                                    CSQLManager.MakeParm(ref dset, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oConversationAttachment.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.None);
                                    // A failed revision lookup is also reported as UploadFail, and
                                    // the method returns without queuing anything.
                                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iDocTypeId, dset) != CEnumerator.ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.Msgs.UploadFail), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                                        return retCode;
                                    }
                                }

                                // Rows are inserted only for a positive OBJECT_ID. For example, a
                                // FileUpload with OBJECT_ID 0 and an empty FILE_URL is skipped
                                // without any error.
                                if (oConversationAttachment.OBJECT_ID != null && oConversationAttachment.OBJECT_ID > 0)
                                {
                                    dset = new DataSet();

                                    // Links the attachment to the conversation id chosen above,
                                    // which is the new id when the conversation was inserted in
                                    // this same call.
                                    CSQLManager.MakeParm(ref dset, "RFI_CONVERSATION_ID",       CEnumerator.DBManager.DataTypes.Number, iRfiConversationId.ToString(),   CEnumerator.DBManager.DBOperators.None);
                                    CSQLManager.MakeParm(ref dset, "OBJECT_ID",                 CEnumerator.DBManager.DataTypes.Number, oConversationAttachment.OBJECT_ID.ToString(),    CEnumerator.DBManager.DBOperators.None);
                                    CSQLManager.MakeParm(ref dset, "OBJECT_TYPE",               CEnumerator.DBManager.DataTypes.Number, oConversationAttachment.OBJECT_TYPE.ToString(),  CEnumerator.DBManager.DBOperators.None);
                                    // For FileUpload attachments iDocTypeId is reset to -1 above,
                                    // so no revision from an earlier linked document carries
                                    // over.
                                    CSQLManager.MakeParm(ref dset, "OBJECT_REV_NO",             CEnumerator.DBManager.DataTypes.Number, iDocTypeId.ToString(),                          CEnumerator.DBManager.DBOperators.None);
                                    // The description is stored as given and may be null.
                                    CSQLManager.MakeParm(ref dset, "ATTACHMENT_DESCRIPTION",    CEnumerator.DBManager.DataTypes.String, oConversationAttachment.DESCRIPTION,                            CEnumerator.DBManager.DBOperators.None);
                                    CSQLManager.MakeParm(ref dset, "ATTACHED_BY",               CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(),                                     CEnumerator.DBManager.DBOperators.None);
                                    CSQLManager.MakeParm(ref dset, "ATTACHED_ON",               CEnumerator.DBManager.DataTypes.Date,   oCTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DbDate), CEnumerator.DBManager.DBOperators.None);

                                    // Queued after the conversation INSERT, so in an insert call
                                    // the parent row exists when this statement runs.
                                    arrSQL.Add(CSQLManager.GetSQL("RFI_CONVERSATION_ATTACHMENTS", dset));

                                    // log changes
                                    oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                                        CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Insert, "RFI_CONVERSATION_ATTACHMENTS", "RFI_CONVERSATION_ID", "", dset, "", false);
                                }
                            }
                            else if (oConversationAttachment.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Delete)
                            {
                                // RemoveConversationAttachment identifies a single attachment by
                                // three values: conversation id, object id and object type.
                                arrList = new List<string>();
                                arrList.Add(iRfiConversationId.ToString());
                                arrList.Add(oConversationAttachment.OBJECT_ID.ToString());
                                arrList.Add(oConversationAttachment.OBJECT_TYPE.ToString());
                                // The audit entry records the same three-part key as a condition
                                // string and passes no column values.
                                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.RemoveConversationAttachment, arrList));

                                // log changes
                                oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                                    CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Delete, "RFI_CONVERSATION_ATTACHMENTS", "",
                                    "OBJECT_TYPE = " + oConversationAttachment.OBJECT_TYPE + " AND OBJECT_ID = " + oConversationAttachment.OBJECT_ID + " AND RFI_CONVERSATION_ID = " + iRfiConversationId.ToString(), null, "", false);
                            }
                            else if (oConversationAttachment.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Update)
                            {
                                // Only the description can be changed on an existing attachment.
                                dset = new DataSet();

                                // A null description means no change, and nothing is queued for
                                // this attachment.
                                if (oConversationAttachment.DESCRIPTION != null)
                                {
                                    CSQLManager.MakeParm(ref dset, "ATTACHMENT_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oConversationAttachment.DESCRIPTION, CEnumerator.DBManager.DBOperators.None);
                                }

                                // The set has rows only when a description was supplied.
                                if (dset != null && dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                                {
                                    arrList = new List<string>();
                                    arrList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dset));
                                    arrList.Add(iRfiConversationId.ToString());
                                    arrList.Add(oConversationAttachment.OBJECT_ID.ToString());
                                    // UpdateConversationAttachment takes the SET clause first,
                                    // followed by the same three-part key used for deletion.
                                    arrList.Add(oConversationAttachment.OBJECT_TYPE.ToString());

                                    arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.UpdateConversationAttachment, arrList));

                                    // log changes
                                    oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                                        CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Update, "RFI_CONVERSATION_ATTACHMENTS", "RFI_CONVERSATION_ID", "", dset, "", false);
                                }
                            }
                        }
                    }

                    // Manage recipients
                    if (orfi.rfiConversations.conversationRecipients != null && orfi.rfiConversations.conversationRecipients.Count > 0)
                    {
                        oDocument = new CDocument(ref moBaton);
                        foreach (RequestForInformation.ConversationRecipient oConversationRecipient in orfi.rfiConversations.conversationRecipients)
                        {
                            // A recipient insert links a user to the conversation with a type.
                            // Recipients whose operation is not Insert or Delete are skipped.
                            if (oConversationRecipient.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Insert)
                            {
                                dset = new DataSet();

                                CSQLManager.MakeParm(ref dset, "RFI_CONVERSATION_ID",   CEnumerator.DBManager.DataTypes.Number, iRfiConversationId.ToString(),  CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref dset, "USER_ID",               CEnumerator.DBManager.DataTypes.Number, oConversationRecipient.USER_ID.ToString(),      CEnumerator.DBManager.DBOperators.None);

                                // A missing recipient type is stored as 0.
                                if (oConversationRecipient.RECIPIENT_TYPE != null)
                                {
                                    CSQLManager.MakeParm(ref dset, "RECIPIENT_TYPE", CEnumerator.DBManager.DataTypes.Number, oConversationRecipient.RECIPIENT_TYPE.ToString(),    CEnumerator.DBManager.DBOperators.None);
                                }
                                else
                                {
                                    // Deletion below uses the same default, so a recipient added
                                    // without a type can be removed the same way.
                                    CSQLManager.MakeParm(ref dset, "RECIPIENT_TYPE", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.None);
                                }

                                arrSQL.Add(CSQLManager.GetSQL("RFI_CONVERSATION_RECIPIENTS", dset));

                                // log changes
                                oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                                    CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Insert, "RFI_CONVERSATION_RECIPIENTS", "RFI_CONVERSATION_ID", "", dset, "", false);
                            }
                            else if (oConversationRecipient.OPERATION_ID == (int)CEnumerator.Utilities.Operations.Delete)
                            {
                                // RemoveConversationRecipient takes the conversation id, the user
                                // id and the recipient type, in that order.
                                arrList = new List<string>();
                                arrList.Add(iRfiConversationId.ToString());
                                arrList.Add(oConversationRecipient.USER_ID.ToString());

                                // A null type matches rows stored with the 0 default.
                                if (oConversationRecipient.RECIPIENT_TYPE != null)
                                {   
                                    arrList.Add(oConversationRecipient.RECIPIENT_TYPE.ToString());
                                }
                                else
                                {
                                    arrList.Add("0");
                                }

                                // The audit condition names only the user and conversation, not
                                // the recipient type.
                                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLSessions.RemoveConversationRecipient, arrList));

                                // log changes
                                oCTools.AuditChange(olstLogs, CEnumerator.Objects.RequestForInformation, iRfiId, -1, (int)CEnumerator.Utilities.Operations.Update,
                                    CEnumerator.Objects.ConversationLog, iRfiConversationId, (int)CEnumerator.Utilities.Operations.Delete, "RFI_CONVERSATION_RECIPIENTS", "", " USER_ID = " + oConversationRecipient.USER_ID.ToString() + " AND RFI_CONVERSATION_ID = " + iRfiConversationId.ToString(), null, "", false);
                            }
                        }
                    }

                    // Execute SQL
                    if (arrSQL.Count > 0 && oDBManager.ExecuteSQL(arrSQL) != CEnumerator.ReturnCode.Success)
                    {
                        // The batch runs only when something was queued, so a request that changes
                        // nothing makes no database call. If the batch fails, the method returns
                        // Failed.
                        return retCode;
                    }
                }

                // Reached only when every step above succeeded or had nothing to do.
                retCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Every exception thrown above, including a failed conversion or a null id cast,
                // ends here; its message becomes the argument of the Exception error text.
                arrError = new List<string>();
                arrError.Add(ex.Message);
                // The error is added to the baton's message list, and the method still returns
                // Failed rather than throwing.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.Msgs.Exception, arrError, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Closes the diagnostics opened at the start; this runs after returns from inside
                // the try block as well.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ley);
                oDiagnostics = null;
                oDBManager   = null;
                oCTools      = null;
                arrError     = null;
            }

            // Reached after the try or the catch block; it returns Success only if the try block
            // completed.
            return retCode;
        }

        #endregion
    }
}
