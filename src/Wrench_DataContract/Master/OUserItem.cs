using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// OUser Item record (Master).
    /// </summary>
    [DataContract]
    public class OUserItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public UserInfo userInfo { get; set; }
    }
}
