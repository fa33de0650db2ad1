using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Risk Category Master Item record (Master).
    /// </summary>
    [DataContract]
    public class RiskCategoryMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int RISK_CATEGORY_ID { get; set; }
    }
}
