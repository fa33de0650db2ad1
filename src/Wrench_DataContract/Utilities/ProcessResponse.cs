using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Answer of a call that changes data.
    /// </summary>
    [DataContract]
    public class ProcessResponse : IResponse
    {
        /// <summary>Session token passed back.</summary>
        [DataMember] public string Token { get; set; }
        /// <summary>Status and errors of the call.</summary>
        [DataMember] public List<ProcessDetail> ProcessDetails { get; set; } = new List<ProcessDetail>();
        /// <summary>Objects the call made or touched.</summary>
        [DataMember] public List<ObjectInfo> ObjectInfo { get; set; } = new List<ObjectInfo>();
    }
}
