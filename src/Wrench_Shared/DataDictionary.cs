namespace Wrench_Shared
{
    /// <summary>
    /// Names of the tables of the data dictionary, by area, as CDocument.ValidateGetRevisionInfo.cs counts rows in them.
    /// </summary>
    public static class DataDictionary
    {
        #region Document

        /// <summary>The document area.</summary>
        public static class DocumentDictionary
        {
            /// <summary>Its tables.</summary>
            public static class Tables
            {
                public const string DP_LEVEL_DOC = "DP_LEVEL_DOC";
                public const string DOC_INFO = "DOC_INFO";
                public const string LIFECYCLE_STATUS_MASTER = "LIFECYCLE_STATUS_MASTER";
            }
        }

        #endregion

        #region WEMO

        /// <summary>The order (WEMO) area.</summary>
        public static class WEMODictionary
        {
            /// <summary>Its tables.</summary>
            public static class Tables
            {
                public const string ORDER_MASTER = "ORDER_MASTER";
            }
        }

        #endregion
    }
}
