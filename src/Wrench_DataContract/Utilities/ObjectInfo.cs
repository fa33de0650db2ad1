using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// An object a call made or touched.
    /// </summary>
    [DataContract]
    public class ObjectInfo
    {
        /// <summary>Object id.</summary>
        [DataMember] public int ObjectId { get; set; }
        /// <summary>Process id of the input row.</summary>
        [DataMember] public int ProcessId { get; set; }
        /// <summary>Free information.</summary>
        [DataMember] public string Info { get; set; }
    }
}
