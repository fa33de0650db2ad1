using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Group Master Item record (Master).
    /// </summary>
    [DataContract]
    public class UserGroupMasterItem
    {
        [DataMember]
        public string GROUP_CODE { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
