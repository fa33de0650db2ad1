using Wrench_Shared;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region NullInteger

        /// <summary>The integer that stands for "none" (an unplaced message line, column or row; no object type).</summary>
        public const int NullInteger = CMessage.UNASSIGNED;

        #endregion NullInteger
    }
}
