namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.UpdateDistributionPropertyToChild.cs.
    /// </summary>
    public static class MsgIds
    {
        public const int InputTableInsufficient = 1;
        public const int NoInputData = 2;
        public const int UnknownError = 3;
    }
}
