using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Task Detail record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class TaskDetail
    {
    }
}
