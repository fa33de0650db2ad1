/*
 * Heads a custom UI with its id, an optional parent UI id, description, source, accessibility
 * level and a status string; CustomUI holds one of these in uiHeaderInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// Ui Header Info record (UICustomization).
    /// </summary>
    [DataContract]
    public class UiHeaderInfo
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? PARENT_UI_ID { get; set; }
        [DataMember]
        public string STATUS { get; set; }
        /// <summary>
        /// UI_ACCESSIBILITY is a nullable int, and this type leaves its range of values open.
        /// </summary>
        [DataMember]
        public int? UI_ACCESSIBILITY { get; set; }
        [DataMember]
        public string UI_DESCRIPTION { get; set; }
        [DataMember]
        public int? UI_ID { get; set; }
        [DataMember]
        public string UI_SOURCE { get; set; }
    }
}
