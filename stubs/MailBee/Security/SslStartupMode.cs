// Stand-in for MailBee.NET's MailBee.Security.SslStartupMode (not served here). Our own code, written from its caller
// (CMail.SendMailUsingSMTP.cs).
namespace MailBee.Security
{
    /// <summary>
    /// When a connection turns to TLS.
    /// </summary>
    public enum SslStartupMode
    {
        /// <summary>TLS only when the caller starts it (the default): the connection stays plain.</summary>
        Manual = 0,
        /// <summary>TLS from the start of the connection.</summary>
        OnConnect = 1,
        /// <summary>STARTTLS, which the server must offer.</summary>
        UseStartTls = 2,
        /// <summary>STARTTLS when the server offers it, else plain.</summary>
        UseStartTlsIfSupported = 3
    }
}
