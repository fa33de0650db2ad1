namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.ChangeTaskLevel.cs.
    /// </summary>
    public static class CConstantBank
    {
        public const int FunctionFailure = (int)CEnumerator.ReturnCode.Failure;
        public const int InValidValue = -1;
    }
}
