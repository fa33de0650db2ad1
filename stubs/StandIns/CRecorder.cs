// Stands in for the outside services that only receive what the jobs send: the push service of
// CNotifications.SendMobileNotification (the external API FIREBASE_NOTIFICATION, "fcm/send" under the setting
// ExternalApiUrl.FIREBASE_NOTIFICATION), the SMS gateway of CNotifications.SendSMSUsingGupShup (the setting
// SmsGatewayUrl) and Exchange's EWS endpoint, to which the EWS stand-in in stubs/ posts its CreateItem (the mail
// settings' EWS_SERVER_URL). A plain stand-in: every request is accepted and recorded, one file a request
// ("<time>-<kind>.txt", the kind the first part of its path: push, sms, ews...) with its method, URL, headers and body,
// in the folder "records" under the stand-ins' root; it answers as each caller reads success: a ProcessResponse of
// status 1 to push, a text with "success" to SMS, a CreateItem answer of class Success to EWS. Our own code.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// Records what is sent to it.
    /// </summary>
    internal sealed class CRecorder
    {
        #region Members
        private static int miCount;
        private readonly string msFolder;
        #endregion

        #region Constructor
        /// <summary>
        /// A recorder writing into sFolder.
        /// </summary>
        public CRecorder(string sFolder)
        {
            msFolder = sFolder;
            Directory.CreateDirectory(msFolder);
        }
        #endregion

        #region Public
        /// <summary>
        /// Records the request and answers it.
        /// </summary>
        public void Handle(HttpListenerContext oContext)
        {
            HttpListenerRequest oRequest = oContext.Request;
            string sBody = CHttp.ReadBody(oContext);
            string sKind = oRequest.Url.AbsolutePath.Trim('/').Split('/').FirstOrDefault(s => s.Length > 0) ?? "root";
            StringBuilder oRecord = new StringBuilder();
            oRecord.AppendLine(oRequest.HttpMethod + " " + oRequest.RawUrl);
            foreach (string sHeader in oRequest.Headers.AllKeys)
            {
                oRecord.AppendLine(sHeader + ": " + oRequest.Headers[sHeader]);
            }
            oRecord.AppendLine();
            oRecord.Append(sBody);
            string sName = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref miCount).ToString("D4") + "-"
                           + new string(sKind.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray()) + ".txt";
            File.WriteAllText(Path.Combine(msFolder, sName), oRecord.ToString());

            if (sBody.Contains("CreateItem"))
            {
                CHttp.Write(oContext, 200, "text/xml",
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                    + "<m:CreateItemResponse xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"><m:ResponseMessages>"
                    + "<m:CreateItemResponseMessage ResponseClass=\"Success\"><m:ResponseCode>NoError</m:ResponseCode></m:CreateItemResponseMessage>"
                    + "</m:ResponseMessages></m:CreateItemResponse></s:Body></s:Envelope>");
            }
            else if (oRequest.HttpMethod == "GET")
            {
                CHttp.Write(oContext, 200, "text/plain", "success | recorded as " + sName);
            }
            else
            {
                CHttp.Write(oContext, 200, "application/json", "{\"Token\":\"\",\"ProcessDetails\":[{\"ProcessStatus\":1,\"Errors\":[]}],\"ObjectInfo\":[]}");
            }
        }
        #endregion
    }
}
