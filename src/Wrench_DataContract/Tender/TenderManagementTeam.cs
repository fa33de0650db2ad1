/*
 * Adds one user to a tender's management team; Tender holds a list of these in
 * tenderManagementTeam.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Management Team record (Tender).
    /// </summary>
    [DataContract]
    public class TenderManagementTeam
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
        /// <summary>
        /// USER_ID is a plain int here, unlike the nullable USER_ID on TenderBidEvaluators, so an
        /// unset user arrives as 0.
        /// </summary>
        [DataMember]
        public int USER_ID { get; set; }
    }
}
