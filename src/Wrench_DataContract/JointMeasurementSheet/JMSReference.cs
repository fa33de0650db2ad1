/*
 * Points a measurement item at another object by identifier, revision number and type. All three
 * may be null, while OPERATION_ID defaults to 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.JointMeasurementSheet
{
    /// <summary>
    /// JMSReference record (JointMeasurementSheet).
    /// </summary>
    [DataContract]
    public class JMSReference
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_REV_NO { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
