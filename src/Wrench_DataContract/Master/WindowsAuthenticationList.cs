/*
 * Carries the same five members with the same types as WindowsAuthentication, declared in another
 * order. No DataMember sets a name, so the wire names are the property names in both types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Windows Authentication List record (Master).
    /// </summary>
    [DataContract]
    public class WindowsAuthenticationList
    {
        [DataMember]
        public string AD_DOMAIN_NAME { get; set; }
        [DataMember]
        public string AD_USER_NAME { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int USER_AUTHENTICATION_ID { get; set; }
        [DataMember]
        public int? GROUP_CODE { get; set; }
    }
}
