namespace Wrench_Shared
{
    /// <summary>
    /// Names of the input tables, database columns and result columns that the package validations read.
    /// </summary>
    public static class CCore
    {
        /// <summary>Input tables of the package operations and their columns.</summary>
        public static class Input
        {
            /// <summary>The main input table.</summary>
            public static class Main
            {
                public const string TableName = "INPUT_MAIN";
                public const string PackageID = "PACKAGE_ID";
                public const string ProcessID = "PROCESS_ID";
            }

            /// <summary>The documents to detach from a package.</summary>
            public static class PackageDocRemove
            {
                public const string TableName = "INPUT_PACKAGE_DOC_REMOVE";
                public const string IdocID = "IDOC_ID";
            }
        }

        /// <summary>The process details table returned to the caller.</summary>
        public static class Process
        {
            /// <summary>Process details.</summary>
            public static class Details
            {
                public const string TableName = "PROCESS_DETAILS";
            }
        }

        /// <summary>Columns of the package header (PACKAGE_HDR).</summary>
        public static class PackageHdr
        {
            public const string PackageId = "PACKAGE_ID";
            public const string Status = "STATUS";
            public const string VersionNo = "VERSION_NO";
            public const string PackageCategory = "PACKAGE_CATEGORY";
        }

        /// <summary>Columns of the package users history (PACKAGE_USERS_HISTORY).</summary>
        public static class PackageUsers
        {
            public const string PackageId = "PACKAGE_ID";
            public const string VersionNo = "VERSION_NO";
            public const string LoginName = "LOGIN_NAME";
            public const string Status = "STATUS";
            public const string Type = "TYPE";
            public const string Sequence = "SEQUENCE";
            public const string NextSequence = "NEXT_SEQUENCE";
        }

        /// <summary>Counted attachments, by the names the counts are selected as.</summary>
        public static class Attachments
        {
            public const string AppCount = "APP_COUNT";
            public const string DcCount = "DC_COUNT";
        }

        /// <summary>Counts over a package.</summary>
        public static class Package
        {
            public const string DocsCount = "DOCS_COUNT";
        }
    }
}
