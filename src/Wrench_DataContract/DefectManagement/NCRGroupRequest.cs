/*
 * Request body carrying a Token and a list of NCRGroup entries, each with its own header, user
 * lists and PROCESS_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for NCRGroup (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRGroupRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<NCRGroup> nCRGroups { get; set; }
    }
}
