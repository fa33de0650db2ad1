/*
 * One NCR process log entry: an NCRProcessHeader, its list of NCRProcessImage items and an
 * optional PROCESS_ID, sent in a list by NCRProcessLogRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRProcess Log record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRProcessLog
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public NCRProcessHeader nCRProcessHeader { get; set; }
        [DataMember]
        public List<NCRProcessImage> nCRProcessImages { get; set; }
    }
}
