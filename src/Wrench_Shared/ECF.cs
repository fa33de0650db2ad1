namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.7.cs.
    /// </summary>
    public static class ECF
    {
        public const int InvalidRequest = 1;
    }
}
