using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Get Revision Series List (Master).
    /// </summary>
    [DataContract]
    public class GetRevisionSeriesListRequest
    {
        [DataMember]
        public int? INTERNAL_REV_NO { get; set; }
        [DataMember]
        public int? REV_SERIES_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
