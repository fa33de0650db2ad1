/*
 * Links a mail template id to a type operation. All three members are plain int, so an omitted one
 * reads as 0; TypeMasters holds a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Type Master Mail Template record (Master).
    /// </summary>
    [DataContract]
    public class TypeMasterMailTemplate
    {
        [DataMember]
        public int MAIL_TEMPLATE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int TYPE_OPERATION_ID { get; set; }
    }
}
