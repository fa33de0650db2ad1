using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Tabular answer (a ProcessResponse with data): each table by name, each row a list of field/value pairs.
    /// </summary>
    [DataContract]
    public class DataResponse : ProcessResponse
    {
        /// <summary>Tables keyed by table name.</summary>
        [DataMember] public Dictionary<string, List<List<BaseDataType>>> DataList { get; set; } = new Dictionary<string, List<List<BaseDataType>>>();
    }
}
