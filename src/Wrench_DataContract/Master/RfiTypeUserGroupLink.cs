using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Rfi Type User Group Link record (Master).
    /// </summary>
    [DataContract]
    public class RfiTypeUserGroupLink
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string USER_GROUP_CODE { get; set; }
    }
}
