/*
 * Seven table-name texts for lifecycle management: an ADD_, REMOVE_ and UPDATE_ name for each of
 * LCS and TIMESHEET_USERS, plus INPUT_MAIN. Every text equals its constant's name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageLifecycle.cs.
    /// </summary>
    public static class CTablenames
    {
        public const string ADD_LCS = "ADD_LCS";
        public const string ADD_TIMESHEET_USERS = "ADD_TIMESHEET_USERS";
        public const string INPUT_MAIN = "INPUT_MAIN";
        public const string REMOVE_LCS = "REMOVE_LCS";
        public const string REMOVE_TIMESHEET_USERS = "REMOVE_TIMESHEET_USERS";
        public const string UPDATE_LCS = "UPDATE_LCS";
        public const string UPDATE_TIMESHEET_USERS = "UPDATE_TIMESHEET_USERS";
    }
}
