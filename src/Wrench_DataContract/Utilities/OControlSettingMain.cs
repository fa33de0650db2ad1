using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// OControl Setting Main record (Utilities).
    /// </summary>
    [DataContract]
    public class OControlSettingMain
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
