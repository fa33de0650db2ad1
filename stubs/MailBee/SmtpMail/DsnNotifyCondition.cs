// Stand-in for MailBee.NET's MailBee.SmtpMail.DsnNotifyCondition (not served here). Our own code, written from its
// caller (CMail.SendMailUsingSMTP.cs).
namespace MailBee.SmtpMail
{
    /// <summary>
    /// When delivery status notices are asked for.
    /// </summary>
    public enum DsnNotifyCondition
    {
        /// <summary>As the server does by default (none asked for).</summary>
        Default = 0,
        /// <summary>Never.</summary>
        Never = 1,
        /// <summary>On success, failure and delay.</summary>
        Always = 2
    }
}
