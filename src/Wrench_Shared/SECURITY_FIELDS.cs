namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.2.cs.
    /// </summary>
    public static class SECURITY_FIELDS
    {
        public const string FIELD_DESCR = "DESCR";
    }
}
