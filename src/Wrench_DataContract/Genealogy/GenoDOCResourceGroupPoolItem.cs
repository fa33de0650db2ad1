using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno DOCResource Group Pool Item record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDOCResourceGroupPoolItem
    {
        [DataMember]
        public string FLTR_WF_RES { get; set; }
        [DataMember]
        public string GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int USER_TYPE { get; set; }
    }
}
