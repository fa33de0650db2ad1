/*
 * Holds eleven column names as string constants, listed alphabetically, and each constant's value
 * equals its own name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Column names of the PERSONAL_FOLDER_CRITERIA table, as CPersonalFolder.CustomCriteriaSQLUsage.cs reads them.
    /// </summary>
    public static class PERSONAL_FOLDER_CRITERIA
    {
        /// <summary>
        /// CONDITION1, CONDITION2 and CONDITION3 are three distinct texts, so each one names a
        /// column of its own.
        /// </summary>
        public const string CONDITION1 = "CONDITION1";
        public const string CONDITION2 = "CONDITION2";
        public const string CONDITION3 = "CONDITION3";
        public const string FOLDER_ID = "FOLDER_ID";
        public const string OPERATOR = "OPERATOR";
        public const string PF_CRITERIA_ID = "PF_CRITERIA_ID";
        public const string PROPERTY_ID = "PROPERTY_ID";
        /// <summary>
        /// PROPERTY_KEY_VALUE and PROPERTY_VALUE are different strings, so a lookup by one will not
        /// find a value stored under the other.
        /// </summary>
        public const string PROPERTY_KEY_VALUE = "PROPERTY_KEY_VALUE";
        public const string PROPERTY_TYPE = "PROPERTY_TYPE";
        public const string PROPERTY_VALUE = "PROPERTY_VALUE";
        public const string SL_NO = "SL_NO";
    }
}
