// Stand-in for the EWS Managed API's Microsoft.Exchange.WebServices.Data.OAuthCredentials (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs).
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// An OAuth access token, sent as "Authorization: Bearer".
    /// </summary>
    public class OAuthCredentials
    {
        /// <summary>
        /// Holds the token.
        /// </summary>
        public OAuthCredentials(string sAccessToken)
        {
            AccessToken = sAccessToken;
        }

        /// <summary>The token.</summary>
        internal string AccessToken { get; }
    }
}
