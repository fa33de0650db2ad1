namespace Wrench_Utilities
{
    /// <summary>
    /// Message numbers of the CONFIG module read by the notification configuration checks.
    /// </summary>
    public enum CATempConfigurationConstants
    {
        mecInvalidUserId = 1,
    }
}
