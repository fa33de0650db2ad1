/*
 * Gathers settings for one GENO_KEY and PROCESS_ID: a nullable SKIP_SECURITY int, a basicSettings
 * list of Config items from the Utilities namespace, and twelve further typed lists. Each list is
 * independent and null when omitted, so a message may carry only some of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Genealogy Settings record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenealogySettings
    {
        /// <summary>
        /// GENO_KEY and PROCESS_ID are plain ints that read 0 when omitted, unlike SKIP_SECURITY,
        /// which stays null.
        /// </summary>
        [DataMember]
        public int GENO_KEY { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public int? SKIP_SECURITY { get; set; }
        /// <summary>
        /// This type is fully qualified to Wrench_DataContract.Utilities.Config, so renaming or
        /// moving that type also changes this contract.
        /// </summary>
        [DataMember]
        public List<Wrench_DataContract.Utilities.Config> basicSettings { get; set; }
        [DataMember]
        public List<GenoDOCApprMap> genoDOCApprMap { get; set; }
        [DataMember]
        public List<GenoDOCCheckoutPathConfig> genoDOCCheckoutPathConfig { get; set; }
        [DataMember]
        public List<GenoDOCCopyoutPathConfig> genoDOCCopyoutPathConfig { get; set; }
        [DataMember]
        public List<GenoDOCMapPropFromFileItem> genoDOCMapPropFromFile { get; set; }
        [DataMember]
        public List<GenoDOCNotificationGroupPool> genoDOCNotificationGroupPool { get; set; }
        [DataMember]
        public List<GenoDOCNotificationPool> genoDOCNotificationPool { get; set; }
        [DataMember]
        public List<GenoDOCResourceGroupPool> genoDOCResourceGroupPool { get; set; }
        [DataMember]
        public List<GenoDOCResourcePool> genoDOCResourcePool { get; set; }
        [DataMember]
        public List<GenoDocDefaultGenoKeyItem> genoDocDefaultGenoKey { get; set; }
        [DataMember]
        public List<GenoDocDistributionOption> genoDocDistributionOption { get; set; }
        [DataMember]
        public List<GenoDocStageResDocType> genoDocStageResDocTypes { get; set; }
        [DataMember]
        public List<GenoDocTemplates> genoDocTemplates { get; set; }
    }
}
