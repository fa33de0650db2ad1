// Stand-in for MailBee.NET's SMTP server list of MailBee.SmtpMail (not served here). Our own code, written from its
// caller (CMail.SendMailUsingSMTP.cs: SmtpServers.Clear(), Add(name), Add(server)).
using System.Collections.Generic;

namespace MailBee.SmtpMail
{
    /// <summary>
    /// The SMTP servers a send tries, in order.
    /// </summary>
    public class SmtpServerCollection : List<SmtpServer>
    {
        /// <summary>
        /// Adds a server by host name and gives it back for its settings.
        /// </summary>
        public SmtpServer Add(string sName)
        {
            SmtpServer oServer = new SmtpServer(sName);
            Add(oServer);
            return oServer;
        }
    }
}
