namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMaster.27.cs.
    /// </summary>
    public static class SQLConstants
    {
        public static class tableName
        {
            public const string DISTRIBUTION_LIST_MSTR = "DISTRIBUTION_LIST_MSTR";
            public const string GENEALOGY = "GENEALOGY";
            public const string TRANSMITTAL_TYPE_MSTR = "TRANSMITTAL_TYPE_MSTR";
        }
    }
}
