/*
 * Identifies an attachment of a CR by object id and type plus two revision numbers, all required
 * integers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRAttachment record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRAttachment
    {
        /// <summary>
        /// Every member is a plain int, so any member left out of a message reads as 0.
        /// </summary>
        [DataMember]
        public int INT_REV_NO { get; set; }
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int VERSION_NO { get; set; }
    }
}
