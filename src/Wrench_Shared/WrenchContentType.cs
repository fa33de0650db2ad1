namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.33.cs.
    /// </summary>
    public enum WrenchContentType
    {
        CUSTOM = 1,
    }
}
