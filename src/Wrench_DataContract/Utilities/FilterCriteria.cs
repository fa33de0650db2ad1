using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// One condition of a list filter.
    /// </summary>
    [DataContract]
    public class FilterCriteria
    {
        /// <summary>Order of the condition.</summary>
        [DataMember] public int SL_NO { get; set; }
        /// <summary>Opening connector/bracket.</summary>
        [DataMember] public string CONDITION_START1 { get; set; }
        /// <summary>Second opening connector/bracket.</summary>
        [DataMember] public string CONDITION_START2 { get; set; }
        /// <summary>Column.</summary>
        [DataMember] public string PROPERTY { get; set; }
        /// <summary>Value.</summary>
        [DataMember] public string PROPERTY_VALUE { get; set; }
        /// <summary>Values for a list operator.</summary>
        [DataMember] public List<string> PROPERTY_KEY_VALUE { get; set; }
        /// <summary>DataTypes value.</summary>
        [DataMember] public int? DATA_TYPE { get; set; }
        /// <summary>DBOperators value.</summary>
        [DataMember] public int? OPERATOR { get; set; }
        /// <summary>Closing bracket.</summary>
        [DataMember] public string CONDITION_END1 { get; set; }
        /// <summary>Second closing bracket.</summary>
        [DataMember] public string CONDITION_END2 { get; set; }
        [DataMember]
        public int PROPERTY_TYPE { get; set; }
    }
}
