/*
 * Bundles a delegation's details with its filter objects and resource users, so one request
 * carries the whole delegation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Delegation record (Mail).
    /// </summary>
    [DataContract]
    public class Delegation
    {
        [DataMember]
        public DelegationDetails delegationDetails { get; set; }
        [DataMember]
        public List<DelegationFilterObjects> delegationFilterObjects { get; set; }
        [DataMember]
        public List<DelegationResources> delegationResources { get; set; }
    }
}
