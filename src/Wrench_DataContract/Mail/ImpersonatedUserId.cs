using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Impersonated User Id record (Mail).
    /// </summary>
    [DataContract]
    public class ImpersonatedUserId
    {
    }
}
