/*
 * Project link in User.userProjects, holding OPERATION_ID and ORDER_ID as plain int; each reads as
 * 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Project record (Master).
    /// </summary>
    [DataContract]
    public class UserProject
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORDER_ID { get; set; }
    }
}
