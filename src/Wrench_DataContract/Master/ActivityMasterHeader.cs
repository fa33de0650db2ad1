/*
 * Header of an ActivityMasters graph, holding the activity's code and description plus its id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Master Header record (Master).
    /// </summary>
    [DataContract]
    public class ActivityMasterHeader
    {
        [DataMember]
        public string ACTIVITY_CODE { get; set; }
        [DataMember]
        public string ACTIVITY_DESCRIPTION { get; set; }
        /// <summary>
        /// Null when the payload omits it.
        /// </summary>
        [DataMember]
        public int? ACTIVITY_ID { get; set; }
    }
}
