using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// One audit-log entry of an object change.
    /// </summary>
    [DataContract]
    public class LogDetails
    {
        /// <summary>Table changed.</summary>
        [DataMember] public string TABLE_NAME { get; set; }
        /// <summary>Object type.</summary>
        [DataMember] public int OBJECT_TYPE { get; set; }
        /// <summary>Object id.</summary>
        [DataMember] public int OBJECT_ID { get; set; }
        /// <summary>Operation.</summary>
        [DataMember] public int OPERATION_ID { get; set; }
        /// <summary>Description.</summary>
        [DataMember] public string LOG_DESCRIPTION { get; set; }
        /// <summary>Sub item id.</summary>
        [DataMember] public int SUB_ITEM_OBJECT_ID { get; set; }
        /// <summary>Sub item type.</summary>
        [DataMember] public int SUB_ITEM_OBJECT_TYPE { get; set; }
        /// <summary>Internal revision.</summary>
        [DataMember] public int INT_REV_NO { get; set; }
        /// <summary>Changed properties.</summary>
        [DataMember] public List<LogPropertyDetails> logPropertyDetails { get; set; } = new List<LogPropertyDetails>();
    }
}
