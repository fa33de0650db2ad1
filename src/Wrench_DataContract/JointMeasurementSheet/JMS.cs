/*
 * Bundles one measurement sheet's header details with its item rows and attachments so they travel
 * as a single serialized object. Either list can be null if the sender omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.JointMeasurementSheet
{
    /// <summary>
    /// JMS record (JointMeasurementSheet).
    /// </summary>
    [DataContract]
    public class JMS
    {
        [DataMember]
        public List<JmsAttachment> jmsAttachments { get; set; }
        [DataMember]
        public JmsDetails jmsDetails { get; set; }
        [DataMember]
        public List<JMSItems> jmsItems { get; set; }
    }
}
