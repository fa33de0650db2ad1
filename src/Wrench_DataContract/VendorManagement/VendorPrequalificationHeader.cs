/*
 * Data contract for a prequalification header: order, template, reference number, description and
 * submission due date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Prequalification Header record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorPrequalificationHeader
    {
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public string PREQUALIFICATION_DESCR { get; set; }
        [DataMember]
        public int? PREQUALIFICATION_ID { get; set; }
        /// <summary>
        /// Matches the PREQUALIFICATION_REF_NO and SUBMISSION_DUE_DATE members of the
        /// VENDOR_PREQUALIFICATION_HDR column enum.
        /// </summary>
        [DataMember]
        public string PREQUALIFICATION_REF_NO { get; set; }
        /// <summary>
        /// Nullable, so an omitted date stays null rather than DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? SUBMISSION_DUE_DATE { get; set; }
        [DataMember]
        public int? TEMPLATE_ID { get; set; }
    }
}
