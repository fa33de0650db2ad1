/*
 * Pairs a meeting's identifier with its minute entries for data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minutes record (Meeting).
    /// </summary>
    [DataContract]
    public class Minutes
    {
        [DataMember]
        public int MEETING_ID { get; set; }
        /// <summary>
        /// Left null unless assigned, since the property has no initializer.
        /// </summary>
        [DataMember]
        public List<Minute> minutes { get; set; }
    }
}
