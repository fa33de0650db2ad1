namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class SECURITY_SYSTEM_FIELDS
    {
        public const string DATA_TYPE = "DATA_TYPE";
    }
}
