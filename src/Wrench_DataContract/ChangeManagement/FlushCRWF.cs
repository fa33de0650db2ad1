/*
 * Names a CR and a process by two required integer ids, each of which reads as 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// Flush CRWF record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class FlushCRWF
    {
        [DataMember]
        public int CR_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
    }
}
