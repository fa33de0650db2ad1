using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// PARAM_NAMEItem record (Utilities).
    /// </summary>
    [DataContract]
    public class PARAM_NAMEItem
    {
    }
}
