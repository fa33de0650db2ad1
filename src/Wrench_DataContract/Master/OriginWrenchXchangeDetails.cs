/*
 * Connection details for an origin, with text SERVER_URL, STATUS and SYSTEM_ID and a nullable
 * CONNECTION_TYPE. OPERATION_ID is non-nullable and defaults to 0 when not sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Origin Wrench Xchange Details record (Master).
    /// </summary>
    [DataContract]
    public class OriginWrenchXchangeDetails
    {
        [DataMember]
        public int? CONNECTION_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string SERVER_URL { get; set; }
        [DataMember]
        public string STATUS { get; set; }
        [DataMember]
        public string SYSTEM_ID { get; set; }
    }
}
