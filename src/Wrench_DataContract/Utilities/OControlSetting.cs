using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// OControl Setting record (Utilities).
    /// </summary>
    [DataContract]
    public class OControlSetting
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
