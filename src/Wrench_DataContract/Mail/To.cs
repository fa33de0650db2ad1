using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// To record (Mail).
    /// </summary>
    [DataContract]
    public class To
    {
        [DataMember]
        public string AsString { get; set; }
    }
}
