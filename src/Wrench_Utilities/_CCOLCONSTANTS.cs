namespace Wrench_Utilities
{
    /// <summary>
    /// Constant groups named by alias directives of the callers; they use no member of them.
    /// </summary>
    public static class _CCOLCONSTANTS
    {
        #region Nested types

        /// <summary>Groups common to all modules.</summary>
        public static class _COMMON
        {
            /// <summary>Common constants.</summary>
            public static class CONSTANTS
            {
            }

            /// <summary>Constants of the command manager utilities.</summary>
            public static class COMMAND_MANAGER_UTILITIES
            {
            }
        }

        #endregion
    }
}
