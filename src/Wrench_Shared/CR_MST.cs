namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class CR_MST
    {
        public const string PRIMARY_KEY = "PRIMARY_KEY";
    }
}
