// Part of the stand-in for the satellite file server: the POP3 and IMAP imports of
// ImportPOP3MailsUsingMailBee and ImportIMAPMailsUsingMailBee, handed on to MailKit as the MailBee stand-in in stubs/
// does. The mails of the mailbox (IMAP: the folder INPUT_MAIN.FOLDER_NAME, else the inbox), sent between
// INPUT_MAIN.MAIL_FROM_DATE and MAIL_TO_DATE when given, go into the caller's tables MAIL_DETAILS, RECIPIENTS and
// ATTACHMENTS (CMail.IsMailRequired GetMailSchema); each mail is kept as an .eml file and each attachment as a file in the given
// folder, named in MAIL_FILE_PATH and ATTACHMENT_FILE_PATH; INPUT_MAIN.NEW_MAIL_SERVER_UID takes the last
// mail's UID. Our own code, written from the caller (CMail.FetchMails FetchMails).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Security;
using MimeKit;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// Reads a mailbox into the mail tables of the caller.
    /// </summary>
    internal sealed class CMailImport
    {
        #region Members
        private readonly string msFolder;
        #endregion

        #region Constructor
        /// <summary>
        /// An import keeping its files in sFolder.
        /// </summary>
        public CMailImport(string sFolder)
        {
            msFolder = sFolder;
        }
        #endregion

        #region Public
        /// <summary>
        /// Fetches the mails (IMAP when bImap, else POP3) into roDetails; throws when the server cannot be reached or
        /// refuses the login.
        /// </summary>
        public void Import(bool bImap, DataSet oInput, string sServer, string sPort, string sUser, string sPassword, ref DataSet roDetails)
        {
            DataRow oMain = oInput != null && oInput.Tables.Contains("INPUT_MAIN") && oInput.Tables["INPUT_MAIN"].Rows.Count > 0 ? oInput.Tables["INPUT_MAIN"].Rows[0] : null;
            int.TryParse(sPort, out int iPort);
            DateTime? dtFrom = DateOf(oMain, "MAIL_FROM_DATE");
            DateTime? dtTo = DateOf(oMain, "MAIL_TO_DATE");
            List<(string, MimeMessage)> oMails = new List<(string, MimeMessage)>();
            if (bImap)
            {
                using (ImapClient oClient = new ImapClient())
                {
                    oClient.Connect(sServer, iPort, SecureSocketOptions.Auto);
                    oClient.Authenticate(sUser, sPassword);
                    string sFolderName = Text(oMain, "FOLDER_NAME");
                    IMailFolder oFolder = sFolderName.Length > 0 ? oClient.GetFolder(sFolderName) : oClient.Inbox;
                    oFolder.Open(FolderAccess.ReadOnly);
                    foreach (IMessageSummary oSummary in oFolder.Fetch(0, -1, MessageSummaryItems.UniqueId))
                    {
                        oMails.Add((oSummary.UniqueId.Id.ToString(), oFolder.GetMessage(oSummary.UniqueId)));
                    }
                    oClient.Disconnect(true);
                }
            }
            else
            {
                using (Pop3Client oClient = new Pop3Client())
                {
                    oClient.Connect(sServer, iPort, SecureSocketOptions.Auto);
                    oClient.Authenticate(sUser, sPassword);
                    IList<string> oUids = (oClient.Capabilities & Pop3Capabilities.UIDL) != 0 ? oClient.GetMessageUids() : null;
                    for (int i = 0; i < oClient.Count; i++)
                    {
                        oMails.Add((oUids != null ? oUids[i] : (i + 1).ToString(), oClient.GetMessage(i)));
                    }
                    oClient.Disconnect(true);
                }
            }
            roDetails = roDetails ?? new DataSet();
            DataTable oDetails = Table(roDetails, "MAIL_DETAILS", "MAIL_ID", "MAIL_SERVER_UID", "TO", "CC", "SENT_ON", "SENDER_NAME", "RECEIVED_TIME", "SUBJECT", "BODY", "BODY_HTML", "MAIL_FILE_PATH", "INBOX_POSITION", "SHORT_MESSAGE");
            DataTable oRecipients = Table(roDetails, "RECIPIENTS", "MAIL_ID", "NAME", "ADDRESS", "MAIL_MODE");
            DataTable oAttachments = Table(roDetails, "ATTACHMENTS", "MAIL_ID", "ATTACHMENT_ID", "DISPLAY_NAME", "FILE_NAME", "POSITION", "ATTACHMENT_FILE_PATH");
            string sLastUid = null;
            int iPosition = 0;
            foreach ((string sUid, MimeMessage oMail) in oMails)
            {
                iPosition++;
                if ((dtFrom.HasValue && oMail.Date.LocalDateTime < dtFrom.Value) || (dtTo.HasValue && oMail.Date.LocalDateTime > dtTo.Value))
                {
                    continue;
                }
                int iMailId = oDetails.Rows.Count + 1;
                string sFile = Path.Combine(msFolder, Guid.NewGuid().ToString("N") + ".eml");
                oMail.WriteTo(sFile);
                DataRow oRow = oDetails.NewRow();
                oRow["MAIL_ID"] = iMailId;
                oRow["MAIL_SERVER_UID"] = sUid;
                oRow["TO"] = string.Join(";", oMail.To.Mailboxes.Select(m => m.Address));
                oRow["CC"] = string.Join(";", oMail.Cc.Mailboxes.Select(m => m.Address));
                oRow["SENT_ON"] = oMail.Date.LocalDateTime;
                oRow["SENDER_NAME"] = oMail.From.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name).FirstOrDefault() ?? string.Empty;
                oRow["RECEIVED_TIME"] = oMail.Date.LocalDateTime;
                oRow["SUBJECT"] = oMail.Subject ?? string.Empty;
                oRow["BODY"] = oMail.TextBody ?? string.Empty;
                oRow["BODY_HTML"] = oMail.HtmlBody ?? oMail.TextBody ?? string.Empty;
                oRow["MAIL_FILE_PATH"] = sFile;
                oRow["INBOX_POSITION"] = iPosition.ToString();
                oDetails.Rows.Add(oRow);
                foreach (MailboxAddress oTo in oMail.To.Mailboxes)
                {
                    oRecipients.Rows.Add(Values(oRecipients, ("MAIL_ID", iMailId), ("NAME", oTo.Name ?? string.Empty), ("ADDRESS", oTo.Address), ("MAIL_MODE", (int)Wrench_Shared.CEnumerator.MailModeType.TO)));
                }
                foreach (MailboxAddress oCc in oMail.Cc.Mailboxes)
                {
                    oRecipients.Rows.Add(Values(oRecipients, ("MAIL_ID", iMailId), ("NAME", oCc.Name ?? string.Empty), ("ADDRESS", oCc.Address), ("MAIL_MODE", (int)Wrench_Shared.CEnumerator.MailModeType.CC)));
                }
                int iAttachment = 0;
                foreach (MimePart oPart in oMail.Attachments.OfType<MimePart>())
                {
                    iAttachment++;
                    string sName = oPart.FileName ?? ("attachment" + iAttachment);
                    string sAttachment = Path.Combine(msFolder, Guid.NewGuid().ToString("N") + Path.GetExtension(sName));
                    using (FileStream oStream = File.Create(sAttachment))
                    {
                        oPart.Content.DecodeTo(oStream);
                    }
                    oAttachments.Rows.Add(Values(oAttachments, ("MAIL_ID", iMailId), ("ATTACHMENT_ID", iAttachment), ("DISPLAY_NAME", sName),
                                                 ("FILE_NAME", sName), ("POSITION", iAttachment), ("ATTACHMENT_FILE_PATH", sAttachment)));
                }
                sLastUid = sUid;
            }
            if (oMain != null && sLastUid != null)
            {
                if (!oMain.Table.Columns.Contains("NEW_MAIL_SERVER_UID"))
                {
                    oMain.Table.Columns.Add("NEW_MAIL_SERVER_UID", typeof(string));
                }
                oMain["NEW_MAIL_SERVER_UID"] = sLastUid;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// The caller's table, or a new one with the columns as text; missing columns are added.
        /// </summary>
        private static DataTable Table(DataSet oDataSet, string sName, params string[] asColumns)
        {
            DataTable oTable = oDataSet.Tables.Contains(sName) ? oDataSet.Tables[sName] : oDataSet.Tables.Add(sName);
            foreach (string sColumn in asColumns.Where(c => !oTable.Columns.Contains(c)))
            {
                oTable.Columns.Add(sColumn, typeof(string));
            }
            return oTable;
        }

        /// <summary>
        /// A row's values in the table's column order.
        /// </summary>
        private static object[] Values(DataTable oTable, params (string, object)[] aoValues)
        {
            object[] aoRow = new object[oTable.Columns.Count];
            foreach ((string sColumn, object oValue) in aoValues)
            {
                aoRow[oTable.Columns[sColumn].Ordinal] = oValue;
            }
            return aoRow.Select(v => v ?? DBNull.Value).ToArray();
        }

        /// <summary>A column's text, empty when missing.</summary>
        private static string Text(DataRow oRow, string sColumn)
        {
            return oRow != null && oRow.Table.Columns.Contains(sColumn) ? oRow[sColumn].ToString().Trim() : string.Empty;
        }

        /// <summary>A column's date, null when missing or not a date.</summary>
        private static DateTime? DateOf(DataRow oRow, string sColumn)
        {
            return DateTime.TryParse(Text(oRow, sColumn), out DateTime dtValue) ? dtValue : null;
        }
        #endregion
    }
}
