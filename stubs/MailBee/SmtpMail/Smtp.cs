// Stand-in for MailBee.NET's MailBee.SmtpMail.Smtp (not served here). Our own code, written from its caller
// (CMail.SendMailUsingSMTP.cs). Sending hands on to System.Net.Mail: when the host's appSettings name a `MailPickupDirectory`,
// the mail is written there as an .eml file (SpecifiedPickupDirectory); otherwise it goes to the SMTP servers the
// caller listed. The licence key is kept as given; nothing checks it.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;
using MailBee.Security;

namespace MailBee.SmtpMail
{
    /// <summary>
    /// Sends one message through the listed SMTP servers, or into the host's pickup directory.
    /// </summary>
    public class Smtp
    {
        #region Members
        private readonly DnsServerCollection moDnsServers = new DnsServerCollection();
        private readonly SmtpServerCollection moSmtpServers = new SmtpServerCollection();
        private readonly DeliveryNotificationOptions moDeliveryNotification = new DeliveryNotificationOptions();
        #endregion

        #region Properties
        /// <summary>The licence key the caller sets (a placeholder in the callers). It is not checked.</summary>
        public static string LicenseKey { get; set; }

        /// <summary>DNS servers (not read: see DnsServerCollection).</summary>
        public DnsServerCollection DnsServers
        {
            get
            {
                return moDnsServers;
            }
        }

        /// <summary>The servers tried in order; the same server listed twice is tried once.</summary>
        public SmtpServerCollection SmtpServers
        {
            get
            {
                return moSmtpServers;
            }
        }

        /// <summary>The message to send.</summary>
        public MailBee.Mime.MailMessage Message { get; set; }

        /// <summary>The delivery status notices asked for.</summary>
        public DeliveryNotificationOptions DeliveryNotification
        {
            get
            {
                return moDeliveryNotification;
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Sends Message. Writes it to the `MailPickupDirectory` folder when the host sets one; otherwise tries each
        /// server in turn and stops at the first that takes it. Any failure throws (the last server's error).
        /// </summary>
        public void Send()
        {
            string sPickupDirectory = ConfigurationManager.AppSettings["MailPickupDirectory"];
            Exception oLastError = new InvalidOperationException("No SMTP server is set.");

            if (Message == null)
            {
                throw new InvalidOperationException("No message is set.");
            }
            using (System.Net.Mail.MailMessage oNetMail = Message.ToNetMail())
            {
                oNetMail.DeliveryNotificationOptions = moDeliveryNotification.ToNetMail();
                if (!string.IsNullOrEmpty(sPickupDirectory))
                {
                    sPickupDirectory = Path.GetFullPath(sPickupDirectory);
                    Directory.CreateDirectory(sPickupDirectory);
                    using (SmtpClient oClient = new SmtpClient())
                    {
                        oClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        oClient.PickupDirectoryLocation = sPickupDirectory;
                        oClient.Send(oNetMail);
                    }
                    return;
                }
                foreach (SmtpServer oServer in moSmtpServers.Distinct())
                {
                    // UseStartTlsIfSupported tries STARTTLS first and then a plain connection.
                    foreach (bool bTls in TlsTries(oServer.SslMode))
                    {
                        try
                        {
                            using (SmtpClient oClient = oServer.CreateClient(bTls))
                            {
                                oClient.Send(oNetMail);
                            }
                            return;
                        }
                        catch (Exception oEx)
                        {
                            oLastError = oEx;
                        }
                    }
                }
            }
            throw oLastError;
        }
        #endregion

        #region Private
        /// <summary>
        /// The STARTTLS settings to try, in order, for one SSL mode.
        /// </summary>
        private static bool[] TlsTries(SslStartupMode eMode)
        {
            switch (eMode)
            {
                case SslStartupMode.OnConnect:
                case SslStartupMode.UseStartTls:
                    return new[] { true };
                case SslStartupMode.UseStartTlsIfSupported:
                    return new[] { true, false };
                default:
                    return new[] { false };
            }
        }
        #endregion
    }
}
