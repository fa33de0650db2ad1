/*
 * Four nullable ints, INT_REV_NO, INT_VER_NO, OBJECT_ID and OBJECT_TYPE. Any of them may be null,
 * since no member sets IsRequired.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// QRCode record (Master).
    /// </summary>
    [DataContract]
    public class QRCode
    {
        [DataMember]
        public int? INT_REV_NO { get; set; }
        [DataMember]
        public int? INT_VER_NO { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
    }
}
