using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Status of one call and the messages it gave.
    /// </summary>
    [DataContract]
    public class ProcessDetail
    {
        /// <summary>Process status (a ReturnCode value).</summary>
        [DataMember] public int ProcessStatus { get; set; }
        /// <summary>Message texts.</summary>
        [DataMember] public List<string> Errors { get; set; } = new List<string>();
    }
}
