using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Object Propertie record (Utilities).
    /// </summary>
    [DataContract]
    public class ObjectPropertie
    {
        [DataMember]
        public string PROPERTY { get; set; }
        [DataMember]
        public dynamic PROPERTY_VALUE { get; set; }
    }
}
