// Starts the stand-ins for the servers the jobs reach, on this machine, at the ports the host's settings
// name: the satellite file and document servers (SatelliteFileServerUrl, SatelliteDocumentServerUrl: 8081), the
// product's Web API (WebApiBaseUrl: 8080) and the recorder of push, SMS and Exchange sends (ExternalApiUrl.*,
// SmsGatewayUrl: 8082). Our own code; the tests start it in-process, Program starts it as a program of its own.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// The stand-in servers of this process: one HTTP listener per port, each handing its requests to a handler.
    /// </summary>
    public static class CStandIns
    {
        #region Members
        /// <summary>Port of the satellite servers when no setting names one.</summary>
        public const int SATELLITE_PORT = 8081;
        /// <summary>Port of the Web API when no setting names one.</summary>
        public const int WEB_API_PORT = 8080;
        /// <summary>Port of the push, SMS and Exchange recorder when no setting names one.</summary>
        public const int RECORDER_PORT = 8082;

        private static readonly object moLock = new object();
        private static readonly List<HttpListener> moListeners = new List<HttpListener>();
        private static string msRoot;
        #endregion

        #region Public
        /// <summary>
        /// The folder the stand-ins keep their files in: "standins" under the setting FileManagerRoot (the system
        /// temporary folder when unset), unless Start was given one.
        /// </summary>
        public static string RootPath
        {
            get
            {
                if (msRoot == null)
                {
                    string sRoot = ConfigurationManager.AppSettings["FileManagerRoot"];
                    msRoot = Path.Combine(string.IsNullOrWhiteSpace(sRoot) ? Path.Combine(Path.GetTempPath(), "PelvaNix") : sRoot, "standins");
                }
                return msRoot;
            }
        }

        /// <summary>
        /// Starts every stand-in of this process once, at the ports of the host's settings. A port another process
        /// already listens on is left to it (another run's stand-ins answer there).
        /// </summary>
        public static void EnsureStarted()
        {
            Start(null);
        }

        /// <summary>
        /// Starts the stand-ins (once) with their files under sRoot (RootPath when null).
        /// </summary>
        public static void Start(string sRoot)
        {
            lock (moLock)
            {
                if (moListeners.Count > 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(sRoot))
                {
                    msRoot = sRoot;
                }
                Directory.CreateDirectory(RootPath);
                CWebApi oWebApi = new CWebApi();
                CSatelliteServers oSatellites = new CSatelliteServers(Path.Combine(RootPath, "satellite"));
                CRecorder oRecorder = new CRecorder(Path.Combine(RootPath, "records"));
                Listen(PortOf("WebApiBaseUrl", WEB_API_PORT), oWebApi.Handle);
                Listen(PortOf("SatelliteFileServerUrl", SATELLITE_PORT), oSatellites.Handle);
                int iDocumentPort = PortOf("SatelliteDocumentServerUrl", SATELLITE_PORT);
                if (iDocumentPort != PortOf("SatelliteFileServerUrl", SATELLITE_PORT))
                {
                    Listen(iDocumentPort, oSatellites.Handle);
                }
                Listen(PortOf("SmsGatewayUrl", PortOf("ExternalApiUrl.FIREBASE_NOTIFICATION", RECORDER_PORT)), oRecorder.Handle);
            }
        }

        /// <summary>
        /// Stops the listeners of this process.
        /// </summary>
        public static void Stop()
        {
            lock (moLock)
            {
                foreach (HttpListener oListener in moListeners)
                {
                    oListener.Close();
                }
                moListeners.Clear();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// The port of the URL a setting holds, or the given one.
        /// </summary>
        private static int PortOf(string sSetting, int iDefault)
        {
            string sUrl = ConfigurationManager.AppSettings[sSetting];
            return Uri.TryCreate(sUrl ?? string.Empty, UriKind.Absolute, out Uri oUri) ? oUri.Port : iDefault;
        }

        /// <summary>
        /// Listens on the port of this machine and serves each request on the thread pool.
        /// </summary>
        private static void Listen(int iPort, Action<HttpListenerContext> oHandler)
        {
            HttpListener oListener = new HttpListener();
            oListener.Prefixes.Add("http://localhost:" + iPort + "/");
            try
            {
                oListener.Start();
            }
            catch (Exception oException) when (oException is HttpListenerException || oException is System.Net.Sockets.SocketException)
            {
                Console.Error.WriteLine("stand-ins: port " + iPort + " is taken (" + oException.Message + "); the server there answers.");
                return;
            }
            moListeners.Add(oListener);
            Thread oThread = new Thread(() => Serve(oListener, oHandler)) { IsBackground = true, Name = "stand-in " + iPort };
            oThread.Start();
        }

        /// <summary>
        /// Takes requests until the listener closes.
        /// </summary>
        private static void Serve(HttpListener oListener, Action<HttpListenerContext> oHandler)
        {
            while (oListener.IsListening)
            {
                HttpListenerContext oContext;
                try
                {
                    oContext = oListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(oContext, oHandler));
            }
        }

        /// <summary>
        /// Runs the handler; an exception it lets through is answered with status 500 and its text.
        /// </summary>
        private static void Answer(HttpListenerContext oContext, Action<HttpListenerContext> oHandler)
        {
            try
            {
                oHandler(oContext);
            }
            catch (Exception oException)
            {
                try
                {
                    CHttp.Write(oContext, 500, "text/plain", oException.ToString());
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    oContext.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
