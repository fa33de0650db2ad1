using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Invoice Item record (Cost).
    /// </summary>
    [DataContract]
    public class InvoiceItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public InvoiceHeader invoiceHeader { get; set; }
    }
}
