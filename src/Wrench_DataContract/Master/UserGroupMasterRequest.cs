using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for User Group Master (Master).
    /// </summary>
    [DataContract]
    public class UserGroupMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<UserGroupMaster> userGroupMaster { get; set; }
    }
}
