/*
 * Carries one user's numeric id, login name, display name and an optional group code as a
 * serializable record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Admin User record (Master).
    /// </summary>
    [DataContract]
    public class AdminUser
    {
        [DataMember]
        public int USER_ID { get; set; }
        [DataMember]
        public string LOGIN_NAME { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
        /// <summary>
        /// Null when absent.
        /// </summary>
        [DataMember]
        public int? GROUP_CODE { get; set; }
    }
}
