/*
 * Groups a mail's ids, an object's id and type, and a list of user ids into one data contract.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// data record (Notifications).
    /// </summary>
    [DataContract]
    public class data
    {
        [DataMember]
        public int MailId { get; set; }
        [DataMember]
        public int MailOperationId { get; set; }
        [DataMember]
        public int ObjectId { get; set; }
        [DataMember]
        public int ObjectType { get; set; }
        /// <summary>
        /// Stays null, not an empty list, when the member is absent.
        /// </summary>
        [DataMember]
        public List<int> UserIds { get; set; }
    }
}
