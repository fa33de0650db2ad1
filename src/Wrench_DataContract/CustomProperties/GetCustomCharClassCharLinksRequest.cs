using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Request body for Get Custom Char Class Char Links (CustomProperties).
    /// </summary>
    [DataContract]
    public class GetCustomCharClassCharLinksRequest
    {
        [DataMember]
        public int? CLASS_ID { get; set; }
    }
}
