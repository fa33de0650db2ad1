/*
 * Ties a sender, given by id, code and name, and an optional plant to a NUMBER_FORMAT string and a
 * NEXT_NUMBER value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Doc Number Format record (Master).
    /// </summary>
    [DataContract]
    public class DocNumberFormat
    {
        [DataMember]
        public int? DOC_NUMBER_SETUP_ID { get; set; }
        [DataMember]
        public int? SENDER_ID { get; set; }
        [DataMember]
        public string SENDER_CODE { get; set; }
        [DataMember]
        public string SENDER_NAME { get; set; }
        [DataMember]
        public int? PLANT_ID { get; set; }
        [DataMember]
        public string NUMBER_FORMAT { get; set; }
        /// <summary>
        /// NEXT_NUMBER is a non-nullable int, so an omitted value arrives as 0, and it cannot
        /// exceed 2,147,483,647.
        /// </summary>
        [DataMember]
        public int NEXT_NUMBER { get; set; }
    }
}
