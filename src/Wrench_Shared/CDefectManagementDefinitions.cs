/*
 * Holds query identifiers for an NCR group and its closure, notifier and resolver users, and
 * operation kinds whose numbers come from CEnumerator.DataModel.Operation.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.ValidateUpdateNCRGroup.cs.
    /// </summary>
    public static class CDefectManagementDefinitions
    {
        public enum DefectManagementSqlIdentifier
        {
            GET_NCR_GROUP_BY_ID = 1,
            GET_NCR_GROUP_CLOSURE_BY_USER_ID = 2,
            GET_NCR_GROUP_NOTIFIER_BY_USER_ID = 3,
            GET_NCR_GROUP_RESOLVER_BY_USER_ID = 4,
        }
        /// <summary>
        /// Each member takes its number from a CEnumerator.DataModel.Operation member, so casting
        /// either to int gives the same value, and renumbering that enum renumbers these too.
        /// </summary>
        public enum OperationType
        {
            // ValidateUpdateNCRGroup checks the users UpdateNCRGroup then adds and removes (CEnumerator.DataModel.Operation).
            CC = CEnumerator.DataModel.Operation.Removed,
            CLOSE_NOTIFICATION = CEnumerator.DataModel.Operation.ClosureUserAdded,
            FUTURE_CLOSE_NOTIFICATION = CEnumerator.DataModel.Operation.ClosureUserRemoved,
            NOTIFICATION = CEnumerator.DataModel.Operation.NotificationUserRemoved,
            REJECT_NOTIFICATION = CEnumerator.DataModel.Operation.NotificationUserAdded,
            RESOLVE = CEnumerator.DataModel.Operation.Added,
        }
    }
}
