using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// A master of the master engine (MASTER_HEADER), as GetMasterConfigData returns it.
    /// </summary>
    [DataContract]
    public class MasterHeader
    {
        [DataMember]
        public int MASTER_ID { get; set; }
        [DataMember]
        public string MASTER_NAME { get; set; }
        [DataMember]
        public string TABLE_NAME { get; set; }
        [DataMember]
        public int IS_READ_ONLY { get; set; }
        [DataMember]
        public int NEXT_ID { get; set; }
    }
}
