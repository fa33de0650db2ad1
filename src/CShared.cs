using System;
using System.ComponentModel;
using System.Reflection;

namespace PelvaNix
{
    /// <summary>
    /// Shared helpers of CMaster.CreateTypeMaster.cs and CWorkflow.ValidateNextStageResource.cs: the enums of CEnumerator under
    /// CShared.CEnumerator, and the description of an enum member.
    /// </summary>
    public static class CShared
    {
        /// <summary>The enums of Wrench_Shared.CEnumerator.</summary>
        public class CEnumerator : Wrench_Shared.CEnumerator
        {
        }

        /// <summary>
        /// The text an enum member stands for: its [Description] when it has one, else its name
        /// (e.g. a column name such as STAGE_TYPE).
        /// </summary>
        public static string GetEnumDescription(Enum eValue)
        {
            FieldInfo oField = eValue.GetType().GetField(eValue.ToString());
            DescriptionAttribute oDescription = oField?.GetCustomAttribute<DescriptionAttribute>();
            return oDescription != null ? oDescription.Description : eValue.ToString();
        }

        /// <summary>The name a member of CEnumerator.Tables stands for (e.g. the table name USER_MSTR).</summary>
        public static string GetEnumDescription(Wrench_Shared.CNamedNumber oValue)
        {
            return oValue.ToString();
        }
    }
}
