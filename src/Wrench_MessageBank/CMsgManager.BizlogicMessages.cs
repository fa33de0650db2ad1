namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        #region Enumerations

        /// <summary>Numbers of the messages of module BIZLOGIC read by CProjects.GetSchemaManageTimesheetActivity.cs.</summary>
        public enum BizlogicMessages
        {
            BIZLOGIC_EXCEPTION_UNKNOWN = 9201,
            BIZLOGIC_INSUFFICIENT_INFORMATION = 9202,
            BIZLOGIC_DUPLICATE_CODE = 9203,
            BIZLOGIC_DUPLICATE_ID = 9204,
            BIZLOGIC_INCORRECT_CODE = 9205,
            BIZLOGIC_INCORRECT_ID = 9206,
            BIZLOGIC_ITEM_NOT_FOUND = 9207,
        }

        /// <summary>Numbers of the messages of module PROJECT_CALENDAR read by CProjects.GetSchemaManageTimesheetActivity.cs.</summary>
        public enum ProjectCalendarMessages
        {
            PROJECT_CALENDAR_FAILED_VALIDATION = 1,
            PROJECT_CALENDAR_FAILED_TO_RETRIEVE_RECORD = 2,
        }

        #endregion
    }
}
