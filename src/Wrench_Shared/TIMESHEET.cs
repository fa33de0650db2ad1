namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTimeSheet.cs.
    /// </summary>
    public static class TIMESHEET
    {
        public enum eMessage
        {
            eDataSetInCorrectFormat = 1,
            eSystemException = 2,
        }
    }
}
