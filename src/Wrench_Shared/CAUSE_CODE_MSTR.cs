namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class CAUSE_CODE_MSTR
    {
        public const string COLUMN_CAUSE_CODE = "CAUSE_CODE";
        public const string PRIMARY_KEY = COLUMN_CAUSE_CODE;
    }
}
