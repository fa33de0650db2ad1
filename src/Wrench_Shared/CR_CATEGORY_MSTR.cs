namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class CR_CATEGORY_MSTR
    {
        public const string PRIMARY_KEY = "PRIMARY_KEY";
    }
}
