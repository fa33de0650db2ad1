// Stand-in for the EWS Managed API's Microsoft.Exchange.WebServices.Data.WellKnownFolderName (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs).
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Folders every mailbox has; the lower-case name is the EWS distinguished folder id.
    /// </summary>
    public enum WellKnownFolderName
    {
        /// <summary>Sent Items.</summary>
        SentItems = 0
    }
}
