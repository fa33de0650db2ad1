using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Doc Number Format record (Master).
    /// </summary>
    [DataContract]
    public class DocNumberFormat
    {
    }
}
