namespace Wrench_Messages
{
    /// <summary>
    /// Message bank numbers of the business logic, by area (the meeting area is read by CMeeting.ManageMeetingTypeOperationLink.cs).
    /// </summary>
    public static class auiBizLogic
    {
        /// <summary>Meeting messages.</summary>
        public static class Meeting
        {
            /// <summary>Numbers of the meeting messages in the MEETING_MODULE message bank.</summary>
            public enum aui_MeetingMessages
            {
                resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MISSING_DATA = 1301,
                resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_TEMPLATE_TYPE_DUPLICATE_FOUND = 1302,
                resMC_MANAGE_MEETING_INVALID_OPERATION_ID = 1303,
                resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MEETING_TYPE_INVALID = 1304,
                resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_TEMPLATE_INVALID = 1305,
                resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_EXCEPTION = 1306,
            }
        }
    }
}
