namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.GetCalendarDetails.cs.
    /// </summary>
    public enum User_Master
    {
        LOGIN_NAME = 1,
    }
}
