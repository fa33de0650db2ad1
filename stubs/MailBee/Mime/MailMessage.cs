// Stand-in for MailBee.NET's MailBee.Mime.MailMessage (not served here). Our own code, written from its callers
// (CMail.ExtractImageFromMailMessage.cs, CMail.SendMailUsingSMTP.cs, CMail.SendEwsExternalMail.cs). It holds an HTML mail and turns it into a System.Net.Mail message to send.
using System;
using System.Text;

namespace MailBee.Mime
{
    /// <summary>
    /// An HTML mail: sender, recipients, subject, body, attachments and extra headers.
    /// </summary>
    public class MailMessage
    {
        #region Members
        private readonly EmailAddressCollection moTo = new EmailAddressCollection();
        private readonly AttachmentCollection moAttachments = new AttachmentCollection();
        private readonly HeaderCollection moHeaders = new HeaderCollection();
        #endregion

        #region Properties
        /// <summary>The sender.</summary>
        public EmailAddress From { get; set; }

        /// <summary>The recipients.</summary>
        public EmailAddressCollection To
        {
            get
            {
                return moTo;
            }
        }

        /// <summary>The subject.</summary>
        public string Subject { get; set; } = string.Empty;

        /// <summary>The HTML body.</summary>
        public string BodyHtmlText { get; set; } = string.Empty;

        /// <summary>The attached files.</summary>
        public AttachmentCollection Attachments
        {
            get
            {
                return moAttachments;
            }
        }

        /// <summary>Extra headers, by name.</summary>
        public HeaderCollection Headers
        {
            get
            {
                return moHeaders;
            }
        }

        /// <summary>
        /// The address a read receipt goes to (sent as Disposition-Notification-To); empty asks for none.
        /// </summary>
        public string ConfirmRead { get; set; } = string.Empty;
        #endregion

        #region Public
        /// <summary>
        /// Gives the message a new Message-ID, "&lt;unique@sDomain&gt;"; with no domain the sender's domain is used,
        /// else this machine's name.
        /// </summary>
        public void SetUniqueMessageID(string sDomain)
        {
            string sHost = sDomain;
            string sSender = (string)From;
            if (string.IsNullOrEmpty(sHost) && sSender != null && sSender.IndexOf('@') >= 0)
            {
                sHost = sSender.Substring(sSender.IndexOf('@') + 1);
            }
            if (string.IsNullOrEmpty(sHost))
            {
                sHost = Environment.MachineName;
            }
            moHeaders["Message-ID"] = "<" + Guid.NewGuid().ToString("N") + "@" + sHost + ">";
        }
        #endregion

        #region Internal
        /// <summary>
        /// The same mail as a System.Net.Mail message (the caller disposes it). Attachments with a content id go inline.
        /// </summary>
        internal System.Net.Mail.MailMessage ToNetMail()
        {
            System.Net.Mail.MailMessage oNetMail = new System.Net.Mail.MailMessage();
            System.Net.Mail.Attachment oAttachment;

            oNetMail.From = new System.Net.Mail.MailAddress(From.ToString());
            foreach (EmailAddress oAddress in moTo)
            {
                oNetMail.To.Add(new System.Net.Mail.MailAddress(oAddress.ToString()));
            }
            oNetMail.Subject = Subject ?? string.Empty;
            oNetMail.SubjectEncoding = Encoding.UTF8;
            oNetMail.Body = BodyHtmlText ?? string.Empty;
            oNetMail.BodyEncoding = Encoding.UTF8;
            oNetMail.IsBodyHtml = true;
            foreach ((string Path, string Name, string ContentId) oItem in moAttachments.moItems)
            {
                oAttachment = new System.Net.Mail.Attachment(oItem.Path);
                oAttachment.Name = string.IsNullOrEmpty(oItem.Name) ? System.IO.Path.GetFileName(oItem.Path) : oItem.Name;
                if (!string.IsNullOrEmpty(oItem.ContentId))
                {
                    oAttachment.ContentId = oItem.ContentId;
                    oAttachment.ContentDisposition.Inline = true;
                }
                oNetMail.Attachments.Add(oAttachment);
            }
            foreach (System.Collections.Generic.KeyValuePair<string, string> oHeader in moHeaders)
            {
                oNetMail.Headers[oHeader.Key] = oHeader.Value;
            }
            if (!string.IsNullOrEmpty(ConfirmRead))
            {
                oNetMail.Headers["Disposition-Notification-To"] = ConfirmRead;
            }
            return oNetMail;
        }
        #endregion
    }
}
