/*
 * Has the same seven members as RevisionInfoRequest plus PROCESS_ID, with no inheritance between
 * the two classes, so a member added to one does not appear in the other. All members are plain
 * ints or bools and read 0 or false when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Revision Info Bulk record (Document).
    /// </summary>
    [DataContract]
    public class RevisionInfoBulk
    {
        [DataMember]
        public bool CONSIDER_CURRENT_DOC_ORDER { get; set; }
        [DataMember]
        public bool CONSIDER_CURRENT_DOC_PROPERTY { get; set; }
        [DataMember]
        public int DOC_PROPERTY_ID { get; set; }
        [DataMember]
        public int DOC_PROPERTY_TYPE { get; set; }
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE_ID { get; set; }
        [DataMember]
        public int ORDER_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
    }
}
