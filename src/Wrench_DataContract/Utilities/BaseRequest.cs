using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Base of the requests: the session token.
    /// </summary>
    [DataContract]
    public class BaseRequest
    {
        /// <summary>Session token issued at sign-in.</summary>
        [DataMember] public string Token { get; set; }
    }
}
