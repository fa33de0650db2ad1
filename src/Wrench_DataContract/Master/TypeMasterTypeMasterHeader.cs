using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Type Master Type Master Header record (Master).
    /// </summary>
    [DataContract]
    public class TypeMasterTypeMasterHeader
    {
        [DataMember]
        public int? TYPE_ID { get; set; }
    }
}
