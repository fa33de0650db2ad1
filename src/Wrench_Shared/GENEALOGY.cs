namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class GENEALOGY
    {
        public const string COLUMN_GENO_KEY = "GENO_KEY";
        public const string COLUMN_OBJECT = "OBJECT";
    }
}
