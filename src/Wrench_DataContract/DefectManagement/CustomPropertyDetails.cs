/*
 * Data contract for one custom property value: the CHAR_FIELD it fills, its CHAR_VALUE held as
 * text, and an optional LOV_ID; IssueList, NCRList and CustomProperty all carry lists of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Custom Property Details record (DefectManagement).
    /// </summary>
    [DataContract]
    public class CustomPropertyDetails
    {
        [DataMember]
        public string CHAR_FIELD { get; set; }
        [DataMember]
        public string CHAR_VALUE { get; set; }
        [DataMember]
        public int? LOV_ID { get; set; }
    }
}
