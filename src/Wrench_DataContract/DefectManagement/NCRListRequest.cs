/*
 * Request body carrying a Token, a list of NCRList entries and a nullable BULK_OPERATION_ID that
 * may be left unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for NCRList (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRListRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<NCRList> nCRLists { get; set; }
    }
}
