using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Details record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemDetails
    {
        [DataMember]
        public int RETURN_BACK_FLAG { get; set; }
    }
}
