using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Get Master Config Data (Master).
    /// </summary>
    [DataContract]
    public class GetMasterConfigDataRequest
    {
        [DataMember]
        public int HeaderOrDetails { get; set; }
        [DataMember]
        public int MasterId { get; set; }
    }
}
