/*
 * Request body carrying a Token and a list of NCRProcessLog entries, each with its own header and
 * images.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for NCRProcess Log (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRProcessLogRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<NCRProcessLog> nCRProcessLogs { get; set; }
    }
}
