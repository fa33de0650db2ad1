/*
 * Holds enums and one integer constant read by name; each enum starts at 1, so a default enum
 * value of 0 matches no member.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRequestForInformation.GetRFIDetails.cs, CTimeSheet.LogOperation.cs, CUtility.UpdateView.cs.
    /// </summary>
    public static class CGlobal
    {
        public enum MessageCategory
        {
            eUI_Error = 1,
        }
        /// <summary>
        /// Nine members, numbered 1 to 9 in alphabetical order of name.
        /// </summary>
        public enum ResponseDatasetName
        {
            RFI_CONVERSATIONS = 1,
            RFI_CONVERSATION_ATTACHMENTS = 2,
            RFI_DETAILS = 3,
            RFI_FORWARDED_RECIPIENTS = 4,
            RFI_FORWARDS = 5,
            RFI_FORWARD_ATTACHMENTS = 6,
            RFI_OBJECTS = 7,
            RFI_RECIPIENTS = 8,
            RFI_REFFERENCES = 9,
        }
        public const int iIND0 = 0;
    }
}
