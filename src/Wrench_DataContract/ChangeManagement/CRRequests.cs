/*
 * Sends a CR id together with a list of request ids and their comments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRRequests record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRRequests
    {
        [DataMember]
        public int CR_ID { get; set; }
        /// <summary>
        /// Null rather than empty when omitted.
        /// </summary>
        [DataMember]
        public List<CRRequestListItem> cRRequestList { get; set; }
    }
}
