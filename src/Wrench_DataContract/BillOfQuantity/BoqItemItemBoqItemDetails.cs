using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Item Boq Item Details record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemItemBoqItemDetails
    {
        [DataMember]
        public string BOQ_CONSTRUCTION_PERIOD { get; set; }
        [DataMember]
        public DateTime? BOQ_EXECUTION_START_DATE { get; set; }
        [DataMember]
        public int? BOQ_ITEM_ID { get; set; }
        [DataMember]
        public int? BOQ_PARENT_ITEM_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
