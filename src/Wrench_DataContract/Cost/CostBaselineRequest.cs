/*
 * Wraps a Token string and a list of CostBaselineDetail rows into one request body. An absent list
 * stays null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Cost Baseline (Cost).
    /// </summary>
    [DataContract]
    public class CostBaselineRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CostBaselineDetail> costBaselineDetails { get; set; }
    }
}
