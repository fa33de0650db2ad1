using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Rfi Reference record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RfiReference
    {
    }
}
