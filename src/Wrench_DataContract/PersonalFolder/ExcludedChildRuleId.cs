using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Excluded Child Rule Id record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class ExcludedChildRuleId
    {
    }
}
