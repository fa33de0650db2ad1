namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPackage.10.cs.
    /// </summary>
    public static class FilterType
    {
        public const int Main = 1;
    }
}
