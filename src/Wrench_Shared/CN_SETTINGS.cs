namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class CN_SETTINGS
    {
        public const string IS_CR_REQ_PART = "IS_CR_REQ_PART";
    }
}
