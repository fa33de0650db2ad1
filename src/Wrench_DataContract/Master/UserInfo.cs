/*
 * Profile and account fields for one user, nested as User.userInfo. Every member is a string or
 * int?, so an omitted value arrives as null. Many members repeat those of UserProfile and
 * UserDisplayPicture under the same names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Info record (Master).
    /// </summary>
    [DataContract]
    public class UserInfo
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
        public string AUTHENTICATION_MODE { get; set; }
        [DataMember]
        public string CITY { get; set; }
        /// <summary>
        /// COST_PER_HR is a string, so any arithmetic on it needs parsing first.
        /// </summary>
        [DataMember]
        public string COST_PER_HR { get; set; }
        /// <summary>
        /// CREATE_PASSWORD_AUTOMATICALLY has the same int? type here as in UserPassword.
        /// </summary>
        [DataMember]
        public int? CREATE_PASSWORD_AUTOMATICALLY { get; set; }
        [DataMember]
        public string DESIGNATION { get; set; }
        [DataMember]
        public string EXTERNAL_EMAIL_ID { get; set; }
        /// <summary>
        /// EXTERNAL_EMAIL_PASSWORD, PASSWORD and STAMP_PASSWORD are ordinary [DataMember] strings,
        /// so they are written out whenever this object is serialized.
        /// </summary>
        [DataMember]
        public string EXTERNAL_EMAIL_PASSWORD { get; set; }
        [DataMember]
        public string FAX { get; set; }
        /// <summary>
        /// IMAGE_FILE_ID is int? here but a plain int in UserDisplayPicture.
        /// </summary>
        [DataMember]
        public int? IMAGE_FILE_ID { get; set; }
        [DataMember]
        public string IMAGE_FILE_NAME { get; set; }
        [DataMember]
        public string IMAGE_FILE_URL { get; set; }
        /// <summary>
        /// IS_USER_DISABLED and SKIP_SECURITY are int?, while IS_VIP_USER is a string.
        /// </summary>
        [DataMember]
        public int? IS_USER_DISABLED { get; set; }
        [DataMember]
        public string IS_VIP_USER { get; set; }
        [DataMember]
        public string LANGUAGE { get; set; }
        [DataMember]
        public string LOGIN_NAME { get; set; }
        [DataMember]
        public string MOBILE_COUNTRY_CODE { get; set; }
        [DataMember]
        public string MOBILE_NO { get; set; }
        [DataMember]
        public string NATIONALITY { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public string PASSWORD { get; set; }
        [DataMember]
        public string PHONE { get; set; }
        [DataMember]
        public string PIN { get; set; }
        [DataMember]
        public string SHORT_NAME { get; set; }
        [DataMember]
        public string SIGN_FILE_NAME { get; set; }
        [DataMember]
        public string SIGN_FILE_URL { get; set; }
        [DataMember]
        public int? SKIP_SECURITY { get; set; }
        [DataMember]
        public string STAFF_CODE { get; set; }
        [DataMember]
        public string STAMP_PASSWORD { get; set; }
        /// <summary>
        /// USER_ID is int? here, unlike the plain int in UserProfile and UserPassword, so a record
        /// without an id can be represented.
        /// </summary>
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
        /// <summary>
        /// VALID_FROM, VALID_TO and WITH_VALID_FROM are strings rather than DateTime, so their
        /// format is whatever the sender supplies.
        /// </summary>
        [DataMember]
        public string VALID_FROM { get; set; }
        [DataMember]
        public string VALID_TO { get; set; }
        [DataMember]
        public string WITH_VALID_FROM { get; set; }
    }
}
