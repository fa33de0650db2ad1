/*
 * Data contract that extends LoginRequest with handshake, identity and token values for a SAML
 * sign-in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request body for SAMLLogin (AccessControl).
    /// </summary>
    [DataContract]
    public class SAMLLoginRequest : LoginRequest
    {
        /// <summary>
        /// Declared separately from WindowsLoginRequest's member of the same name; the two classes
        /// share only LoginRequest.
        /// </summary>
        [DataMember]
        public string HAND_SHAKE_CODE { get; set; }
        [DataMember]
        public string IDENTITY { get; set; }
        [DataMember]
        public int IDENTITY_TYPE { get; set; }
        [DataMember]
        public string TOKEN { get; set; }
    }
}
