/*
 * Holds workflow settings for a submission: workflow and starting stage ids, whether mail is
 * needed, the approval stage and the tasks for the next stage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// Submit WFDetails record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class SubmitWFDetails
    {
        [DataMember]
        public string APPROVAL_OF_STAGE { get; set; }
        /// <summary>
        /// MAIL_REQUIRED is text, not a bool, so the contract accepts any string here.
        /// </summary>
        [DataMember]
        public string MAIL_REQUIRED { get; set; }
        [DataMember]
        public int? STARTING_STAGE_ID { get; set; }
        [DataMember]
        public string TASK_FOR_NEXT_STAGE { get; set; }
        [DataMember]
        public string TASK_FOR_NEXT_STAGE_CC_USER { get; set; }
        [DataMember]
        public int? WF_ID { get; set; }
    }
}
