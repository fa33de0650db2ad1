using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Revision Series List Master (Master).
    /// </summary>
    [DataContract]
    public class RevisionSeriesListMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<RevisionSeriesListMaster> revisionSeriesListMaster { get; set; }
    }
}
