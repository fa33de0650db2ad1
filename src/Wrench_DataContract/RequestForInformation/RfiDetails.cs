/*
 * Serializable header record of an RFI, nested as RFI.rfiDetails. Every member is nullable, so any
 * of them can be left out of a message and arrive as null rather than 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Rfi Details record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RfiDetails
    {
        [DataMember]
        public int? COST_CODE_ID { get; set; }
        /// <summary>
        /// COST_IMPACT_AMOUNT is a decimal, so amounts keep exact decimal digits instead of binary
        /// floating-point rounding. HAS_COST_IMPACT and HAS_SCHEDULE_IMPACT are ints, not bools.
        /// </summary>
        [DataMember]
        public decimal? COST_IMPACT_AMOUNT { get; set; }
        [DataMember]
        public int? HAS_COST_IMPACT { get; set; }
        [DataMember]
        public int? HAS_SCHEDULE_IMPACT { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? RFI_CATEGORY { get; set; }
        [DataMember]
        public int? RFI_COORDINATOR { get; set; }
        [DataMember]
        public int? RFI_ID { get; set; }
        [DataMember]
        public string RFI_REF_NO { get; set; }
        [DataMember]
        public string RFI_SUBJECT { get; set; }
        [DataMember]
        public int? RFI_TYPE_ID { get; set; }
        [DataMember]
        public int? SCHEDULE_IMPACT_DAYS { get; set; }
        /// <summary>
        /// TARGET_DATE is a DateTime?, so a missing date stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? TARGET_DATE { get; set; }
        [DataMember]
        public int? TASK_ID { get; set; }
        [DataMember]
        public int? IS_CONFIDENTIAL { get; set; }
        [DataMember]
        public int? PRIORITY { get; set; }
    }
}
