/*
 * Action entry with an ACTION_NAME and three nullable ints, ACTION_CODE, ACTION_LINK_CODE and
 * ORIGIN_ID, so every numeric field can be left null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Origin Action record (Master).
    /// </summary>
    [DataContract]
    public class OriginAction
    {
        [DataMember]
        public int? ACTION_CODE { get; set; }
        [DataMember]
        public int? ACTION_LINK_CODE { get; set; }
        [DataMember]
        public string ACTION_NAME { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
    }
}
