namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of the meeting agenda rows (each constant is its column's name).
    /// </summary>
    public static class MeetingAgenda
    {
        #region Columns

        /// <summary>Column AGENDA_ID.</summary>
        public const string AGENDA_ID = "AGENDA_ID";
        /// <summary>Column DESCRIPTION.</summary>
        public const string DESCRIPTION = "DESCRIPTION";
        /// <summary>Column MEETING_ID.</summary>
        public const string MEETING_ID = "MEETING_ID";
        /// <summary>Column SL_NO.</summary>
        public const string SL_NO = "SL_NO";

        #endregion
    }
}
