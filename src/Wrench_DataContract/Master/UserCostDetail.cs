/*
 * One cost row held in User.userCostDetails, with plain int ids that read as 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Cost Detail record (Master).
    /// </summary>
    [DataContract]
    public class UserCostDetail
    {
        /// <summary>
        /// COST_INTERNAL and WITH_EEFECT_FROM are strings, so this contract leaves any numeric or
        /// date meaning to the reader.
        /// </summary>
        [DataMember]
        public string COST_INTERNAL { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int USER_COST_ID { get; set; }
        [DataMember]
        public string WITH_EEFECT_FROM { get; set; }
    }
}
