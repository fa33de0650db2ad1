// Stand-in for MailBee.NET's MailBee.Global (not served here). Our own code, written from its caller (CMail.SendEwsExternalMail.cs).
// The key the caller sets is kept as given; nothing checks it and nothing makes one.
namespace MailBee
{
    /// <summary>
    /// Library-wide settings. Only the licence key the caller sets is kept.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// The licence key the caller sets (a placeholder in the callers). It is not checked.
        /// </summary>
        public static string LicenseKey { get; set; }
    }
}
