namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.58.cs.
    /// </summary>
    public static class CDBCL
    {
        public const string DB_FIELD_MAX_REVNO = "DB_FIELD_MAX_REVNO";
        public const string DB_REVSERIES_DTL_MSTR = "DB_REVSERIES_DTL_MSTR";
    }
}
