using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Dns Server record (Mail).
    /// </summary>
    [DataContract]
    public class DnsServer
    {
    }
}
