using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Process Image record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagProcessImage
    {
        [DataMember]
        public int FILE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
