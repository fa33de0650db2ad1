/*
 * Request body that holds a Token string and a list of ThumbnailHeader items. The list is null
 * when the message omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Request body for Thumbnail (Document).
    /// </summary>
    [DataContract]
    public class ThumbnailRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ThumbnailHeader> thumbnailHeaders { get; set; }
    }
}
