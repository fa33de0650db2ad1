using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Output Create Cost Code record (Master).
    /// </summary>
    [DataContract]
    public class OutputCreateCostCode
    {
    }
}
