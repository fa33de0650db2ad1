/*
 * Four small enums, each starting at 1, so a number alone does not tell them apart: Assigned,
 * Accepted, GeneralComments and CR_ERROR all hold 1.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.AcceptRequest.cs.
    /// </summary>
    public static class ChMessages
    {
        public enum ActivityAssignedStatus
        {
            Assigned = 1,
        }
        public enum ChangeRequestStatus
        {
            Accepted = 1,
        }
        public enum CommentTypes
        {
            GeneralComments = 1,
        }
        public enum MessageCodes
        {
            CR_ERROR = 1,
            INSUFF_PARMS = 2,
            NO_CHANGEREQUESTS = 3,
        }
    }
}
