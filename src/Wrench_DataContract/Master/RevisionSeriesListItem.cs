/*
 * One entry of a revision series. EXTERNAL_REV_NO and EXTERNAL_REV_NO_MINOR are text, so labels
 * with letters fit, while INTERNAL_REV_NO and OPERATION_ID are nullable ints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Revision Series List Item record (Master).
    /// </summary>
    [DataContract]
    public class RevisionSeriesListItem
    {
        [DataMember]
        public string EXTERNAL_REV_NO { get; set; }
        [DataMember]
        public string EXTERNAL_REV_NO_MINOR { get; set; }
        [DataMember]
        public int? INTERNAL_REV_NO { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
