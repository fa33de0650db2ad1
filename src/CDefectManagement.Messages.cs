using System.Runtime.CompilerServices;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region Message numbers and location
        /// <summary>
        /// Message numbers of the defect-management message bank read by the snag process.
        /// </summary>
        private enum Sec43Msgs
        {
            S_ERROR = 1,
            E_INPUT_INVALID = 2,
            W_SNAG_NOTAVAIL = 3,
        }

        /// <summary>
        /// Query numbers of the defect-management SQL bank read by the issue removal; the two
        /// spellings of the assignee queries are two queries: getAssignedToUser/getAssignedToRole
        /// read the users told of the removal, GetAssignedToUser/GetAssignedToRole run in its delete batch.
        /// </summary>
        private enum CSQLFiles
        {
            ValidateRemoveIssue = 201,
            GetAssignedToUser = 202,
            getAssignedToUser = 215,
            GetAssignedToRole = 203,
            getAssignedToRole = 216,
            getCreatedBy = 204,
            GetIssueFile = 205,
            GetIssueFileTrans = 206,
            GetMailList = 207,
            GetMailInternal = 208,
            GetMailExtenalRecipients = 209,
            GetMailExtenalOthers = 210,
            GetMailExtenalRoles = 211,
            GetMailExtenalUsers = 212,
            GetNotificationStatus = 213,
            GetCreatedByName = 214,
        }

        /// <summary>
        /// The notification type of defect management (the notification settings it reads).
        /// </summary>
        private enum NotificationType
        {
            DEFECT_MANAGEMENT = 3,
        }

        /// <summary>
        /// The mail operation of defect-management issue mails.
        /// </summary>
        private enum MailModule
        {
            DefectManagement = (int)CEnumerator.Mail.Operations.DefectManagement_Issues,
        }

        /// <summary>
        /// Object types the operation log records issue operations under.
        /// </summary>
        private enum SysOperation
        {
            IssueRemoved = (int)CEnumerator.Objects.IssueList,
        }

        /// <summary>
        /// The source file of the caller, given as the location of a message.
        /// </summary>
        /// <param name="sFilePath">Filled in by the compiler.</param>
        /// <returns>The caller's source file path.</returns>
        private static string FilePath([CallerFilePath] string sFilePath = "")
        {
            return sFilePath;
        }
        #endregion
    }
}
