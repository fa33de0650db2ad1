/*
 * Names the object that control settings apply to by OBJECT_ID and OBJECT_TYPE_ID; all three ints
 * are non-nullable, so any left unset arrives as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Control Setting Main record (Utilities).
    /// </summary>
    [DataContract]
    public class ControlSettingMain
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
