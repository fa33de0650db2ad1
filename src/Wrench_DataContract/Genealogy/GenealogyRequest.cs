/*
 * Request body with a nullable BULK_OPERATION_ID and a list of Genealogy rows. Both are null when
 * the message leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Request body for Genealogy (Genealogy).
    /// </summary>
    [DataContract]
    public class GenealogyRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public List<Genealogy> genealogy { get; set; }
    }
}
