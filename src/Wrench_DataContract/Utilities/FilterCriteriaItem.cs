using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Filter Criteria Item record (Utilities).
    /// </summary>
    [DataContract]
    public class FilterCriteriaItem
    {
    }
}
