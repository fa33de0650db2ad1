/*
 * Serializable row of the specialisationResources list in Specialisation. It gives one nullable
 * USER_ID four nullable int values, CAN_ADD_BOQ, CAN_EDIT_BOQ, CAN_REMOVE_BOQ and CAN_VIEW_BOQ,
 * plus a plain-int OPERATION_ID that defaults to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Specialisation Resource record (Projects).
    /// </summary>
    [DataContract]
    public class SpecialisationResource
    {
        [DataMember]
        public int? CAN_ADD_BOQ { get; set; }
        [DataMember]
        public int? CAN_EDIT_BOQ { get; set; }
        [DataMember]
        public int? CAN_REMOVE_BOQ { get; set; }
        [DataMember]
        public int? CAN_VIEW_BOQ { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
