using System.Configuration;

namespace Wrench_Utilities
{
    /// <summary>
    /// Reads the host's appSettings.
    /// </summary>
    public static class CConfiguration
    {
        #region Methods

        /// <summary>
        /// The value of a setting (the key's name in appSettings); empty when it is not set.
        /// </summary>
        public static string GetValue(ConfigurationKeys eKey)
        {
            return ConfigurationManager.AppSettings[eKey.ToString()] ?? string.Empty;
        }

        #endregion
    }
}
