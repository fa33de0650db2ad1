namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class ORDER_LCS
    {
        public const string COLUMN_ORDER_ID = "ORDER_ID";
        public const string COLUMN_REV_SERIES_ID = "REV_SERIES_ID";
    }
}
