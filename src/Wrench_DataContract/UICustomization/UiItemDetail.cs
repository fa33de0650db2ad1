/*
 * Describes one item placed on a custom UI: the custom property it shows, its display name, its
 * group and file ids, display order, pinned state, and its mandatory and read-only attributes,
 * plus its filter conditions and default values. CustomUI keeps these in uiItemDetails, and
 * neither nested list is initialized.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// Ui Item Detail record (UICustomization).
    /// </summary>
    [DataContract]
    public class UiItemDetail
    {
        [DataMember]
        public int? CUSTOM_PROPERTY_ID { get; set; }
        /// <summary>
        /// DISPLAY_ORDER is a string, so sorting on it gives text order unless the reader parses it
        /// first; for example, "10" sorts before "9".
        /// </summary>
        [DataMember]
        public string DISPLAY_ORDER { get; set; }
        [DataMember]
        public string IS_MANDATORY_ATTRIBUTE { get; set; }
        [DataMember]
        public string IS_READ_ONLY_ATTRIBUTE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string PINNED { get; set; }
        [DataMember]
        public int? UI_ITEM_FILE_ID { get; set; }
        [DataMember]
        public int? UI_ITEM_GROUP_ID { get; set; }
        [DataMember]
        public int? UI_ITEM_ID { get; set; }
        [DataMember]
        public string UI_ITEM_PROPERTY_DISPLAY_NAME { get; set; }
        [DataMember]
        public List<UiFilterCriteriaItem> uiFilterCriteria { get; set; }
        [DataMember]
        public List<UiItemDefaultValue> uiItemDefaultValues { get; set; }
    }
}
