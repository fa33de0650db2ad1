using System.Configuration;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Host settings

        /// <summary>
        /// The address that vendor registration mails also go to as a TO recipient, so that replies reach it
        /// (appSettings ICERespondMailId; empty when not set, and then no such recipient is added).
        /// </summary>
        private static string gsICERespondMailId
        {
            get
            {
                return ConfigurationManager.AppSettings["ICERespondMailId"] ?? string.Empty;
            }
        }

        #endregion
    }
}
