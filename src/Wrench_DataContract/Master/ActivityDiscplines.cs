/*
 * Describes one discipline row of an activity, tied to a plant and flagged active or not, as it
 * travels inside ActivityMasters.activityDiscpline.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Discplines record (Master).
    /// </summary>
    [DataContract]
    public class ActivityDiscplines
    {
        [DataMember]
        public string DISCPLINE_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Nullable, so a row may leave the id out, while OPERATION_ID and PLANT_ID read 0 when
        /// absent.
        /// </summary>
        [DataMember]
        public int? DISCPLINE_ID { get; set; }
        [DataMember]
        public string DISCPLINE_DESCRIPTION { get; set; }
        [DataMember]
        public int PLANT_ID { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
