using System;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Marks a request property whose own members are not validated again: CUtility's recursive
    /// validation (ValidateInputData) checks the property itself and does not descend into it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IsMandatory : Attribute
    {
    }
}
