using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Revision Series List Master Item record (Master).
    /// </summary>
    [DataContract]
    public class RevisionSeriesListMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
