/*
 * Holds one custom property value as a field name and a text value, with an optional LOV_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRCustom Property Item record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRCustomPropertyItem
    {
        [DataMember]
        public string CHAR_FIELD { get; set; }
        [DataMember]
        public string CHAR_VALUE { get; set; }
        /// <summary>
        /// Nullable, so it can be omitted while CHAR_VALUE is still sent.
        /// </summary>
        [DataMember]
        public int? LOV_ID { get; set; }
    }
}
