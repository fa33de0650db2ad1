/*
 * Pairs one RecommendationDetail with one RecommendationAttachment; both are single objects rather
 * than lists, and either may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Recommendation record (Tender).
    /// </summary>
    [DataContract]
    public class TenderRecommendation
    {
        [DataMember]
        public RecommendationAttachment recommendationAttachment { get; set; }
        [DataMember]
        public RecommendationDetail recommendationDetail { get; set; }
    }
}
