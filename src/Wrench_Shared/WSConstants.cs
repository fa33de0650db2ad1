namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.73.cs.
    /// </summary>
    public static class WSConstants
    {
        public static class DBManager
        {
            public static class DataTypes
            {
                public const string INTEGER = "INTEGER";
            }
        }
        public static class DiagnosisTrigger
        {
            public const string Begin = "Begin"; // REVIEW
            public const string End = "End"; // REVIEW
        }
        public static class ReturnCode
        {
            public const string Failed = "Failed"; // REVIEW
            public const string Successful = "Successful"; // REVIEW
        }
        public const int iV_INT_ASSIGN = 1; // REVIEW
    }
}
