/*
 * Bundles one custom UI: a single header, a list of item details and one object-links record, none
 * of them initialized, so each may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// Custom UI record (UICustomization).
    /// </summary>
    [DataContract]
    public class CustomUI
    {
        [DataMember]
        public UiHeaderInfo uiHeaderInfo { get; set; }
        [DataMember]
        public List<UiItemDetail> uiItemDetails { get; set; }
        [DataMember]
        public UIObjectLinks uiObjectLinks { get; set; }
    }
}
