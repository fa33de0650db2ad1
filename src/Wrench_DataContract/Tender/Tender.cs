/*
 * Aggregates a whole tender as one serializable graph: a single TenderDetails, TenderSettings and
 * TenderMail, plus lists of attachments, BOQ items, bid evaluators, distribution users, locations,
 * management team members, specialisations and vendors. None of the lists is initialized here, so
 * each stays null until a sender or caller fills it. Code that walks the graph has to allow for
 * null lists as well as null single members. PROCESS_ID is the only scalar at this level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender record (Tender).
    /// </summary>
    [DataContract]
    public class Tender
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<TenderAttachment> tenderAttachment { get; set; }
        [DataMember]
        public List<TenderBOQ> tenderBOQ { get; set; }
        [DataMember]
        public List<TenderBidEvaluators> tenderBidEvaluators { get; set; }
        [DataMember]
        public TenderDetails tenderDetails { get; set; }
        [DataMember]
        public List<TenderInternalDistribtionList> tenderInternalDistribtionList { get; set; }
        [DataMember]
        public List<TenderLocation> tenderLocation { get; set; }
        [DataMember]
        public TenderMail tenderMail { get; set; }
        [DataMember]
        public List<TenderManagementTeam> tenderManagementTeam { get; set; }
        [DataMember]
        public TenderSettings tenderSettings { get; set; }
        [DataMember]
        public List<TenderSpecialisation> tenderSpecialisation { get; set; }
        [DataMember]
        public List<TenderVendor> tenderVendor { get; set; }
    }
}
