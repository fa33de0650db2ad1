using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// One changed property of a LogDetails entry.
    /// </summary>
    [DataContract]
    public class LogPropertyDetails
    {
        /// <summary>Field.</summary>
        [DataMember] public string FIELD_NAME { get; set; }
        /// <summary>Value before.</summary>
        [DataMember] public string OLD_VALUE { get; set; }
        /// <summary>Value after.</summary>
        [DataMember] public string NEW_VALUE { get; set; }
        /// <summary>Property id.</summary>
        [DataMember] public int PROPERT_ID { get; set; }
        /// <summary>Action.</summary>
        [DataMember] public int ACTION_ID { get; set; }
    }
}
