/*
 * Carries one bill-of-quantity revision as a data contract; only members marked DataMember are
 * serialized, each under its own property name since no Name is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// BOQRevision record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BOQRevision
    {
        [DataMember]
        public int? BOQ_ID { get; set; }
        [DataMember]
        public int? BOQ_REV_ID { get; set; }
        /// <summary>
        /// Unlike the two nullable ids above, a missing OPERATION_ID reads back as 0 rather than
        /// null.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public string REVISION_DESCRIPTION { get; set; }
        [DataMember]
        public string REVISION_NUMBER { get; set; }
    }
}
