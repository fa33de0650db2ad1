using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Released Master Info Item record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignReleasedMasterInfoItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
