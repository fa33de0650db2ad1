/*
 * Holds one value of a UI filter condition; UiFilterCriteriaItem lists these in criteriaValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// Criteria Value record (UICustomization).
    /// </summary>
    [DataContract]
    public class CriteriaValue
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// PROPERTY_KEY_VALUE is int? here, whereas UiItemDefaultValue keeps it as a string.
        /// </summary>
        [DataMember]
        public int? PROPERTY_KEY_VALUE { get; set; }
        [DataMember]
        public string PROPERTY_VALUE { get; set; }
    }
}
