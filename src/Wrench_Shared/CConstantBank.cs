namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.12.cs.
    /// </summary>
    public static class CConstantBank
    {
        public const string FunctionFailure = "FunctionFailure"; // REVIEW
        public const int InValidValue = 1; // REVIEW
    }
}
