using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Request body for Config Mail Setting (Mail).
    /// </summary>
    [DataContract]
    public class ConfigMailSettingRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ConfigMailSettings> configMailSettings { get; set; }
    }
}
