namespace Wrench_Shared
{
    /// <summary>
    /// Constants shared by the business files (CProjects.ManageResource.cs).
    /// </summary>
    public static partial class CFileConstants
    {
        /// <summary>The empty text: no source, no value.</summary>
        public const string C_EMPTY = "";
    }
}
