/*
 * Describes one payment term: its percentage, description and type. It carries three groups of
 * values: certified plan, forecast and actual amounts with their dates; a VOWD amount; and a spent
 * amount with plan, forecast and actual dates. It links by nullable id to a budget line item,
 * task, JMS, rule, object and a parent payment term.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Payment Term Detail record (Cost).
    /// </summary>
    [DataContract]
    public class PaymentTermDetail
    {
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        /// <summary>
        /// Money values are nullable decimals, so an unset amount stays null instead of becoming 0,
        /// and decimal keeps base-10 cents exact.
        /// </summary>
        [DataMember]
        public decimal? CERT_ACTUAL_AMOUNT { get; set; }
        [DataMember]
        public DateTime? CERT_ACTUAL_DATE { get; set; }
        [DataMember]
        public decimal? CERT_FORECAST_AMOUNT { get; set; }
        [DataMember]
        public DateTime? CERT_FORECAST_FINISH_DATE { get; set; }
        [DataMember]
        public DateTime? CERT_FORECAST_START_DATE { get; set; }
        [DataMember]
        public decimal? CERT_PLAN_AMOUNT { get; set; }
        [DataMember]
        public DateTime? CERT_PLAN_FINISH_DATE { get; set; }
        [DataMember]
        public DateTime? CERT_PLAN_START_DATE { get; set; }
        [DataMember]
        public decimal? CERT_VOWD_AMOUNT { get; set; }
        /// <summary>
        /// IS_BETA_DISTRIBUTED and SKIP_COST_SECURITY are sent as nullable ints, not bools, so the
        /// contract accepts any integer for them.
        /// </summary>
        [DataMember]
        public int? IS_BETA_DISTRIBUTED { get; set; }
        [DataMember]
        public int? JMS_ID { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        /// <summary>
        /// A nullable id of the same type as PAYMENT_TERM_ID. Nothing in this contract checks that
        /// it refers to another term.
        /// </summary>
        [DataMember]
        public int? PARENT_PAYMENT_TERM_ID { get; set; }
        [DataMember]
        public decimal? PAYMENT_PERCENTAGE { get; set; }
        [DataMember]
        public string PAYMENT_TERM_DESC { get; set; }
        [DataMember]
        public int? PAYMENT_TERM_ID { get; set; }
        [DataMember]
        public int? PAYMENT_TERM_TYPE { get; set; }
        [DataMember]
        public int? RULE_ID { get; set; }
        [DataMember]
        public int? SKIP_COST_SECURITY { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public DateTime? SPENT_ACTUAL_DATE { get; set; }
        [DataMember]
        public decimal? SPENT_AMOUNT { get; set; }
        [DataMember]
        public DateTime? SPENT_FORECAST_DATE { get; set; }
        [DataMember]
        public DateTime? SPENT_PLAN_DATE { get; set; }
        [DataMember]
        public int? TASK_ID { get; set; }
        [DataMember]
        public DateTime? VOWD_APPROVAL_DATE { get; set; }
        /// <summary>
        /// An int, so unlike the decimal PAYMENT_PERCENTAGE it can hold only whole numbers.
        /// </summary>
        [DataMember]
        public int? VOWD_PERCENTAGE { get; set; }
    }
}
