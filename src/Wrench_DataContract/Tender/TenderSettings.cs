/*
 * Holds the per-tender settings: switches stored as nullable ints, text blocks for bidding
 * instructions, project information and bid acknowledgement, template ids for the mails used at
 * each stage, reminder timing, an invitation expiry time and an OTP expiry duration. No member is
 * required, so a partial payload leaves the rest null. Code that reads these values must pick its
 * own default when one is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Settings record (Tender).
    /// </summary>
    [DataContract]
    public class TenderSettings
    {
        /// <summary>
        /// The flag-like members are int? rather than bool?, so the type accepts values other than
        /// 0 and 1 and leaves their meaning to the code that reads them.
        /// </summary>
        [DataMember]
        public int? ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL { get; set; }
        [DataMember]
        public int? AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION { get; set; }
        [DataMember]
        public string BIDDING_INSTRUCTION { get; set; }
        [DataMember]
        public int? BID_EVAL_OTP_EXPIRY_DUR_MIN { get; set; }
        [DataMember]
        public int? BID_INVITATION_MANDATORY { get; set; }
        [DataMember]
        public string BID_RECEIPT_ACKNOWLEDGEMENT { get; set; }
        [DataMember]
        public int? BID_SUBMISSION_REPLY_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? CLOSURE_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION { get; set; }
        [DataMember]
        public DateTime? INVITATION_EXPIRE_ON { get; set; }
        [DataMember]
        public int? INVITATION_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? OBSOLETE_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? PO_ISSUED_TEMPLATE_ID { get; set; }
        [DataMember]
        public string PROJECT_INFORMATION { get; set; }
        [DataMember]
        public int? PUBLISHING_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? RATE_SPLITUP_REQUIRED { get; set; }
        [DataMember]
        public int? RECOMMENDATION_MANDATORY { get; set; }
        /// <summary>
        /// REMINDER_MAIL_DAYS and REMINDER_MAIL_REQUIRED are separate members, and the type does
        /// not tie a day count to the switch being set.
        /// </summary>
        [DataMember]
        public int? REMINDER_MAIL_DAYS { get; set; }
        [DataMember]
        public int? REMINDER_MAIL_REQUIRED { get; set; }
        [DataMember]
        public int? REMINDER_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? REPUBLISHING_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? TAX_FOR_ITEM { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
