/*
 * Request body pairing a Token string with a list of TemplateMaster records; either member stays
 * null when the incoming payload omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Template Master (Master).
    /// </summary>
    [DataContract]
    public class TemplateMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<TemplateMaster> templateMaster { get; set; }
    }
}
