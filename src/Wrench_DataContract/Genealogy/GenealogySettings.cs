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
        [DataMember]
        public int GENO_KEY { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public int? SKIP_SECURITY { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.Config> basicSettings { get; set; }
        [DataMember]
        public List<GenoDOCApprMapItem> genoDOCApprMap { get; set; }
        [DataMember]
        public List<GenoDOCCheckoutPathConfigItem> genoDOCCheckoutPathConfig { get; set; }
        [DataMember]
        public List<GenoDOCCopyoutPathConfigItem> genoDOCCopyoutPathConfig { get; set; }
        [DataMember]
        public List<GenoDOCMapPropFromFileItem> genoDOCMapPropFromFile { get; set; }
        [DataMember]
        public List<GenoDOCNotificationGroupPoolItem> genoDOCNotificationGroupPool { get; set; }
        [DataMember]
        public List<GenoDOCNotificationPoolItem> genoDOCNotificationPool { get; set; }
        [DataMember]
        public List<GenoDOCResourceGroupPoolItem> genoDOCResourceGroupPool { get; set; }
        [DataMember]
        public List<GenoDOCResourcePoolItem> genoDOCResourcePool { get; set; }
        [DataMember]
        public List<GenoDocDefaultGenoKeyItem> genoDocDefaultGenoKey { get; set; }
        [DataMember]
        public List<GenoDocDistributionOptionItem> genoDocDistributionOption { get; set; }
        [DataMember]
        public List<GenoDocStageResDocType> genoDocStageResDocTypes { get; set; }
        [DataMember]
        public List<GenoDocTemplates> genoDocTemplates { get; set; }
    }
}
