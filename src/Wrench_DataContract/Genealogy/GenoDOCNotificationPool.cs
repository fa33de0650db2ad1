/*
 * Holds the same notification switches as the group pool, but ties them to an optional user
 * instead of a group code. All event switches here are strings, and the calendar and user are
 * nullable ints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno DOCNotification Pool record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDOCNotificationPool
    {
        [DataMember]
        public int? CALENDAR_ID { get; set; }
        [DataMember]
        public string DURATION { get; set; }
        [DataMember]
        public string FILTER_PROJECTS { get; set; }
        [DataMember]
        public string NOTIFY_DOC_MODIFIED_USERS { get; set; }
        [DataMember]
        public string NOTIFY_ON_ADD { get; set; }
        /// <summary>
        /// This name is the serialized element name, so renaming it breaks senders that use the
        /// current spelling.
        /// </summary>
        [DataMember]
        public string NOTIFY_ON_CLENT_COMMENT { get; set; }
        [DataMember]
        public string NOTIFY_ON_EDIT { get; set; }
        [DataMember]
        public string NOTIFY_ON_LIVE_COMMENT_EXPIRY { get; set; }
        [DataMember]
        public string NOTIFY_ON_OBSOLETE { get; set; }
        [DataMember]
        public string NOTIFY_ON_RELEASE { get; set; }
        [DataMember]
        public string NOTIFY_ON_REVOKE { get; set; }
        /// <summary>
        /// Null when the record names no user.
        /// </summary>
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
