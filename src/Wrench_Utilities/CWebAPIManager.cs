using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Calls Web APIs with JSON: the product's own (routes under the setting WebApiBaseUrl) and external ones.
    /// </summary>
    public class CWebAPIManager
    {
        #region Constants

        /// <summary>appSettings key of the base URL of the product's Web API.</summary>
        public const string BASE_URL_SETTING = "WebApiBaseUrl";

        #endregion

        #region Fields

        /// <summary>The session; its token goes with each call.</summary>
        private CBaton moBaton;

        /// <summary>The external API this manager calls (-1: the product's own).</summary>
        private int miExternalApi = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// A manager for the product's Web API.
        /// </summary>
        public CWebAPIManager(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// A manager for an external API.
        /// </summary>
        /// <param name="iExternalApi">Which external API.</param>
        public CWebAPIManager(int iExternalApi, ref CBaton roBaton)
        {
            miExternalApi = iExternalApi;
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Posts a request as JSON to a route of the product's Web API and reads the JSON answer.
        /// </summary>
        /// <param name="sRoute">Route under the base URL, e.g. "Xchange/GetXchangeInbox".</param>
        /// <param name="oRequest">The request.</param>
        public TResponse Post<TRequest, TResponse>(string sRoute, TRequest oRequest)
        {
            string sBaseUrl = ConfigurationManager.AppSettings[BASE_URL_SETTING];
            if (string.IsNullOrEmpty(sBaseUrl))
            {
                throw new ConfigurationErrorsException("The setting " + BASE_URL_SETTING + " is not set.");
            }
            return PostExternal<TRequest, TResponse>(sBaseUrl.TrimEnd('/') + "/" + sRoute.TrimStart('/'), oRequest);
        }

        /// <summary>
        /// Posts a request as JSON to a URL and reads the JSON answer. A relative URL is taken under the base URL of this
        /// manager's external API, the setting "ExternalApiUrl." and the API's name (e.g. ExternalApiUrl.FIREBASE_NOTIFICATION).
        /// </summary>
        public TResponse PostExternal<TRequest, TResponse>(string sUrl, TRequest oRequest)
        {
            if (miExternalApi > 0 && !Uri.IsWellFormedUriString(sUrl, UriKind.Absolute))
            {
                string sSetting = "ExternalApiUrl." + (CEnumerator.ExternalApi)miExternalApi;
                string sBaseUrl = ConfigurationManager.AppSettings[sSetting];
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    throw new ConfigurationErrorsException("The setting " + sSetting + " is not set.");
                }
                sUrl = sBaseUrl.TrimEnd('/') + "/" + sUrl.TrimStart('/');
            }
            using (WebClient oClient = MakeClient())
            {
                oClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                string sAnswer = oClient.UploadString(sUrl, "POST", JsonConvert.SerializeObject(oRequest));
                return JsonConvert.DeserializeObject<TResponse>(sAnswer);
            }
        }

        /// <summary>
        /// Calls a URL with GET and returns the answer text.
        /// </summary>
        public string ExecuteAPI(string sUrl)
        {
            using (WebClient oClient = MakeClient())
            {
                return oClient.DownloadString(sUrl);
            }
        }

        /// <summary>
        /// A client in UTF-8 that carries the session token.
        /// </summary>
        private WebClient MakeClient()
        {
            WebClient oClient = new WebClient { Encoding = Encoding.UTF8 };
            if (!string.IsNullOrEmpty(moBaton?.msToken))
            {
                oClient.Headers["Token"] = moBaton.msToken;
            }
            return oClient;
        }

        #endregion
    }
}
