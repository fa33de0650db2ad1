using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Calendar Master Item record (Master).
    /// </summary>
    [DataContract]
    public class CalendarMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
