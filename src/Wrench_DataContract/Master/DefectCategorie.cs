using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Defect Categorie record (Master).
    /// </summary>
    [DataContract]
    public class DefectCategorie
    {
        [DataMember]
        public int DEFECT_CATEGORY_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int SL_NO { get; set; }
    }
}
