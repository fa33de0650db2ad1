using System.Configuration;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Configuration of this server's outgoing calls.
    /// </summary>
    public class CConfigurator
    {
        #region Constants

        /// <summary>appSettings key of the proxy address (empty: no proxy).</summary>
        public const string PROXY_SERVER_SETTING = "ProxyServer";

        /// <summary>appSettings key of the proxy user.</summary>
        public const string PROXY_USER_SETTING = "ProxyUserName";

        /// <summary>appSettings key of the proxy password.</summary>
        public const string PROXY_PASSWORD_SETTING = "ProxyPassword";

        #endregion

        #region Fields

        /// <summary>The session.</summary>
        private CBaton moBaton;

        #endregion

        #region Constructors

        /// <summary>
        /// A configurator for the session.
        /// </summary>
        public CConfigurator(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The proxy that outgoing calls go through, from the host's settings; all three are empty when there is none.
        /// </summary>
        /// <param name="rsProxyServer">Receives the proxy address.</param>
        /// <param name="rsUserName">Receives the proxy user.</param>
        /// <param name="rsPassword">Receives the proxy password.</param>
        public void GetProxyDetails(ref string rsProxyServer, ref string rsUserName, ref string rsPassword)
        {
            rsProxyServer = ConfigurationManager.AppSettings[PROXY_SERVER_SETTING] ?? string.Empty;
            rsUserName = ConfigurationManager.AppSettings[PROXY_USER_SETTING] ?? string.Empty;
            rsPassword = ConfigurationManager.AppSettings[PROXY_PASSWORD_SETTING] ?? string.Empty;
        }

        #endregion
    }
}
