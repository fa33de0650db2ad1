using System;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Marks a contract property that CUtility's recursive validation does not step into.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsMandatory : Attribute
    {
    }
}
