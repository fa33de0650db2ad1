/*
 * Holds seven int constants, numbered 1 through 7 in name order; as const fields their values are
 * compiled into each caller, so changing one needs those callers rebuilt.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.FlushCRWorkflow.cs.
    /// </summary>
    public static class ECQ
    {
        public const int CHECK_CR_WO = 1;
        public const int FLUSH_CR = 2;
        public const int GetCRInfo = 3;
        public const int GetCRObjects = 4;
        public const int GetCRObjectsList = 5;
        public const int GetCRTypeCategoryUsages = 6;
        public const int GetDocumentAllowMultRev = 7;
    }
}
