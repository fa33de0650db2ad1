using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Type Master record (Master).
    /// </summary>
    [DataContract]
    public class TypeMaster
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public TypeMasterTypeMasterHeader TypeMasterHeader { get; set; }
    }
}
