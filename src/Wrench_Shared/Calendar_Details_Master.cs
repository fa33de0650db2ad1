namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.GetCalendarDetails.cs.
    /// </summary>
    public enum Calendar_Details_Master
    {
        CALENDAR_ID = 1,
    }
}
