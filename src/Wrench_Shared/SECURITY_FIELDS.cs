namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class SECURITY_FIELDS
    {
        public const string FIELD_DESCR = "DESCR";
    }
}
