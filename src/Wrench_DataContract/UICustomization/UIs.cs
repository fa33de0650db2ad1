/*
 * Describes a UI by id, with three nullable int switches for applying it to the same code,
 * extending it to children and inheriting from the parent, plus a list of its UIObjectLinks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// UIs record (UICustomization).
    /// </summary>
    [DataContract]
    public class UIs
    {
        [DataMember]
        public int? APPLY_TO_SAME_CODE { get; set; }
        [DataMember]
        public int? EXTEND_TO_CHILD { get; set; }
        [DataMember]
        public int? INHERIT_FROM_PARENT { get; set; }
        [DataMember]
        public int? UI_ID { get; set; }
        /// <summary>
        /// Not initialized, so null unless supplied.
        /// </summary>
        [DataMember]
        public List<UIObjectLinks> uiObjectLinks { get; set; }
    }
}
