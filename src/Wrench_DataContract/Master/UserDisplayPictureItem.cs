using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Display Picture Item record (Master).
    /// </summary>
    [DataContract]
    public class UserDisplayPictureItem
    {
        [DataMember]
        public int IMAGE_FILE_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
