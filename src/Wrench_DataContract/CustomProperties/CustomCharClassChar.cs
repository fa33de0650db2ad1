using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Char Class Char record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassChar
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
