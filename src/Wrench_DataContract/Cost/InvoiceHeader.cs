using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Invoice Header record (Cost).
    /// </summary>
    [DataContract]
    public class InvoiceHeader
    {
        [DataMember]
        public int INVOICE_ID { get; set; }
    }
}
