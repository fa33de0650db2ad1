// Client proxy of the product's own satellite document server (Document.asmx), a host that is not rebuilt here.
// Our own code, a wsdl-style SOAP client written from its call sites (CDocument.ProcessReplicationRequests, .CheckOrCopyFile, .CopyFromVault, .CopyToVault).
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PelvaNix.WrenchSatelliteDocumentServer
{
    /// <summary>
    /// SOAP client of the satellite document server's Document service.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    [WebServiceBinding(Name = "DocumentSoap", Namespace = Document.NS)]
    public partial class Document : SoapHttpClientProtocol
    {
        #region Members
        /// <summary>The XML namespace of the service (ASMX's default).</summary>
        internal const string NS = "http://tempuri.org/";
        #endregion

        #region Constructor
        /// <summary>
        /// A client for the server at appSettings `SatelliteDocumentServerUrl` (callers usually set Url themselves).
        /// </summary>
        public Document()
        {
            string sUrl = ConfigurationManager.AppSettings["SatelliteDocumentServerUrl"];
            if (!string.IsNullOrEmpty(sUrl))
            {
                this.Url = sUrl;
            }
        }
        #endregion

        #region Web methods
        /// <summary>
        /// Opens a session on the server for the token; messages come back in saMessages.
        /// </summary>
        [SoapDocumentMethod(NS + "InitializeService", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void InitializeService(string sToken, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("InitializeService", new object[] { sToken, saMessages });
            saMessages = (string[])aResults[0];
        }

        /// <summary>
        /// Stores a file in the vault of the server (relayed along aServerPath); its size comes back; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "CopyToVault", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CopyToVault(ref string sToken, string sFileUrl, int iFileId, string sOriginalFileName, ref long lFileSizeByte, ref string[] saMessages, int[] aServerPath)
        {
            object[] aResults = this.Invoke("CopyToVault", new object[] { sToken, sFileUrl, iFileId, sOriginalFileName, lFileSizeByte, saMessages, aServerPath });
            sToken = (string)aResults[1];
            lFileSizeByte = (long)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Copies a vault file to the server (relayed along aServerPath); its URL comes back in sFileUrl; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "CopyFromVault", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CopyFromVault(ref string sToken, int iFileId, int iServerId, int[] aServerPath, ref string sFileUrl, int iFileOperation, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("CopyFromVault", new object[] { sToken, iFileId, iServerId, aServerPath, sFileUrl, iFileOperation, saMessages });
            sToken = (string)aResults[1];
            sFileUrl = (string)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Checks that a file exists on the target server, copying it there when asked (relayed along aServerPath); 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "CheckOrCopyFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CheckOrCopyFile(ref string sToken, int iTargetServerId, string sSourcePath, string sTargetPath, bool bIfNotExistsCopyPaste, bool bRemoveSourceFile, ref int[] aServerPath)
        {
            object[] aResults = this.Invoke("CheckOrCopyFile", new object[] { sToken, iTargetServerId, sSourcePath, sTargetPath, bIfNotExistsCopyPaste, bRemoveSourceFile, aServerPath });
            sToken = (string)aResults[1];
            aServerPath = (int[])aResults[2];
            return (int)aResults[0];
        }
        #endregion
    }
}
