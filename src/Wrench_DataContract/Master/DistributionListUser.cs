/*
 * Carries one user of a distribution list, with an OPERATION_ID and an optional user id and
 * USER_TYPE, inside DL_Masters.DistributionListUsers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distribution List User record (Master).
    /// </summary>
    [DataContract]
    public class DistributionListUser
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
