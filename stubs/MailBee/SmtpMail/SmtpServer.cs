// Stand-in for MailBee.NET's MailBee.SmtpMail.SmtpServer (not served here). Our own code, written from its caller
// (CMail.SendMailUsingSMTP.cs). It holds one server's settings and makes the System.Net.Mail client that sends through it.
using System.Net;
using System.Net.Mail;
using MailBee.Security;

namespace MailBee.SmtpMail
{
    /// <summary>
    /// One SMTP server: host, port, TLS and login.
    /// </summary>
    public class SmtpServer
    {
        #region Constructor
        /// <summary>
        /// A server by host name, on port 25, with no login and no TLS.
        /// </summary>
        public SmtpServer(string sName)
        {
            Name = sName;
        }
        #endregion

        #region Properties
        /// <summary>The host name.</summary>
        public string Name { get; set; }

        /// <summary>The port.</summary>
        public int Port { get; set; } = 25;

        /// <summary>How to log in; None sends without a login.</summary>
        public AuthenticationMethods AuthMethods { get; set; } = AuthenticationMethods.None;

        /// <summary>
        /// When to turn to TLS. System.Net.Mail knows only STARTTLS, so OnConnect is sent as STARTTLS too
        /// (a port that wants TLS from the start, such as 465, does not work).
        /// </summary>
        public SslStartupMode SslMode { get; set; } = SslStartupMode.Manual;

        /// <summary>SMTP extensions turned off.</summary>
        public ExtendedSmtpOptions SmtpOptions { get; set; } = ExtendedSmtpOptions.None;

        /// <summary>The login name.</summary>
        public string AccountName { get; set; } = string.Empty;

        /// <summary>The login password.</summary>
        public string Password { get; set; } = string.Empty;
        #endregion

        #region Internal
        /// <summary>
        /// A client for this server; bTls turns STARTTLS on.
        /// </summary>
        internal SmtpClient CreateClient(bool bTls)
        {
            SmtpClient oClient = new SmtpClient(Name, Port);
            oClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            oClient.EnableSsl = bTls;
            oClient.UseDefaultCredentials = false;
            if (AuthMethods != AuthenticationMethods.None && !string.IsNullOrEmpty(AccountName))
            {
                oClient.Credentials = new NetworkCredential(AccountName, Password);
            }
            return oClient;
        }
        #endregion
    }
}
