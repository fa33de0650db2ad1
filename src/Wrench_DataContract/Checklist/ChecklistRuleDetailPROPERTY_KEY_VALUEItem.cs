using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Detail PROPERTY_KEY_VALUEItem record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleDetailPROPERTY_KEY_VALUEItem
    {
    }
}
