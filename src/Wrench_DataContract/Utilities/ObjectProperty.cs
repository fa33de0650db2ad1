using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// A property name with its value as the client sent it (a JSON token when it is a list).
    /// </summary>
    [DataContract]
    public class ObjectProperty
    {
        /// <summary>Property name (callers also set it to a number).</summary>
        [DataMember] public dynamic PROPERTY { get; set; }
        /// <summary>Property value.</summary>
        [DataMember] public dynamic PROPERTY_VALUE { get; set; }
    }
}
