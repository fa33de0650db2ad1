/*
 * Describes one bank instrument on a COP: its type, optional date, free-text description and
 * optional detail id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CertificateOfPayment
{
    /// <summary>
    /// Cop Bank Instrument Detail record (CertificateOfPayment).
    /// </summary>
    [DataContract]
    public class CopBankInstrumentDetail
    {
        [DataMember]
        public DateTime? BANK_INSTRUMENT_DATE { get; set; }
        [DataMember]
        public string BANK_INSTRUMENT_DESC { get; set; }
        /// <summary>
        /// Type is non-nullable while the date is nullable, so a missing type arrives as 0 and a
        /// missing date as null.
        /// </summary>
        [DataMember]
        public int BANK_INSTRUMENT_TYPE { get; set; }
        [DataMember]
        public int? COP_BANK_INSTRUMENT_DTL_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
