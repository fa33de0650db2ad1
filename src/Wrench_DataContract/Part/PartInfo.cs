using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Info record (Part).
    /// </summary>
    [DataContract]
    public class PartInfo
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? PART_ID { get; set; }
        [DataMember]
        public string COMMENT_ON_CURRENT_STATUS { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_1 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_2 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_3 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_4 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_5 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_6 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_7 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_8 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_9 { get; set; }
        [DataMember]
        public int? INT_REV_NO { get; set; }
        [DataMember]
        public string OLD_PART_NO { get; set; }
        [DataMember]
        public string PART_NO { get; set; }
        [DataMember]
        public int? PLANT_ID { get; set; }
        [DataMember]
        public int REV_NO_INDEX { get; set; }
        [DataMember]
        public int SHAPE_ID { get; set; }
    }
}
