using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// PARENT_CATEGORY_NO record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class PARENT_CATEGORY_NO
    {
    }
}
