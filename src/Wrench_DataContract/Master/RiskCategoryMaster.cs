/*
 * Risk category entry with code and description text plus four nullable ints, among them
 * RISK_CATEGORY_ID and RISK_CATEGORY_PARENT_ID, so every number may be left null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Risk Category Master record (Master).
    /// </summary>
    [DataContract]
    public class RiskCategoryMaster
    {
        [DataMember]
        public string RISK_CATEGORY_CODE { get; set; }
        [DataMember]
        public string RISK_CATEGORY_DESC { get; set; }
        [DataMember]
        public int? RISK_CATEGORY_ID { get; set; }
        [DataMember]
        public int? RISK_CATEGORY_PARENT_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        /// <summary>
        /// PROCESS_ID is nullable here, unlike the non-nullable PROCESS_ID in OriginMaster.
        /// </summary>
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
