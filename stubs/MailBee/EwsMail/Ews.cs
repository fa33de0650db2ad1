// Stand-in for MailBee.NET's MailBee.EwsMail.Ews (not served here). Our own code, written from its caller (CMail.SendEwsExternalMail.cs).
// PLAIN STAND-IN: the Exchange server is a host outside this build and nothing here stands in for it. The send is one
// EWS CreateItem request (MessageDisposition SendAndSaveCopy, the message as MIME) posted to the URL the caller sets,
// with the OAuth token as a bearer token, the impersonated mailbox and the extra HTTP headers; an answer other than
// Success throws. No other EWS operation is done.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.Exchange.WebServices.Data;

namespace MailBee.EwsMail
{
    /// <summary>
    /// Sends a message through an Exchange server's EWS endpoint and keeps a copy in a folder.
    /// </summary>
    public class Ews
    {
        #region Members
        private static readonly XNamespace moSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace moTypes = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace moMessages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private ExchangeService moService;
        private string msServerUrl = string.Empty;
        private OAuthCredentials moCredentials;
        #endregion

        #region Public
        /// <summary>
        /// Sets up the request settings (Service) for this schema version and time zone.
        /// </summary>
        public void InitEwsClient(ExchangeVersion eVersion, TimeZoneInfo oTimeZone)
        {
            moService = new ExchangeService(eVersion, oTimeZone);
        }

        /// <summary>
        /// The EWS endpoint (https://host/EWS/Exchange.asmx).
        /// </summary>
        public void SetServerUrl(string sUrl)
        {
            msServerUrl = sUrl;
        }

        /// <summary>
        /// The OAuth token requests carry.
        /// </summary>
        public void SetCredentials(OAuthCredentials oCredentials)
        {
            moCredentials = oCredentials;
        }

        /// <summary>
        /// The request settings made by InitEwsClient.
        /// </summary>
        public ExchangeService Service
        {
            get
            {
                return moService;
            }
        }

        /// <summary>
        /// Sends the message and saves a copy in eFolder of the mailbox acted as. Throws on any failure.
        /// </summary>
        public void SendMessageAndSaveCopy(MailBee.Mime.MailMessage oMessage, WellKnownFolderName eFolder)
        {
            XElement oHeader = new XElement(moSoap + "Header",
                new XElement(moTypes + "RequestServerVersion", new XAttribute("Version", moService.RequestedServerVersion.ToString())));
            XElement oAnswer;
            HttpWebRequest oRequest;
            byte[] aBody;
            string sMime;

            if (moService.ImpersonatedUserId != null)
            {
                oHeader.Add(new XElement(moTypes + "ExchangeImpersonation",
                    new XElement(moTypes + "ConnectingSID", new XElement(moTypes + "PrimarySmtpAddress", moService.ImpersonatedUserId.Id))));
            }
            using (System.Net.Mail.MailMessage oNetMail = oMessage.ToNetMail())
            using (MemoryStream oStream = new MemoryStream())
            {
                MimeKit.MimeMessage.CreateFromMailMessage(oNetMail).WriteTo(oStream);
                sMime = Convert.ToBase64String(oStream.ToArray());
            }
            aBody = Encoding.UTF8.GetBytes(new XDocument(new XElement(moSoap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", moSoap), new XAttribute(XNamespace.Xmlns + "t", moTypes), new XAttribute(XNamespace.Xmlns + "m", moMessages),
                oHeader,
                new XElement(moSoap + "Body",
                    new XElement(moMessages + "CreateItem", new XAttribute("MessageDisposition", "SendAndSaveCopy"),
                        new XElement(moMessages + "SavedItemFolderId", new XElement(moTypes + "DistinguishedFolderId", new XAttribute("Id", eFolder.ToString().ToLowerInvariant()))),
                        new XElement(moMessages + "Items", new XElement(moTypes + "Message", new XElement(moTypes + "MimeContent", new XAttribute("CharacterSet", "UTF-8"), sMime)))))))
                .ToString(SaveOptions.DisableFormatting));

            oRequest = (HttpWebRequest)WebRequest.Create(msServerUrl);
            oRequest.Method = "POST";
            oRequest.ContentType = "text/xml; charset=utf-8";
            if (moCredentials != null)
            {
                oRequest.Headers[HttpRequestHeader.Authorization] = "Bearer " + moCredentials.AccessToken;
            }
            foreach (System.Collections.Generic.KeyValuePair<string, string> oItem in moService.HttpHeaders)
            {
                oRequest.Headers[oItem.Key] = oItem.Value;
            }
            using (Stream oStream = oRequest.GetRequestStream())
            {
                oStream.Write(aBody, 0, aBody.Length);
            }
            using (WebResponse oResponse = oRequest.GetResponse())
            using (Stream oStream = oResponse.GetResponseStream())
            {
                oAnswer = XDocument.Load(oStream).Descendants(moMessages + "CreateItemResponseMessage").FirstOrDefault();
            }
            if (oAnswer == null || (string)oAnswer.Attribute("ResponseClass") != "Success")
            {
                throw new InvalidOperationException("EWS CreateItem failed: " + (oAnswer == null ? "no answer" : (string)oAnswer.Element(moMessages + "MessageText")));
            }
        }
        #endregion
    }
}
