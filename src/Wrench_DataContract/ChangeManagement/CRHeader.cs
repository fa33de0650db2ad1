/*
 * Carries the header of a CR: category, id, linked order, expected completion date and remarks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRHeader record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRHeader
    {
        [DataMember]
        public int? CR_CATEGORY { get; set; }
        [DataMember]
        public int? CR_ID { get; set; }
        /// <summary>
        /// Nullable DateTime, so a missing date is null, not DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? EXPECTED_COMP_DATE { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
    }
}
