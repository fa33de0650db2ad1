namespace Wrench_Utilities
{
    /// <summary>
    /// Process status codes that a process logs.
    /// </summary>
    public static class CProcessLog
    {
        #region Constants

        /// <summary>The process ran through.</summary>
        public const int SUCCESSFUL = (int)Wrench_Shared.CEnumerator.ReturnCode.Success;

        /// <summary>The process could not run: the namespace (module) it names is not defined.</summary>
        public const int ERR_NAMESPACE_NOT_DEF = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;

        #endregion
    }
}
