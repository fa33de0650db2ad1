using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Object Properties record (Utilities).
    /// </summary>
    [DataContract]
    public class ObjectProperties
    {
        [DataMember]
        public string PROPERTY { get; set; }
        [DataMember]
        public dynamic PROPERTY_VALUE { get; set; }
    }
}
