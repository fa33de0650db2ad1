/*
 * Header fields of a bill of quantity as a data contract; three of the ids are nullable, so null
 * can mean unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// BOQHdr record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BOQHdr
    {
        [DataMember]
        public int? BOQ_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? ORDER_SPECIALISATION_ID { get; set; }
        /// <summary>
        /// This is non-nullable, so it reads 0 when absent, while BOQItem declares a member of the
        /// same name as int?.
        /// </summary>
        [DataMember]
        public int PROCESS_ID { get; set; }
    }
}
