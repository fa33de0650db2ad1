using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// Module keys the part queries and messages are read under (modSQL.MsgModules.Part).
    /// </summary>
    public static class modSQL
    {
        #region Module keys

        /// <summary>Message and SQL bank modules, by the names the callers use.</summary>
        public static class MsgModules
        {
            /// <summary>The part module.</summary>
            public const CEnumerator.Modules Part = CEnumerator.Modules.PART;
        }

        #endregion
    }
}
