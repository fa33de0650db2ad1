/*
 * Request body pairing a token string with a list of DistributonList graphs to send in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Distributon List (Master).
    /// </summary>
    [DataContract]
    public class DistributonListRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<DistributonList> distributonList { get; set; }
    }
}
