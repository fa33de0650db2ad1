/*
 * Lists one user on a tender's internal distribution; unlike its sibling records it has no
 * TENDER_ID, so in the shown code it is tied to a tender only through
 * Tender.tenderInternalDistribtionList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Internal Distribtion List record (Tender).
    /// </summary>
    [DataContract]
    public class TenderInternalDistribtionList
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
