/*
 * Group definition with a nullable GROUP_CODE and name and description text. IS_ACTIVE is held as
 * an int and defaults to 0 when the sender omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Groups record (Master).
    /// </summary>
    [DataContract]
    public class Groups
    {
        [DataMember]
        public int? GROUP_CODE { get; set; }
        [DataMember]
        public string GROUP_NAME { get; set; }
        [DataMember]
        public string GROUP_DESC { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
