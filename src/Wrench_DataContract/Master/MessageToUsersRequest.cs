using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Message To Users (Master).
    /// </summary>
    [DataContract]
    public class MessageToUsersRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<MessageToUsers> messageToUsers { get; set; }
    }
}
