/*
 * Details of one type: a description and category, type and id ints, all nullable, plus three
 * ageing-day values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Rfi Type Details record (Master).
    /// </summary>
    [DataContract]
    public class RfiTypeDetails
    {
        /// <summary>
        /// The three AGEING_DAYS values are strings, so a number like 5 travels as text and this
        /// type enforces no range on it.
        /// </summary>
        [DataMember]
        public string AGEING_DAYS_HIGH { get; set; }
        [DataMember]
        public string AGEING_DAYS_LOW { get; set; }
        [DataMember]
        public string AGEING_DAYS_MEDIUM { get; set; }
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public int? RFI_CATEGORY { get; set; }
        [DataMember]
        public int? RFI_TYPE { get; set; }
        [DataMember]
        public int? RFI_TYPE_ID { get; set; }
    }
}
