/*
 * Groups one calendar's header with its holiday list and its week details, plus an optional
 * PROCESS_ID, so a whole calendar travels as one graph in CalendarMasterRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Calendar Master record (Master).
    /// </summary>
    [DataContract]
    public class CalendarMaster
    {
        [DataMember]
        public List<CalendarHolidayDetail> calendarHolidayDetails { get; set; }
        [DataMember]
        public CalendarMasterHeader calendarMasterHeader { get; set; }
        [DataMember]
        public List<CalendarMasterWeekDetails> calendarMasterWeekDetails { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
