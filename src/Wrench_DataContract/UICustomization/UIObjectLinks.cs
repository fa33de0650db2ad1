/*
 * Links a UI to an object and to a parent object, each given by id and type, together with a
 * status and a default marker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// UIObject Links record (UICustomization).
    /// </summary>
    [DataContract]
    public class UIObjectLinks
    {
        /// <summary>
        /// IS_DEFAULT is a string, not a bool, so the type puts no limit on its values.
        /// </summary>
        [DataMember]
        public string IS_DEFAULT { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? PARENT_OBJECT_ID { get; set; }
        [DataMember]
        public int? PARENT_OBJECT_TYPE { get; set; }
        /// <summary>
        /// STATUS is int? here but a string on UiHeaderInfo.
        /// </summary>
        [DataMember]
        public int? STATUS { get; set; }
    }
}
