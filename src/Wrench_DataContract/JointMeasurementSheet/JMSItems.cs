using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.JointMeasurementSheet
{
    /// <summary>
    /// JMSItems record (JointMeasurementSheet).
    /// </summary>
    [DataContract]
    public class JMSItems
    {
        [DataMember]
        public decimal? APPROVED_QTY { get; set; }
        [DataMember]
        public int? COMMITMENT_BOQ_ID { get; set; }
        [DataMember]
        public int? ITEM_SLNO { get; set; }
        [DataMember]
        public int JMS_ITEM_ID { get; set; }
        [DataMember]
        public decimal? SUBMITTED_QTY { get; set; }
    }
}
