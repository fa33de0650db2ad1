using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Response for  (Utilities).
    /// </summary>
    [DataContract]
    public class IResponse
    {
    }
}
