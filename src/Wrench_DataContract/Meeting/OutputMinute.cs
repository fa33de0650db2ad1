/*
 * Carries a single MINUTE_ID; OutputMinutes groups these under the meeting and process they belong
 * to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Output Minute record (Meeting).
    /// </summary>
    [DataContract]
    public class OutputMinute
    {
        [DataMember]
        public int MINUTE_ID { get; set; }
    }
}
