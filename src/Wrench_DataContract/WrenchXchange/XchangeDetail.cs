/*
 * Serializable record tying an OBJECT_ID and OBJECT_TYPE to an OPERATION_ID; all three are plain
 * ints that read 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange Detail record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeDetail
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
