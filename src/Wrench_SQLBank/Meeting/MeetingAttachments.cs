namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of the meeting attachment rows (each constant is its column's name).
    /// </summary>
    public static class MeetingAttachments
    {
        #region Columns

        /// <summary>Column FILE_ID.</summary>
        public const string FILE_ID = "FILE_ID";
        /// <summary>Column MEETING_ID.</summary>
        public const string MEETING_ID = "MEETING_ID";
        /// <summary>Column REMARKS.</summary>
        public const string REMARKS = "REMARKS";

        #endregion
    }
}
