using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// OHeader Info record (Genealogy).
    /// </summary>
    [DataContract]
    public class OHeaderInfo
    {
        [DataMember]
        public int APPLY_TO_SAME_CODE { get; set; }
        [DataMember]
        public int EXTEND_TO_CHILD { get; set; }
        [DataMember]
        public int GENO_KEY { get; set; }
        [DataMember]
        public int INHERIT_FROM_PARENT { get; set; }
    }
}
