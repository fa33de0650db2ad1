/*
 * Wrapper that serializes only a list of OrderPrequalificationHeader rows. The list is null, not
 * empty, when a message leaves it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Order Prequalification Template record (Projects).
    /// </summary>
    [DataContract]
    public class OrderPrequalificationTemplate
    {
        [DataMember]
        public List<OrderPrequalificationHeader> orderPrequalificationHeader { get; set; }
    }
}
