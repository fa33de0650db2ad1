namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.2.cs.
    /// </summary>
    public static class SECURITY_MESSAGES
    {
        public const int SECURITY_ACCESS_DENIED = 1;
    }
}
