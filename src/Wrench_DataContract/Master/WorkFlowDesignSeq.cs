using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Seq record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignSeq
    {
    }
}
