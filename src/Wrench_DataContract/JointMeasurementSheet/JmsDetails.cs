/*
 * Header of a measurement sheet: an optional sheet identifier, a reference number and a
 * description, with optional commitment and order identifiers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.JointMeasurementSheet
{
    /// <summary>
    /// Jms Details record (JointMeasurementSheet).
    /// </summary>
    [DataContract]
    public class JmsDetails
    {
        [DataMember]
        public int? COMMITMENT_ID { get; set; }
        [DataMember]
        public string JMS_DESCRIPTION { get; set; }
        /// <summary>
        /// Nullable, so a sheet can be sent without an identifier, and null stays distinct from 0.
        /// </summary>
        [DataMember]
        public int? JMS_ID { get; set; }
        [DataMember]
        public string JMS_REF_NO { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
    }
}
