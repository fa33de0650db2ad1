namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.cs.
    /// </summary>
    public static class VerbosityLevel
    {
        public const int Ping_Admin = 1;
    }
}
