/*
 * Holds one filter condition on a UI item: property id and type, an operator, up to three
 * condition strings, a serial number that places it in order, and the CriteriaValue list it
 * compares against. UiItemDetail keeps these in uiFilterCriteria.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// Ui Filter Criteria Item record (UICustomization).
    /// </summary>
    [DataContract]
    public class UiFilterCriteriaItem
    {
        [DataMember]
        public string CONDITION1 { get; set; }
        [DataMember]
        public string CONDITION2 { get; set; }
        [DataMember]
        public string CONDITION3 { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// OPERATOR is a string here, whereas FilterCriteria.OPERATOR is an int? holding a
        /// DBOperators value.
        /// </summary>
        [DataMember]
        public string OPERATOR { get; set; }
        [DataMember]
        public int? PROPERTY_ID { get; set; }
        [DataMember]
        public int? PROPERTY_TYPE { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public List<CriteriaValue> criteriaValues { get; set; }
    }
}
