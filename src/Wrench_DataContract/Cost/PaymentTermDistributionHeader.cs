/*
 * Holds how a payment term is distributed: a from/to date range, interval, mode, type, loading
 * type, and month and week settings as nullable ints, plus alpha and beta values as decimals. It
 * mirrors BudgetDistributionHeader under PAYMENT_ names, adds a type, a month day and
 * SHOW_CUMULATIVE, and lacks its line item, operation and rule ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Payment Term Distribution Header record (Cost).
    /// </summary>
    [DataContract]
    public class PaymentTermDistributionHeader
    {
        [DataMember]
        public decimal? PAYMENT_ALPHA_VALUE { get; set; }
        [DataMember]
        public decimal? PAYMENT_BETA_VALUE { get; set; }
        [DataMember]
        public int? PAYMENT_DISTRIBUTED { get; set; }
        [DataMember]
        public int? PAYMENT_DISTRIBUTION { get; set; }
        [DataMember]
        public DateTime? PAYMENT_DISTRIBUTION_DATE { get; set; }
        [DataMember]
        public int? PAYMENT_DISTRIBUTION_INTERVAL { get; set; }
        [DataMember]
        public int? PAYMENT_DISTRIBUTION_MODE { get; set; }
        [DataMember]
        public int? PAYMENT_DISTRIBUTION_TYPE { get; set; }
        [DataMember]
        public DateTime? PAYMENT_DIST_FROM { get; set; }
        [DataMember]
        public DateTime? PAYMENT_DIST_TO { get; set; }
        [DataMember]
        public int? PAYMENT_LOADING_TYPE { get; set; }
        [DataMember]
        public int? PAYMENT_MONTH_DAY { get; set; }
        [DataMember]
        public int? PAYMENT_MONTH_MODE { get; set; }
        [DataMember]
        public int? PAYMENT_WEEK_START { get; set; }
        /// <summary>
        /// A nullable int, so null, 0 and any other value all remain distinct to the contract.
        /// </summary>
        [DataMember]
        public int? SHOW_CUMULATIVE { get; set; }
    }
}
