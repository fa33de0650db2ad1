/*
 * Names an old and a new user id for one routing. ROUTING_ID and OPERATION_ID are plain ints, so
 * either comes back as 0 if the payload omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Reassign Checklist User record (Checklist).
    /// </summary>
    [DataContract]
    public class ReassignChecklistUser
    {
        [DataMember]
        public int? NEW_USER_ID { get; set; }
        [DataMember]
        public int? OLD_USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ROUTING_ID { get; set; }
    }
}
