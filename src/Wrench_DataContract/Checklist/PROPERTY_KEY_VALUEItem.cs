using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// PROPERTY_KEY_VALUEItem record (Checklist).
    /// </summary>
    [DataContract]
    public class PROPERTY_KEY_VALUEItem
    {
    }
}
