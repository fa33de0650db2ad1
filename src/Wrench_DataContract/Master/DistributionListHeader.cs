/*
 * Header of a DL_Masters graph: a code, a description, a nullable id, an ApplyChangesToAllProjects
 * value and a nested DL_MasterAttribs that again holds a code and an id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distribution List Header record (Master).
    /// </summary>
    [DataContract]
    public class DistributionListHeader
    {
        /// <summary>
        /// A plain int, so it reads 0 when left out.
        /// </summary>
        [DataMember]
        public int ApplyChangesToAllProjects { get; set; }
        [DataMember]
        public string DIST_LIST_CODE { get; set; }
        [DataMember]
        public string DIST_LIST_DESC { get; set; }
        [DataMember]
        public int? DIST_LIST_ID { get; set; }
        [DataMember]
        public DL_MasterAttribs DL_MasterAttribs { get; set; }
    }
}
