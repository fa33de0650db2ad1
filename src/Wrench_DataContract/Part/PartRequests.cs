/*
 * Request body with a Token string and a list of Part records, whose member is named Part like its
 * element type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Requests record (Part).
    /// </summary>
    [DataContract]
    public class PartRequests
    {
        [DataMember]
        public List<Part> Part { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
