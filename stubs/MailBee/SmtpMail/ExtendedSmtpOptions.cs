// Stand-in for MailBee.NET's MailBee.SmtpMail.ExtendedSmtpOptions (not served here). Our own code, written from its
// caller (CMail.SendMailUsingSMTP.cs).
namespace MailBee.SmtpMail
{
    /// <summary>
    /// SMTP extensions a server entry may turn off. System.Net.Mail, which sends here, never uses chunking.
    /// </summary>
    public enum ExtendedSmtpOptions
    {
        /// <summary>All extensions the server offers.</summary>
        None = 0,
        /// <summary>Send with DATA, not BDAT.</summary>
        NoChunking = 1
    }
}
