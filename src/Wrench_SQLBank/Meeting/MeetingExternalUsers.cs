namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of the meeting external user rows (each constant is its column's name).
    /// </summary>
    public static class MeetingExternalUsers
    {
        #region Columns

        /// <summary>Column CREATED_BY.</summary>
        public const string CREATED_BY = "CREATED_BY";
        /// <summary>Column CREATED_ON.</summary>
        public const string CREATED_ON = "CREATED_ON";
        /// <summary>Column EXTERNAL_EMAIL_ID.</summary>
        public const string EXTERNAL_EMAIL_ID = "EXTERNAL_EMAIL_ID";
        /// <summary>Column MEETING_EXT_USER_ID.</summary>
        public const string MEETING_EXT_USER_ID = "MEETING_EXT_USER_ID";
        /// <summary>Column MEETING_ID.</summary>
        public const string MEETING_ID = "MEETING_ID";
        /// <summary>Column USER_TYPE.</summary>
        public const string USER_TYPE = "USER_TYPE";

        #endregion
    }
}
