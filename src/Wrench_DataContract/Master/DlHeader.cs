using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Dl Header record (Master).
    /// </summary>
    [DataContract]
    public class DlHeader
    {
    }
}
