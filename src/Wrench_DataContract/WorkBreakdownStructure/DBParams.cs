using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// DBParams record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class DBParams
    {
    }
}
