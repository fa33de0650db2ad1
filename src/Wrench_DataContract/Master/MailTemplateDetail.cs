/*
 * One detail row of a mail template made of three non-nullable ints, OPERATION_ID, PROPERTY_ID and
 * PROPERTY_TYPE, each reading 0 if not sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Mail Template Detail record (Master).
    /// </summary>
    [DataContract]
    public class MailTemplateDetail
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int PROPERTY_ID { get; set; }
        [DataMember]
        public int PROPERTY_TYPE { get; set; }
    }
}
