/*
 * Serializable pair of a nullable USER_GROUP_CODE and a non-nullable OPERATION_ID. OPERATION_ID
 * takes 0 when a message leaves it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// RFIType User Groups record (Projects).
    /// </summary>
    [DataContract]
    public class RFITypeUserGroups
    {
        [DataMember]
        public int? USER_GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
