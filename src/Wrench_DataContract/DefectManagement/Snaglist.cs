/*
 * Bundles one snag for a SnagListRequest: a SnagHeader plus lists of users, files, images,
 * documents, tasks and custom properties. Each list is null rather than empty when it is omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snaglist record (DefectManagement).
    /// </summary>
    [DataContract]
    public class Snaglist
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// Property names are the wire names, so renaming customProperty or any list here breaks
        /// existing clients of the contract.
        /// </summary>
        [DataMember]
        public List<CustomPropertyDetails> customProperty { get; set; }
        [DataMember]
        public List<SnagClosureUser> snagClosureUsers { get; set; }
        [DataMember]
        public List<SnagDocument> snagDocuments { get; set; }
        [DataMember]
        public List<SnagFile> snagFiles { get; set; }
        [DataMember]
        public SnagHeader snagHeader { get; set; }
        [DataMember]
        public List<SnagImage> snagImages { get; set; }
        [DataMember]
        public List<SnagNotificationUser> snagNotificationUsers { get; set; }
        [DataMember]
        public List<SnagResolveUser> snagResolveUsers { get; set; }
        [DataMember]
        public List<SnagTask> snagTasks { get; set; }
    }
}
