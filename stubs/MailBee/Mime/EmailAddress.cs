// Stand-in for MailBee.NET's e-mail address type of MailBee.Mime (not served here). Our own code, written from its
// callers (CMail.SendMailUsingSMTP.cs, CMail.SendEwsExternalMail.cs: msg.From.ToString() and (string)msg.From).
using System;

namespace MailBee.Mime
{
    /// <summary>
    /// One address as written ("Name &lt;user@host&gt;" or "user@host").
    /// </summary>
    public class EmailAddress
    {
        #region Members
        private readonly string msText;
        #endregion

        #region Constructor
        /// <summary>
        /// Holds the address text as given.
        /// </summary>
        public EmailAddress(string sText)
        {
            msText = sText ?? string.Empty;
        }
        #endregion

        #region Public
        /// <summary>
        /// The bare mailbox (user@host), without a display name.
        /// </summary>
        internal string Email
        {
            get
            {
                try
                {
                    return new System.Net.Mail.MailAddress(msText).Address;
                }
                catch (FormatException)
                {
                    return msText.Trim();
                }
            }
        }

        /// <summary>
        /// The address as given.
        /// </summary>
        public override string ToString()
        {
            return msText;
        }

        /// <summary>
        /// The bare mailbox (user@host), as a mail server expects it; null for no address.
        /// </summary>
        public static explicit operator string(EmailAddress oAddress)
        {
            return oAddress == null ? null : oAddress.Email;
        }
        #endregion
    }
}
