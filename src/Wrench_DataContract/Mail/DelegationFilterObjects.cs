/*
 * Names one object by identifier and type for filtering a delegation; all three ints are
 * non-nullable and arrive as 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Delegation Filter Objects record (Mail).
    /// </summary>
    [DataContract]
    public class DelegationFilterObjects
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
