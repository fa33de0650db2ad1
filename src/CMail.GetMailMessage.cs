/*
 * Loads, stores and condenses mail message bodies for the mail module, and builds the dataset rows
 * for RFI notification mails. A body lives either in the MAIL_BOX MESSAGE column or, when
 * MESSAGE_FILE_ID is positive, in a document vault file. GetMailMessage reads whichever applies,
 * while WriteMailMessage writes text to a temporary HTML file and registers it through the
 * document layer, handing back the new file ID. GetMessageContentFromHtml turns HTML into
 * collapsed plain text, optionally cut to a preview, and MaskEmail hides the middle of an address
 * or name. Every method catches exceptions into the shared moBaton message list, returns a
 * ReturnCode and records a diagnosis in its finally block.
 */
#region NameSpaces
using System;
using System.Data;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
#endregion

namespace PelvaNix
{
    /// <summary>
    /// Handles all Mail Related API View requests
    /// </summary>
    public partial class CMail
    {
        #region Class variables
        #endregion

        /// <summary>
        /// Retrieves Mail Message from message field or file
        /// </summary>
        /// <param name="iMailID">Mail ID</param>
        /// <param name="sMailMessage">Mail Message</param>
        /// <returns>Success/Failure</returns>
        public CEnumerator.ReturnCode GetMailMessage(int iMailID, ref string sMailMessage)
        {
            #region Variable Declaration
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMessages = new List<string>();
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failure;
            DataSet oDataset = null;
            string sSQL = string.Empty;
            int iMessageFileID = -1;
            string sMailMessageFilePath = string.Empty;
            string sTempMessageFilePath = string.Empty;
            List<string> oErrors = new List<string>();
            #endregion

            try
            {
                oDBManager = new CDBManager(ref moBaton);
                oDataset = new DataSet();

                CSQLManager.MakeParm(ref oDataset, "MAIL_ID", CEnumerator.DBManager.DataTypes.Integer, iMailID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // MESSAGE_FILE_ID is read for the MAIL_BOX row matching MAIL_ID; on failure
                // message 67 is queued and Failure returned before sMailMessage is touched, so the
                // caller's value stays as it was.
                if ((int)oDBManager.GetFieldValue("MAIL_BOX", "MESSAGE_FILE_ID", ref iMessageFileID, oDataset) == (int)CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 67, oMessages), "", -1, -1, "", 1);
                    return oResult;
                }

                // Reset once the file ID lookup has succeeded, so the caller's earlier value does
                // not survive into the later paths.
                sMailMessage = "";
                // Retrieve Mail Message from a file
                if (iMessageFileID > 0)
                {
                    CDocument oDoc = new CDocument(ref moBaton);
                    // The vault copy reports the path it produced through sMailMessageFilePath; a
                    // non-success result returns Failure without queuing a message here.
                    if (oDoc.CopyFromVault(iMessageFileID, moBaton.iServerId, ref sMailMessageFilePath, null, CEnumerator.Document.FileOperation.Copy) != CEnumerator.ReturnCode.Success)
                        return oResult;

                    if (!string.IsNullOrEmpty(sMailMessageFilePath))
                    {
                        // The text is read from the temp folder under the same file name as the
                        // vault copy, not from the returned path itself, and that temp path is
                        // what the finally block deletes.
                        sTempMessageFilePath = new CFileManager(ref moBaton).GetTempFilePath();
                        sTempMessageFilePath = Path.Combine(sTempMessageFilePath, Path.GetFileName(sMailMessageFilePath));
                        // If the copy leaves an empty path, this read is skipped and the method
                        // still returns Success with an empty body.
                        sMailMessage = File.ReadAllText(sTempMessageFilePath);
                    }
                }
                else
                {
                    // Reached when MESSAGE_FILE_ID is zero or negative, including the -1 default
                    // if the lookup left it unchanged; a fresh parameter set is built for this
                    // second query.
                    oDataset = new DataSet();
                    CSQLManager.MakeParm(ref oDataset, "MAIL_ID", CEnumerator.DBManager.DataTypes.Integer, iMailID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if ((int)oDBManager.GetFieldValue("MAIL_BOX", "MESSAGE", ref sMailMessage, oDataset) == (int)CEnumerator.ReturnCode.Failure)
                        return oResult;
                }

                oResult = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, oMessages), "", -1, -1, "", 1);
            }
            finally
            {
                // Cleanup runs on every exit once a temp path was built; any exception from
                // deleting is swallowed so it cannot replace the result or the message already
                // queued.
                if (!string.IsNullOrEmpty(sTempMessageFilePath))
                {
                    try
                    {
                        new CFileManager(ref moBaton).DeleteFile(sTempMessageFilePath, ref oErrors);
                    }
                    catch { }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeBottom);
                oDiagnostics = null;
                oMessages = null;
            }

