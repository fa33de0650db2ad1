// Stand-in for the EWS Managed API's Microsoft.Exchange.WebServices.Data.ExchangeVersion (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs), which hands it to MailBee's Ews.
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// The EWS schema version a request names.
    /// </summary>
    public enum ExchangeVersion
    {
        /// <summary>Exchange 2010 SP1.</summary>
        Exchange2010_SP1 = 0
    }
}
