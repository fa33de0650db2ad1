/*
 * Request body holding a Token and a list of User aggregates, which go on the wire under the name
 * oUser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for User (Master).
    /// </summary>
    [DataContract]
    public class UserRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<User> oUser { get; set; }
    }
}
