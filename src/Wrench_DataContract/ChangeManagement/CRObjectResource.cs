/*
 * Lists one user for an object with an approve type and a sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRObject Resource record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRObjectResource
    {
        [DataMember]
        public int APPROVE_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// SEQUENCE is text, while the other three members are non-nullable ints that default to 0.
        /// </summary>
        [DataMember]
        public string SEQUENCE { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
    }
}
