using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distribution list category (Master): the DL_CATEGORY a request filters by. -1 asks for every category
    /// (no DL_CATEGORY filter), 0 (the default) the private lists, ePublic the public ones.
    /// </summary>
    [DataContract]
    public enum DistributionListCategory
    {
        [EnumMember]
        eAll = -1,
        [EnumMember]
        ePrivate = 0,
        [EnumMember]
        ePublic = 1,
    }
}
