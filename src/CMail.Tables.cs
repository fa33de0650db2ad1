namespace PelvaNix
{
    public partial class CMail
    {
        #region Consolidated mail table

        /// <summary>Names of the tables CMail builds.</summary>
        public static class Tables
        {
            /// <summary>The consolidated mail details (one row per object and its recipients).</summary>
            public const string CONSOLIDATED_MAIL_DTLS = "CONSOLIDATED_MAIL_DTLS";
        }

        /// <summary>Names of the columns of CONSOLIDATED_MAIL_DTLS.</summary>
        public static class Columns
        {
            public const string PROCESS_ID = "PROCESS_ID";
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string OPERATION_ID = "OPERATION_ID";
            public const string OPERATION_TYPE = "OPERATION_TYPE";
            public const string RECIPIENTS = "RECIPIENTS";
        }

        #endregion
    }
}
