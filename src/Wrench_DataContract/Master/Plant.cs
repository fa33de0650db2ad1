using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Plant record (Master).
    /// </summary>
    [DataContract]
    public class Plant
    {
    }
}
