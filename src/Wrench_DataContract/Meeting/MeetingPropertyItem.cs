using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Property Item record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingPropertyItem
    {
    }
}
