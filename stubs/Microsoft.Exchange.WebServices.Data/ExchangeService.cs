// Stand-in for the EWS Managed API's Microsoft.Exchange.WebServices.Data.ExchangeService (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs: oEws.Service.ImpersonatedUserId, oEws.Service.HttpHeaders). It holds the settings of the
// requests MailBee's Ews sends.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// The settings of requests to one Exchange server: version, time zone, impersonation and extra HTTP headers.
    /// </summary>
    public class ExchangeService
    {
        #region Members
        private readonly Dictionary<string, string> moHttpHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        #endregion

        /// <summary>
        /// Settings for this schema version and time zone.
        /// </summary>
        public ExchangeService(ExchangeVersion eVersion, TimeZoneInfo oTimeZone)
        {
            // The time zone is not kept: the one request sent here (a MIME message) carries its own dates.
            RequestedServerVersion = eVersion;
        }

        /// <summary>The schema version requests name.</summary>
        public ExchangeVersion RequestedServerVersion { get; }

        /// <summary>The mailbox the requests act as; null for the signed-in one.</summary>
        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        /// <summary>Extra HTTP headers of every request (e.g. X-AnchorMailbox).</summary>
        public IDictionary<string, string> HttpHeaders
        {
            get
            {
                return moHttpHeaders;
            }
        }
    }
}
