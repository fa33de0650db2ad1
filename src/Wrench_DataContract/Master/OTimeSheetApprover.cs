using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// OTime Sheet Approver record (Master).
    /// </summary>
    [DataContract]
    public class OTimeSheetApprover
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
