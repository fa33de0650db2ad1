// Stands in for the satellite file server's FileManager.asmx, with the operations the proxy
// src/WrenchSatelliteFileServer/FileManager.cs calls, in its parameter names. File work is done on this machine: a
// relative path lies under the server's folder, a URL of a server's temporary folder here is that file, other URLs are
// fetched over HTTP; backslashes and drive letters of Windows paths are taken as this system's paths. Renderer and
// search-engine work (PDF compare, comment consolidation and extraction, dtSearch, desktop search) and the Exchange
// mail import are not rebuilt: they answer -1 with a "not supported" message. POP3 and IMAP imports go through
// MailKit (CMailImport), their files into the library's temporary folder, where the caller reads them. Operations
// answer 1 on success and -1 with their messages on failure, as the callers read.
// Our own code, written from the callers (CDocument.ProcessReplicationRequests, .CommentConsolidation, .CheckOrCopyFile, .ManageWrenchDriveDocument, .CopyFromVault, .CopyToVault, .CollectPersonalFolderDetails, .ValidateGetRevisionInfo, .ExtractPdfComment, CDocument_ComparePDF, CDocument_LiveCommentingNotification,
// CMail.FetchMails, CSearch.MakeQueryCreation, PelvaNix.Document.ExtractComment).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using Wrench_Shared;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// The file service of one satellite server.
    /// </summary>
    public sealed class CFileManagerService
    {
        #region Members
        private readonly CSatelliteServers moServers;
        private readonly string msServer;
        private readonly string msBaseUrl;
        #endregion

        #region Constructor
        /// <summary>
        /// The service of the server sServer, reached at sBaseUrl (ending with "/").
        /// </summary>
        internal CFileManagerService(CSatelliteServers oServers, string sServer, string sBaseUrl)
        {
            moServers = oServers;
            msServer = sServer;
            msBaseUrl = sBaseUrl;
        }
        #endregion

        #region Operations
        /// <summary>Opens a session for the token: nothing to check here; no messages.</summary>
        public void InitializeService(string sToken, ref string[] saMessages)
        {
            saMessages = new string[0];
        }

        /// <summary>Copies a file (overwriting), making the target's folder.</summary>
        public int CopyFile(ref string sToken, string sSourcePath, string sTargetPath, ref string[] saMessages)
        {
            return Run(ref saMessages, () => Copy(sSourcePath, LocalPath(sTargetPath)));
        }

        /// <summary>
        /// Copies a file into the temporary folder of the server sTargetPath names (this one unless it is a URL of
        /// another server here) and gives the URL it is fetched from.
        /// </summary>
        [COperation("CopyFile1")]
        public int CopyFile(ref string sToken, string sSourcePath, string sTargetPath, ref string sFileUrl, ref string[] saMessages)
        {
            string sUrl = null;
            int iResult = Run(ref saMessages, () =>
            {
                string sBase = msBaseUrl;
                if (Uri.TryCreate(sTargetPath ?? string.Empty, UriKind.Absolute, out Uri oTarget) && oTarget.IsLoopback && !oTarget.IsFile)
                {
                    string sTargetUrl = oTarget.GetLeftPart(UriPartial.Path);
                    sBase = sTargetUrl.Substring(0, sTargetUrl.LastIndexOf('/') + 1);
                }
                string sName = Path.GetFileName(NativePath(sSourcePath));
                Copy(sSourcePath, moServers.LocalFileOfUrl(sBase + CSatelliteServers.TEMP_SEGMENT + "/" + sName));
                sUrl = sBase + CSatelliteServers.TEMP_SEGMENT + "/" + Uri.EscapeDataString(sName);
            });
            if (iResult == (int)CEnumerator.ReturnCode.Success)
            {
                sFileUrl = sUrl;
            }
            return iResult;
        }

        /// <summary>Makes a folder.</summary>
        public int CreateDirectory(ref string sToken, string sPath, ref string[] saMessages)
        {
            return Run(ref saMessages, () => Directory.CreateDirectory(LocalPath(sPath)));
        }

        /// <summary>Deletes a file (a missing file is no error).</summary>
        public int DeleteFile(ref string sToken, string sPath, ref string[] saMessages)
        {
            return Run(ref saMessages, () =>
            {
                string sFile = LocalPath(sPath);
                if (File.Exists(sFile))
                {
                    File.SetAttributes(sFile, FileAttributes.Normal);
                    File.Delete(sFile);
                }
            });
        }

        /// <summary>The server's temporary folder, ending with a separator.</summary>
        public string GetTempFilePath(ref string sToken, ref string[] saMessages)
        {
            saMessages = new string[0];
            return moServers.TempFolder(msServer) + Path.DirectorySeparatorChar;
        }

        /// <summary>Whether the file exists.</summary>
        public bool IsFileExists(ref string sToken, string sPath, ref string[] saMessages)
        {
            saMessages = new string[0];
            return File.Exists(LocalPath(sPath));
        }

        /// <summary>The extension, MD5 hash (hex) and size in bytes of a file.</summary>
        public int GetFileInfo(ref string sToken, string sPath, ref string sExtension, ref string sHash, ref long lSize, ref string[] saMessages)
        {
            FileInfo oFile = new FileInfo(LocalPath(sPath));
            string sFoundHash = null;
            int iResult = Run(ref saMessages, () =>
            {
                using (MD5 oMD5 = MD5.Create())
                using (FileStream oStream = oFile.OpenRead())
                {
                    sFoundHash = BitConverter.ToString(oMD5.ComputeHash(oStream)).Replace("-", string.Empty);
                }
            });
            if (iResult == (int)CEnumerator.ReturnCode.Success)
            {
                sExtension = oFile.Extension;
                sHash = sFoundHash;
                lSize = oFile.Length;
            }
            return iResult;
        }

        /// <summary>
        /// Fetches a file of another server (its URL, or a path of this machine) into sTargetPath; with bOverwrite
        /// false an existing target is kept. The file travels whole: transport and chunk size are not needed here.
        /// </summary>
        public int ReplicateFile(ref string sToken, string sFileUrl, string sTargetPath, int iTransport, int iSourceServerId, string sSourceServerUrl, int iChunkSize, ref string[] saMessages, bool bOverwrite)
        {
            return Run(ref saMessages, () =>
            {
                string sTarget = LocalPath(sTargetPath);
                if (bOverwrite || !File.Exists(sTarget))
                {
                    Copy(sFileUrl, sTarget);
                }
            });
        }

        /// <summary>The file's content as Base64 (the image as it is: scaling it needs an imaging library).</summary>
        public int GenerateBase64String(ref string sToken, string sFileUrl, int iSize, bool bGenerateString, ref string sBase64String, ref string[] saMessages)
        {
            string sBase64 = null;
            int iResult = Run(ref saMessages, () => sBase64 = Convert.ToBase64String(ReadAll(sFileUrl)));
            if (iResult == (int)CEnumerator.ReturnCode.Success)
            {
                sBase64String = sBase64;
            }
            return iResult;
        }

        /// <summary>
        /// Writes a document's mail (DOC_DETAILS: SUBJECT, MESSAGE, FILE_NAME, FILE_URL) with the files of
        /// ASSO_ATTACHMENT and CORRESPONDENCE_DISTRIBUTION_OPTION_FILES attached as an .eml file of the temporary folder
        /// and gives its URL.
        /// </summary>
        public int GenerateEMLFile(ref string sToken, string sServerUrl, DataSet oDsInput, ref string sEMLFileUrl, ref string[] saMessages)
        {
            string sUrl = null;
            int iResult = Run(ref saMessages, () =>
            {
                DataRow oDoc = oDsInput.Tables["DOC_DETAILS"].Rows[0];
                string sPickup = Path.Combine(moServers.TempFolder(msServer), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(sPickup);
                try
                {
                    using (MailMessage oMail = new MailMessage("noreply@localhost", "noreply@localhost", Value(oDoc, "SUBJECT"), Value(oDoc, "MESSAGE")))
                    {
                        oMail.IsBodyHtml = oMail.Body.Contains("<");
                        foreach (string sTable in new[] { "DOC_DETAILS", "ASSO_ATTACHMENT", "CORRESPONDENCE_DISTRIBUTION_OPTION_FILES" }.Where(t => oDsInput.Tables.Contains(t)))
                        {
                            foreach (string sFile in oDsInput.Tables[sTable].Rows.Cast<DataRow>().Select(r => Value(r, "FILE_URL")).Where(s => s.Length > 0))
                            {
                                oMail.Attachments.Add(new Attachment(new MemoryStream(ReadAll(sFile)), Path.GetFileName(NativePath(sFile))));
                            }
                        }
                        using (SmtpClient oClient = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = sPickup })
                        {
                            oClient.Send(oMail);
                        }
                    }
                    string sName = Value(oDoc, "FILE_NAME");
                    sName = (sName.Length > 0 ? Path.GetFileNameWithoutExtension(sName) : Guid.NewGuid().ToString("N")) + ".eml";
                    File.Copy(Directory.GetFiles(sPickup)[0], Path.Combine(moServers.TempFolder(msServer), sName), true);
                    sUrl = msBaseUrl + CSatelliteServers.TEMP_SEGMENT + "/" + Uri.EscapeDataString(sName);
                }
                finally
                {
                    Directory.Delete(sPickup, true);
                }
            });
            if (iResult == (int)CEnumerator.ReturnCode.Success)
            {
                sEMLFileUrl = sUrl;
            }
            return iResult;
        }

        /// <summary>Consolidating PDF comments needs a PDF library: not supported.</summary>
        public int CommentConsolidation(ref string sToken, string sServerUrl, DataSet oDsInput, ref string sConsolidatedFileUrl, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "consolidating PDF comments");
        }

        /// <summary>Comparing PDF files needs a PDF library: not supported.</summary>
        public int ComparePDFUsingdbAutoTrack(ref string sToken, string sServerUrl, DataSet oDsInput, ref string sComparedFileUrl, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "comparing PDF files");
        }

        /// <summary>Desktop search needs the search engine: not supported.</summary>
        public int DesktopSearch(ref string sToken, string sCommand, int iRowCount, string sVaultPath, ref DataSet oDsResults, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "desktop search");
        }

        /// <summary>Indexed search needs dtSearch: not supported.</summary>
        public int DtSearch(ref string sToken, string sSearchValue, int iRowCount, string sAppPath, string sIndexPath, ref DataSet oDsResults, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "indexed search (dtSearch)");
        }

        /// <summary>Reading markup comments needs the markup reader: not supported.</summary>
        public int ExtractCommentFromrxml(ref string sToken, string sServerUrl, string sFileName, ref DataSet oDsComments, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "reading markup comments");
        }

        /// <summary>Reading PDF comments needs a PDF library: not supported.</summary>
        public int ExtractPdfComment(ref string sToken, string sServerUrl, string sFileName, ref string sOutput, ref DataSet oDsComments, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "reading PDF comments");
        }

        /// <summary>Fetches the mails of a POP3 mailbox into oDsMailDetails (through MailKit).</summary>
        public int ImportPOP3MailsUsingMailBee(ref string sToken, ref DataSet oDsInput, string sMailServer, string sPort, string sMailId, string sPassword, string sServerUrl, ref DataSet oDsMailDetails, ref string[] saMessages)
        {
            DataSet oInput = oDsInput, oDetails = oDsMailDetails;
            int iResult = Run(ref saMessages, () => new CMailImport(moServers.TempFolder(string.Empty)).Import(false, oInput, sMailServer, sPort, sMailId, sPassword, ref oDetails));
            oDsMailDetails = oDetails;
            return iResult;
        }

        /// <summary>Fetches the mails of an IMAP mailbox into oDsMailDetails (through MailKit).</summary>
        public int ImportIMAPMailsUsingMailBee(ref string sToken, ref DataSet oDsInput, string sMailServer, string sPort, string sMailId, string sPassword, string sServerUrl, ref DataSet oDsMailDetails, ref string[] saMessages)
        {
            DataSet oInput = oDsInput, oDetails = oDsMailDetails;
            int iResult = Run(ref saMessages, () => new CMailImport(moServers.TempFolder(string.Empty)).Import(true, oInput, sMailServer, sPort, sMailId, sPassword, ref oDetails));
            oDsMailDetails = oDetails;
            return iResult;
        }

        /// <summary>Importing from Exchange is not rebuilt: not supported.</summary>
        public int ImportEWSMailsUsingMailBee(ref string sToken, ref DataSet oDsInput, string sMailServer, string sPort, string sMailId, string sPassword, string sServerUrl, ref DataSet oDsMailDetails, ref string[] saMessages)
        {
            return NotSupported(ref saMessages, "importing Exchange mail");
        }
        #endregion

        #region Private
        /// <summary>
        /// Runs the work: 1 and no messages, or -1 and the exception's text.
        /// </summary>
        private static int Run(ref string[] saMessages, Action oWork)
        {
            try
            {
                oWork();
                saMessages = new string[0];
                return (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                saMessages = new[] { oException.Message };
                return (int)CEnumerator.ReturnCode.Failure;
            }
        }

        /// <summary>
        /// -1 with the message that the work needs a product this stand-in lacks.
        /// </summary>
        private static int NotSupported(ref string[] saMessages, string sWork)
        {
            saMessages = new[] { "The satellite file server does not support " + sWork + " on this installation." };
            return (int)CEnumerator.ReturnCode.Failure;
        }

        /// <summary>
        /// A Windows path as this system's path (backslashes, drive letter).
        /// </summary>
        private static string NativePath(string sPath)
        {
            sPath = sPath ?? string.Empty;
            if (Path.DirectorySeparatorChar == '/' && !sPath.Contains("://"))
            {
                sPath = sPath.Replace('\\', '/');
                if (sPath.Length > 1 && sPath[1] == ':')
                {
                    sPath = sPath.Substring(2);
                }
            }
            return sPath;
        }

        /// <summary>
        /// The local file of a path or URL: a URL of a server's temporary folder here is that file, a relative path
        /// lies under this server's folder.
        /// </summary>
        private string LocalPath(string sPath)
        {
            string sLocal = moServers.LocalFileOfUrl(sPath);
            if (sLocal != null)
            {
                return sLocal;
            }
            sPath = NativePath(sPath);
            return Path.IsPathRooted(sPath) || sPath.Contains("://") ? sPath : Path.Combine(moServers.ServerFolder(msServer), sPath);
        }

        /// <summary>
        /// The bytes of a file: a file here, or one fetched from its URL.
        /// </summary>
        private byte[] ReadAll(string sSource)
        {
            string sLocal = LocalPath(sSource);
            if (sLocal.Contains("://"))
            {
                using (WebClient oClient = new WebClient { UseDefaultCredentials = true })
                {
                    return oClient.DownloadData(sLocal);
                }
            }
            return File.ReadAllBytes(sLocal);
        }

        /// <summary>
        /// Copies a file (a path or URL) to a local path, making its folder.
        /// </summary>
        private void Copy(string sSource, string sTarget)
        {
            string sFolder = Path.GetDirectoryName(sTarget);
            if (!string.IsNullOrEmpty(sFolder))
            {
                Directory.CreateDirectory(sFolder);
            }
            string sLocal = LocalPath(sSource);
            if (sLocal.Contains("://"))
            {
                File.WriteAllBytes(sTarget, ReadAll(sSource));
            }
            else if (!string.Equals(Path.GetFullPath(sLocal), Path.GetFullPath(sTarget), StringComparison.Ordinal))
            {
                File.Copy(sLocal, sTarget, true);
            }
        }

        /// <summary>
        /// A column's text, empty when the table lacks it.
        /// </summary>
        private static string Value(DataRow oRow, string sColumn)
        {
            return oRow.Table.Columns.Contains(sColumn) ? oRow[sColumn].ToString() : string.Empty;
        }
        #endregion
    }
}
