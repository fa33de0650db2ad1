/*
 * Holds the core fields of a tender: reference number and description, category, currency and cost
 * code, the bid start, end, submission and opening dates, the closing date, and the minimum and
 * maximum bid decrement. Every member is nullable or a string, so any of them may be absent. The
 * type only holds values and does not enforce any order between the dates or between the two
 * decrements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Details record (Tender).
    /// </summary>
    [DataContract]
    public class TenderDetails
    {
        [DataMember]
        public DateTime? BID_END_DATE { get; set; }
        [DataMember]
        public DateTime? BID_OPENING_DATE { get; set; }
        [DataMember]
        public DateTime? BID_START_DATE { get; set; }
        [DataMember]
        public DateTime? BID_SUBMISSION_DATE { get; set; }
        [DataMember]
        public int? CATEGORY { get; set; }
        [DataMember]
        public int? COST_CODE_ID { get; set; }
        [DataMember]
        public int? CURRENCY_ID { get; set; }
        [DataMember]
        public decimal? MAX_BID_DECREMENT { get; set; }
        [DataMember]
        public decimal? MIN_BID_DECREMENT { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        /// <summary>
        /// SESSION_TIME is a string rather than a TimeSpan or a number, so its format is not fixed
        /// by this type.
        /// </summary>
        [DataMember]
        public string SESSION_TIME { get; set; }
        [DataMember]
        public int? TASK_ID { get; set; }
        [DataMember]
        public DateTime? TENDER_CLOSING_DATE { get; set; }
        [DataMember]
        public string TENDER_DESCRIPTION { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
        [DataMember]
        public string TENDER_REF_NO { get; set; }
    }
}
