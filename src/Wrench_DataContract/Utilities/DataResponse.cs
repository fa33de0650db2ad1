using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Tabular answer: each table by name, each row a list of field/value pairs.
    /// </summary>
    [DataContract]
    public class DataResponse
    {
        /// <summary>Session token passed back.</summary>
        [DataMember] public string Token { get; set; }
        /// <summary>Tables keyed by table name.</summary>
        [DataMember] public Dictionary<string, List<List<BaseDataType>>> DataList { get; set; } = new Dictionary<string, List<List<BaseDataType>>>();
        /// <summary>Status and errors of the call.</summary>
        [DataMember] public List<ProcessDetail> ProcessDetails { get; set; } = new List<ProcessDetail>();
        /// <summary>Objects the call made or touched.</summary>
        [DataMember] public List<ObjectInfo> ObjectInfo { get; set; } = new List<ObjectInfo>();
    }
}
