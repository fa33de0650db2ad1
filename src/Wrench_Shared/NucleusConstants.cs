namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ValidateDocumentSearch.cs.
    /// </summary>
    public static class NucleusConstants
    {
        public const int ZERO = 0;
    }
}
