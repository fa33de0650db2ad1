/*
 * Request body carrying a token, a list of CostCodeMaster records and an optional bulk operation
 * id that is set once for the whole request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Cost Code Master (Master).
    /// </summary>
    [DataContract]
    public class CostCodeMasterRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CostCodeMaster> costCodeMasters { get; set; }
    }
}
