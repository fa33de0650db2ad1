/*
 * Names one user as a bid evaluator of a tender; Tender holds a list of these in
 * tenderBidEvaluators, and every id except OPERATION_ID may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Bid Evaluators record (Tender).
    /// </summary>
    [DataContract]
    public class TenderBidEvaluators
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
