/*
 * Requests batch mail for one object type, carrying workflow batch headers and internal mail
 * identifiers; ObjectType defaults to 0 if it is not sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Request body for Batch Mail (Mail).
    /// </summary>
    [DataContract]
    public class BatchMailRequest
    {
        [DataMember]
        public int ObjectType { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Workflow.BatchMailHeader> batchMailHeaders { get; set; }
        [DataMember]
        public List<InternalMailId> internalMailIds { get; set; }
    }
}
