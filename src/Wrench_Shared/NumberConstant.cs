namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.GetNumberingTemplateMasterDetails.cs.
    /// </summary>
    public static class NumberConstant
    {
        public const int ONE = 1;
    }
}
