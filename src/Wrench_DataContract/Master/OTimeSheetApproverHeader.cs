using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// OTime Sheet Approver Header record (Master).
    /// </summary>
    [DataContract]
    public class OTimeSheetApproverHeader
    {
        [DataMember]
        public int APPROVER_USER_ID { get; set; }
    }
}
