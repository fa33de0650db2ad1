/*
 * Carries a single token string named tlToken.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Post Output record (Mail).
    /// </summary>
    [DataContract]
    public class PostOutput
    {
        [DataMember]
        public string tlToken { get; set; }
    }
}
