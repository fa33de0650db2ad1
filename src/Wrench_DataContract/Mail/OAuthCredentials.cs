using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// OAuth Credentials record (Mail).
    /// </summary>
    [DataContract]
    public class OAuthCredentials
    {
    }
}
