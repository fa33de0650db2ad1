/*
 * Links an activity to one order type of a plant, with optional CA_CODE, FNA_ID, OTC_ID and SOW_ID
 * references and a LOB string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Project Types record (Master).
    /// </summary>
    [DataContract]
    public class ActivityProjectTypes
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORDER_TYPE_ID { get; set; }
        [DataMember]
        public string ORDER_TYPE_NAME { get; set; }
        [DataMember]
        public int PLANT_ID { get; set; }
        /// <summary>
        /// These four ids are nullable, so one left out comes back as null, while the plain int
        /// fields fall back to 0.
        /// </summary>
        [DataMember]
        public int? CA_CODE { get; set; }
        [DataMember]
        public int? FNA_ID { get; set; }
        [DataMember]
        public int? OTC_ID { get; set; }
        [DataMember]
        public int? SOW_ID { get; set; }
        [DataMember]
        public string LOB { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
