/*
 * Holds a checkout path setting with an override flag stored as a string, an optional project and
 * an operation identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno DOCCheckout Path Config record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDOCCheckoutPathConfig
    {
        [DataMember]
        public string CHKOUT_PATH { get; set; }
        [DataMember]
        public string IS_OVERRIDE_PATH { get; set; }
        /// <summary>
        /// Nullable, so a missing project stays null and is not confused with 0.
        /// </summary>
        [DataMember]
        public int? PROJECT_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
