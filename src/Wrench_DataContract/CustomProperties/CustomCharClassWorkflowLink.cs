/*
 * Data contract for one link row joining a char, a stage, a workflow and a workflow team; each of
 * the four IDs is nullable and may be left unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Char Class Workflow Link record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassWorkflowLink
    {
        [DataMember]
        public int? CHAR_ID { get; set; }
        [DataMember]
        public int? STAGE_ID { get; set; }
        [DataMember]
        public int? WF_ID { get; set; }
        [DataMember]
        public int? WF_TEAM_ID { get; set; }
        /// <summary>
        /// Unlike the IDs this is a plain int, so it reads 0 when not supplied.
        /// </summary>
        [DataMember]
        public int IS_MANDATORY { get; set; }
    }
}
