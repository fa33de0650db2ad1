namespace Wrench_Sqls
{
    /// <summary>
    /// SQL bank numbers of the business logic, by area (the meeting area is read by CMeeting.ManageMeetingTypeOperationLink.cs).
    /// </summary>
    public static class auiBizLogic
    {
        /// <summary>Meeting queries.</summary>
        public static class Meeting
        {
            /// <summary>Numbers of the meeting queries in the MEETING_MODULE SQL bank.</summary>
            public enum aui_MeetingSQLs
            {
                sqlMC_GET_MISSING_MEETING_TYPE = 1301,
                sqlMC_GET_MISSING_MAIL_TEMPLATE_TYPE = 1302,
                sqlMC_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_DELETE = 1303,
            }
        }
    }
}
