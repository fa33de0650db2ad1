/*
 * OAuth client settings for mail: client identifier and secret, tenant, scope and an Exchange Web
 * Services server URL, all strings. The secret is an ordinary member and is serialized like the
 * others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// OAuth record (Mail).
    /// </summary>
    [DataContract]
    public class OAuth
    {
        [DataMember]
        public string CLIENT_ID { get; set; }
        [DataMember]
        public string CLIENT_SECRET { get; set; }
        [DataMember]
        public string EWS_SERVER_URL { get; set; }
        [DataMember]
        public string SCOPE { get; set; }
        [DataMember]
        public string TENANT_ID { get; set; }
    }
}
