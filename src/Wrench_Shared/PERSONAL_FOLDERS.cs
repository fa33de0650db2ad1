namespace Wrench_Shared
{
    /// <summary>
    /// Columns of the PERSONAL_FOLDERS table, read by name (CPersonalFolder.CustomCriteriaSQLUsage.cs).
    /// </summary>
    public static class PERSONAL_FOLDERS
    {
        public const string RULE_INTERNAL = "RULE_INTERNAL";
    }
}
