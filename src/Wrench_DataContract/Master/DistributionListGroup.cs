/*
 * Carries one group code of a distribution list, with an OPERATION_ID and an optional USER_TYPE,
 * inside DL_Masters.DistributionListGroups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distribution List Group record (Master).
    /// </summary>
    [DataContract]
    public class DistributionListGroup
    {
        [DataMember]
        public string GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
