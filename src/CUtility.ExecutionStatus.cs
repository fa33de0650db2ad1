using Wrench_Shared;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Enums
        /// <summary>
        /// Outcome of a call, as set on the baton's ProcessStatus (the ReturnCode numbers).
        /// </summary>
        public enum ExecutionStatus
        {
            Success = (int)CEnumerator.ReturnCode.Success,
            Failure = (int)CEnumerator.ReturnCode.Failure,
        }
        #endregion
    }
}
