/*
 * Holds the header values of one design: nullable file and id numbers, a name and a zoom setting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Master Info record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignMasterInfo
    {
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public int? WF_ID { get; set; }
        [DataMember]
        public string WF_NAME { get; set; }
        /// <summary>
        /// Typed as string here, while WorkFlowDesignReleasedMasterInfo declares ZOOM_PIXEL as
        /// int?, so moving a value between them needs a parse.
        /// </summary>
        [DataMember]
        public string ZOOM_PIXEL { get; set; }
    }
}
