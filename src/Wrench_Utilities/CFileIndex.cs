namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CMasterMngr.cs.
    /// </summary>
    public static class CFileIndex
    {
        public enum FileIndexCols
        {
            ORIGINAL_F_NAME = 1,
        }
    }
}
