/*
 * Nine consecutive statement numbers, 20256 to 20264, for updating, fetching and removing custom
 * UI views and their details, users, groups, files and properties.
 */
using System;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>SQL numbers of the custom UI views (bank Modules.UTILITY).</summary>
        public enum SQLBankUtility
        {
            RemovePropertyFromCUIView = 20256,
            UpdateCUIView = 20257,
            GetCUIViewByID = 20258,
            RemoveCustomUIViewDtl = 20259,
            RemovePropertyFromCUIViewDtl = 20260,
            RemoveCustomUIViewUsers = 20261,
            RemoveCustomUIViewGroup = 20262,
            RemoveCustomUIViewFile = 20263,
            /// <summary>
            /// A member added after this one without its own value would take 20265.
            /// </summary>
            RemoveCustomUIView = 20264,
        }
    }
}
