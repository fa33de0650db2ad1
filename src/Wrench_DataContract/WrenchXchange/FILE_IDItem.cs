using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// FILE_IDItem record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class FILE_IDItem
    {
    }
}