            return oResult;
        }

        /// <summary>
        /// Writes mail message into an HTML file
        /// </summary>
        /// <param name="sMailMessage">Mail Message</param>
        /// <param name="iMailID">Mail ID</param>
        /// <param name="iMessageFileID">Mail Message File ID</param>
        /// <param name="iOperationID">Operation ID</param>
        /// <returns>Success/Failure</returns>
        public CEnumerator.ReturnCode WriteMailMessage(string sMailMessage, int iMailID, ref int iMessageFileID, int iOperationID = 0)
        {
            #region Variable Declaration
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessages = new List<string>();
            List<string> oErrors = new List<string>();
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failure;
            CFileManager oFileManager;
            string sTempMessageFilePath = string.Empty;
            string sMessageFileName = string.Empty;
            List<string> oTempFilesToDel = new List<string>();
            #endregion

            try
            {
                oFileManager = new CFileManager(ref moBaton);

                // A non-positive mail ID skips all work and returns Failure with no message
                // queued, though the finally block still tries to delete an empty path.
                if (iMailID > 0)
                {
                    sTempMessageFilePath = oFileManager.GetTempFilePath();
                    // With iOperationID 5 and iMailID 42 the name is Mail_5_42.html; with
                    // iOperationID 0 it is Mail_42.html.
                    if (iOperationID > 0)
                        sMessageFileName = "Mail_" + iOperationID + "_" + iMailID + ".html";
                    else
                        sMessageFileName = "Mail_" + iMailID + ".html";
                    // Path.Combine receives one already concatenated string and returns it as is,
                    // so the file name is appended straight onto the temp folder text with no
                    // separator inserted.
                    sTempMessageFilePath = Path.Combine(new string[] { sTempMessageFilePath + sMessageFileName });
                    // WriteAllText creates the file or overwrites one of the same name left in the
                    // temp folder.
                    File.WriteAllText(sTempMessageFilePath, sMailMessage);

                    CDocument oDocument = new CDocument(ref moBaton);
                    // ManageFile stores the temporary file as a mail box attachment document and
                    // passes the file ID back through the ref argument; the temp copy is deleted
                    // in finally whether this succeeds or not.
                    if (oDocument.ManageFile(CEnumerator.Document.DocumentType.MailBoxAttachments, sMessageFileName, sTempMessageFilePath, "", 0, ref iMessageFileID, "html", 27) != CEnumerator.ReturnCode.Success)
                        return oResult;

                    oResult = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, oMessages), "", -1, -1, "", 1);
            }
            finally
            {
                oFileManager = new CFileManager(ref moBaton);
                try
                {
                    // Runs even when nothing was written; delete exceptions are swallowed and the
                    // errors collected in oErrors are not inspected.
                    oFileManager.DeleteFile(sTempMessageFilePath, ref oErrors);
                }
                catch { }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeBottom);
                oDiagnostics = null;
                oMessages = null;
                sTempMessageFilePath = null;
                sMessageFileName = null;
            }
            return oResult;
        }

        /// <summary>
        /// Retrieves message content from html.
        /// </summary>
        public CEnumerator.ReturnCode GetMessageContentFromHtml(ref string sMessageContent, string sHtmlContent, bool bLimit = false)
        {
            #region Variable Declaration
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failure;
            CFileManager oFileManager = null;
            Regex oRegEx = null;
            List<string> oStringData = null;
            string sHtmlBodyContent = string.Empty;
            List<string> oMessages = null;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeTop);

                // Null or empty input returns Failure with no message and leaves sMessageContent
                // unchanged.
                if (string.IsNullOrEmpty(sHtmlContent))
                    return oResult;

                oFileManager = new CFileManager(ref moBaton);
                sHtmlBodyContent = sHtmlContent;

                // Contains is a case-sensitive ordinal check, so an upper-case <BODY tag skips
                // extraction and the whole document, head included, goes through the stripping
                // below.
                if(sHtmlContent.Contains("<body"))
                {
                    oFileManager.ExtractContentBetweenStrings(sHtmlContent, ref oStringData, "<body", "</body>");
                    if (oStringData != null && oStringData.Count > 0 && oStringData[0] != null && oStringData[0].ToString().Trim().Length > 0)
                    {
                        // Only the first extracted piece is used, and only when it is not blank;
                        // otherwise the full HTML is kept. The leading '<' gives any remainder of
                        // the opening body tag a start bracket, so the tag pattern below can strip
                        // it.
                        sHtmlBodyContent = "<" + oStringData[0];
                    }
                }

                // Always true at this point, since the input was non-empty and the extracted
                // branch adds a '<'.
                if (sHtmlBodyContent.Length > 0)
                {
                    // Singleline lets '.' cross line breaks, so multi-line style blocks are
                    // removed, and the lazy '.*?' stops at the first closing tag, so text between
                    // two style blocks survives. This pass takes bare <style> tags, the next also
                    // those with attributes.
                    oRegEx = new Regex(@"(<style>.*?</style>)", RegexOptions.Singleline);
                    sMessageContent = oRegEx.Replace(sHtmlBodyContent, " ").Trim();

                    oRegEx = new Regex(@"(<style.*?</style>)", RegexOptions.Singleline);
                    sMessageContent = oRegEx.Replace(sMessageContent, " ").Trim();

                    // Each run of adjacent tags plus the whitespace after them collapses to one
                    // space, keeping words from neighbouring elements apart. Example:
                    // '<p>Hi&nbsp;<b>there</b></p>' becomes ' Hi&nbsp; there ', then ' Hi  there '
                    // after the entity swap, and ' Hi there ' once whitespace is collapsed.
                    oRegEx = new Regex(@"(<.*?>\s*)+", RegexOptions.Singleline);
                    // Non-breaking spaces become spaces. "&amp;" is left for
                    // HtmlDecode, so "&amp;lt;" ends up as "&lt;".
                    sMessageContent = oRegEx.Replace(sMessageContent, " ").Replace("&nbsp;", " ").Replace("&#8221;", "\"").Replace("&#8217;", "'");

                    // HtmlDecode runs after the tags are gone, so an entity it decodes into '<' or
                    // '>' is kept as text and not stripped as a tag.
                    sMessageContent = System.Web.HttpUtility.HtmlDecode(sMessageContent);

                    oRegEx = new Regex(@"\s+");
                    // Collapses every whitespace run, including newlines and those produced by the
                    // replacements, to one space; no trim follows, so a single leading or trailing
                    // space can remain.
                    sMessageContent = oRegEx.Replace(sMessageContent, " ");
                }

                if (bLimit && sMessageContent.Length > 0)
                {
                    // Previews keep the first 100 characters and add '..', so a 150-character text
                    // becomes 102 characters; text of 100 characters or fewer is left whole.
                    sMessageContent = sMessageContent.Length > 100 ? sMessageContent.Substring(0, 100) + ".." : sMessageContent;
                }

                oResult = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, oMessages), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeBottom);

                oDiagnostics = null;
                oFileManager = null;
                oRegEx = null;
                oStringData = null;
                oMessages = null;
            }

            return oResult;
        }

        #region UT_NSCR Notify RFI
        /// <summary>
        /// Prepares the mail parameters for RFI notifications.
        /// <para>single call replacing step-by-step of email code</para>
        /// </summary>
        /// <param name="oMailList">Mail List</param>
        /// <param name="oDsMailSchema">Mail Parameters DS. Passed as reference from API/View. This sets the parameters</param>
        /// <returns>Success/Failure</returns>
        private CEnumerator.ReturnCode NotifyRFI(MailList oMailList, ref DataSet oDsMailSchema)
        {
            #region Declarations
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMessages = new List<string>();
            List<string> oErrors = new List<string>();

            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;

            int iObjectID = -1;
            string sSubject = string.Empty;
            string sMessage = string.Empty;

            int iMailProcessId = 1;

            DataRow oDRow = null;
            string sSQL = string.Empty;
            DataSet oDSTemp = null;

            string[] sLoginNames = new string[2];

            CEnumerator.RequestForInformation.MailSubOperations oSubOperation;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeTop);
                oDBManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                DataSet oDS = new DataSet();
                List<int> oEmployeeIds = new List<int>();

                // Any of these gaps queues message 2 and returns Failure before any schema table
                // is touched.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2), "", -1, -1, "", 1);
                    return iReturn;
                }

                // UT_HTML 
                if (oMailList.mailHeader.CONTENT_TYPE == 1)
                {
                    // For content type 1 at least one internal or external recipient is required.
                    if ((oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0) && (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2), "", -1, -1, "", 1);
                        return iReturn;
                    }
                }


                // PROCESS_ID is read with .Value, so a missing value throws and ends in the catch
                // with Failure; the same ID tags every row added below, tying the recipient rows
                // to the main row.
                iMailProcessId = oMailList.PROCESS_ID.Value;

                // Mail Header
                int iOperationId = Convert.ToInt32(oMailList.mailHeader.OPERATION_ID);
                // The cast does not check the value against the enum, so any positive number gets
                // past this point.
                oSubOperation = (CEnumerator.RequestForInformation.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                // Sub-operations not listed here, and any content type other than 1, add no rows
                // yet still return Success.
                switch (oSubOperation)
                {
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_CREATION:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_UPDATION:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_RESPONSE:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_RESPONDED:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_FOLLOWUP:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_WITHDRAW:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_REOPEN:
                    case CEnumerator.RequestForInformation.MailSubOperations.NOTIFY_RFI_CLOSE:

                        // UT_HTML
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // Get Schema
                            GetInputSchema(CEnumerator.Mail.Operations.Contact, ref oDsMailSchema);

                            // Get Default Subject & Message from Token Generation
                            if ((int)GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == (int)CEnumerator.ReturnCode.Failure)
                            {
                                // The schema from GetInputSchema is left in oDsMailSchema without
                                // rows when this returns Failure.
                                return iReturn;
                            }

                            // Parent Record
                            oDRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oDRow["PROCESS_ID"] = iMailProcessId;

                            oDRow["SUBJECT"] = sSubject;
                            oDRow["MESSAGE"] = sMessage;

                            oDRow["OPERATION_ID"] = iOperationId;
                            oDRow["SUB_OPERATION_ID"] = (int)oSubOperation;

                            oDRow["PRIORITY"] = 0;

                            // Only the first object ID is written, even when OBJECT_ID holds
                            // several.
                            oDRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oDRow["OBJECT_TYPE"] = 94;
                            oDRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDRow);



                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                #region Recepients

                                #region To Mode
                                oEmployeeIds = new List<int>();
                                // Recipients are grouped by MAIL_MODE 0, 1 and 2 and deduplicated
                                // within each group only, so a user under both To and CC gets two
                                // rows; other mode values are ignored. Example: users 1, 2 and 1
                                // in mode 0 and user 3 in mode 1 give the lists '1,2' and '3', and
                                // the mode 2 block is skipped.
                                oEmployeeIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                if (oEmployeeIds.Count > 0)
                                {
                                    oDS = new DataSet();
                                    oErrors = new List<string>();
                                    // oErrors is reused as the argument list for BizLogic SQL 243;
                                    // its single entry is the comma-joined ID list.
                                    oErrors.Add(string.Join(",", oEmployeeIds.ToList()));
                                    // Every returned row adds one internal recipient row built
                                    // from its LOGIN_NAME; a null or table-less result adds
                                    // nothing and is not reported.
                                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 243, oErrors));
                                    if (oDS != null && oDS.Tables.Count > 0)
                                    {
                                        for (int iCtr = 0; iCtr < oDS.Tables[0].Rows.Count; iCtr++)
                                        {
                                            oDRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDRow["PROCESS_ID"] = iMailProcessId;

                                            oDRow["LOGIN_NAME"] = oDS.Tables[0].Rows[iCtr]["LOGIN_NAME"].ToString();
                                            oDRow["MAIL_MODE"] = 0;

                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDRow);
                                        }
                                    }
                                }
                                #endregion

                                #region CC Mode
                                oEmployeeIds = new List<int>();
                                // Same lookup as the To block, for users marked mode 1.
                                oEmployeeIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                if (oEmployeeIds.Count > 0)
                                {
                                    oDS = new DataSet();
                                    oErrors = new List<string>();
                                    oErrors.Add(string.Join(",", oEmployeeIds.ToList()));
                                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 243, oErrors));
                                    if (oDS != null && oDS.Tables.Count > 0)
                                    {
                                        for (int iCtr = 0; iCtr < oDS.Tables[0].Rows.Count; iCtr++)
                                        {
                                            oDRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDRow["PROCESS_ID"] = iMailProcessId;

                                            oDRow["LOGIN_NAME"] = oDS.Tables[0].Rows[iCtr]["LOGIN_NAME"].ToString();
                                            oDRow["MAIL_MODE"] = 1;

                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDRow);
                                        }
                                    }
                                }
                                #endregion

                                #region BCC Mode
                                oEmployeeIds = new List<int>();
                                // Same lookup again, for users marked mode 2.
                                oEmployeeIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                if (oEmployeeIds.Count > 0)
                                {
                                    oDS = new DataSet();
                                    oErrors = new List<string>();
                                    oErrors.Add(string.Join(",", oEmployeeIds.ToList()));
                                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 243, oErrors));
                                    if (oDS != null && oDS.Tables.Count > 0)
                                    {
                                        for (int iCtr = 0; iCtr < oDS.Tables[0].Rows.Count; iCtr++)
                                        {
                                            oDRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDRow["PROCESS_ID"] = iMailProcessId;

                                            oDRow["LOGIN_NAME"] = oDS.Tables[0].Rows[iCtr]["LOGIN_NAME"].ToString();
                                            oDRow["MAIL_MODE"] = 2;

                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDRow);
                                        }
                                    }
                                }
                                #endregion

                                #endregion
                            }

                            if(oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                #region External Recepients
                                #region To Mode
                                List<string> oExternalMailIds = new List<string>();
                                // External addresses need no query since the address itself is
                                // stored; Distinct compares strings exactly, so addresses
                                // differing in case or spacing give separate rows.
                                oExternalMailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int iCtr = 0; iCtr < oExternalMailIds.Count; iCtr++)
                                {
                                    oDRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDRow["PROCESS_ID"] = iMailProcessId;

                                    oDRow["EXTERNAL_MAIL_ID"] = oExternalMailIds[iCtr];
                                    oDRow["MAIL_MODE"] = 0;

                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDRow);
                                }
                                #endregion

                                #region CC Mode
                                oExternalMailIds = new List<string>();
                                // Same as the To block, for addresses marked mode 1.
                                oExternalMailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int iCtr = 0; iCtr < oExternalMailIds.Count; iCtr++)
                                {
                                    oDRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDRow["PROCESS_ID"] = iMailProcessId;

                                    oDRow["EXTERNAL_MAIL_ID"] = oExternalMailIds[iCtr];
                                    oDRow["MAIL_MODE"] = 1;

                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDRow);
                                }
                                #endregion

                                #region BCC Mode
                                oExternalMailIds = new List<string>();
                                // Same again, for addresses marked mode 2.
                                oExternalMailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int iCtr = 0; iCtr < oExternalMailIds.Count; iCtr++)
                                {
                                    oDRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDRow["PROCESS_ID"] = iMailProcessId;

                                    oDRow["EXTERNAL_MAIL_ID"] = oExternalMailIds[iCtr];
                                    oDRow["MAIL_MODE"] = 2;

                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDRow);
                                }
                                #endregion
                                #endregion
                            }
                        }
                        break;
                }

                iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, oMessages), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeBottom);
                oDiagnostics = null;
                oMessages = null;
                oErrors = null;
            }
            return iReturn;
        }
        #endregion

        #region UT_MMA Masking Email Address

        /// <summary>
        ///  <para>@sEmail = abc.def</para> 
        /// <para>After Method Call --sEmail= a*****f</para>
        /// <para>@sEmail = abcdef</para>
        /// <para>After Method Call --sEmail= a****f</para>
        /// <para>@sEmail = abc-def</para> 
        /// <para>After Method Call --sEmail= a*****f</para>
        /// <para>@sEmail = 1234-abc</para>
        /// <para>After Method Call --sEmail= 1******c</para> 
        /// <para>@sEmail = abc.cde@gmail.com</para>
        /// <para>After Method Call --sEmail= a*****e@gmail.com</para>
        /// </summary>
        /// <param name="sEmail">E-mail address or name to mask</param>
        /// <returns>Success/Failure</returns>
        public CEnumerator.ReturnCode MaskEmail(ref string sEmail)
        {
            #region Declarations
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            string sRegEx = string.Empty;
            List<string> oMessages = null;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeTop);

                // A null sEmail throws here and is caught, giving Failure with message 1; an empty
                // one returns Failure with no message.
                if (sEmail.Length == 0)
                {
                    return iReturn;
                }
                sRegEx = string.Empty;
                // With an '@', the lookahead needs a word character directly followed by '@', so
                // only the part before the '@' is masked and the domain is untouched.
                if (sEmail.Contains("@"))
                {
                    sRegEx = @"(?<=[\w]{1})[\w-\._\+%]*(?=[\w]{1}@)";
                }
                else
                {
                    // Without '@' the first and last word characters stay visible: 'abcdef'
                    // matches 'bcde' and becomes 'a****f', while inputs of one or two characters
                    // get no stars.
                    sRegEx = @"(?<=[\w]{1})[\w-\._\+%]*(?=[\w]{1})";
                }
                // Each match is replaced by as many asterisks as it has characters, so the length
                // is kept; empty matches add nothing.
                sEmail = Regex.Replace(sEmail, sRegEx, m => new string('*', m.Length));

                iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, oMessages), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AptCodeBottom);
                oDiagnostics = null;
                oMessages = null;
            }

            return iReturn;
        }
        #endregion
    }
}
