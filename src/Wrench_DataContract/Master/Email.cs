/*
 * Holds an email subject and body as text with a nullable EMAIL_ID. OPERATION_ID is non-nullable
 * and becomes 0 when a sender leaves it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Email record (Master).
    /// </summary>
    [DataContract]
    public class Email
    {
        [DataMember]
        public int? EMAIL_ID { get; set; }
        [DataMember]
        public string EMAIL_SUBJECT { get; set; }
        [DataMember]
        public string EMAIL_BODY { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
