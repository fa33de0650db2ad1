/*
 * Project role row in User.userProjectRoles; GROUP_CODE is a string here, although UserGroup types
 * it as int.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Project Role record (Master).
    /// </summary>
    [DataContract]
    public class UserProjectRole
    {
        [DataMember]
        public string GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORDER_ID { get; set; }
    }
}
