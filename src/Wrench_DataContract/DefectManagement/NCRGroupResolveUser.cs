/*
 * Data contract pairing a nullable USER_ID with an OPERATION_ID for NCRGroup.nCRGroupResolveUsers;
 * OPERATION_ID is a plain int reading 0 when unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRGroup Resolve User record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRGroupResolveUser
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
