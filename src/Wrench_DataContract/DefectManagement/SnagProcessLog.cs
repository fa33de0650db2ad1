/*
 * Groups one SnagProcessHeader with its list of SnagProcessImage items under a nullable
 * PROCESS_ID. SnagProcessLogRequest sends these objects as a list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Process Log record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagProcessLog
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public SnagProcessHeader snagProcessHeader { get; set; }
        [DataMember]
        public List<SnagProcessImage> snagProcessImages { get; set; }
    }
}
