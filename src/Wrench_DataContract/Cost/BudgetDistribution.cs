/*
 * Bundles one BudgetDistributionHeader with its list of BudgetDistributionDetail rows under a
 * nullable PROCESS_ID. Either child may be null after deserialization, so readers must check both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Budget Distribution record (Cost).
    /// </summary>
    [DataContract]
    public class BudgetDistribution
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<BudgetDistributionDetail> budgetDistributionDetails { get; set; }
        [DataMember]
        public BudgetDistributionHeader budgetDistributionHeader { get; set; }
    }
}
