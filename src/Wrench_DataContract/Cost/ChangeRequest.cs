/*
 * Holds one change request entry: a ChangeRequestHeader, its ChangeRequestDetail rows and a
 * nullable PROCESS_ID. ChangeRequestRequest in turn lists these entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Change (Cost).
    /// </summary>
    [DataContract]
    public class ChangeRequest
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<ChangeRequestDetail> changeRequestDetail { get; set; }
        [DataMember]
        public ChangeRequestHeader changeRequestHeader { get; set; }
    }
}
