// Client proxy of the product's own satellite file server (FileManager.asmx), a host that is not rebuilt here.
// Our own code, a wsdl-style SOAP client written from its call sites (CDocument.*, CMail.FetchMails, CSearch.MakeQueryCreation, ...).
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PelvaNix.WrenchSatelliteFileServer
{
    /// <summary>
    /// SOAP client of the satellite file server's FileManager service.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    [WebServiceBinding(Name = "FileManagerSoap", Namespace = FileManager.NS)]
    public partial class FileManager : SoapHttpClientProtocol
    {
        #region Members
        /// <summary>The XML namespace of the service (ASMX's default).</summary>
        internal const string NS = "http://tempuri.org/";
        #endregion

        #region Constructor
        /// <summary>
        /// A client for the server at appSettings `SatelliteFileServerUrl` (callers usually set Url themselves).
        /// </summary>
        public FileManager()
        {
            string sUrl = ConfigurationManager.AppSettings["SatelliteFileServerUrl"];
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
        /// Copies a file on the server; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "CopyFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CopyFile(ref string sToken, string sSourcePath, string sTargetPath, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("CopyFile", new object[] { sToken, sSourcePath, sTargetPath, saMessages });
            sToken = (string)aResults[1];
            saMessages = (string[])aResults[2];
            return (int)aResults[0];
        }

        /// <summary>
        /// Copies a file on the server and gives back its URL in sFileUrl; 1 on success.
        /// </summary>
        [System.Web.Services.WebMethod(MessageName = "CopyFile1")]
        [SoapDocumentMethod(NS + "CopyFile1", RequestElementName = "CopyFile1", RequestNamespace = NS, ResponseElementName = "CopyFile1Response", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CopyFile(ref string sToken, string sSourcePath, string sTargetPath, ref string sFileUrl, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("CopyFile1", new object[] { sToken, sSourcePath, sTargetPath, sFileUrl, saMessages });
            sToken = (string)aResults[1];
            sFileUrl = (string)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Creates a folder on the server; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "CreateDirectory", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CreateDirectory(ref string sToken, string sPath, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("CreateDirectory", new object[] { sToken, sPath, saMessages });
            sToken = (string)aResults[1];
            saMessages = (string[])aResults[2];
            return (int)aResults[0];
        }

        /// <summary>
        /// Deletes a file on the server; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "DeleteFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int DeleteFile(ref string sToken, string sPath, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("DeleteFile", new object[] { sToken, sPath, saMessages });
            sToken = (string)aResults[1];
            saMessages = (string[])aResults[2];
            return (int)aResults[0];
        }

        /// <summary>
        /// The server's temporary folder.
        /// </summary>
        [SoapDocumentMethod(NS + "GetTempFilePath", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetTempFilePath(ref string sToken, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("GetTempFilePath", new object[] { sToken, saMessages });
            sToken = (string)aResults[1];
            saMessages = (string[])aResults[2];
            return (string)aResults[0];
        }

        /// <summary>
        /// Whether the file exists on the server.
        /// </summary>
        [SoapDocumentMethod(NS + "IsFileExists", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsFileExists(ref string sToken, string sPath, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("IsFileExists", new object[] { sToken, sPath, saMessages });
            sToken = (string)aResults[1];
            saMessages = (string[])aResults[2];
            return (bool)aResults[0];
        }

        /// <summary>
        /// The extension, hash and size of a file on the server; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "GetFileInfo", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetFileInfo(ref string sToken, string sPath, ref string sExtension, ref string sHash, ref long lSize, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("GetFileInfo", new object[] { sToken, sPath, sExtension, sHash, lSize, saMessages });
            sToken = (string)aResults[1];
            sExtension = (string)aResults[2];
            sHash = (string)aResults[3];
            lSize = (long)aResults[4];
            saMessages = (string[])aResults[5];
            return (int)aResults[0];
        }

        /// <summary>
        /// Fetches a file from another server (by transport and chunk size) into sTargetPath; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ReplicateFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ReplicateFile(ref string sToken, string sFileUrl, string sTargetPath, int iTransport, int iSourceServerId, string sSourceServerUrl, int iChunkSize, ref string[] saMessages, bool bOverwrite)
        {
            object[] aResults = this.Invoke("ReplicateFile", new object[] { sToken, sFileUrl, sTargetPath, iTransport, iSourceServerId, sSourceServerUrl, iChunkSize, saMessages, bOverwrite });
            sToken = (string)aResults[1];
            saMessages = (string[])aResults[2];
            return (int)aResults[0];
        }

        /// <summary>
        /// A thumbnail of the file (iSize pixels) as a Base64 string; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "GenerateBase64String", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GenerateBase64String(ref string sToken, string sFileUrl, int iSize, bool bGenerateString, ref string sBase64String, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("GenerateBase64String", new object[] { sToken, sFileUrl, iSize, bGenerateString, sBase64String, saMessages });
            sToken = (string)aResults[1];
            sBase64String = (string)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Builds an .eml file from the document data; its URL comes back in sEMLFileUrl; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "GenerateEMLFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GenerateEMLFile(ref string sToken, string sServerUrl, System.Data.DataSet oDsInput, ref string sEMLFileUrl, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("GenerateEMLFile", new object[] { sToken, sServerUrl, oDsInput, sEMLFileUrl, saMessages });
            sToken = (string)aResults[1];
            sEMLFileUrl = (string)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Merges the comments of the listed files into one file; its URL comes back; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "CommentConsolidation", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CommentConsolidation(ref string sToken, string sServerUrl, System.Data.DataSet oDsInput, ref string sConsolidatedFileUrl, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("CommentConsolidation", new object[] { sToken, sServerUrl, oDsInput, sConsolidatedFileUrl, saMessages });
            sToken = (string)aResults[1];
            sConsolidatedFileUrl = (string)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Compares two PDF files; the URL of the result comes back; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ComparePDFUsingdbAutoTrack", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ComparePDFUsingdbAutoTrack(ref string sToken, string sServerUrl, System.Data.DataSet oDsInput, ref string sComparedFileUrl, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("ComparePDFUsingdbAutoTrack", new object[] { sToken, sServerUrl, oDsInput, sComparedFileUrl, saMessages });
            sToken = (string)aResults[1];
            sComparedFileUrl = (string)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Full-text search of the vault with the desktop search engine; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "DesktopSearch", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int DesktopSearch(ref string sToken, string sCommand, int iRowCount, string sVaultPath, ref System.Data.DataSet oDsResults, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("DesktopSearch", new object[] { sToken, sCommand, iRowCount, sVaultPath, oDsResults, saMessages });
            sToken = (string)aResults[1];
            oDsResults = (System.Data.DataSet)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Full-text search of the vault with the indexed search engine; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "DtSearch", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int DtSearch(ref string sToken, string sSearchValue, int iRowCount, string sAppPath, string sIndexPath, ref System.Data.DataSet oDsResults, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("DtSearch", new object[] { sToken, sSearchValue, iRowCount, sAppPath, sIndexPath, oDsResults, saMessages });
            sToken = (string)aResults[1];
            oDsResults = (System.Data.DataSet)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Reads the comments of a markup (.rxml) file; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ExtractCommentFromrxml", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ExtractCommentFromrxml(ref string sToken, string sServerUrl, string sFileName, ref System.Data.DataSet oDsComments, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("ExtractCommentFromrxml", new object[] { sToken, sServerUrl, sFileName, oDsComments, saMessages });
            sToken = (string)aResults[1];
            oDsComments = (System.Data.DataSet)aResults[2];
            saMessages = (string[])aResults[3];
            return (int)aResults[0];
        }

        /// <summary>
        /// Reads the comments of a PDF file; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ExtractPdfComment", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ExtractPdfComment(ref string sToken, string sServerUrl, string sFileName, ref string sOutput, ref System.Data.DataSet oDsComments, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("ExtractPdfComment", new object[] { sToken, sServerUrl, sFileName, sOutput, oDsComments, saMessages });
            sToken = (string)aResults[1];
            sOutput = (string)aResults[2];
            oDsComments = (System.Data.DataSet)aResults[3];
            saMessages = (string[])aResults[4];
            return (int)aResults[0];
        }

        /// <summary>
        /// Fetches the mails of a POP3 mailbox on the server; their details come back in oDsMailDetails; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ImportPOP3MailsUsingMailBee", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ImportPOP3MailsUsingMailBee(ref string sToken, ref System.Data.DataSet oDsInput, string sMailServer, string sPort, string sMailId, string sPassword, string sServerUrl, ref System.Data.DataSet oDsMailDetails, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("ImportPOP3MailsUsingMailBee", new object[] { sToken, oDsInput, sMailServer, sPort, sMailId, sPassword, sServerUrl, oDsMailDetails, saMessages });
            sToken = (string)aResults[1];
            oDsInput = (System.Data.DataSet)aResults[2];
            oDsMailDetails = (System.Data.DataSet)aResults[3];
            saMessages = (string[])aResults[4];
            return (int)aResults[0];
        }

        /// <summary>
        /// Fetches the mails of a IMAP mailbox on the server; their details come back in oDsMailDetails; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ImportIMAPMailsUsingMailBee", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ImportIMAPMailsUsingMailBee(ref string sToken, ref System.Data.DataSet oDsInput, string sMailServer, string sPort, string sMailId, string sPassword, string sServerUrl, ref System.Data.DataSet oDsMailDetails, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("ImportIMAPMailsUsingMailBee", new object[] { sToken, oDsInput, sMailServer, sPort, sMailId, sPassword, sServerUrl, oDsMailDetails, saMessages });
            sToken = (string)aResults[1];
            oDsInput = (System.Data.DataSet)aResults[2];
            oDsMailDetails = (System.Data.DataSet)aResults[3];
            saMessages = (string[])aResults[4];
            return (int)aResults[0];
        }

        /// <summary>
        /// Fetches the mails of a EWS mailbox on the server; their details come back in oDsMailDetails; 1 on success.
        /// </summary>
        [SoapDocumentMethod(NS + "ImportEWSMailsUsingMailBee", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ImportEWSMailsUsingMailBee(ref string sToken, ref System.Data.DataSet oDsInput, string sMailServer, string sPort, string sMailId, string sPassword, string sServerUrl, ref System.Data.DataSet oDsMailDetails, ref string[] saMessages)
        {
            object[] aResults = this.Invoke("ImportEWSMailsUsingMailBee", new object[] { sToken, oDsInput, sMailServer, sPort, sMailId, sPassword, sServerUrl, oDsMailDetails, saMessages });
            sToken = (string)aResults[1];
            oDsInput = (System.Data.DataSet)aResults[2];
            oDsMailDetails = (System.Data.DataSet)aResults[3];
            saMessages = (string[])aResults[4];
            return (int)aResults[0];
        }
        #endregion
    }
}
