namespace Wrench_Utilities
{
    /// <summary>
    /// Groups of file and folder operations, named by using directives of the callers; they use no member of them.
    /// </summary>
    public static class CEnumeratorIO
    {
        #region Nested types

        /// <summary>Operations on folders.</summary>
        public static class FolderIO
        {
        }

        /// <summary>Operations on files.</summary>
        public static class FileIO
        {
        }

        #endregion
    }
}
