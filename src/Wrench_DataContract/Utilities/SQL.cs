using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// A query with the values for its numbered placeholders {0}, {1}...: CDBManager binds them as parameters.
    /// </summary>
    [DataContract]
    public class SQL
    {
        /// <summary>Query text with {n} placeholders.</summary>
        [DataMember] public string Query { get; set; }
        /// <summary>Values for {0}, {1}...</summary>
        [DataMember] public List<string> Parameter { get; set; }
        /// <summary>Extra filter appended as a WHERE condition.</summary>
        [DataMember] public string FilterCriteria { get; set; }
        /// <summary>Name of the result table.</summary>
        [DataMember] public string TableName { get; set; }
    }
}
