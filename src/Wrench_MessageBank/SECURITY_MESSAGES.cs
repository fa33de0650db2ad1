namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class SECURITY_MESSAGES
    {
        public const int SECURITY_ACCESS_DENIED = 1;
    }
}
