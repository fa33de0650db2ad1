namespace Wrench_Utilities
{
    /// <summary>
    /// Keys of the host's appSettings that CConfiguration reads.
    /// </summary>
    public enum ConfigurationKeys
    {
        /// <summary>"true" when the PPA flow is enabled.</summary>
        IsPPAEnabled,

        /// <summary>"true" when the PPA flow applies to the sub-module.</summary>
        SubModule,
    }
}
