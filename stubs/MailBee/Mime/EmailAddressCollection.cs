// Stand-in for MailBee.NET's address list type of MailBee.Mime (not served here). Our own code, written from its
// callers (CMail.SendMailUsingSMTP.cs, CMail.SendEwsExternalMail.cs: msg.To.AsString).
using System.Collections.Generic;
using System.Linq;

namespace MailBee.Mime
{
    /// <summary>
    /// The addresses of one header (To).
    /// </summary>
    public class EmailAddressCollection : List<EmailAddress>
    {
        /// <summary>
        /// Adds one address, as written.
        /// </summary>
        public void Add(string sAddress)
        {
            Add(new EmailAddress(sAddress));
        }

        /// <summary>
        /// All addresses, joined with ", " as in a mail header.
        /// </summary>
        public string AsString
        {
            get
            {
                return string.Join(", ", this.Select(oAddress => oAddress.ToString()));
            }
        }
    }
}
