/*
 * Carries two token strings for a logout call as a plain data contract; a member left out of the
 * message stays null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.AccessControl
{
    /// <summary>
    /// Request body for Logout (AccessControl).
    /// </summary>
    [DataContract]
    public class LogoutRequest
    {
        [DataMember]
        public string SAML_TOKEN { get; set; }
        [DataMember]
        public string TOKEN { get; set; }
    }
}
