namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.106.cs.
    /// </summary>
    public static class AllDataConstants
    {
        public const string InputMain = "InputMain"; // REVIEW
        public const string InputTaskDetails = "InputTaskDetails"; // REVIEW
        public const int MinInputTablesCount = 1; // REVIEW
    }
}
