using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.UICustomization
{
    /// <summary>
    /// Criteria Value record (UICustomization).
    /// </summary>
    [DataContract]
    public class CriteriaValue
    {
    }
}
