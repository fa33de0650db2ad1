using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Config Mail Setting record (Mail).
    /// </summary>
    [DataContract]
    public class ConfigMailSetting
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
