using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Defect Category record (Master).
    /// </summary>
    [DataContract]
    public class DefectCategory
    {
        [DataMember]
        public string CATEGORY_CODE { get; set; }
        [DataMember]
        public string CATEGORY_DESCRIPTION { get; set; }
        [DataMember]
        public string CONTRACTOR_RESPONSIBILITY { get; set; }
        [DataMember]
        public string DEFECT_CATEGORY_CODE { get; set; }
        [DataMember]
        public int? DEFECT_CATEGORY_ID { get; set; }
        [DataMember]
        public int? DEFECT_TYPE { get; set; }
        [DataMember]
        public string IS_OBSOLETE { get; set; }
        [DataMember]
        public int? PARENT_CATEGORY_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }

        /// <summary>
        /// The category iParentId of the list and its ancestors up to the root, nearest first (empty
        /// when iParentId is 0 or names no category of the list).
        /// </summary>
        public List<DefectCategory> Parent_Of_Node(List<DefectCategory> oCategories, int iParentId)
        {
            List<DefectCategory> oPath = new List<DefectCategory>();
            DefectCategory oNode = oCategories.Find(x => x.DEFECT_CATEGORY_ID == iParentId && iParentId != 0);
            while (oNode != null && !oPath.Contains(oNode))
            {
                oPath.Add(oNode);
                oNode = oCategories.Find(x => x.DEFECT_CATEGORY_ID == oNode.PARENT_CATEGORY_ID);
            }
            return oPath;
        }
    }
}
