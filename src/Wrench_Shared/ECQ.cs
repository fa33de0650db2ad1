namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.7.cs.
    /// </summary>
    public static class ECQ
    {
        public const int CHECK_CR_WO = 1; // REVIEW
        public const int FLUSH_CR = 2; // REVIEW
        public const int GetCRInfo = 3; // REVIEW
        public const int GetCRObjects = 4; // REVIEW
        public const int GetCRObjectsList = 5; // REVIEW
        public const int GetCRTypeCategoryUsages = 6; // REVIEW
        public const int GetDocumentAllowMultRev = 7; // REVIEW
    }
}
