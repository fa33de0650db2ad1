using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Wrench_Shared;

namespace Wrench_FileManager
{
    /// <summary>
    /// File work of the local server on the local file system (the constructor, the temp folder and
    /// ClearFiles are in CFileManager.cs). Relative paths, and file URLs of the temp folder, are
    /// taken under the folder of the host's setting FileManagerRoot. Methods that
    /// return an int give 1 on success and -1 on failure, with the error texts in the list given.
    /// Work that needs a product this installation lacks (PDF rendering and comments, Word/AutoCAD
    /// readers, indexed search, mail import, remote replication) fails with a "not supported" text.
    /// </summary>
    public partial class CFileManager
    {
        #region Nested types

        /// <summary>Enums of the file manager.</summary>
        public static class CEnumerator
        {
            /// <summary>How files travel between servers (the system setting FILE_TRANSPORT).</summary>
            public enum TransportModeFiles
            {
                Client = 0,
                HTTP = 1
            }
        }

        /// <summary>Kind of a path.</summary>
        public enum PATH_TYPE
        {
            FILE = 0,
            FOLDER = 1
        }

        #endregion

        #region Constants

        /// <summary>appSettings key of the root folder.</summary>
        public const string ROOT_SETTING = "FileManagerRoot";

        /// <summary>The URL segment of the files of the temp folder.</summary>
        public const string TEMP_URL_SEGMENT = "TEMP";

        private const int SUCCESS = 1;
        private const int FAILURE = -1;

        #endregion

        #region Data Members

        private string msDirectory = string.Empty;
        private string msUserName = string.Empty;
        private string msPassword = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// A file manager for a folder reached with its own account (a vault in another domain).
        /// The account is kept; the folder is reached as a path of this machine.
        /// </summary>
        public CFileManager(ref CBaton roBaton, string sDirectory, string sUserName, string sPassword) : this(ref roBaton)
        {
            msDirectory = sDirectory ?? string.Empty;
            msUserName = sUserName ?? string.Empty;
            msPassword = sPassword ?? string.Empty;
        }

        #endregion

        #region Paths

        /// <summary>The root folder of another server whose calls this thread serves (the satellite stand-in sets it); null: this server's.</summary>
        [ThreadStatic]
        public static string ServerRoot;

        /// <summary>The root folder: ServerRoot when set, else the setting FileManagerRoot, else the folder GetTempFilePath falls back to.</summary>
        public static string RootPath
        {
            get
            {
                string sRoot = ServerRoot ?? ConfigurationManager.AppSettings[ROOT_SETTING];
                if (string.IsNullOrWhiteSpace(sRoot))
                {
                    sRoot = Path.Combine(Path.GetTempPath(), "PelvaNix");
                }
                return sRoot;
            }
        }

        /// <summary>
        /// The local path of a path or URL: a URL of the TEMP folder maps into the temp folder (not for another server's thread), a
        /// relative path goes under the root, and backslashes become this system's separator.
        /// </summary>
        public string GetLocalPath(string sPath)
        {
            if (string.IsNullOrEmpty(sPath))
            {
                return sPath;
            }
            string sSegment = "/" + TEMP_URL_SEGMENT + "/";
            int iTemp = sPath.Replace('\\', '/').IndexOf(sSegment, StringComparison.OrdinalIgnoreCase);
            if (sPath.Contains("://"))
            {
                // A thread serving another server fetches every URL: its temporary files are not this server's.
                if (iTemp < 0 || ServerRoot != null)
                {
                    return sPath;
                }
                sPath = Path.Combine(GetTempFilePath(), Uri.UnescapeDataString(sPath.Substring(iTemp + sSegment.Length)).TrimStart('/'));
            }
            if (Path.DirectorySeparatorChar == '/')
            {
                sPath = sPath.Replace('\\', '/');
                if (sPath.Length > 1 && sPath[1] == ':')
                {
                    sPath = sPath.Substring(0, 1) + sPath.Substring(2);
                }
            }
            return Path.IsPathRooted(sPath) ? sPath : Path.Combine(RootPath, sPath.TrimStart('/'));
        }

