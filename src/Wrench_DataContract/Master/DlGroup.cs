/*
 * Four-integer group link row. GROUP_CODE and OPERATION_ID read 0 when not sent, whereas nullable
 * SL_NO and USER_TYPE read null, so only those two can show that no value was sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Dl Group record (Master).
    /// </summary>
    [DataContract]
    public class DlGroup
    {
        [DataMember]
        public int GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
