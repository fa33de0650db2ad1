/*
 * Per-stage settings for a workflow team, nested as WfTeamStageDetail.wfTeamStageProperties. The
 * switches and day counts are int?, the three _TEXT members and STAGE_NAME are strings, and
 * PERCENT_COMP is decimal?. Only OPERATION_ID is non-nullable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Stage Properties record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamStageProperties
    {
        [DataMember]
        public string ACCEPTED_TEXT { get; set; }
        /// <summary>
        /// ALERT_DAYS_AFTER_PLAN_FINISH and ALERT_DAYS_BEFORE_PLAN_FINISH are int?, so null means
        /// no value was sent, which is not the same as 0.
        /// </summary>
        [DataMember]
        public int? ALERT_DAYS_AFTER_PLAN_FINISH { get; set; }
        [DataMember]
        public int? ALERT_DAYS_BEFORE_PLAN_FINISH { get; set; }
        [DataMember]
        public int? ALLOW_SINGLE_RES_ONLY { get; set; }
        [DataMember]
        public int? APPROVAL_OF_PARALLEL_STAGES { get; set; }
        [DataMember]
        public int? APPROVAL_OF_STAGE { get; set; }
        [DataMember]
        public int? APP_STAT_CODE_MANDATORY { get; set; }
        [DataMember]
        public int? AUTO_ROUTE { get; set; }
        [DataMember]
        public int? BLOCK_PROGRESS_IF_REF_DOC_REVISED { get; set; }
        [DataMember]
        public int? DEF_MAIL_INTIMATE { get; set; }
        [DataMember]
        public int? FILE_UPLOAD_MANDATORY { get; set; }
        [DataMember]
        public int? FILTER_ESC_MAIL_GRP_USING_PRJ { get; set; }
        [DataMember]
        public int? FILTER_ESC_MAIL_USR_USING_PRJ { get; set; }
        [DataMember]
        public int? LEAD_TIME_ALLOT { get; set; }
        [DataMember]
        public string MOREINFO_TEXT { get; set; }
        /// <summary>
        /// The one plain int member: an omitted OPERATION_ID reads as 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// decimal? holds fractional values such as 12.5 exactly and can also be null.
        /// </summary>
        [DataMember]
        public decimal? PERCENT_COMP { get; set; }
        [DataMember]
        public int? RECURRING_ALERT_REQD_AFTER_PLAN_FINISH { get; set; }
        [DataMember]
        public string REJECTED_TEXT { get; set; }
        /// <summary>
        /// STAGE_ID and STAGE_NAME match the members of UnGuidedWorkflowStage by name and type.
        /// </summary>
        [DataMember]
        public int? STAGE_ID { get; set; }
        [DataMember]
        public string STAGE_NAME { get; set; }
        [DataMember]
        public int? TRANSMITTAL_NEEDED { get; set; }
    }
}
