namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.cs.
    /// </summary>
    public static class VerbosityLevel
    {
        public const string Ping_Admin = "Ping_Admin"; // REVIEW
    }
}
