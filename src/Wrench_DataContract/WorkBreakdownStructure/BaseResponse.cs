using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Response for Base (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class BaseResponse
    {
    }
}
