/*
 * Carries the routing context for a mail tied to a workflow action: action, stage,
 * process-instance and log identifiers, CC and BCC recipients, and an external address. Some
 * identifiers appear in two members, one int and one string (intStageId and configStageId,
 * intProcessInsId and strProcessInstanceId), and nothing here keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Action Mail List record (Mail).
    /// </summary>
    [DataContract]
    public class ActionMailList
    {
        [DataMember]
        public int actionExtMailId { get; set; }
        [DataMember]
        public int actionMailId { get; set; }
        [DataMember]
        public string configAssociationObjectType { get; set; }
        [DataMember]
        public string configStageId { get; set; }
        [DataMember]
        public string externalEmailID { get; set; }
        [DataMember]
        public string iSL_NO { get; set; }
        [DataMember]
        public int intActionId { get; set; }
        [DataMember]
        public int intProcessInsId { get; set; }
        [DataMember]
        public int intStageId { get; set; }
        /// <summary>
        /// Holds XML text as a plain string; it is not parsed or validated here.
        /// </summary>
        [DataMember]
        public string int_field_name_string_xml { get; set; }
        [DataMember]
        public int logInfoId { get; set; }
        [DataMember]
        public string strBCCMailTo { get; set; }
        [DataMember]
        public string strCCMailTo { get; set; }
        [DataMember]
        public string strProcessInstanceId { get; set; }
        [DataMember]
        public string strRoutingId { get; set; }
        [DataMember]
        public string strUserId { get; set; }
    }
}
