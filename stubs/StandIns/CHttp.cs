// Part of the stand-in servers: reading a request's body and writing an answer. Our own code.
using System.IO;
using System.Net;
using System.Text;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// Small helpers over HttpListenerContext.
    /// </summary>
    internal static class CHttp
    {
        /// <summary>
        /// The request body as text (UTF-8 unless the request names another encoding).
        /// </summary>
        public static string ReadBody(HttpListenerContext oContext)
        {
            using (StreamReader oReader = new StreamReader(oContext.Request.InputStream, oContext.Request.ContentEncoding ?? Encoding.UTF8))
            {
                return oReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Answers with a status and a text.
        /// </summary>
        public static void Write(HttpListenerContext oContext, int iStatus, string sContentType, string sText)
        {
            Write(oContext, iStatus, sContentType + "; charset=utf-8", Encoding.UTF8.GetBytes(sText ?? string.Empty));
        }

        /// <summary>
        /// Answers with a status and bytes.
        /// </summary>
        public static void Write(HttpListenerContext oContext, int iStatus, string sContentType, byte[] abBody)
        {
            oContext.Response.StatusCode = iStatus;
            oContext.Response.ContentType = sContentType;
            oContext.Response.ContentLength64 = abBody.Length;
            oContext.Response.OutputStream.Write(abBody, 0, abBody.Length);
        }
    }
}
