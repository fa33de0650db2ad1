/*
 * Carries a distribution list's code and id, nested in DistributionListHeader.DL_MasterAttribs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// DL_Master Attribs record (Master).
    /// </summary>
    [DataContract]
    public class DL_MasterAttribs
    {
        [DataMember]
        public string DIST_LIST_CODE { get; set; }
        /// <summary>
        /// A plain int, so it reads 0 when absent.
        /// </summary>
        [DataMember]
        public int DIST_LIST_ID { get; set; }
    }
}
