/*
 * Request body that carries a batch of Snaglist entries with a Token string and a nullable
 * BULK_OPERATION_ID, which stays null when the message omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for Snag List (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagListRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<Snaglist> snagLists { get; set; }
    }
}
