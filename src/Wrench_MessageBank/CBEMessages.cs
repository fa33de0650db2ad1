/*
 * Integer message numbers 1 to 6, assigned in the order the names are listed.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CProjects.RemoveOrderLifecycleDistributionOption.cs.
    /// </summary>
    public static class CBEMessages
    {
        /// <summary>
        /// Const values are compiled into their callers, so changing a number means rebuilding
        /// those callers.
        /// </summary>
        public const int LCS_DISTRIBUTION_LIST_MISS = 1;
        public const int LCS_GRP_MISS = 2;
        public const int LCS_USR_MISS = 3;
        public const int LIFECYCLE_STATUS_NOT_EXISTS = 4;
        public const int RECORD_NOT_EXISTS = 5;
        public const int VALIDATION_FAILED = 6;
    }
}
