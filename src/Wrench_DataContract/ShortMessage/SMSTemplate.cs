/*
 * Serializable row of SMSConfigurations.sMSTemplates holding SMS_CONTENT text and a nullable
 * SMS_TEMPLATE_ID. OPERATION_ID and SMS_OPERATION_ID are both plain ints, so each reads 0 when
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ShortMessage
{
    /// <summary>
    /// SMSTemplate record (ShortMessage).
    /// </summary>
    [DataContract]
    public class SMSTemplate
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string SMS_CONTENT { get; set; }
        [DataMember]
        public int SMS_OPERATION_ID { get; set; }
        [DataMember]
        public int? SMS_TEMPLATE_ID { get; set; }
    }
}
