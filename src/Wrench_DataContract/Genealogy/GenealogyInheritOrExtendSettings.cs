/*
 * Combines a plain int PROCESS_ID with a GenealogyInheritOrExtendSettingsHeader in oHeaderInfo and
 * a list of OSetting items. The header and the list are null when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Genealogy Inherit Or Extend Settings record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenealogyInheritOrExtendSettings
    {
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public GenealogyInheritOrExtendSettingsHeader oHeaderInfo { get; set; }
        [DataMember]
        public List<OSetting> oSettings { get; set; }
    }
}
