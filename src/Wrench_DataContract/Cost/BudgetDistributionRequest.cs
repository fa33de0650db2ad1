/*
 * Wraps a Token string and a list of BudgetDistribution entries into one request body. The list is
 * null, not empty, when the member is absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Budget Distribution (Cost).
    /// </summary>
    [DataContract]
    public class BudgetDistributionRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<BudgetDistribution> budgetDistributions { get; set; }
    }
}
