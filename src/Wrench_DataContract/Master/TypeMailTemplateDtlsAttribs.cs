using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Type Mail Template Dtls Attribs record (Master): the columns of TYPE_MAIL_TEMP_DTLS.
    /// </summary>
    [DataContract]
    public class TypeMailTemplateDtlsAttribs
    {
        [DataMember]
        public int MAIL_TMPL_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int TYPE_ID { get; set; }
    }
}
