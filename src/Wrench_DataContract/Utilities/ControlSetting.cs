/*
 * Groups the control settings for one process: a main record naming the target object and its
 * type, and a list of Config entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Control Setting record (Utilities).
    /// </summary>
    [DataContract]
    public class ControlSetting
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<Config> oConfig { get; set; }
        [DataMember]
        public ControlSettingMain oControlSettingMain { get; set; }
    }
}
