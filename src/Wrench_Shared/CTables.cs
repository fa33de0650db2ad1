namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.GetCalendarDetails.cs.
    /// </summary>
    public static class CTables
    {
        public const string CALENDARDETAILS = "CALENDAR_DETAILS";
        public const string PROPERTYGROUPMASTER = "PROPERTY_GROUP_MASTER";
        public const string USER = "USER";
    }
}
