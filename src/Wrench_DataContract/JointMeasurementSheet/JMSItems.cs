/*
 * Describes one measurement line: submitted and approved quantities as nullable decimals,
 * dimensions and counts as strings, remarks from both sides, and a list of object references.
 */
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
        /// <summary>
        /// Decimal keeps values exact, and null separates an absent quantity from zero.
        /// </summary>
        [DataMember]
        public decimal? APPROVED_QTY { get; set; }
        [DataMember]
        public int? COMMITMENT_BOQ_ID { get; set; }
        [DataMember]
        public int? ITEM_SLNO { get; set; }
        [DataMember]
        public int? JMS_ITEM_ID { get; set; }
        [DataMember]
        public decimal? SUBMITTED_QTY { get; set; }
        /// <summary>
        /// Dimensions are text, not numbers, so any calculation from them needs parsing, and this
        /// contract enforces no format.
        /// </summary>
        [DataMember]
        public string APPROVED_BREADTH { get; set; }
        [DataMember]
        public string APPROVED_HEIGHT { get; set; }
        [DataMember]
        public string APPROVED_LENGTH { get; set; }
        [DataMember]
        public string APPROVED_NUMBER { get; set; }
        [DataMember]
        public string APPROVER_REMARKS { get; set; }
        /// <summary>
        /// Nested references travel with their item; a null list and an empty list each deserialize
        /// as they were sent.
        /// </summary>
        [DataMember]
        public List<JMSReference> JMSReferences { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string SUBMITTED_BREADTH { get; set; }
        [DataMember]
        public string SUBMITTED_HEIGHT { get; set; }
        [DataMember]
        public string SUBMITTED_LENGTH { get; set; }
        [DataMember]
        public string SUBMITTED_NUMBER { get; set; }
        [DataMember]
        public string SUBMITTER_REMARKS { get; set; }
        [DataMember]
        public string WORK_DESCRIPTION { get; set; }
    }
}
