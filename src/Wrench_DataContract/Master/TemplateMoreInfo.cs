/*
 * Flat record of template options; every numeric member is int?, so an omitted value arrives as
 * null rather than 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Template More Info record (Master).
    /// </summary>
    [DataContract]
    public class TemplateMoreInfo
    {
        [DataMember]
        public int? CLASS_ID { get; set; }
        [DataMember]
        public int? GROUP_CODE { get; set; }
        /// <summary>
        /// INCLUDE_TIME, IS_HIDDEN and IS_MANDATORY are strings, not bools, so any true/false
        /// meaning is decided by whoever reads them.
        /// </summary>
        [DataMember]
        public string INCLUDE_TIME { get; set; }
        [DataMember]
        public string IS_HIDDEN { get; set; }
        [DataMember]
        public string IS_MANDATORY { get; set; }
        [DataMember]
        public int? STAGE_ID { get; set; }
        /// <summary>
        /// Unlike the string flags beside it, UPDATE_IN_FIRST_REV_ONLY is typed as a nullable
        /// DateTime.
        /// </summary>
        [DataMember]
        public DateTime? UPDATE_IN_FIRST_REV_ONLY { get; set; }
        [DataMember]
        public int? WF_ID { get; set; }
        [DataMember]
        public int? WF_TEAM_ID { get; set; }
    }
}
