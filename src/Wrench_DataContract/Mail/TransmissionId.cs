/*
 * Wraps a single TL_ID integer so it can travel as its own data contract.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Transmission Id record (Mail).
    /// </summary>
    [DataContract]
    public class TransmissionId
    {
        [DataMember]
        public int TL_ID { get; set; }
    }
}
