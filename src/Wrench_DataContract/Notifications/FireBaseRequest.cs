/*
 * Builds a push message body from a data object, a notification object and the list of target
 * registration ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Request body for Fire Base (Notifications).
    /// </summary>
    [DataContract]
    public class FireBaseRequest
    {
        [DataMember]
        public data data { get; set; }
        [DataMember]
        public notification notification { get; set; }
        /// <summary>
        /// The lower-case names are sent exactly as declared, so renaming them changes the field
        /// names on the wire.
        /// </summary>
        [DataMember]
        public List<string> registration_ids { get; set; }
    }
}
