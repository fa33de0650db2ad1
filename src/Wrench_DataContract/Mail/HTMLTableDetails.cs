/*
 * Carries a mail template identifier, table format and mail type codes, operation codes, object
 * identifiers, and a map of extra string lists keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// HTMLTable Details record (Mail).
    /// </summary>
    [DataContract]
    public class HTMLTableDetails
    {
        [DataMember]
        public Dictionary<string, List<string>> AdditionalInformation { get; set; }
        [DataMember]
        public int MailTemplateId { get; set; }
        /// <summary>
        /// An array of strings, while urlObjectId is a list of ints; the two members are
        /// independent and neither is filled from the other.
        /// </summary>
        [DataMember]
        public string[] ObjectIds { get; set; }
        [DataMember]
        public int hTMLTableFormat { get; set; }
        [DataMember]
        public int mailType { get; set; }
        [DataMember]
        public int operationId { get; set; }
        [DataMember]
        public int subOperationId { get; set; }
        [DataMember]
        public List<int> urlObjectId { get; set; }
        [DataMember]
        public int? urlObjectType { get; set; }
    }
}
