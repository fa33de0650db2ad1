using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Dl User record (Master).
    /// </summary>
    [DataContract]
    public class DlUser
    {
    }
}
