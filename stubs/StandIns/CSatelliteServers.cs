// Stands in for the product's satellite servers: the SOAP services FileManager.asmx and Document.asmx that
// the proxies in src/WrenchSatelliteFileServer and src/WrenchSatelliteDocumentServer call, and the files of their
// temporary folders, which other servers fetch over HTTP. One listener serves any number of servers: the part of the
// URL before the service's name names the server ("http://localhost:8081/2/WrenchENTService.asmx" is server "2", whose
// files are in the folder "2" under the root). The settings' URLs, without a part, are this machine's own server: its
// files are the library's (the folder of FileManagerRoot, its temporary folder the library's), so that the file URLs
// the library's file manager makes for its temporary files ("<server>/TEMP/<name>") are served. Our own code.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// Routes the requests of the satellite servers' port.
    /// </summary>
    internal sealed class CSatelliteServers
    {
        #region Members
        /// <summary>The URL segment of a server's temporary folder (the one the library's file manager uses).</summary>
        public const string TEMP_SEGMENT = "TEMP";

        private static readonly CSoapEndpoint moFileEndpoint = new CSoapEndpoint(typeof(CFileManagerService));
        private static readonly CSoapEndpoint moDocumentEndpoint = new CSoapEndpoint(typeof(CDocumentService));
        private readonly ConcurrentDictionary<string, CFileManagerService> moFileServices = new ConcurrentDictionary<string, CFileManagerService>(StringComparer.OrdinalIgnoreCase);
        private readonly string msRoot;
        #endregion

        #region Constructor
        /// <summary>
        /// Servers whose folders are under sRoot.
        /// </summary>
        public CSatelliteServers(string sRoot)
        {
            msRoot = sRoot;
            Directory.CreateDirectory(msRoot);
        }
        #endregion

        #region Public
        /// <summary>
        /// The folder of a server (made when missing).
        /// </summary>
        public string ServerFolder(string sServer)
        {
            string sFolder = string.IsNullOrEmpty(sServer) ? Wrench_FileManager.CFileManager.RootPath : Path.Combine(msRoot, sServer.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        /// <summary>
        /// The temporary folder of a server (made when missing), without a separator at its end.
        /// </summary>
        public string TempFolder(string sServer)
        {
            if (string.IsNullOrEmpty(sServer))
            {
                Wrench_Shared.CBaton oBaton = new Wrench_Shared.CBaton();
                return new Wrench_FileManager.CFileManager(ref oBaton).GetTempFilePath().TrimEnd(Path.DirectorySeparatorChar);
            }
            string sFolder = Path.Combine(ServerFolder(sServer), TEMP_SEGMENT);
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        /// <summary>
        /// The local file of a URL that names a file of a server's temporary folder here, or null.
        /// </summary>
        public string LocalFileOfUrl(string sUrl)
        {
            if (!Uri.TryCreate(sUrl ?? string.Empty, UriKind.Absolute, out Uri oUri) || !oUri.Scheme.StartsWith(Uri.UriSchemeHttp) || !oUri.IsLoopback)
            {
                return null;
            }
            string[] asSegments = Uri.UnescapeDataString(oUri.AbsolutePath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int iTemp = Array.FindIndex(asSegments, s => s.Equals(TEMP_SEGMENT, StringComparison.OrdinalIgnoreCase));
            if (iTemp < 0 || iTemp == asSegments.Length - 1)
            {
                return null;
            }
            return Path.Combine(TempFolder(string.Join("/", asSegments.Take(iTemp))), string.Join(Path.DirectorySeparatorChar.ToString(), asSegments.Skip(iTemp + 1)));
        }

        /// <summary>
        /// Serves a request: a SOAP call of a server's FileManager.asmx or Document.asmx, or the GET of a file of a
        /// server's temporary folder.
        /// </summary>
        public void Handle(HttpListenerContext oContext)
        {
            string sPath = Uri.UnescapeDataString(oContext.Request.Url.AbsolutePath).Trim('/');
            string sName = sPath.Contains('/') ? sPath.Substring(sPath.LastIndexOf('/') + 1) : sPath;
            string sServer = sPath.Length > sName.Length ? sPath.Substring(0, sPath.Length - sName.Length - 1) : string.Empty;
            if (oContext.Request.HttpMethod == "GET")
            {
                string sFile = LocalFileOfUrl(oContext.Request.Url.GetLeftPart(UriPartial.Path));
                if (sFile == null || !File.Exists(sFile))
                {
                    CHttp.Write(oContext, 404, "text/plain", "No such file here: " + sPath);
                    return;
                }
                CHttp.Write(oContext, 200, "application/octet-stream", File.ReadAllBytes(sFile));
                return;
            }
            if (sName.Equals("FileManager.asmx", StringComparison.OrdinalIgnoreCase))
            {
                string sBase = oContext.Request.Url.GetLeftPart(UriPartial.Authority) + "/" + (sServer.Length > 0 ? sServer + "/" : string.Empty);
                moFileEndpoint.Handle(oContext, moFileServices.GetOrAdd(sServer, s => new CFileManagerService(this, s, sBase)));
            }
            else if (sName.Equals("Document.asmx", StringComparison.OrdinalIgnoreCase))
            {
                // The library runs the call as the server of the URL, on that server's folder.
                Wrench_FileManager.CFileManager.ServerRoot = sServer.Length > 0 ? ServerFolder(sServer) : null;
                try
                {
                    moDocumentEndpoint.Handle(oContext, new CDocumentService());
                }
                finally
                {
                    Wrench_FileManager.CFileManager.ServerRoot = null;
                }
            }
            else
            {
                CHttp.Write(oContext, 404, "text/plain", "The satellite stand-in serves FileManager.asmx and Document.asmx, not " + sPath);
            }
        }
        #endregion
    }
}
