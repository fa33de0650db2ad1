namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.13.cs.
    /// </summary>
    public static class NumberConstant
    {
        public const int ONE = 1;
    }
}
