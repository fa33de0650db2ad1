using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract
{
    /// <summary>
    /// Sub System Object record (Wrench_DataContract).
    /// </summary>
    [DataContract]
    public class SubSystemObject
    {
    }
}
