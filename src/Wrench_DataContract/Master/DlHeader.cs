/*
 * Header row with a code, a description and several integer classifiers; every number except
 * OBJECT_TYPE is nullable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Dl Header record (Master).
    /// </summary>
    [DataContract]
    public class DlHeader
    {
        [DataMember]
        public string DL_DESC { get; set; }
        [DataMember]
        public int? DL_ID { get; set; }
        [DataMember]
        public int? DL_TYPE { get; set; }
        /// <summary>
        /// OBJECT_TYPE is the one non-nullable member, so an omitted value deserializes as 0 rather
        /// than null.
        /// </summary>
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int? DL_CATEGORY { get; set; }
        [DataMember]
        public string DL_CODE { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
    }
}
