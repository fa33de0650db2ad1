namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Enumerations

        /// <summary>Numbers of the client queries of module BIZLOGIC read by CProjects.GetSchemaManageTimesheetActivity.cs (meeting boards, project calendar).</summary>
        public enum BizlogicClientSQLType
        {
            GET_COUNT_EXISTED_MOM_BOARD = 9201,
            GET_COUNT_EXISTED_ACTIVITIES = 9202,
        }

        /// <summary>Numbers of the queries of module ACTIVITY read by CProjects.GetSchemaManageTimesheetActivity.cs.</summary>
        public enum ActivitySQLType
        {
            GET_COUNT_ACTIVITY = 9201,
        }

        /// <summary>Numbers of the queries of module MEETING read by CProjects.GetSchemaManageTimesheetActivity.cs.</summary>
        public enum MeetingSQLTypes
        {
            GET_COUNT_MOM_BOARD_BY_CODES = 9201,
        }

        #endregion
    }
}
