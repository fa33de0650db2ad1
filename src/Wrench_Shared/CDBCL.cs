namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.ManageRevisionSeriesList.cs.
    /// </summary>
    public static class CDBCL
    {
        public const string DB_FIELD_MAX_REVNO = "isnull(MAX(INTERNAL_REV_NO), -1)";
        public const string DB_REVSERIES_DTL_MSTR = "REV_SERIES_DTL_MSTR";
    }
}
