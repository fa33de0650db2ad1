namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateUpdateCR.cs.
    /// </summary>
    public static class DocumentParent
    {
        public const int DOCUMENT_NOT_FOUND = 1;
        public const int Get_REFERENCE_FILE_NOT_EXISTS = 2;
    }
}
