using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Defect Category record (Master).
    /// </summary>
    [DataContract]
    public class DefectCategory
    {
        [DataMember]
        public string CATEGORY_CODE { get; set; }
        [DataMember]
        public string CATEGORY_DESCRIPTION { get; set; }
        [DataMember]
        public string CONTRACTOR_RESPONSIBILITY { get; set; }
        [DataMember]
        public string DEFECT_CATEGORY_CODE { get; set; }
        [DataMember]
        public int? DEFECT_CATEGORY_ID { get; set; }
        [DataMember]
        public int? DEFECT_TYPE { get; set; }
        [DataMember]
        public string IS_OBSOLETE { get; set; }
        [DataMember]
        public int? PARENT_CATEGORY_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
    }
}
