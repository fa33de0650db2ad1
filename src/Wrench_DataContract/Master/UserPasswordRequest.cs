/*
 * Request body holding a Token and a list of UserPassword entries; because [DataMember] takes the
 * property name, the list goes on the wire as UserPasswords.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for User Password (Master).
    /// </summary>
    [DataContract]
    public class UserPasswordRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<UserPassword> UserPasswords { get; set; }
    }
}
