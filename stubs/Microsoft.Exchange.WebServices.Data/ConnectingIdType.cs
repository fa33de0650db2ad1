// Stand-in for the EWS Managed API's Microsoft.Exchange.WebServices.Data.ConnectingIdType (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs).
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// How an impersonated mailbox is named.
    /// </summary>
    public enum ConnectingIdType
    {
        /// <summary>By its primary SMTP address.</summary>
        SmtpAddress = 0
    }
}
