/*
 * Data contract pairing a nullable USER_ID with an OPERATION_ID for NCRGroup.nCRGroupClosureUsers;
 * OPERATION_ID reads 0 when not supplied.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRGroup Closure User record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRGroupClosureUser
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
