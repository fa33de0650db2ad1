/*
 * Holds a nullable REV_SERIES_ID, its revisionSeriesList of RevisionSeriesListItem entries and a
 * nullable PROCESS_ID. The list may be null or empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Revision Series List Master record (Master).
    /// </summary>
    [DataContract]
    public class RevisionSeriesListMaster
    {
        [DataMember]
        public int? REV_SERIES_ID { get; set; }
        [DataMember]
        public List<RevisionSeriesListItem> revisionSeriesList { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
