/*
 * Aggregates one COP for transfer: a single details record plus lists of items, objects, other
 * payment items, bank instruments and attachments, all serialized together as one graph.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CertificateOfPayment
{
    /// <summary>
    /// COP record (CertificateOfPayment).
    /// </summary>
    [DataContract]
    public class COP
    {
        /// <summary>
        /// An omitted list deserializes as null, not as an empty list.
        /// </summary>
        [DataMember]
        public List<CopAttachment> copAttachments { get; set; }
        [DataMember]
        public List<CopBankInstrumentDetail> copBankInstrumentDetails { get; set; }
        [DataMember]
        public COPDetails copDetails { get; set; }
        [DataMember]
        public List<CopItem> copItems { get; set; }
        [DataMember]
        public List<CopObject> copObjects { get; set; }
        [DataMember]
        public List<CopOtherPaymentItem> copOtherPaymentItems { get; set; }
    }
}
