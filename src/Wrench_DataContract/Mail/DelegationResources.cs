/*
 * Names one user for a delegation under an operation identifier; both ints deserialize to 0 when
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Delegation Resources record (Mail).
    /// </summary>
    [DataContract]
    public class DelegationResources
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
    }
}
