/*
 * Serializable bundle of one SMSProviderDetails object and a list of SMSTemplate rows. Each member
 * is null when a message omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ShortMessage
{
    /// <summary>
    /// SMSConfigurations record (ShortMessage).
    /// </summary>
    [DataContract]
    public class SMSConfigurations
    {
        [DataMember]
        public SMSProviderDetails sMSProviderDetails { get; set; }
        [DataMember]
        public List<SMSTemplate> sMSTemplates { get; set; }
    }
}