        /// <summary>The URL of a temp file as the server of sServerUrl serves it (its folder + "TEMP/" + name).</summary>
        public string GetTempFileUrl(string sServerUrl, string sFilePath)
        {
            string sName = Path.GetFileName(sFilePath);
            if (string.IsNullOrEmpty(sServerUrl))
            {
                return Path.Combine(GetTempFilePath(), sName);
            }
            string sBase = sServerUrl.Substring(0, sServerUrl.Length - Path.GetFileName(sServerUrl.TrimEnd('/')).Length).TrimEnd('/');
            return sBase + "/" + TEMP_URL_SEGMENT + "/" + sName;
        }

        #endregion

        #region Files

        /// <summary>Copies a file (overwriting), creating the target folder.</summary>
        public int CopyFile(string sSourcePath, string sTargetPath, ref List<string> rlErrors)
        {
            try
            {
                string sTarget = GetLocalPath(sTargetPath);
                string sDirectory = Path.GetDirectoryName(sTarget);
                if (!string.IsNullOrEmpty(sDirectory))
                {
                    Directory.CreateDirectory(sDirectory);
                }
                string sSource = GetLocalPath(sSourcePath);
                if (sSource.Contains("://"))
                {
                    using (WebClient oClient = new WebClient { UseDefaultCredentials = true })
                    {
                        oClient.DownloadFile(sSource, sTarget);
                    }
                }
                else
                {
                    File.Copy(sSource, sTarget, true);
                }
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
        }

        /// <summary>
        /// Copies a file of another server to this one. A file URL is fetched over HTTP (all of it
        /// at once: the chunk size is not needed); a path is copied.
        /// </summary>
        public int CopyFile(string sSourcePath, string sTargetPath, CEnumerator.TransportModeFiles eTransportMode, int iSourceServerId,
                            string sServerUrl, int iChunkSize, ref List<string> rlErrors, bool bOverwrite)
        {
            if (!bOverwrite && File.Exists(GetLocalPath(sTargetPath)))
            {
                return SUCCESS;
            }
            return CopyFile(sSourcePath, sTargetPath, ref rlErrors);
        }

        /// <summary>Copies a file into the temp folder and gives its URL on the server of sTargetUrl.</summary>
        public int CopyFile(string sSourcePath, string sTargetUrl, ref string rsFileUrl, ref List<string> rlErrors)
        {
            string sTemp = GetTempFilePath() + Path.GetFileName(GetLocalPath(sSourcePath));
            if (CopyFile(sSourcePath, sTemp, ref rlErrors) != SUCCESS)
            {
                return FAILURE;
            }
            rsFileUrl = GetTempFileUrl(sTargetUrl, sTemp);
            return SUCCESS;
        }

        /// <summary>Deletes a file (a missing file is no error).</summary>
        public int DeleteFile(string sFilePath, ref List<string> rlErrors)
        {
            try
            {
                string sPath = GetLocalPath(sFilePath);
                if (File.Exists(sPath))
                {
                    File.SetAttributes(sPath, FileAttributes.Normal);
                    File.Delete(sPath);
                }
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
        }

        /// <summary>Whether the file exists.</summary>
        public bool IsFileExists(string sFilePath, ref List<string> rlErrors)
        {
            try
            {
                return File.Exists(GetLocalPath(sFilePath));
            }
            catch (Exception oException)
            {
                Fail(ref rlErrors, oException.Message);
                return false;
            }
        }

        /// <summary>Writes a text file (UTF-8), creating its folder.</summary>
        public void WriteAllText(string sFilePath, string sContent)
        {
            string sPath = GetLocalPath(sFilePath);
            string sDirectory = Path.GetDirectoryName(sPath);
            if (!string.IsNullOrEmpty(sDirectory))
            {
                Directory.CreateDirectory(sDirectory);
            }
            File.WriteAllText(sPath, sContent ?? string.Empty);
        }

        /// <summary>The extension, MD5 hash (hex) and size in bytes of a file.</summary>
        public int GetFileInfo(string sFilePath, ref string rsExtension, ref string rsFileHash, ref long rlFileSize, ref List<string> rlErrors)
        {
            try
            {
                FileInfo oFile = new FileInfo(GetLocalPath(sFilePath));
                rsExtension = oFile.Extension;
                rlFileSize = oFile.Length;
                using (MD5 oMD5 = MD5.Create())
                using (FileStream oStream = oFile.OpenRead())
                {
                    rsFileHash = BitConverter.ToString(oMD5.ComputeHash(oStream)).Replace("-", string.Empty);
                }
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
        }

        #endregion

        #region Content

        /// <summary>
        /// Adds to rlResult every piece of sContent that follows sStart, up to the next sEnd (or the
        /// end of the text). The search goes on at that sEnd, so sStart may equal sEnd to split a text.
        /// </summary>
        public int ExtractContentBetweenStrings(string sContent, ref List<string> rlResult, string sStart, string sEnd)
        {
            if (rlResult == null)
            {
                rlResult = new List<string>();
            }
            if (string.IsNullOrEmpty(sContent) || string.IsNullOrEmpty(sStart))
            {
                return SUCCESS;
            }
            int iStart = sContent.IndexOf(sStart, StringComparison.Ordinal);
            while (iStart >= 0)
            {
                int iFrom = iStart + sStart.Length;
                int iEnd = string.IsNullOrEmpty(sEnd) ? -1 : sContent.IndexOf(sEnd, iFrom, StringComparison.Ordinal);
                if (iEnd < 0)
                {
                    rlResult.Add(sContent.Substring(iFrom));
                    break;
                }
                rlResult.Add(sContent.Substring(iFrom, iEnd - iFrom));
                iStart = sContent.IndexOf(sStart, iEnd, StringComparison.Ordinal);
            }
            return SUCCESS;
        }

        /// <summary>Reads the text of a text file (HTML, XML, TXT, CSV, ...); other formats are not supported.</summary>
        public int ExtractContentFromFile(string sFilePath, string sExtension, ref string rsContent, ref List<string> rlErrors)
        {
            string[] saText = { ".htm", ".html", ".xml", ".txt", ".csv", ".json", ".rtf" };
            if (!saText.Contains((sExtension ?? string.Empty).ToLowerInvariant()))
            {
                return NotSupported(ref rlErrors, "reading " + sExtension + " files");
            }
            try
            {
                rsContent = File.ReadAllText(GetLocalPath(sFilePath));
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
        }

        /// <summary>The base64 text of a file.</summary>
        public int GenerateBase64String(string sFilePath, ref string rsBase64, ref List<string> rlErrors)
        {
            try
            {
                rsBase64 = Convert.ToBase64String(File.ReadAllBytes(GetLocalPath(sFilePath)));
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
        }

        /// <summary>
        /// The base64 text of an image for its preview. The image is given as it is: scaling it to
        /// iSize pixels needs an imaging library this installation lacks.
        /// </summary>
        public int GenerateBase64String(string sFilePath, bool bGenerateString, ref string rsBase64, ref List<string> rlErrors, int iSize)
        {
            return GenerateBase64String(sFilePath, ref rsBase64, ref rlErrors);
        }

        /// <summary>Writes base64 content to a new file of the temp folder with the extension given and gives its path.</summary>
        public int SaveImageFromBase64(string sBase64, ref string rsFilePath, string sFileType, ref List<string> rlErrors)
        {
            try
            {
                string sData = sBase64 ?? string.Empty;
                int iComma = sData.IndexOf(',');
                if (sData.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && iComma > 0)
                {
                    sData = sData.Substring(iComma + 1);
                }
                string sExtension = (sFileType ?? string.Empty).Trim();
                if (sExtension.Length > 0 && !sExtension.StartsWith("."))
                {
                    sExtension = "." + sExtension;
                }
                string sPath = GetTempFilePath() + Guid.NewGuid().ToString("N") + sExtension;
                File.WriteAllBytes(sPath, Convert.FromBase64String(sData));
                rsFilePath = sPath;
                return SUCCESS;
            }
            catch (Exception oException)
            {
                rsFilePath = string.Empty;
                return Fail(ref rlErrors, oException.Message);
            }
        }

        /// <summary>
        /// Writes a table as an Excel workbook (SpreadsheetML), with the columns of rlColumnOrder in
        /// that order, or all columns when it is empty.
        /// </summary>
        public int ConvertToExcelFromDataTable(DataTable oTable, string sFilePath, ref List<string> rlColumnOrder)
        {
            try
            {
                List<string> lColumns = rlColumnOrder != null && rlColumnOrder.Count > 0 ? rlColumnOrder
                                        : oTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                XmlWriterSettings oSettings = new XmlWriterSettings { Indent = true };
                using (XmlWriter oWriter = XmlWriter.Create(GetLocalPath(sFilePath), oSettings))
                {
                    const string sNs = "urn:schemas-microsoft-com:office:spreadsheet";
                    oWriter.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                    oWriter.WriteStartElement("Workbook", sNs);
                    oWriter.WriteAttributeString("xmlns", "ss", null, sNs);
                    oWriter.WriteStartElement("Worksheet", sNs);
                    oWriter.WriteAttributeString("ss", "Name", sNs, string.IsNullOrEmpty(oTable.TableName) ? "Sheet1" : oTable.TableName);
                    oWriter.WriteStartElement("Table", sNs);
                    WriteExcelRow(oWriter, sNs, lColumns.Select(c => (object)c));
                    foreach (DataRow oRow in oTable.Rows)
                    {
                        WriteExcelRow(oWriter, sNs, lColumns.Select(c => oRow[c]));
                    }
                    oWriter.WriteEndDocument();
                }
                return SUCCESS;
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                return FAILURE;
            }
        }

        /// <summary>
        /// Reads a CSV or tab-separated file into a table (the first line names the columns).
        /// Excel workbooks need a reader this installation lacks.
        /// </summary>
        public int ReadFromExcel(string sFilePath, ref DataSet roResult)
        {
            string sPath = GetLocalPath(sFilePath);
            string sExtension = Path.GetExtension(sPath).ToLowerInvariant();
            if (sExtension != ".csv" && sExtension != ".txt")
            {
                return NotSupported("reading Excel workbooks");
            }
            try
            {
                char cSeparator = sExtension == ".csv" ? ',' : '\t';
                DataTable oTable = new DataTable(Path.GetFileNameWithoutExtension(sPath));
                foreach (string sLine in File.ReadAllLines(sPath).Where(l => l.Length > 0))
                {
                    string[] saValues = sLine.Split(cSeparator);
                    if (oTable.Columns.Count == 0)
                    {
                        foreach (string sName in saValues)
                        {
                            oTable.Columns.Add(sName.Trim().Trim('"'));
                        }
                        continue;
                    }
                    oTable.Rows.Add(saValues.Take(oTable.Columns.Count).Select(v => (object)v.Trim().Trim('"')).ToArray());
                }
                roResult = roResult ?? new DataSet();
                roResult.Tables.Add(oTable);
                return SUCCESS;
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                return FAILURE;
            }
        }

        /// <summary>Reading Word documents needs a reader this installation lacks.</summary>
        public int ReadFromWord(string sFilePath, ref DataSet roResult)
        {
            return NotSupported("reading Word documents");
        }

        /// <summary>Reading drawings needs a CAD reader this installation lacks.</summary>
        public int ReadFromAutocad(string sFilePath, ref DataSet roResult)
        {
            return NotSupported("reading CAD drawings");
        }

        /// <summary>Reading PDF files needs a PDF library this installation lacks.</summary>
        public int ReadFromPDF(string sFilePath, ref DataSet roResult)
        {
            return NotSupported("reading PDF files");
        }

        #endregion

        #region Documents

        /// <summary>
        /// Writes a document's mail (DOC_DETAILS: SUBJECT, MESSAGE, FILE_NAME, FILE_URL) with the
        /// files of ASSO_ATTACHMENT and CORRESPONDENCE_DISTRIBUTION_OPTION_FILES (FILE_URL) attached,
        /// as an .eml file of the temp folder, and gives its URL.
        /// </summary>
        public int GenerateEMLFile(string sServerUrl, DataSet oDocument, ref string rsEMLFileUrl, ref List<string> rlErrors)
        {
            string sPickup = Path.Combine(GetTempFilePath(), Guid.NewGuid().ToString("N"));
            try
            {
                DataRow oDoc = oDocument.Tables["DOC_DETAILS"].Rows[0];
                using (MailMessage oMail = new MailMessage())
                {
                    oMail.From = new MailAddress("noreply@localhost");
                    oMail.To.Add(new MailAddress("noreply@localhost"));
                    oMail.Subject = Value(oDoc, "SUBJECT");
                    oMail.Body = Value(oDoc, "MESSAGE");
                    oMail.IsBodyHtml = oMail.Body.Contains("<");
                    List<string> lFiles = new List<string>();
                    foreach (string sTable in new[] { "DOC_DETAILS", "ASSO_ATTACHMENT", "CORRESPONDENCE_DISTRIBUTION_OPTION_FILES" })
                    {
                        if (oDocument.Tables.Contains(sTable) && oDocument.Tables[sTable].Columns.Contains("FILE_URL"))
                        {
                            lFiles.AddRange(oDocument.Tables[sTable].Rows.Cast<DataRow>().Select(r => Value(r, "FILE_URL")).Where(s => s.Length > 0));
                        }
                    }
                    foreach (string sFile in lFiles)
                    {
                        oMail.Attachments.Add(new Attachment(GetLocalPath(sFile)));
                    }
                    Directory.CreateDirectory(sPickup);
                    using (SmtpClient oClient = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = sPickup })
                    {
                        oClient.Send(oMail);
                    }
                }
                string sName = Value(oDoc, "FILE_NAME");
                sName = (sName.Length > 0 ? Path.GetFileNameWithoutExtension(sName) : Guid.NewGuid().ToString("N")) + ".eml";
                string sTarget = GetTempFilePath() + sName;
                File.Copy(Directory.GetFiles(sPickup)[0], sTarget, true);
                rsEMLFileUrl = GetTempFileUrl(sServerUrl, sTarget);
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
            finally
            {
                if (Directory.Exists(sPickup))
                {
                    Directory.Delete(sPickup, true);
                }
            }
        }

        /// <summary>
        /// Looks for files under a folder whose name or text contains the search text (no index:
        /// the files are read), at most iRowCount of them (all when below 1); one ITEM_PATH row each.
        /// </summary>
        public int DesktopSearch(string sSearchText, int iRowCount, string sFolderPath, ref DataSet roResult, ref List<string> rlErrors)
        {
            try
            {
                DataTable oTable = new DataTable("SEARCH_RESULTS");
                oTable.Columns.Add("ITEM_PATH", typeof(string));
                string sFolder = GetLocalPath(sFolderPath);
                string sText = (sSearchText ?? string.Empty).Trim().Trim('"');
                if (Directory.Exists(sFolder) && sText.Length > 0)
                {
                    foreach (string sFile in Directory.EnumerateFiles(sFolder, "*", SearchOption.AllDirectories))
                    {
                        if (iRowCount > 0 && oTable.Rows.Count >= iRowCount)
                        {
                            break;
                        }
                        if (Path.GetFileName(sFile).IndexOf(sText, StringComparison.OrdinalIgnoreCase) >= 0 || FileContains(sFile, sText))
                        {
                            oTable.Rows.Add(sFile);
                        }
                    }
                }
                roResult = new DataSet();
                roResult.Tables.Add(oTable);
                return SUCCESS;
            }
            catch (Exception oException)
            {
                return Fail(ref rlErrors, oException.Message);
            }
        }

        /// <summary>Indexed search needs a search engine this installation lacks.</summary>
        public int DtSearch(string sSearchText, int iRowCount, string sAppPath, string sIndexPath, ref DataSet roResult, ref List<string> rlErrors)
        {
            return NotSupported(ref rlErrors, "indexed search");
        }

        /// <summary>Merging PDF files needs a PDF library this installation lacks.</summary>
        public int MergeFiles(string sMergedFilePath, string[] saFilePaths)
        {
            return NotSupported("merging PDF files");
        }

        /// <summary>Rendering a PDF needs a PDF library this installation lacks.</summary>
        public int CreatePDF(string sFilePath, ref string rsPDFFileName)
        {
            return NotSupported("creating PDF files");
        }

        /// <summary>Reading PDF comments needs a PDF library this installation lacks.</summary>
        public int ExtractPdfComment(string sServerUrl, string sFilePath, ref string rsFileType, ref DataSet roComments, ref List<string> rlErrors)
        {
            return NotSupported(ref rlErrors, "reading PDF comments");
        }

        /// <summary>Reading markup comments needs the markup reader this installation lacks.</summary>
        public int ExtractCommentFromrxml(string sServerUrl, string sFilePath, ref DataSet roComments, ref List<string> rlErrors)
        {
            return NotSupported(ref rlErrors, "reading markup comments");
        }

        /// <summary>Reading markup comments needs the markup reader this installation lacks.</summary>
        public int ExtractCommentFromjson(string sServerUrl, string sFilePath, ref DataSet roComments, ref List<string> rlErrors)
        {
            return NotSupported(ref rlErrors, "reading markup comments");
        }

        /// <summary>Consolidating comments into a PDF needs a PDF library this installation lacks.</summary>
        public int CommentConsolidation(string sServerUrl, DataSet oFiles, ref string rsConsolidatedFileUrl, ref List<string> rlErrors)
        {
            return NotSupported(ref rlErrors, "consolidating PDF comments");
        }

        /// <summary>Comparing PDF files needs a PDF library this installation lacks.</summary>
        public int ComparePDFUsingdbAutoTrack(string sServerUrl, DataSet oInput, ref string rsComparedFileUrl, ref List<string> rlErrors)
        {
            return NotSupported(ref rlErrors, "comparing PDF files");
        }

        #endregion

        #region Mail import

        /// <summary>Mail import needs the mail client library this installation lacks.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode ImportPOP3MailsUsingMailBee(ref DataSet roInput, string sMailServer, string sPort, string sMailId,
                                                                                string sPassword, string sServerUrl, ref DataSet roMailDetails)
        {
            return NotSupportedCode("importing POP3 mail");
        }

        /// <summary>Mail import needs the mail client library this installation lacks.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode ImportIMAPMailsUsingMailBee(ref DataSet roInput, string sMailServer, string sPort, string sMailId,
                                                                                string sPassword, string sServerUrl, ref DataSet roMailDetails)
        {
            return NotSupportedCode("importing IMAP mail");
        }

        /// <summary>Mail import needs the mail client library this installation lacks.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode ImportEWSMailsUsingMailBee(ref DataSet roInput, string sMailServer, string sPort, string sMailId,
                                                                               string sPassword, string sServerUrl, ref DataSet roMailDetails)
        {
            return NotSupportedCode("importing Exchange mail");
        }

        /// <summary>Mail import needs the mail client library this installation lacks.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode ImportEWSMailsUsingMailBeeOAuth(ref DataSet roInput, string sAccessToken, string sMailId,
                                                                                    string sServerUrl, ref DataSet roMailDetails)
        {
            return NotSupportedCode("importing Exchange mail");
        }

        #endregion

        #region Shares and replication

        /// <summary>
        /// Puts a file into a share: here the folder SHARE/&lt;account&gt;/&lt;folder&gt; under the
        /// root; gives its path.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UploadToFileShare(string sAccount, string sKey, string sFolderName, string sFileName,
                                                                      string sFilePath, ref string rsFileUrl)
        {
            string sTarget = Path.Combine(RootPath, "SHARE", sAccount ?? string.Empty, sFolderName ?? string.Empty, sFileName);
            List<string> lErrors = null;
            if (CopyFile(sFilePath, sTarget, ref lErrors) != SUCCESS)
            {
                lErrors?.ForEach(s => moBaton.Messages.Add(s));
                return Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            rsFileUrl = sTarget;
            return Wrench_Shared.CEnumerator.ReturnCode.Success;
        }

        /// <summary>Copies a file of the share to a local path.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode DownloadFromFileShare(string sAccount, string sKey, string sFileUrl, string sTargetFilePath)
        {
            List<string> lErrors = null;
            if (CopyFile(sFileUrl, sTargetFilePath, ref lErrors) != SUCCESS)
            {
                lErrors?.ForEach(s => moBaton.Messages.Add(s));
                return Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            return Wrench_Shared.CEnumerator.ReturnCode.Success;
        }

        /// <summary>The bytes the share of the account holds (a local folder has no quota: the limit is left as given).</summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetFileShareInfo(string sAccount, string sSystemId, ref int? riShareLimitInGB, ref long rlShareUsageInBytes)
        {
            string sShare = Path.Combine(RootPath, "SHARE", sAccount ?? string.Empty);
            rlShareUsageInBytes = Directory.Exists(sShare)
                                  ? Directory.EnumerateFiles(sShare, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
            return Wrench_Shared.CEnumerator.ReturnCode.Success;
        }

        /// <summary>Replication to remote servers is not supported on this installation.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode PushRevitSecurityToremoteServer(DataSet oInput, string sError, string sServerIds)
        {
            return NotSupportedCode("replication to remote servers");
        }

        /// <summary>Replication to remote servers is not supported on this installation.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode SyncCentralFiles(DataSet oInput, string sError, string sServerIds)
        {
            return NotSupportedCode("replication to remote servers");
        }

        /// <summary>Replication to remote servers is not supported on this installation.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode PushRevitFilesToremoteServer(DataSet oInput, string sError, string sServerIds)
        {
            return NotSupportedCode("replication to remote servers");
        }

        /// <summary>Replication to remote servers is not supported on this installation.</summary>
        public Wrench_Shared.CEnumerator.ReturnCode CheckVPNConnection(DataSet oInput, string sError, string sServerIds)
        {
            return NotSupportedCode("replication to remote servers");
        }

        #endregion

        #region Calculations

        /// <summary>
        /// The cumulative beta distribution at dValue between dLower and dUpper (as a spreadsheet's
        /// BETADIST), in rdResult.
        /// </summary>
        public int BetaDistribution(double dValue, double dAlpha, double dBeta, double dLower, double dUpper, ref double rdResult, ref string rsError)
        {
            if (dAlpha <= 0 || dBeta <= 0 || dUpper <= dLower || dValue < dLower || dValue > dUpper)
            {
                rsError = "Beta distribution: alpha and beta must be positive and the value must lie between the bounds.";
                return FAILURE;
            }
            double dX = (dValue - dLower) / (dUpper - dLower);
            if (dX == 0 || dX == 1)
            {
                rdResult = dX;
                return SUCCESS;
            }
            double dFront = Math.Exp(LogGamma(dAlpha + dBeta) - LogGamma(dAlpha) - LogGamma(dBeta) + dAlpha * Math.Log(dX) + dBeta * Math.Log(1 - dX));
            rdResult = dX < (dAlpha + 1) / (dAlpha + dBeta + 2)
                       ? dFront * BetaFraction(dX, dAlpha, dBeta) / dAlpha
                       : 1 - dFront * BetaFraction(1 - dX, dBeta, dAlpha) / dBeta;
            return SUCCESS;
        }

        #endregion

        #region Private Methods

        private static int Fail(ref List<string> rlErrors, string sError)
        {
            if (rlErrors == null)
            {
                rlErrors = new List<string>();
            }
            rlErrors.Add(sError);
            return FAILURE;
        }

        private static string NotSupportedText(string sWork)
        {
            return "The file manager does not support " + sWork + " on this installation.";
        }

        private static int NotSupported(ref List<string> rlErrors, string sWork)
        {
            return Fail(ref rlErrors, NotSupportedText(sWork));
        }

        private int NotSupported(string sWork)
        {
            moBaton.Messages.Add(NotSupportedText(sWork));
            return FAILURE;
        }

        private Wrench_Shared.CEnumerator.ReturnCode NotSupportedCode(string sWork)
        {
            moBaton.Messages.Add(NotSupportedText(sWork));
            return Wrench_Shared.CEnumerator.ReturnCode.Failure;
        }

        private static string Value(DataRow oRow, string sColumn)
        {
            return oRow.Table.Columns.Contains(sColumn) ? oRow[sColumn].ToString() : string.Empty;
        }

        private static bool FileContains(string sFile, string sText)
        {
            try
            {
                return new FileInfo(sFile).Length < 16 * 1024 * 1024 && File.ReadAllText(sFile).IndexOf(sText, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static void WriteExcelRow(XmlWriter oWriter, string sNs, IEnumerable<object> oValues)
        {
            oWriter.WriteStartElement("Row", sNs);
            foreach (object oValue in oValues)
            {
                bool bNumber = oValue is int || oValue is long || oValue is decimal || oValue is double || oValue is float || oValue is short;
                oWriter.WriteStartElement("Cell", sNs);
                oWriter.WriteStartElement("Data", sNs);
                oWriter.WriteAttributeString("ss", "Type", sNs, bNumber ? "Number" : "String");
                oWriter.WriteString(oValue is DateTime dtValue ? dtValue.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(oValue, System.Globalization.CultureInfo.InvariantCulture));
                oWriter.WriteEndElement();
                oWriter.WriteEndElement();
            }
            oWriter.WriteEndElement();
        }

        private static double LogGamma(double dX)
        {
            double[] daCoefficients = { 76.18009172947146, -86.50532032941677, 24.01409824083091, -1.231739572450155, 0.1208650973866179e-2, -0.5395239384953e-5 };
            double dTmp = dX + 5.5;
            dTmp -= (dX + 0.5) * Math.Log(dTmp);
            double dSer = 1.000000000190015;
            double dY = dX;
            foreach (double dCoefficient in daCoefficients)
            {
                dSer += dCoefficient / ++dY;
            }
            return -dTmp + Math.Log(2.5066282746310005 * dSer / dX);
        }

        private static double BetaFraction(double dX, double dA, double dB)
        {
            const double dTiny = 1e-30;
            double dC = 1, dD = 1 - (dA + dB) * dX / (dA + 1);
            dD = 1 / (Math.Abs(dD) < dTiny ? dTiny : dD);
            double dH = dD;
            for (int iM = 1; iM <= 200; iM++)
            {
                int iM2 = 2 * iM;
                double dAa = iM * (dB - iM) * dX / ((dA + iM2 - 1) * (dA + iM2));
                dD = 1 + dAa * dD; dD = 1 / (Math.Abs(dD) < dTiny ? dTiny : dD);
                dC = 1 + dAa / dC; dC = Math.Abs(dC) < dTiny ? dTiny : dC;
                dH *= dD * dC;
                dAa = -(dA + iM) * (dA + dB + iM) * dX / ((dA + iM2) * (dA + iM2 + 1));
                dD = 1 + dAa * dD; dD = 1 / (Math.Abs(dD) < dTiny ? dTiny : dD);
                dC = 1 + dAa / dC; dC = Math.Abs(dC) < dTiny ? dTiny : dC;
                double dDel = dD * dC;
                dH *= dDel;
                if (Math.Abs(dDel - 1) < 3e-7)
                {
                    break;
                }
            }
            return dH;
        }

        #endregion
    }
}
