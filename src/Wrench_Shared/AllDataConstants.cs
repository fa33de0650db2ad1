namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.UpdateDistributionPropertyToChild.cs.
    /// </summary>
    public static class AllDataConstants
    {
        public const string InputMain = "INPUT_MAIN";
        public const string InputTaskDetails = "INPUT_TASK_DETAILS";
        public const int MinInputTablesCount = 1;
    }
}
