// Stand-in for the EWS Managed API's Microsoft.Exchange.WebServices.Data.ImpersonatedUserId (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs).
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// The mailbox a request acts as.
    /// </summary>
    public class ImpersonatedUserId
    {
        /// <summary>
        /// The mailbox sId, named as eIdType says.
        /// </summary>
        public ImpersonatedUserId(ConnectingIdType eIdType, string sId)
        {
            IdType = eIdType;
            Id = sId;
        }

        /// <summary>How Id names the mailbox.</summary>
        public ConnectingIdType IdType { get; set; }

        /// <summary>The mailbox.</summary>
        public string Id { get; set; }
    }
}
