/*
 * Holds eighteen integer codes numbered 1 to 18 in alphabetical order of name, each distinct.
 * Names starting with SQL_ share this one range with the message and failure names, so a value
 * alone does not say which kind it is.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.ManageRevisionSeriesList.cs.
    /// </summary>
    public static class CGlobals
    {
        public const int EXCEPTION_CSERVER_MASTER = 1;
        public const int MASTERS_ALREADY_EXISTS = 2;
        public const int MASTERS_INVALID_PARAMETERS = 3;
        public const int MASTERS_INVALID_REVSERIES_OR_REVISIONS = 4;
        public const int MASTERS_LOV_NOT_AVAILABLE = 5;
        public const int MASTERS_REVISIONNO_NOT_AVAILABLE = 6;
        public const int MASTERS_REVSERIESDELETE_FAILED = 7;
        public const int MASTERS_REVSERIESID_NOT_EXIST = 8;
        public const int REVSERIESCHECK_FAILED = 9;
        /// <summary>
        /// SQL_MASTERS_LOV_TABLE_SELECT and its _ORDER form are separate numbers, 10 and 11, so
        /// picking one picks a different entry.
        /// </summary>
        public const int SQL_MASTERS_LOV_TABLE_SELECT = 10;
        public const int SQL_MASTERS_LOV_TABLE_SELECT_ORDER = 11;
        public const int SQL_MASTERS_REVISIONSERIESSETMODULE = 12;
        public const int SQL_MASTERS_REVISIONSERIES_DTL_DELETE = 13;
        public const int SQL_MASTERS_REVISONSERIESDETAIL_SELECTBYID_ORDERED = 14;
        public const int SQL_MASTERS_REVISONSERIESDETAIL_USAGE_ALL = 15;
        public const int SQL_MASTERS_REVSERIESMASTER_UPDATE = 16;
        public const int SQL_MASTERS_REVSERIES_MASTER_SELECT = 17;
        public const int USE_MINOR_UNDEFINED = 18;
    }
}
