/*
 * Data contract linking a user id and an operation id with an active flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration Notification Pool record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistrationNotificationPool
    {
        /// <summary>
        /// Text, not a bool, so any string deserializes.
        /// </summary>
        [DataMember]
        public string IS_ACTIVE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
