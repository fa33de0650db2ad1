/*
 * Request body pairing a Token string with a list of ActivityProcessItem entries, each of which
 * wraps one ActivityHeader. Both members are null when a message omits them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Radar
{
    /// <summary>
    /// Request body for Activity Process (Radar).
    /// </summary>
    [DataContract]
    public class ActivityProcessRequest
    {
        [DataMember]
        public List<ActivityProcessItem> ActivityProcess { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
