/*
 * Builds and saves the notification mails for a correspondence document, queues the matching
 * external-mail entries, and reads back details of a deleted document.
 * SendCorrespondenceInternalMail gathers the template id, correspondence id, recipient lists, body
 * file and attachment file ids from the database and the vault. It composes one HTML message,
 * saves a mail for internal recipients and/or one for external recipients through CMail, and adds
 * one row per saved mail to the ref DataSet. SendCorrespondenceExternalMail takes that DataSet as
 * input for a bulk external-mail operation, so the two methods are called in that order.
 * GetDeletedDocumentDetails checks the deleted-documents records and returns their details under a
 * fixed table name. All three methods record failures as messages on moBaton and return a
 * non-Successful code instead of letting exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Wrench_DataContract.Document;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix { 
    public partial class CDocument { 
        
        //Upload Correspondence - Uniform Template
        #region Public Functions 
        public CEnumerator.ReturnCode SendCorrespondenceInternalMail(int iIDocID, string sAccessKey, int iAccessKeyType, ref DataSet oDsExternalMail) {
            // Returns Successful only when at least one of the internal or external mail blocks
            // ran to its end. Every early return and every caught exception yield Undefined, never
            // Failed, so callers should treat any other value as failure.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); 
            CEnumerator.ReturnCode oReturnStatus = CEnumerator.ReturnCode.Undefined; 
            CDBManager oDBManager = null;
            CMail oCMail = new CMail(ref moBaton); 
            List<string> strMsgParm = null; 
            // Declared as decimal because it is filled through a ref argument to GetFieldValue. It
            // is converted to int later to serve as the object id for the mail header and the view
            // link.
            decimal iCorrespondID = -1; 
            int iCorrespTemplateId = -1; 
            string sSubject = string.Empty; 
            string sMessage = string.Empty; 
            string sTemplateContent = string.Empty; 
            string sFileContent = string.Empty; 
            DataSet oDsCorrespondenceNotification = null; 
            List<string> lstIn = new List<string>(); 
            List<string> lstLQ = new List<string>(); 
            DataSet oDsCorrTemplate = null; 
            DataSet oDsMailDetails = null; 
            int iFileId = -1; 
            string sFilePath = string.Empty; 
            string sTempFile = string.Empty; 
            string  sFrom = string.Empty; 
            string sTo = string.Empty; 
            string sCC = string.Empty; 
            string sMailSubject = string.Empty; 
            DataSet oDsDocumentDetails = new DataSet(); 
            List <CEnumerator.Document.DocumentProperties> lstDocumentProperties = null; 
            string sBody = string.Empty; 
            string sReceipt = string.Empty; 
            string sDescription = string.Empty; 
            string sTitle = string.Empty; 
            DataSet odsMail = new DataSet(); 
            // The caller's DataSet is replaced before the try block, so anything it held earlier
            // is discarded even when the method fails at its first step.
            oDsExternalMail = new DataSet(); 
            List<int> lstAttachIds = new List<int>(); 
            int iAssociatedAttachmentFileId = -1; 
            string sViewLinkAtomUrl = string.Empty; 
            string sCorrMainMessage = string.Empty; 
            DataRow odr = null; 
            // Numbers the process entries across the whole call. The default-mail path uses 1 and
            // moves the counter to 2, and each queued external-mail row then takes the next value.
            // So queued rows are numbered 1, 2, ... after a configured template, or 2, 3, ...
            // after a default mail.
            int iMailProcessId = 1; 
            CEnumerator.ReturnCode eMailReturnStatus = CEnumerator.ReturnCode.Undefined; 
            MailList oMailList; 
            string sWebMessage = string.Empty;
            int iUniformCorrespondence = -1;
            string sUniformCorrBody = string.Empty;
            string sWebLinkATOM = string.Empty;
            CUtility oCUtility = null;
            DataTable odtWebLink = new DataTable();
            int[] arrObjectId = new int[1];
            List<int> lstObjectId = new List<int>();
            bool bSendInternal = false;
            bool bSendExternal = false;

            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                oCUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                lstIn = new List<string>();
                lstIn.Add(iIDocID.ToString());
                lstLQ = new List<string>();
                // Query 304 is keyed by the document id and supplies the correspondence mail
                // template id.
                lstLQ.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 304, lstIn));

                oDsCorrTemplate = new DataSet();
                oDsCorrTemplate = oDBManager.GetData(lstLQ);

                #region GetTemplate Data
                // When no row comes back the id stays -1, and a non-numeric value parses to 0. In
                // either case the later "> 0" test sends the call down the default-mail path.
                if (null != oDsCorrTemplate && oDsCorrTemplate.Tables.Count > 0 && oDsCorrTemplate.Tables[0].Rows.Count > 0) {
                    int.TryParse(oDsCorrTemplate.Tables[0].Rows[0]["CORR_MAIL_TEMPLATE_ID"].ToString(), out iCorrespTemplateId);                   
                }
                #endregion

                #region Get Document Mail Details
                lstIn = new List<string>();
                lstIn.Add(iIDocID.ToString());
                lstLQ = new List<string>();
                // lstLQ accumulates queries and each GetData call reruns the whole list. It now
                // holds two document-keyed queries, gets two correspondence-keyed ones next, and
                // later a fifth. Results are therefore read purely by table position: 1 for the
                // body file, 2 for internal recipients, 3 for external recipients and 4 for extra
                // attachment files.
                lstLQ.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 48, lstIn));
                lstLQ.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 305, lstIn));

                oDsCorrespondenceNotification = new DataSet();
                CSQLManager.MakeParm(ref oDsCorrespondenceNotification, "IDOC_ID", CEnumerator.DBManager.DataTypes.SQLInt, iIDocID.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // The correspondence id must be fetched here, before the next two queries are
                // built, because both take it as their parameter.
                oDBManager.GetFieldValue("DOC_CORRESPONDENCE", "CORR_ID", ref iCorrespondID, oDsCorrespondenceNotification);
               
                lstIn = new List<string>();
                lstIn.Add(iCorrespondID.ToString());
                lstLQ.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 308, lstIn));
                lstLQ.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 309, lstIn));

                oDsCorrTemplate = new DataSet();
                oDsCorrTemplate = oDBManager.GetData(lstLQ);

                // Requires at least two tables, although only the first is read in this step.
                if (null != oDsCorrTemplate && oDsCorrTemplate.Tables.Count > 1 && oDsCorrTemplate.Tables[0].Rows.Count > 0) {
                    sFrom = oDsCorrTemplate.Tables[0].Rows[0]["MAIL_FROM"].ToString();
                    sTo = oDsCorrTemplate.Tables[0].Rows[0]["MAIL_TO"].ToString();
                    sCC = oDsCorrTemplate.Tables[0].Rows[0]["MAIL_CC"].ToString();
                    sMailSubject = oDsCorrTemplate.Tables[0].Rows[0]["MAIL_SUBJECT"].ToString();
                }
                #endregion
                #region Get Template Body Content
                // The body file is copied out of the vault. Its text is then read by combining
                // only the file name from sFilePath with the temp folder path. A failed copy ends
                // the call with Undefined, while an empty path leaves sFileContent empty, so
                // nothing is inserted later.
                if (null != oDsCorrTemplate && oDsCorrTemplate.Tables.Count > 1 && oDsCorrTemplate.Tables[1].Rows.Count > 0) {
                    int.TryParse(oDsCorrTemplate.Tables[1].Rows[0]["FILE_ID"].ToString(), out iFileId);
                    CDocument oDocument = new CDocument(ref moBaton);
                    if(oDocument.CopyFromVault(iFileId, moBaton.iServerId, ref sFilePath, null, CEnumerator.Document.FileOperation.None) == CEnumerator.ReturnCode.Failed) {
                        return oReturnStatus;
                    }
                    if (!string.IsNullOrEmpty(sFilePath)) {
                        sFileContent = File.ReadAllText(Path.Combine(new CFileManager(ref moBaton).GetTempFilePath(), Path.GetFileName(sFilePath)));
                    }
                }
                #endregion
               
                #region Get Document Details
                lstDocumentProperties = new List<CEnumerator.Document.DocumentProperties>();
                lstDocumentProperties.Add(CEnumerator.Document.DocumentProperties.AssociatedDocuments);
                lstDocumentProperties.Add(CEnumerator.Document.DocumentProperties.AssociatedDocumentInformation);
                // Asks only for associated attachments and document references. Each row's FILE_ID
                // is added to lstAttachIds, and a value that fails to parse is added as 0.
                GetDocumentDetails(iIDocID, ref oDsDocumentDetails, lstDocumentProperties); 
                
                if (null != oDsDocumentDetails && oDsDocumentDetails.Tables.Count > 0) {
                    if (oDsDocumentDetails.Tables.Contains("ASSO_ATTACHMENT") && oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows.Count > 0) {                         
                        for (int iRowCount = 0; iRowCount < oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows.Count; iRowCount++) {
                            int.TryParse(oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows[iRowCount]["FILE_ID"].ToString(), out iAssociatedAttachmentFileId);
                            lstAttachIds.Add(iAssociatedAttachmentFileId);
                        }                        
                    } 
                    if (oDsDocumentDetails.Tables.Contains("ASSO_DOC_REFERENCES") && oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows.Count > 0) {
                        for (int iRowCount = 0; iRowCount < oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows.Count; iRowCount++) {
                            int.TryParse(oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows[iRowCount]["FILE_ID"].ToString(), out iAssociatedAttachmentFileId);
                            lstAttachIds.Add(iAssociatedAttachmentFileId);
                        }
                    }
                    
                }
                lstIn = new List<string>();
                lstIn.Add(iCorrespondID.ToString());
                // Appends the fifth query to the list. The rerun also executes the first four
                // again, so the recipient tables read later come from this final dataset.
                lstLQ.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 326, lstIn));

                oDsCorrTemplate = new DataSet();
                oDsCorrTemplate = oDBManager.GetData(lstLQ);

                if (null != oDsCorrTemplate && oDsCorrTemplate.Tables.Count > 0 && oDsCorrTemplate.Tables[0].Rows.Count > 0) {
                    // Rows of the fifth table add more file ids to lstAttachIds. The list feeds
                    // only GetConfiguredMail; the attachment rows of the saved mails are built
                    // from the document details tables instead.
                    for (int iRowCount = 0; iRowCount < oDsCorrTemplate.Tables[4].Rows.Count; iRowCount++) {
                        int.TryParse(oDsCorrTemplate.Tables[4].Rows[iRowCount]["FILE_ID"].ToString(), out iAssociatedAttachmentFileId);
                        lstAttachIds.Add(iAssociatedAttachmentFileId);
                    }
                }
                #endregion

                // A fixed lead-in line that is placed ahead of the body in every outgoing message.
                sWebMessage = "<span style='font-family: tahoma,arial,helvetica,sans-serif; font-size: 9pt;color:black;'>You have received a Wrench correspondence.</span>";
                // The correspondence id, not the document id, is the object used for the default
                // mail header and for the web link.
                arrObjectId[0] = System.Convert.ToInt32(iCorrespondID);
                lstObjectId.Add(arrObjectId[0]);

                // Get the view link for shared correspondence for announce and send for comments - UniversalCorrespondenceMail
                if (iCorrespTemplateId > 0) {
                    // On the configured path the template supplies the subject and body, and a
                    // failure here ends the call with Undefined before anything is saved.
                    eMailReturnStatus = oCMail.GetConfiguredMail(iCorrespTemplateId, CEnumerator.Objects.Correspondence_Document, iIDocID, lstAttachIds, ref sSubject, ref sBody);
                    if (eMailReturnStatus == CEnumerator.ReturnCode.Failed) {
                        return oReturnStatus;
                    }
                    sUniformCorrBody = string.Format(@"<hr/>
                    <span style='font-family: tahoma,arial,helvetica,sans-serif; font-size: 10pt;color:black;'>{0} </span>
                    <hr/>", sFileContent);

                    // The wrapped file text goes just before an uppercase "</BODY>". The match is
                    // case-sensitive, so with a lowercase closing tag the text is appended after
                    // the end of the document instead.
                    if (!string.IsNullOrWhiteSpace(sBody) && sBody.Contains(@"</BODY>")) {
                        sBody = sBody.Replace(@"</BODY>", sUniformCorrBody + "</BODY>");
                    }
                    else {
                        sBody = sBody + sUniformCorrBody;
                    }
                }
                else {                    
                    // On the default path a header for operation 25 is keyed by the correspondence
                    // id, and GetDefaultMail fills in the subject and body. Here the file text
                    // appears only if the body carries the placeholder token handled next.
                    oMailList = new MailList();
                    MailRequest oMailRequest = new MailRequest();
                    oMailRequest.mailList = new List<MailList>();

                    oMailList.PROCESS_ID = iMailProcessId; ;
                    oMailList.mailHeader = new MailHeader() { OBJECT_ID = new List<int>() { lstObjectId[0] }, OPERATION_ID = 25, SUB_OPERATION_ID = 1, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1 };

                    oMailRequest.mailList.Add(oMailList);
                    iMailProcessId++;

                    eMailReturnStatus = oCMail.GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sBody);
                    if (eMailReturnStatus == CEnumerator.ReturnCode.Failed) {
                        return oReturnStatus;
                    }
                }

                // Replaces every occurrence of the placeholder token with the body file text. On
                // the configured path this can place the text a second time, in addition to the
                // splice above.
                if (sBody.Contains("@#$NCS$#@")) {
                    sBody = sBody.Replace("@#$NCS$#@", sFileContent);
                }

                // The config flag decides whether the message carries a view link. A value of 1
                // gives a message with no link. Any other value generates a web link for the
                // correspondence and puts its VIEW_LINK_ATOM_URL after the lead-in; if generating
                // the link fails, the call returns Undefined without saving anything.
                oDBManager.GetFieldValue("CONFIG_DOC", "UNIFORM_CORRESPONDENCE_MAIL", ref iUniformCorrespondence);
                if (iUniformCorrespondence == 1) {
                    sWebLinkATOM = sWebMessage + "&nbsp <span style='padding-left:10px;'></span><br/><br/>" + sBody + Environment.NewLine + Environment.NewLine;
                }
                else {
                    if (oCUtility.GenerateWebLink(arrObjectId, CEnumerator.Objects.Correspondence_Document, ref odtWebLink) != CEnumerator.ReturnCode.Successful) {
                        return oReturnStatus;
                    }
                    if (odtWebLink != null && odtWebLink.Rows.Count > 0) {
                        sViewLinkAtomUrl = odtWebLink.Rows[0]["VIEW_LINK_ATOM_URL"].ToString();
                    }
                    sWebLinkATOM = sWebMessage + "&nbsp <span style='padding-left:10px;'>" + sViewLinkAtomUrl + "</span><br/><br/>" + sBody + Environment.NewLine + Environment.NewLine;
                }
               
                // sWebLinkATOM always begins with the span from sWebMessage, so this test always
                // passes and the message is always wrapped in html and body tags.
                if (!string.IsNullOrWhiteSpace(sWebLinkATOM) && !sWebLinkATOM.StartsWith("<html><body>", StringComparison.OrdinalIgnoreCase)) {
                    sWebLinkATOM = "<html><body>" + sWebLinkATOM + "</body></html>";
                }

                oCMail = new CMail(ref moBaton);

                //Sending Mail to internal user
                if (null != oDsCorrTemplate && oDsCorrTemplate.Tables.Count > 2 && oDsCorrTemplate.Tables[2].Rows.Count > 0) {                    
                    #region Form Main Mail Structure
                    // If the schema cannot be loaded, no rows are added, but the save below still
                    // runs on odsMail as it stands.
                    if (oCMail.GetInputSchema(CEnumerator.Mail.Operations.MailSave, ref odsMail) != CEnumerator.ReturnCode.Failed) {
                        odr = null;
                        odr = odsMail.Tables["INPUT_MAIN"].NewRow();
                        // Every row of this save, including recipients and attachments, carries
                        // process id 1, the same as this main row.
                        odr["PROCESS_ID"] = 1;
                        odr["SUBJECT"] = sSubject;
                        odr["MESSAGE"] = sWebLinkATOM;
                        odr["OBJECT_ID"] = iIDocID;
                        odr["OBJECT_TYPE"] = 0;
                        odr["PRIORITY"] = CEnumerator.Priority.Normal;
                        odr["OPERATION_ID"] = 25;
                        odsMail.Tables["INPUT_MAIN"].Rows.Add(odr);

                        //DocumentNotificationMessageAndMail - Announce and send for comments - UniversalCorrespondenceMail
                        //Fill Correspondence Notification Recipients
                        for (int iMailRecipientsCount = 0; iMailRecipientsCount < oDsCorrTemplate.Tables[2].Rows.Count; iMailRecipientsCount++) {
                            odr = odsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["LOGIN_NAME"] = oDsCorrTemplate.Tables[2].Rows[iMailRecipientsCount]["RECIPIENTS"].ToString();
                            odr["MAIL_MODE"] = oDsCorrTemplate.Tables[2].Rows[iMailRecipientsCount]["RECIPIENTS_TYPE"].ToString();
                            odsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                        }

                        // Internal recipients get the associated files attached only when the flag
                        // is 1, which is the case where the message carries no view link.
                        if (iUniformCorrespondence == 1) {
                            for (int iAssociateRowCount = 0; iAssociateRowCount < oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows.Count; iAssociateRowCount++) {
                                odr = odsMail.Tables["INPUT_MAIL_ATTACHMENT"].NewRow();
                                odr["PROCESS_ID"] = 1;
                                odr["IDOC_ID"] = oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows[iAssociateRowCount]["FILE_ID"].ToString();
                                odr["REV_NO"] = 0;
                                odr["DOC_ASSODOC"] = 1;
                                odsMail.Tables["INPUT_MAIL_ATTACHMENT"].Rows.Add(odr);
                            }
                            for (int iAssociateRowCount = 0; iAssociateRowCount < oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows.Count; iAssociateRowCount++) {
                                odr = odsMail.Tables["INPUT_MAIL_ATTACHMENT"].NewRow();
                                odr["PROCESS_ID"] = 1;
                                odr["IDOC_ID"] = oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows[iAssociateRowCount]["FILE_ID"].ToString();
                                odr["REV_NO"] = 0;
                                odr["DOC_ASSODOC"] = 1;
                                odsMail.Tables["INPUT_MAIL_ATTACHMENT"].Rows.Add(odr);
                            }
                        }
                    }
                    #endregion
                    #region Save Mail
                    // NoDataToReturn counts as success here. Any other non-successful result ends
                    // the call with Undefined, and no external-mail row is queued for this block.
                    eMailReturnStatus = oCMail.MailOperations(CEnumerator.Mail.Operations.MailSave, ref odsMail);
                    if (eMailReturnStatus != CEnumerator.ReturnCode.Successful && eMailReturnStatus != CEnumerator.ReturnCode.NoDataToReturn) {
                        return oReturnStatus;
                    }
                    #endregion

                    #region Form EXTERNAL Mail Structure
                    // The schema is loaded only while oDsExternalMail has no tables, so a second
                    // block appends to the same INPUT_MAIN table. After the save, each row of
                    // odsMail's first table supplies a MAIL_ID. One external-mail row is queued
                    // for each such row, carrying the caller's access key and the running process
                    // id.
                    if ((null != oDsExternalMail && oDsExternalMail.Tables.Count > 0) || oCMail.GetInputSchema(CEnumerator.Mail.Operations.ExternalMail, ref oDsExternalMail) != CEnumerator.ReturnCode.Failed) {
                        for (int iCount = 0; iCount < odsMail.Tables[0].Rows.Count; iCount++) {
                            odr = oDsExternalMail.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = iMailProcessId;
                            odr["MAIL_ID"] = odsMail.Tables[0].Rows[iCount]["MAIL_ID"].ToString();
                            odr["EXT_MAIL_TYPE"] = 1;
                            odr["SEND_RECEIVE"] = 0;
                            odr["ACCESS_KEY"] = sAccessKey;
                            odr["ACCESS_KEY_TYPE"] = iAccessKeyType;
                            oDsExternalMail.Tables["INPUT_MAIN"].Rows.Add(odr);
                            iMailProcessId++;
                        }
                    }                   
                    #endregion
                    // Set once the save has succeeded, whether or not any external-mail rows could
                    // be queued.
                    bSendInternal = true;
                }//End send mail to internal users

                //Sending Mail to external user
                if (null != oDsCorrTemplate && oDsCorrTemplate.Tables.Count > 3 && oDsCorrTemplate.Tables[3].Rows.Count > 0) {
                    oCMail = new CMail(ref moBaton);
                    #region Form Main Mail Structure
                    if (oCMail.GetInputSchema(CEnumerator.Mail.Operations.MailSave, ref odsMail) != CEnumerator.ReturnCode.Failed) {
                        odr = null;
                        odr = odsMail.Tables["INPUT_MAIN"].NewRow();
                        odr["PROCESS_ID"] = 1;
                        odr["SUBJECT"] = sSubject;
                        // With the flag at 0, the view link text, when there is one, is removed from
                        // the message for external recipients. The removal modifies sWebLinkATOM
                        // itself, not just this row.
                        if (iUniformCorrespondence == 0 && sViewLinkAtomUrl.Length > 0) {
                            sWebLinkATOM = sWebLinkATOM.Replace(sViewLinkAtomUrl, "");
                            odr["MESSAGE"] = sWebLinkATOM;
                        }
                        else {
                            odr["MESSAGE"] = sWebLinkATOM;
                        }
                        odr["OBJECT_ID"] = iIDocID;
                        odr["OBJECT_TYPE"] = 0;
                        odr["PRIORITY"] = CEnumerator.Priority.Normal;
                        odr["OPERATION_ID"] = 25;
                        odsMail.Tables["INPUT_MAIN"].Rows.Add(odr);

                        //DocumentNotificationMessageAndMail - Announce and send for comments - UniversalCorrespondenceMail
                        //Fill Correspondence Notification Recipients
                        for (int iMailRecipientsCount = 0; iMailRecipientsCount < oDsCorrTemplate.Tables[3].Rows.Count; iMailRecipientsCount++) {
                            odr = odsMail.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["EXTERNAL_MAIL_ID"] = oDsCorrTemplate.Tables[3].Rows[iMailRecipientsCount]["RECIPIENTS"].ToString();
                            odr["MAIL_MODE"] = oDsCorrTemplate.Tables[3].Rows[iMailRecipientsCount]["RECIPIENTS_TYPE"].ToString();
                            odsMail.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(odr);
                        }

                        // Unlike the internal block, associated files are always attached for
                        // external recipients, whatever the value of the flag.
                        for (int iAssociateRowCount = 0; iAssociateRowCount < oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows.Count; iAssociateRowCount++) {
                            odr = odsMail.Tables["INPUT_MAIL_ATTACHMENT"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["IDOC_ID"] = oDsDocumentDetails.Tables["ASSO_ATTACHMENT"].Rows[iAssociateRowCount]["FILE_ID"].ToString();
                            odr["REV_NO"] = 0;
                            odr["DOC_ASSODOC"] = 1;
                            odsMail.Tables["INPUT_MAIL_ATTACHMENT"].Rows.Add(odr);
                        }
                        for (int iAssociateRowCount = 0; iAssociateRowCount < oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows.Count; iAssociateRowCount++) {
                            odr = odsMail.Tables["INPUT_MAIL_ATTACHMENT"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["IDOC_ID"] = oDsDocumentDetails.Tables["ASSO_DOC_REFERENCES"].Rows[iAssociateRowCount]["FILE_ID"].ToString();
                            odr["REV_NO"] = 0;
                            odr["DOC_ASSODOC"] = 1;
                            odsMail.Tables["INPUT_MAIL_ATTACHMENT"].Rows.Add(odr);
                        }
                    }
                    #endregion
                    #region Save Mail
                    // A failure here returns Undefined even if the internal mail was already saved
                    // in this call. In that case oDsExternalMail still holds the row queued for
                    // the internal mail.
                    eMailReturnStatus = oCMail.MailOperations(CEnumerator.Mail.Operations.MailSave, ref odsMail);
                    if (eMailReturnStatus != CEnumerator.ReturnCode.Successful && eMailReturnStatus != CEnumerator.ReturnCode.NoDataToReturn) {
                        return oReturnStatus;
                    }
                    #endregion

                    #region Form EXTERNAL Mail Structure
                    // When the internal block has already loaded the schema, this test skips
                    // reloading and continues the process-id sequence. For example, after a
                    // configured template and one internal mail row numbered 1, this block's row
                    // takes 2.
                    if ((null != oDsExternalMail && oDsExternalMail.Tables.Count > 0) || oCMail.GetInputSchema(CEnumerator.Mail.Operations.ExternalMail, ref oDsExternalMail) != CEnumerator.ReturnCode.Failed) {
                        for (int iCount = 0; iCount < odsMail.Tables[0].Rows.Count; iCount++) {
                            odr = oDsExternalMail.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = iMailProcessId;
                            odr["MAIL_ID"] = odsMail.Tables[0].Rows[iCount]["MAIL_ID"].ToString();
                            odr["EXT_MAIL_TYPE"] = 1;
                            odr["SEND_RECEIVE"] = 0;
                            odr["ACCESS_KEY"] = sAccessKey;
                            odr["ACCESS_KEY_TYPE"] = iAccessKeyType;
                            oDsExternalMail.Tables["INPUT_MAIN"].Rows.Add(odr);
                            iMailProcessId++;
                        }
                    }
                    #endregion
                    bSendExternal = true;
                }//End send mail to external users
                               
                // Reached only when neither block returned early, and Successful only if at least
                // one block actually ran.
                if (bSendInternal || bSendExternal) {
                    oReturnStatus = CEnumerator.ReturnCode.Successful;
                }

            }
            catch (Exception oExp) { 
                // Any exception thrown in the try block lands here. Its text is logged under
                // message 1 and the method returns Undefined, and any mail saved before the throw
                // remains saved.
                strMsgParm = new List<string>(); 
                strMsgParm.Add(oExp.Message); 
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, strMsgParm)); 
            } 
            finally { 
                // The finally block also runs on every early return, so each BeginMethod diagnosis
                // is paired with an EndMethod.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod); 
                oDiagnostics = null; 
            } 
            return oReturnStatus; 
        }
      
        /// <summary>
        /// Sends the external mails queued by SendCorrespondenceInternalMail in one bulk
        /// ExternalMail operation. NoDataToReturn is mapped to Successful. Any other non-success
        /// code from the bulk call is passed back unchanged, unlike the other methods here, which
        /// reduce failures to Undefined. An exception is logged under message 1 and yields
        /// Undefined.
        /// </summary>
        public CEnumerator.ReturnCode SendCorrespondenceExternalMail(DataSet oDsExternalMail) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnStatus = CEnumerator.ReturnCode.Undefined;
            CMail oCMail = new CMail(ref moBaton);
            List<string> strMsgParm = null;

            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                
                //Save external mail
                oReturnStatus = oCMail.MailOperationsBulk(CEnumerator.Mail.Operations.ExternalMail, ref oDsExternalMail);
                if(oReturnStatus != CEnumerator.ReturnCode.Successful && oReturnStatus != CEnumerator.ReturnCode.NoDataToReturn) {
                    return oReturnStatus;
                }

                oReturnStatus = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException) {
                strMsgParm = new List<string>();
                strMsgParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, strMsgParm));
            }
            finally {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                strMsgParm = null;
            }
            return oReturnStatus;
        }
        //Upload Correspondence - Uniform Template 

        //Document Copy Actions - Document Deletion
        public CEnumerator.ReturnCode GetDeletedDocumentDetails(int iDocID, ref DataSet oDsDocumentDetails, bool bAllowDirtyReads = false) {
            // Reads the stored details of a deleted document. Ids below 0 are rejected with
            // message 2, while 0 passes this check. Every path other than full success returns
            // Undefined, with message 2, 258 or 1 added to moBaton.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnStatus = CEnumerator.ReturnCode.Undefined;
            DataSet odsIn = null;
            List<string> strParam = null;
            List<string> axTableNames = null;
            List<string> lstArg = null;
            List<SQL> lstSQL = null;
            int iRecordsCount = 0;

            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);

                // validate parameters
                if (iDocID < 0) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                    // This return happens before oDsDocumentDetails is touched, so the caller's
                    // dataset is left as it was passed in.
                    return eReturnStatus;
                }

                oDBManager = new CDBManager(ref moBaton);

                // check if record exists in the deleted documents table
                odsIn = new DataSet();
                CSQLManager.MakeParm(ref odsIn, "IDOC_ID", CEnumerator.DBManager.DataTypes.SQLInt, iDocID.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // Fails unless the lookup returns Successful and puts a value of at least 1 into
                // iRecordsCount. Both kinds of failure give message 258 and leave the caller's
                // dataset untouched.
                if ((oDBManager.GetFieldValue("DOC_INFO_DEL", "IDOC_ID", ref iRecordsCount, odsIn) != CEnumerator.ReturnCode.Successful) || iRecordsCount < 1) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return eReturnStatus;
                }

                axTableNames = new List<string>();
                // From this point the caller's dataset is replaced. If GetData returns null, the
                // caller receives null along with the failure.
                oDsDocumentDetails = new DataSet();
                lstSQL = new List<SQL>();

                #region Form Input Schema
                strParam = new List<string>();
                strParam.Add(iDocID.ToString());
                // Query 325 receives the id through the Parameter list on the SQL object. The
                // other method in this file passes its ids into GetSQL instead.
                lstSQL.Add(new SQL() {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 325),
                    Parameter = strParam
                });
                // axTableNames lines up with lstSQL by position, and the count check and renaming
                // below rely on that. A new query therefore needs a matching name added here.
                axTableNames.Add("DOC_DELETE_DETAILS");
                #endregion

                #region Execute Query and process the output
                // bAllowDirtyReads is passed straight through to GetData.
                oDsDocumentDetails = oDBManager.GetData(lstSQL, bAllowDirtyReads);

                // Fewer tables than names is treated as not found and gives message 258. A first
                // table with no rows still passes and returns Successful.
                if ((null == oDsDocumentDetails) || (oDsDocumentDetails.Tables.Count < axTableNames.Count)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return eReturnStatus;
                }

                // The result table is renamed so callers can find it by the fixed name
                // DOC_DELETE_DETAILS.
                oDsDocumentDetails.Tables[0].TableName = axTableNames[0];

                eReturnStatus = CEnumerator.ReturnCode.Successful;
                #endregion
            }
            catch (Exception oException) {
                lstArg = new List<string>();
                lstArg.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lstArg));
            }
            finally {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                oDBManager = null;
                odsIn = null;
                strParam = null;
                lstArg = null;
                axTableNames = null;
            }
            return eReturnStatus;
        }
        //Document Copy Actions
        #endregion Public Functions
    }
}
