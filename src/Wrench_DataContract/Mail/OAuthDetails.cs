/*
 * Holds the same client credentials as OAuth, but with a token endpoint URL in place of the EWS
 * server URL; each member is a string that stays null if not sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// OAuth Details record (Mail).
    /// </summary>
    [DataContract]
    public class OAuthDetails
    {
        [DataMember]
        public string CLIENT_ID { get; set; }
        [DataMember]
        public string CLIENT_SECRET { get; set; }
        [DataMember]
        public string SCOPE { get; set; }
        [DataMember]
        public string TENANT_ID { get; set; }
        [DataMember]
        public string TOKEN_URL { get; set; }
    }
}
