/*
 * Request body pairing a token string with a list of CalendarMaster graphs to send in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Calendar Master (Master).
    /// </summary>
    [DataContract]
    public class CalendarMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CalendarMaster> calendarMaster { get; set; }
    }
}
