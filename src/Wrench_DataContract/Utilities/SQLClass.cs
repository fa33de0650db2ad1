using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// A named query: CDBManager.GetData puts its rows under TableName in DataResponse.DataList.
    /// </summary>
    [DataContract]
    public class SQLClass
    {
        /// <summary>Query text with {n} placeholders.</summary>
        [DataMember] public string Query { get; set; }
        /// <summary>Name of the result table.</summary>
        [DataMember] public string TableName { get; set; }
        /// <summary>Extra filter appended as a WHERE condition.</summary>
        [DataMember] public string FilterCriteria { get; set; }
        /// <summary>Values for {0}, {1}...</summary>
        [DataMember] public List<string> Parameter { get; set; }
    }
}
