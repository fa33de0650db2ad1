/*
 * Holds UserInfo's contact and image members for one USER_ID, with the same names and types. The
 * exception is USER_ID, which is a plain int here. Login, password and validity members are left
 * out, but EXTERNAL_EMAIL_PASSWORD is kept, and it is serialized like every other string member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Profile record (Master).
    /// </summary>
    [DataContract]
    public class UserProfile
    {
        [DataMember]
        public string ADDRESS1 { get; set; }
        [DataMember]
        public string ADDRESS2 { get; set; }
        [DataMember]
        public string ADDRESS3 { get; set; }
        [DataMember]
        public string ADDRESS4 { get; set; }
        [DataMember]
        public string CITY { get; set; }
        [DataMember]
        public string EXTERNAL_EMAIL_ID { get; set; }
        [DataMember]
        public string EXTERNAL_EMAIL_PASSWORD { get; set; }
        [DataMember]
        public string FAX { get; set; }
        [DataMember]
        public int? IMAGE_FILE_ID { get; set; }
        [DataMember]
        public string IMAGE_FILE_NAME { get; set; }
        [DataMember]
        public string IMAGE_FILE_URL { get; set; }
        [DataMember]
        public string MOBILE_COUNTRY_CODE { get; set; }
        [DataMember]
        public string MOBILE_NO { get; set; }
        [DataMember]
        public string NATIONALITY { get; set; }
        [DataMember]
        public string PHONE { get; set; }
        [DataMember]
        public string PIN { get; set; }
        /// <summary>
        /// Plain int, so an omitted USER_ID reads as 0; UserInfo uses int? for the same member.
        /// </summary>
        [DataMember]
        public int USER_ID { get; set; }
    }
}
