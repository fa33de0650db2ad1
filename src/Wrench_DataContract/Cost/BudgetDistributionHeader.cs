/*
 * Holds the settings for how one budget line item is distributed. It carries a from/to date range,
 * interval, mode, loading type, month mode and week start as nullable values, plus alpha and beta
 * values as nullable decimals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Budget Distribution Header record (Cost).
    /// </summary>
    [DataContract]
    public class BudgetDistributionHeader
    {
        /// <summary>
        /// No Order is set, so the serializer writes these members in ordinal name order. For
        /// example, BUDGET_DISTRIBUTED comes before BUDGET_DISTRIBUTION because 'E' sorts before
        /// 'I', and BUDGET_DISTRIBUTION_MODE comes before BUDGET_DIST_FROM because 'R' sorts before
        /// '_'. In XML input, an element that is out of that order is ignored as if it were
        /// missing.
        /// </summary>
        [DataMember]
        public decimal? BUDGET_ALPHA_VALUE { get; set; }
        [DataMember]
        public decimal? BUDGET_BETA_VALUE { get; set; }
        [DataMember]
        public int? BUDGET_DISTRIBUTED { get; set; }
        [DataMember]
        public int? BUDGET_DISTRIBUTION { get; set; }
        [DataMember]
        public DateTime? BUDGET_DISTRIBUTION_DATE { get; set; }
        [DataMember]
        public int? BUDGET_DISTRIBUTION_INTERVAL { get; set; }
        [DataMember]
        public int? BUDGET_DISTRIBUTION_MODE { get; set; }
        [DataMember]
        public DateTime? BUDGET_DIST_FROM { get; set; }
        [DataMember]
        public DateTime? BUDGET_DIST_TO { get; set; }
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        [DataMember]
        public int? BUDGET_LOADING_TYPE { get; set; }
        [DataMember]
        public int? BUDGET_MONTH_MODE { get; set; }
        [DataMember]
        public int? BUDGET_WEEK_START { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? RULE_ID { get; set; }
    }
}
