namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class PersonlFolderTypeId
    {
        public const int AccountStatusUpdate = 1;
        public const int MyEmail = 2;
    }
}
