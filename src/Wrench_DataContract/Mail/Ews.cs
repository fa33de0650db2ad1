using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Ews record (Mail).
    /// </summary>
    [DataContract]
    public class Ews
    {
        [DataMember]
        public Service Service { get; set; }
    }
}
