/*
 * Names one actionee of a minute, with its type and a validity value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minute Actionee record (Meeting).
    /// </summary>
    [DataContract]
    public class MinuteActionee
    {
        [DataMember]
        public string ACTIONEE { get; set; }
        [DataMember]
        public int ACTIONEE_TYPE { get; set; }
        /// <summary>
        /// ACTIONEE_TYPE and IS_VALID are plain ints that read 0 when absent; IS_VALID is not
        /// limited to 0 or 1 here.
        /// </summary>
        [DataMember]
        public int IS_VALID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
