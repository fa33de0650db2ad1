using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Change Request Status record (Cost).
    /// </summary>
    [DataContract]
    public class ChangeRequestStatus
    {
    }
}
