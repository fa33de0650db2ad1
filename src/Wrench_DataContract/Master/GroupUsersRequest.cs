using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Group Users (Master).
    /// </summary>
    [DataContract]
    public class GroupUsersRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<GroupUsersInfo> USER_GROUP { get; set; }
    }
}
