namespace Wrench_SQLBank
{
    /// <summary>
    /// Column names of the meeting user rows (each constant is its column's name).
    /// </summary>
    public static class MeetingUsers
    {
        #region Columns

        /// <summary>Column ACKNOWLEDGE_ON.</summary>
        public const string ACKNOWLEDGE_ON = "ACKNOWLEDGE_ON";
        /// <summary>Column BOARD_ID.</summary>
        public const string BOARD_ID = "BOARD_ID";
        /// <summary>Column COMMENTS.</summary>
        public const string COMMENTS = "COMMENTS";
        /// <summary>Column CREATED_BY.</summary>
        public const string CREATED_BY = "CREATED_BY";
        /// <summary>Column CREATED_ON.</summary>
        public const string CREATED_ON = "CREATED_ON";
        /// <summary>Column LOGIN_NAME.</summary>
        public const string LOGIN_NAME = "LOGIN_NAME";
        /// <summary>Column MEETING_ID.</summary>
        public const string MEETING_ID = "MEETING_ID";
        /// <summary>Column STATUS.</summary>
        public const string STATUS = "STATUS";
        /// <summary>Column USER_TYPE.</summary>
        public const string USER_TYPE = "USER_TYPE";

        #endregion
    }
}
