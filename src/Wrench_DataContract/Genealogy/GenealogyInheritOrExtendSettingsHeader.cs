/*
 * Holds four plain ints: GENO_KEY and three others, APPLY_TO_SAME_CODE, EXTEND_TO_CHILD and
 * INHERIT_FROM_PARENT. Each is 0 when a message omits it, so absence and 0 look the same.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Genealogy Inherit Or Extend Settings Header record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenealogyInheritOrExtendSettingsHeader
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
