/*
 * Data contract that extends LoginRequest with a domain, a domain user and a handshake code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request body for Windows Login (AccessControl).
    /// </summary>
    [DataContract]
    public class WindowsLoginRequest : LoginRequest
    {
        [DataMember]
        public string DOMAIN { get; set; }
        [DataMember]
        public string DOMAIN_USER { get; set; }
        [DataMember]
        public string HAND_SHAKE_CODE { get; set; }
    }
}
