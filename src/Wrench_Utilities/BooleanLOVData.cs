namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class BooleanLOVData
    {
        public const string False = "FALSE";
        public const string True = "TRUE";
    }
}
