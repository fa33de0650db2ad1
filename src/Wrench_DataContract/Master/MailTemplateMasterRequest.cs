using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Mail Template Master (Master).
    /// </summary>
    [DataContract]
    public class MailTemplateMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<MailTemplateMaster> mailTemplateMaster { get; set; }
    }
}
