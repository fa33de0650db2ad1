/*
 * Flat set of type settings that uses the same member names as TypeMasterHeader, but with plain
 * int ids and CATEGORY as a string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Type Master Attribs record (Master).
    /// </summary>
    [DataContract]
    public class TypeMasterAttribs
    {
        /// <summary>
        /// AGING_DAYS is a string, so any numeric use needs parsing by the reader.
        /// </summary>
        [DataMember]
        public string AGING_DAYS { get; set; }
        [DataMember]
        public string ALLOW_MULT_TRANS_FOR_SAME_DOC_REV { get; set; }
        [DataMember]
        public string AUTOMATIC_LIVE_COMMENTS { get; set; }
        /// <summary>
        /// CATEGORY is a string here, while TypeMasterHeader declares it as int?, so copying a
        /// value between the two needs a conversion.
        /// </summary>
        [DataMember]
        public string CATEGORY { get; set; }
        /// <summary>
        /// DIST_LIST_ID, TEMPLATE_ID and TYPE_ID are plain int, so when the payload leaves them out
        /// they read as 0, not null.
        /// </summary>
        [DataMember]
        public int DIST_LIST_ID { get; set; }
        [DataMember]
        public string ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK { get; set; }
        [DataMember]
        public string IS_CLIENT_DOC_NO_MANDATORY { get; set; }
        [DataMember]
        public string IS_CONVERT_RPT_TO_PDF { get; set; }
        [DataMember]
        public string IS_LCS_MANDATORY { get; set; }
        [DataMember]
        public string OVRRIDE_DISTRIBUTION_LIST { get; set; }
        [DataMember]
        public string REF_DOC_DET_IN_COVERSHEET { get; set; }
        [DataMember]
        public string SEND_MAILS_IN_BCC { get; set; }
        [DataMember]
        public int TEMPLATE_ID { get; set; }
        [DataMember]
        public string TYPE_CODE { get; set; }
        [DataMember]
        public string TYPE_DESC { get; set; }
        [DataMember]
        public int TYPE_ID { get; set; }
    }
}
