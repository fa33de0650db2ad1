/*
 * Describes one user's image by file id, name and URL, with a nullable PROCESS_ID;
 * UserDisplayPictureRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Display Picture record (Master).
    /// </summary>
    [DataContract]
    public class UserDisplayPicture
    {
        [DataMember]
        public string IMAGE_FILE_NAME { get; set; }
        [DataMember]
        public string IMAGE_FILE_URL { get; set; }
        /// <summary>
        /// OPERATION_ID, USER_ID and IMAGE_FILE_ID are plain int and read as 0 when omitted.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
        [DataMember]
        public int IMAGE_FILE_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
