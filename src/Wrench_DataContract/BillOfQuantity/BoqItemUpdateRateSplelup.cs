using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Update Rate Splelup record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemUpdateRateSplelup
    {
    }
}
