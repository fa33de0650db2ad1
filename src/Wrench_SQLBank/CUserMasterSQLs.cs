namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMaster.ManageTimeSheetApprovers.cs.
    /// </summary>
    public static class CUserMasterSQLs
    {
        public enum UserMasterSQLsEnum
        {
            GetTimeSheetApproversNames = 1,
            GetTimeSheetExistingUsers = 2,
            TimesheetApprovers = 3,
            ValidateUserApprovers = 4,
        }
    }
}
