using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Radar
{
    /// <summary>
    /// Activity Process Item record (Radar).
    /// </summary>
    [DataContract]
    public class ActivityProcessItem
    {
        [DataMember]
        public ActivityHeader ActivityHeader { get; set; }
    }
}
