/*
 * Serializable record of a nullable ORDER_ID and TEMPLATE_ID pair, listed by
 * OrderPrequalificationTemplate. OPERATION_ID is a plain int, so it reads 0 when a message omits
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Order Prequalification Header record (Projects).
    /// </summary>
    [DataContract]
    public class OrderPrequalificationHeader
    {
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? TEMPLATE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
