/*
 * Pairs a request id with comment text for use in a CR request list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRRequest List Item record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRRequestListItem
    {
        [DataMember]
        public string COMMENTS { get; set; }
        /// <summary>
        /// Non-nullable; it reads as 0 if left out.
        /// </summary>
        [DataMember]
        public int REQUEST_ID { get; set; }
    }
}
