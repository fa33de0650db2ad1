using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// CHAR_NAME record (Master).
    /// </summary>
    [DataContract]
    public class CHAR_NAME
    {
    }
}
