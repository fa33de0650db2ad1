/*
 * Serializable header that carries only a nullable OPERATION_ID. ActivityProcessItem wraps one of
 * these for ActivityProcessRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Radar
{
    /// <summary>
    /// Activity Header record (Radar).
    /// </summary>
    [DataContract]
    public class ActivityHeader
    {
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
