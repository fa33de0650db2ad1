using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Group Privilege Mapping Collection Item record (Master).
    /// </summary>
    [DataContract]
    public class UserGroupPrivilegeMappingCollectionItem
    {
    }
}
