namespace PelvaNix
{
    public partial class CUtility
    {
        #region DBQueryID

        /// <summary>
        /// Numbers of the Utilities bank queries and names of the fields that CSecurity reads through CUtility.
        /// </summary>
        public static class DBQueryID
        {
            /// <summary>Utilities bank queries of object and property security.</summary>
            public enum Security_QUERY
            {
                USER_SEC_OBJECT_DTL_DELETE = 101,
                PROPERTY_SEC_USER = 102,
                PROPERTY_SEC_GROUOP = 103,
            }

            /// <summary>The property master's language table.</summary>
            public static class uft_PROPERTY_MASTER_LANG
            {
                /// <summary>Its fields.</summary>
                public static class Field
                {
                    public const string DISPLAY_FIELD_NAME = "DISPLAY_FIELD_NAME";
                }
            }
        }

        #endregion
    }
}
