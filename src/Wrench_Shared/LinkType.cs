namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.30.cs.
    /// </summary>
    public static class LinkType
    {
        public const int Basline_Revision = 1;
        public const int Task = 2;
    }
}
