using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Design Master Item record (Master).
    /// </summary>
    [DataContract]
    public class WfDesignMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
