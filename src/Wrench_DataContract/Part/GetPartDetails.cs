/*
 * Asks for one part's details as a data contract. The part is named by PART_ID, with an optional
 * INT_REV_NO, a list of integers in PartProperty, and a Token string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Get Part Details record (Part).
    /// </summary>
    [DataContract]
    public class GetPartDetails
    {
        [DataMember]
        public int? INT_REV_NO { get; set; }
        [DataMember]
        public int PART_ID { get; set; }
        [DataMember]
        public List<int> PartProperty { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
