namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyTransmittal.cs.
    /// </summary>
    public enum WrenchContentType
    {
        CUSTOM = 1,
    }
}
