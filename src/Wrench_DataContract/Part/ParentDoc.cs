using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Parent Doc record (Part).
    /// </summary>
    [DataContract]
    public class ParentDoc
    {
    }
}
