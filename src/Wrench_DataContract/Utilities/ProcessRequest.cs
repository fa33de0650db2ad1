using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Base of the requests that carry a process id.
    /// </summary>
    [DataContract]
    public class ProcessRequest : BaseRequest
    {
        /// <summary>Process id of the input row.</summary>
        [DataMember] public int? PROCESS_ID { get; set; }
        /// <summary>1 when the actions of the process are complete (what the process manager reports back).</summary>
        [DataMember] public int SUCCESSFUL_RESULT { get; set; }

        /// <summary>Kinds of process a log row is written for.</summary>
        public enum ProcessTypes
        {
            Approval = 1,
        }
    }
}
