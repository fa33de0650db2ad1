/*
 * Ties a recommendation id to a tender and an origin id; TenderRecommendation pairs it with a
 * RecommendationAttachment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Recommendation Detail record (Tender).
    /// </summary>
    [DataContract]
    public class RecommendationDetail
    {
        /// <summary>
        /// Non-nullable, unlike the id fields below, so absent input leaves it at 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public int? RECOMMENDATION_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
