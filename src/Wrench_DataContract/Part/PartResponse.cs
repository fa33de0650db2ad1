/*
 * Answers a part request with OutputCreatePart rows, a list of Utilities.ProcessDetail entries and
 * a Token string, each serialized under its property name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Response for Part (Part).
    /// </summary>
    [DataContract]
    public class PartResponse
    {
        [DataMember]
        public List<OutputCreatePart> OutputCreatePart { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.ProcessDetail> ProcessDetails { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
