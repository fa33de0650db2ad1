// Stand-in for the Paperless library's System.Paperless.Paperless (not served here). Our own code, written from its
// caller (CMail.ProcessMailReply.cs, which hands it the output XML files of a mail reply).
using System.Configuration;
using System.IO;
using System.Net;

namespace System.Paperless
{
    /// <summary>
    /// Moves the output files of the paperless process into the host's file store.
    /// </summary>
    public class Paperless
    {
        /// <summary>
        /// Copies the file at sUrl (a local path, or a file/http(s) URL) into the Paperless folder under the host's
        /// FileManagerRoot (the temp folder when that is not set), keeping its file name.
        /// </summary>
        public void transferPaperlessFile(string sUrl)
        {
            string sRoot = ConfigurationManager.AppSettings["FileManagerRoot"];
            string sFolder = Path.Combine(string.IsNullOrEmpty(sRoot) ? Path.GetTempPath() : sRoot, "Paperless");
            Directory.CreateDirectory(sFolder);
            Uri oUri = new Uri(sUrl, UriKind.RelativeOrAbsolute);
            string sTarget = Path.Combine(sFolder, Path.GetFileName(oUri.IsAbsoluteUri ? oUri.LocalPath : sUrl));
            using (WebClient oClient = new WebClient())
            {
                oClient.DownloadFile(oUri.IsAbsoluteUri ? oUri : new Uri(Path.GetFullPath(sUrl)), sTarget);
            }
        }
    }
}
