/*
 * Settings for an envelope sender: proof and PDF bank identifiers, an additional sender name and
 * address, a batch output handler name, and variable names for the sender mail, sender name and
 * object caption.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Pr Envelope Sender record (Mail).
    /// </summary>
    [DataContract]
    public class PrEnvelopeSender
    {
        [DataMember]
        public int actionProofId { get; set; }
        [DataMember]
        public string additionalSenderEmailAddress { get; set; }
        [DataMember]
        public string additionalSenderName { get; set; }
        [DataMember]
        public string batchOutHandler { get; set; }
        [DataMember]
        public string objectCaptionVariableName { get; set; }
        [DataMember]
        public int objectProofId { get; set; }
        [DataMember]
        public int pdfBankId { get; set; }
        /// <summary>
        /// Holds the name of a variable, not an address; a second such name sits in
        /// senderMailIdVar2.
        /// </summary>
        [DataMember]
        public string senderMailIdVar { get; set; }
        [DataMember]
        public string senderMailIdVar2 { get; set; }
        [DataMember]
        public string senderNameVar { get; set; }
    }
}
