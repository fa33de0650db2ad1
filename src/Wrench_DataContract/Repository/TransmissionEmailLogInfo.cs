using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Repository
{
    /// <summary>
    /// Transmission Email Log Info record (Repository).
    /// </summary>
    [DataContract]
    public class TransmissionEmailLogInfo
    {
    }
}
