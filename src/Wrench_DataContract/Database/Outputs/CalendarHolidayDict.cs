using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Database.Outputs
{
    /// <summary>
    /// Calendar Holiday Dict record (Outputs).
    /// </summary>
    [DataContract]
    public class CalendarHolidayDict
    {
    }
}
