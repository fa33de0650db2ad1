/*
 * Records one delegation link as four plain ints. None is nullable, so a missing member
 * deserializes as 0 and looks the same as an explicit 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Delegation
{
    /// <summary>
    /// Delegation History record (Delegation).
    /// </summary>
    [DataContract]
    public class DelegationHistory
    {
        [DataMember]
        public int DELEGATED_USER_ID { get; set; }
        [DataMember]
        public int DELEGATION_ID { get; set; }
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
    }
}
