using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for User Display Picture (Master).
    /// </summary>
    [DataContract]
    public class UserDisplayPictureRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<UserDisplayPicture> userDisplayPicture { get; set; }
    }
}
