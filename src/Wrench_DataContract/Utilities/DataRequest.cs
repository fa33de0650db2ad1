using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request of the list and detail calls: the session token, the properties asked for and the filter.
    /// </summary>
    [DataContract]
    public class DataRequest
    {
        /// <summary>Session token issued at sign-in.</summary>
        [DataMember] public string Token { get; set; }
        /// <summary>Property/value pairs the call reads.</summary>
        [DataMember] public List<ObjectProperty> objectProperties { get; set; } = new List<ObjectProperty>();
        /// <summary>Filter rows for list calls.</summary>
        [DataMember] public List<FilterCriteria> filterCriteria { get; set; } = new List<FilterCriteria>();
        /// <summary>Columns the caller wants back.</summary>
        [DataMember] public List<string> filterProperties { get; set; }
        /// <summary>Columns to sort by.</summary>
        [DataMember] public List<string> sortByProperties { get; set; }
        /// <summary>Columns to group by.</summary>
        [DataMember] public List<string> groupByProperties { get; set; }
        /// <summary>A ready filter condition.</summary>
        [DataMember] public string sFilterCondition { get; set; }
    }
}
