// Stand-in for MailBee.NET's DNS server list of MailBee.SmtpMail (not served here). Our own code, written from its
// caller (CMail.SendMailUsingSMTP.cs: DnsServers.Clear()).
using System.Collections.Generic;

namespace MailBee.SmtpMail
{
    /// <summary>
    /// DNS servers for finding a recipient's mail exchanger. Sending here goes only to the SMTP servers listed
    /// (or to the pickup directory), so this list is not read.
    /// </summary>
    public class DnsServerCollection : List<string>
    {
    }
}
