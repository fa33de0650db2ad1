namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Database Object Names

        /// <summary>Names of the database objects (tables and columns) that the package pieces read by name.</summary>
        public static class DBONames
        {
            /// <summary>Tables named through the schema alias (DBO).</summary>
            public static class Schema
            {
                public const string PackageHdr = "PACKAGE_HDR";
            }

            /// <summary>Tables.</summary>
            public static class Tables
            {
                public const string PackageUsersHistory = "PACKAGE_USERS_HISTORY";
            }

            /// <summary>Columns and select-list expressions.</summary>
            public static class Fields
            {
                public const string Status = "STATUS";
                public const string VersionNo = "VERSION_NO";
                public const string PackageCategory = "PACKAGE_CATEGORY";
                public const string PackageSubID = "PACKAGE_SUB_ID";
                public const string Type = "TYPE";
                public const string Sequence = "SEQUENCE";
                public const string NextSequence = "NEXT_SEQUENCE";
                // The count column the attachment count (BizLogicNew #2) gives: selected by name (the submit aliases it) and read back
                // by name (the approval reads the field itself), which an unnamed COUNT(*) cannot be
                public const string Count = "COUNT";
            }
        }

        #endregion
    }
}
