using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Service record (Mail).
    /// </summary>
    [DataContract]
    public class Service
    {
        [DataMember]
        public Dictionary<string, string> HttpHeaders { get; set; }
        [DataMember]
        public ImpersonatedUserId ImpersonatedUserId { get; set; }
    }
}
