/*
 * Serializable record in which every member is a nullable int, so each one can arrive as null: the
 * three AGEING_DAYS levels, RFI_COORDINATOR and IS_RFI_COORDINATOR_MANDATORY, NUM_TEMPLATE_ID,
 * ORDER_ID, RFI_TYPE_ID and OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// RFIType Details record (Projects).
    /// </summary>
    [DataContract]
    public class RFITypeDetails
    {
        /// <summary>
        /// With no Order set on any DataMember, DataContractSerializer writes these members in
        /// alphabetical order, which is the order they are listed in here.
        /// </summary>
        [DataMember]
        public int? AGEING_DAYS_HIGH { get; set; }
        [DataMember]
        public int? AGEING_DAYS_LOW { get; set; }
        [DataMember]
        public int? AGEING_DAYS_MEDIUM { get; set; }
        [DataMember]
        public int? IS_RFI_COORDINATOR_MANDATORY { get; set; }
        [DataMember]
        public int? NUM_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? RFI_COORDINATOR { get; set; }
        [DataMember]
        public int? RFI_TYPE_ID { get; set; }
    }
}
