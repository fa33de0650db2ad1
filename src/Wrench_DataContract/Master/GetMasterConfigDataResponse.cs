/*
 * Response bundling a Utilities ProcessDetails list, a Token, and the masterDetails and
 * masterHeader lists. Any of the lists may be null, and ordinal member ordering places the two
 * lowercase-named lists last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Response for Get Master Config Data (Master).
    /// </summary>
    [DataContract]
    public class GetMasterConfigDataResponse
    {
        [DataMember]
        public List<Wrench_DataContract.Utilities.ProcessDetail> ProcessDetails { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<MasterDetails> masterDetails { get; set; }
        [DataMember]
        public List<MasterHeader> masterHeader { get; set; }
    }
}
