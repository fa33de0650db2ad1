using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DataContract
{
    /// <summary>
    /// Security Level record (DataContract).
    /// </summary>
    [DataContract]
    public class SecurityLevel
    {
    }
}
