/*
 * Data contract for one external-user row, holding contact text fields and integer ids. Only the
 * properties marked [DataMember] are serialized, so an unmarked property would not travel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Dl External User record (Master).
    /// </summary>
    [DataContract]
    public class DlExternalUser
    {
        [DataMember]
        public string COMPANY_NAME { get; set; }
        [DataMember]
        public string DESIGNATION { get; set; }
        [DataMember]
        public string EMAIL_ID { get; set; }
        /// <summary>
        /// EXTERNAL_USER_ID and OPERATION_ID are non-nullable, so a sender that omits them yields 0
        /// on deserialization, not null.
        /// </summary>
        [DataMember]
        public int EXTERNAL_USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string PHONE { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
