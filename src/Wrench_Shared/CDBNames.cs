/*
 * Table and column names for meeting minutes, package user history and revision series, each a
 * string equal to its field name, plus one nested enum.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ValidateCheckin.cs, CMeeting.ManageMinutesAttachment.cs, CPackage.ApprovePackage.cs.
    /// </summary>
    public static class CDBNames
    {
        public const string ACTIONEE = "ACTIONEE";
        public const string ACTIONEE_TYPE = "ACTIONEE_TYPE";
        public const string ATTACHMENT_DESCRIPTION = "ATTACHMENT_DESCRIPTION";
        public const string ATTACHMENT_TYPE = "ATTACHMENT_TYPE";
        public const string CREATED_BY = "CREATED_BY";
        public const string CREATED_ON = "CREATED_ON";
        /// <summary>
        /// A nested enum with one member, OSD_DOCUMENT = 1, set among string constants.
        /// </summary>
        public enum CommLinkList
        {
            OSD_DOCUMENT = 1,
        }
        public const string INT_REV_NO = "INT_REV_NO";
        public const string MEETING_ID = "MEETING_ID";
        public const string MEETING_MINUTES_ACTIONEE = "MEETING_MINUTES_ACTIONEE";
        public const string MEETING_MINUTES_ATTACHMENTS = "MEETING_MINUTES_ATTACHMENTS";
        public const string MINUTES_ATTACHMENTS = "MINUTES_ATTACHMENTS";
        public const string MINUTES_COMMENTS = "MINUTES_COMMENTS";
        public const string MINUTES_DETAILS = "MINUTES_DETAILS";
        public const string MINUTES_ID = "MINUTES_ID";
        public const string OBJECT_ID = "OBJECT_ID";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string PACKAGE_USERS_HISTORY = "PACKAGE_USERS_HISTORY";
        /// <summary>
        /// Holds the same text as CDBCL.DB_REVSERIES_DTL_MSTR, and VERSION_NO matches
        /// CCore.PackageUsers.VersionNo. These are separate constants, so changing one leaves the
        /// others as they are.
        /// </summary>
        public const string REV_SERIES_DTL_MSTR = "REV_SERIES_DTL_MSTR";
        public const string VERSION_NO = "VERSION_NO";
    }
}
