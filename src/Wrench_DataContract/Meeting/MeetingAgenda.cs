/*
 * Holds one agenda item: a non-nullable id and operation id, a description and an optional SL_NO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Agenda record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingAgenda
    {
        [DataMember]
        public int AGENDA_ID { get; set; }
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Nullable, so an item may arrive without SL_NO; nothing here enforces uniqueness or
        /// order.
        /// </summary>
        [DataMember]
        public int? SL_NO { get; set; }
    }
}
