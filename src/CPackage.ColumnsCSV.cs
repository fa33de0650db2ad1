/*
 * Holds column-name constants for the package header and the package users history, and each value
 * is the same text as its constant name.
 */
namespace PelvaNix
{
    public partial class CPackage
    {
        #region Column Names

        /// <summary>Columns of the package header (PACKAGE_HDR) that the package operations read and set.</summary>
        public static class CPackageColumnsCSV
        {
            public const string PACKAGE_ID = "PACKAGE_ID";
            public const string PACKAGE_NUMBER = "PACKAGE_NUMBER";
            public const string PACKAGE_CATEGORY = "PACKAGE_CATEGORY";
            public const string VERSION_NO = "VERSION_NO";
            public const string LEAD_REVIEWER = "LEAD_REVIEWER";
            /// <summary>
            /// CreatePackage stores Package.Status.INITIATING here and ClosePackage sets
            /// Package.Status.CLOSED.
            /// </summary>
            public const string STATUS = "STATUS";
            public const string SUBMITTED_ON = "SUBMITTED_ON";
            public const string APPROVED_ON = "APPROVED_ON";
            public const string LAST_EDITED_BY = "LAST_EDITED_BY";
            public const string LAST_EDITED_ON = "LAST_EDITED_ON";
        }

        /// <summary>Columns of the package users (PACKAGE_USERS_HISTORY) that the package operations read and set.</summary>
        public static class CPackagePackageUsersColumnsCSV
        {
            public const string PACKAGE_ID = "PACKAGE_ID";
            /// <summary>
            /// CreatePackage numbers this 1 for the initiator and 2 upward for added users, and
            /// ClosePackage passes it to choose the row it updates.
            /// </summary>
            public const string PACKAGE_SUB_ID = "PACKAGE_SUB_ID";
            public const string VERSION_NO = "VERSION_NO";
            public const string LOGIN_NAME = "LOGIN_NAME";
            public const string TYPE = "TYPE";
            /// <summary>
            /// This column receives Package.Status values on creation (INITIATING,
            /// WAITING_FOR_USER) but UserStatusHistory.RESPONDED on close.
            /// </summary>
            public const string STATUS = "STATUS";
            public const string SEQUENCE = "SEQUENCE";
            public const string PROCESS_ID = "PROCESS_ID";
            /// <summary>
            /// ClosePackage fills this with the same timestamp it writes to the header's
            /// LAST_EDITED_ON.
            /// </summary>
            public const string COMPLETED_ON = "COMPLETED_ON";
        }

        #endregion
    }
}
