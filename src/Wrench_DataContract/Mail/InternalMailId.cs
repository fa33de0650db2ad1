/*
 * The request for posting mail: a list of mail ids plus single-mail, output-address and token
 * values.
 */
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    [DataContract]
    public class InternalMailId : ProcessRequest
    {
        [DataMember]
        public List<int> mailIds { get; set; }
        [DataMember]
        public int isSinglemail { get; set; }
        [DataMember]
        public string OUTPUT_EMAIL_ID { get; set; }
        [DataMember]
        public string tlToken { get; set; }
    }
}
