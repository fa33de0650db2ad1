// Stand-in for MailBee.NET's MailBee.AuthenticationMethods (not served here). Our own code, written from its callers
// (CMail.DeleteMailFromMailServer.cs, CMail.SendMailUsingSMTP.cs).
namespace MailBee
{
    /// <summary>
    /// How a mail client logs in.
    /// </summary>
    public enum AuthenticationMethods
    {
        /// <summary>No login.</summary>
        None = 0,
        /// <summary>The best method the server offers.</summary>
        Auto = 1,
        /// <summary>SASL PLAIN only.</summary>
        SaslPlain = 2
    }
}
