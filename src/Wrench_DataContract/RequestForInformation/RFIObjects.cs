/*
 * Serializable pair of a nullable OBJECT_ID and OBJECT_TYPE. Unlike RfiObject, it carries no
 * OPERATION_ID and no external link members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// RFIObjects record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RFIObjects
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
    }
}
