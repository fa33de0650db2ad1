using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Item record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public BoqItemItemBoqItemDetails boqItemDetails { get; set; }
    }
}
