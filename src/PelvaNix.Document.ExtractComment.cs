/*
 * Collects the annotation comments of several files into one COMMENT_DETAILS table in
 * roDsComments. It looks up the current server's type and URL, then for each file reads its stored
 * file type, copies the file from the vault with CopyFromVault, and has either a remote
 * FileManager web service (server type 2) or the local CFileManager extract the comments into a
 * per-file batch DataSet. Each batch row is then mapped into the shared result table, with one
 * column mapping for JSON batches and another for PDF and RXML. Any failure adds messages to
 * moBaton.Messages and returns SystemErrorCode at once, and rows of files already processed stay
 * in roDsComments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Method to extract comment in file
        /// </summary>
        /// <param name="iFileIDs">Ids of the files whose comments are read</param>
        /// <param name="roDsComments">Receives the comments of all files</param>
        /// <returns>Success when the comments of all files were read</returns>
        public CEnumerator.ReturnCode ExtractComment(Int32[] iFileIDs, ref DataSet roDsComments)
        {
            List<string> loErrMsgs = null;
            List<string> loSQL = new List<string>();
            List<string> loParms = null;
            string[] laErrors = null;
            List<string> loMsgs = null;
            CDBManager loDBMgr = null;
            CTools loTools = new CTools(ref moBaton);
            WrenchSatelliteFileServer.FileManager loFMgr = null;
            Wrench_FileManager.CFileManager loFH = null;
            System.Net.WebProxy loProxy = null;
            System.Net.NetworkCredential loCredentials = null;
            // Every early return hands back this starting value, so the method reports Success
            // only when the statement before the catch is reached.
            CEnumerator.ReturnCode loRetVal = CEnumerator.ReturnCode.SystemErrorCode;
            DataSet loDsServerData = null;
            DataSet loDsPos = null;
            string lsFileName = string.Empty;
            string lsServerToServerURL = string.Empty;
            string lsServerURL = string.Empty;
            string lsFileType = string.Empty;
            string lsPdfFileType = string.Empty;
            int liServerType = 0;
            Int32 liFileId = -1;
            try
            {
                loSQL = new List<string>();
                // Whatever DataSet the caller passed in is replaced. The schema holds upper-case
                // columns (FILE_ID, COMMENTS, PAGE_NO, COMMENT_TYPE) next to mixed-case annotation
                // fields, and both mapping branches below write into this one table.
                roDsComments = new DataSet();
                roDsComments.Tables.Add();
                roDsComments.Tables[0].TableName = "COMMENT_DETAILS";
                roDsComments.Tables[0].Columns.Add("FILE_ID", typeof(Int32));
                roDsComments.Tables[0].Columns.Add("COMMENTS", typeof(string));
                roDsComments.Tables[0].Columns.Add("PAGE_NO", typeof(Int32));
                roDsComments.Tables[0].Columns.Add("COMMENT_TYPE", typeof(Int32));
                roDsComments.Tables[0].Columns.Add("Page", typeof(string));
                roDsComments.Tables[0].Columns.Add("Type", typeof(string));
                roDsComments.Tables[0].Columns.Add("Intent", typeof(string));
                roDsComments.Tables[0].Columns.Add("Contents", typeof(string));
                roDsComments.Tables[0].Columns.Add("Title", typeof(string));
                roDsComments.Tables[0].Columns.Add("Subject", typeof(string));
                roDsComments.Tables[0].Columns.Add("CreationDate", typeof(string));
                roDsComments.Tables[0].Columns.Add("ModifiedDate", typeof(string));
                roDsComments.Tables[0].Columns.Add("Open", typeof(string));
                roDsComments.Tables[0].Columns.Add("State", typeof(string));
                roDsComments.Tables[0].Columns.Add("StateModel", typeof(string));
                roDsComments.Tables[0].Columns.Add("FileSpecification", typeof(string));
                roDsComments.Tables[0].Columns.Add("Name", typeof(string));
                roDsComments.Tables[0].Columns.Add("CommentedBy", typeof(string));
                roDsComments.Tables[0].Columns.Add("CommentedUserName", typeof(string));



                loParms = new List<string>();
                // The only SQL parameter is the current server id, so the query returns that
                // server's own row.
                loParms.Add(moBaton.iServerId.ToString());
                //Get current server to server URL from DB
                loSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Server, (int)CEnumerator.ServerSql.GetServerList, loParms), "SERVER_TYPE, SERVER_URL"));

                loDsServerData = new DataSet();
                loDBMgr = new CDBManager(ref moBaton);
                // Only the first row of the first table is read below, and only its SERVER_TYPE
                // and SERVER_URL columns.
                loDsServerData = loDBMgr.GetData(loSQL, false);
                // A null result or an empty first table ends the call with message 258. A DataSet
                // with no tables at all makes Tables[0] throw, which the outer catch turns into
                // message 1.
                if (loDsServerData == null || loDsServerData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, 258, null, 1), "");
                    return loRetVal;
                }
                // The server-to-server URL is used only on the type 2 path, to derive the
                // FileManager endpoint, while lsServerURL is passed to every extraction call.
                lsServerToServerURL = loTools.GetServerToServerURL(moBaton.iServerId);
                lsServerURL = loDsServerData.Tables[0].Rows[0]["SERVER_URL"].ToString();
                // If SERVER_TYPE does not parse, liServerType stays 0 and every file takes the
                // local CFileManager path.
                Int32.TryParse(loDsServerData.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out liServerType);

                // An empty array skips the loop and returns Success with an empty table, while a
                // null array throws into the outer catch.
                for (int i = 0; i < iFileIDs.Length; i++)
                {
                    // Clone copies only the schema, so each file's batch starts empty but with the
                    // same columns as the result table.
                    DataSet dsBatchOfComments = roDsComments.Clone();
                    liFileId = iFileIDs[i];
                    loDsPos = new DataSet();
                    CSQLManager.MakeParm(ref loDsPos, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, liFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // FILE_TYPE is matched below after ToUpper, so ".pdf" and ".PDF" both count. A
                    // type other than .RXML, .PDF or .JSON gets no extraction call, leaves the
                    // batch empty and adds no rows for that file.
                    loDBMgr.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref lsFileType, loDsPos);
                    // before send request for annotation, must copy file from vault to Shared folder
                    if ((CEnumerator.ReturnCode)CopyFromVault(liFileId, moBaton.iServerId, ref lsFileName, null, CEnumerator.Document.FileOperation.None) != CEnumerator.ReturnCode.Success)
                    {
                        // CopyFromVault fills lsFileName by ref, and that name is what the
                        // extraction calls below receive together with lsServerURL.
                        return loRetVal;
                    }
                    // Server type 2 sends extraction to a remote FileManager web service. Every
                    // other value uses the in-process CFileManager.
                    if (liServerType == 2)
                    {
                        try
                        {
                            loFMgr = new WrenchSatelliteFileServer.FileManager();
                            // A timeout of -1 means the client waits without limit for the
                            // extraction to finish.
                            loFMgr.Timeout = -1;
                            // The endpoint is derived by case-insensitive replacement, so for
                            // example a URL ending in /WrenchENTService.asmx becomes the same URL
                            // ending in /FileManager.asmx.
                            loFMgr.Url = Regex.Replace(lsServerToServerURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);
                            // Any error while reading or applying proxy settings is swallowed, and
                            // the call then goes out without a proxy.
                            try
                            {
                                CConfigurator loConfigurator = new CConfigurator(ref moBaton);
                                string lsProxyEnabled = string.Empty;
                                string lsUserName = string.Empty;
                                string lsPassword = string.Empty;
                                loConfigurator.GetProxyDetails(ref lsProxyEnabled, ref lsUserName, ref lsPassword);
                                // A proxy is set only when a non-blank proxy address is
                                // configured, and the second argument makes local addresses bypass
                                // it. Credentials are attached only when both user name and
                                // password are non-blank.
                                if (lsProxyEnabled.Trim().Length > 0)
                                {
                                    loProxy = new System.Net.WebProxy(lsProxyEnabled, true);
                                    if (lsUserName.Trim().Length > 0 && lsPassword.Trim().Length > 0)
                                    {
                                        loCredentials = new System.Net.NetworkCredential(lsUserName, lsPassword);
                                        loProxy.Credentials = loCredentials;
                                    }
                                    loFMgr.Proxy = loProxy;
                                }
                            }
                            catch (Exception)
                            {
                                //DO Nothing
                            }
                            // Resetting the variable keeps proxy credentials from being handed to
                            // the service when GetServerCredentials does not succeed. In that case
                            // no service credentials are set, and a new loFMgr is built for each
                            // file.
                            loCredentials = null;
                            if (loTools.GetServerCredentials(moBaton.iServerId, ref loCredentials) == CEnumerator.ReturnCode.Success)
                            {
                                loFMgr.Credentials = loCredentials;
                            }
                            // The outcome of InitializeService is not checked here, and the call
                            // goes on to extraction.
                            loFMgr.InitializeService(moBaton.msToken, ref laErrors);
                            // The remote path handles only RXML and PDF. A JSON file on a type 2
                            // server gets no comments.
                            if (lsFileType.ToUpper().Equals(".RXML"))

                            {
                                // A return value of 1 means success, and anything else aborts the
                                // whole call. The token goes by ref, so the service can update
                                // moBaton.msToken.
                                if (loFMgr.ExtractCommentFromrxml(ref moBaton.msToken, lsServerURL, lsFileName, ref dsBatchOfComments, ref laErrors) != 1)
                                {
                                    if (laErrors != null && laErrors.Length > 0)
                                    {
                                        // All service errors are joined with commas into a single
                                        // message.
                                        moBaton.Messages.Add(string.Join(",", laErrors));
                                    }
                                    return loRetVal;
                                }
                            }
                            else if (lsFileType.ToUpper().Equals(".PDF"))
                            {
                                if (loFMgr.ExtractPdfComment(ref moBaton.msToken, lsServerURL, lsFileName, ref lsPdfFileType, ref dsBatchOfComments, ref laErrors) != 1)
                                {
                                    if (laErrors != null && laErrors.Length > 0)
                                    {
                                        moBaton.Messages.Add(string.Join(",", laErrors));
                                    }
                                    return loRetVal;
                                }
                            }
                        }
                        catch (Exception exFileManager)
                        {
                            // An exception from building, configuring or calling the service is
                            // recorded by its message alone and aborts the call.
                            moBaton.Messages.Add(exFileManager.Message);
                            return loRetVal;
                        }
                    }
                    else
                    {
                        // The local manager reports failures through loMsgs, and all of them are
                        // copied into moBaton.Messages before returning.
                        loMsgs = new List<string>();
                        loFH = new Wrench_FileManager.CFileManager(ref moBaton);
                        if (lsFileType.ToUpper().Equals(".RXML"))
                        {
                            if (loFH.ExtractCommentFromrxml(lsServerURL, lsFileName, ref dsBatchOfComments, ref loMsgs) != 1)
                            {
                                moBaton.Messages.AddRange(loMsgs);
                                return loRetVal;
                            }
                        }
                        else if (lsFileType.ToUpper().Equals(".PDF"))
                        {
                            if (loFH.ExtractPdfComment(lsServerURL, lsFileName, ref lsPdfFileType, ref dsBatchOfComments, ref loMsgs) != 1)
                            {
                                moBaton.Messages.AddRange(loMsgs);
                                return loRetVal;
                            }
                        }
                        else if (lsFileType.ToUpper().Equals(".JSON"))
                        {
                            // JSON extraction starts from an empty DataSet instead of the cloned
                            // schema, because its output has its own columns (Content,
                            // CommentDate, CommentedBy and others) that the JSON branch below
                            // maps.
                            dsBatchOfComments = new DataSet();
                            if (loFH.ExtractCommentFromjson(lsServerURL, lsFileName, ref dsBatchOfComments, ref loMsgs) != 1)
                            {
                                moBaton.Messages.AddRange(loMsgs);
                                return loRetVal;
                            }
                        }
                    }

                    // A null batch, a batch without tables or one without rows adds nothing for
                    // this file, and the loop moves on.
                    if (dsBatchOfComments != null && dsBatchOfComments.Tables.Count > 0 && dsBatchOfComments.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < dsBatchOfComments.Tables[0].Rows.Count; j++)
                        {
                            DataRow ldCommentRow = null;
                            // JSON batches are mapped by name translation: Content goes to
                            // Contents and CommentDate goes to CreationDate. FILE_ID is set, while
                            // COMMENTS, PAGE_NO and COMMENT_TYPE stay empty.
                            if (lsFileType.ToUpper().Equals(".JSON"))
                            {
                                // NewRow only creates a detached row with the result schema, so a
                                // row skipped by the continue below is never added to the table.
                                ldCommentRow = roDsComments.Tables[0].NewRow();
                                // A comment without text is dropped. DBNull converts to an empty
                                // string, so a DBNull Content is skipped the same way as an empty
                                // one.
                                if (!dsBatchOfComments.Tables[0].Columns.Contains("Content") || dsBatchOfComments.Tables[0].Rows[j]["Content"] == null
                                    || dsBatchOfComments.Tables[0].Rows[j]["Content"].ToString().Length == 0)
                                {
                                    continue;
                                }
                                ldCommentRow["Contents"] = dsBatchOfComments.Tables[0].Rows[j]["Content"].ToString();
                                ldCommentRow["FILE_ID"] = liFileId;
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Page"))
                                {
                                    ldCommentRow["Page"] = dsBatchOfComments.Tables[0].Rows[j]["Page"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Type"))
                                {
                                    // A missing or empty Type defaults to "point". For example, a
                                    // row whose Type is DBNull ends up with Type "point", while a
                                    // row with Type "area" keeps "area".
                                    if (dsBatchOfComments.Tables[0].Rows[j]["Type"] == null || dsBatchOfComments.Tables[0].Rows[j]["Type"].ToString().Length == 0)
                                    {
                                        ldCommentRow["Type"] = "point";
                                    }
                                    else
                                    {
                                        ldCommentRow["Type"] = dsBatchOfComments.Tables[0].Rows[j]["Type"].ToString();
                                    }
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("CommentDate"))
                                {
                                    ldCommentRow["CreationDate"] = dsBatchOfComments.Tables[0].Rows[j]["CommentDate"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("CommentedBy"))
                                {
                                    ldCommentRow["CommentedBy"] = dsBatchOfComments.Tables[0].Rows[j]["CommentedBy"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("CommentedUserName"))
                                {
                                    ldCommentRow["CommentedUserName"] = dsBatchOfComments.Tables[0].Rows[j]["CommentedUserName"].ToString();
                                }
                            }
                            else
                            {
                                // PDF and RXML batches are copied column for column under the same
                                // names. Each column is checked first, so a batch that an
                                // extractor rebuilt with fewer columns still maps, and absent
                                // columns stay DBNull.
                                ldCommentRow = roDsComments.Tables[0].NewRow();
                                ldCommentRow["FILE_ID"] = liFileId;
                                if (dsBatchOfComments.Tables[0].Columns.Contains("COMMENTS"))
                                {
                                    ldCommentRow["COMMENTS"] = dsBatchOfComments.Tables[0].Rows[j]["COMMENTS"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("PAGE_NO"))
                                {
                                    // PAGE_NO is copied as the raw value into the Int32 column, so
                                    // a DBNull page stays DBNull instead of becoming a string.
                                    ldCommentRow["PAGE_NO"] = dsBatchOfComments.Tables[0].Rows[j]["PAGE_NO"];
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("COMMENT_TYPE"))
                                {
                                    // The string is converted to the Int32 column type when
                                    // assigned, and a value that does not convert throws into the
                                    // outer catch, ending the whole call.
                                    ldCommentRow["COMMENT_TYPE"] = dsBatchOfComments.Tables[0].Rows[j]["COMMENT_TYPE"].ToString();
                                }

                                if (dsBatchOfComments.Tables[0].Columns.Contains("Page"))
                                {
                                    ldCommentRow["Page"] = dsBatchOfComments.Tables[0].Rows[j]["Page"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Type"))
                                {
                                    ldCommentRow["Type"] = dsBatchOfComments.Tables[0].Rows[j]["Type"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Intent"))
                                {
                                    ldCommentRow["Intent"] = dsBatchOfComments.Tables[0].Rows[j]["Intent"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Contents"))
                                {
                                    ldCommentRow["Contents"] = dsBatchOfComments.Tables[0].Rows[j]["Contents"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Title"))
                                {
                                    ldCommentRow["Title"] = dsBatchOfComments.Tables[0].Rows[j]["Title"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Subject"))
                                {
                                    ldCommentRow["Subject"] = dsBatchOfComments.Tables[0].Rows[j]["Subject"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("CreationDate"))
                                {
                                    ldCommentRow["CreationDate"] = dsBatchOfComments.Tables[0].Rows[j]["CreationDate"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("ModifiedDate"))
                                {
                                    ldCommentRow["ModifiedDate"] = dsBatchOfComments.Tables[0].Rows[j]["ModifiedDate"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Open"))
                                {
                                    ldCommentRow["Open"] = dsBatchOfComments.Tables[0].Rows[j]["Open"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("State"))
                                {
                                    ldCommentRow["State"] = dsBatchOfComments.Tables[0].Rows[j]["State"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("StateModel"))
                                {
                                    ldCommentRow["StateModel"] = dsBatchOfComments.Tables[0].Rows[j]["StateModel"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("FileSpecification"))
                                {
                                    ldCommentRow["FileSpecification"] = dsBatchOfComments.Tables[0].Rows[j]["FileSpecification"].ToString();
                                }
                                if (dsBatchOfComments.Tables[0].Columns.Contains("Name"))
                                {
                                    ldCommentRow["Name"] = dsBatchOfComments.Tables[0].Rows[j]["Name"].ToString();
                                }
                            }
                            // Rows from every file pile up in the one table, and FILE_ID tells
                            // which file each row came from.
                            roDsComments.Tables[0].Rows.Add(ldCommentRow);

                        }
                    }



                }




                // This point is reached only after every file was copied and extracted without an
                // early return.
                loRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exception)
            {
                // An unexpected exception is wrapped into message 1 with its text as the only
                // argument, and the method returns SystemErrorCode.
                loErrMsgs = new List<string>();
                loErrMsgs.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, 1, loErrMsgs, 1), "");
            }
            finally
            {
                // Only locals are cleared here. roDsComments keeps whatever rows were added before
                // a failure, so a caller should check the return code before using it.
                loErrMsgs = null;
                loSQL = null;
                loParms = null;
                laErrors = null;
                loMsgs = null;
                loDBMgr = null;
                loTools = null;
                loFMgr = null;
                loFH = null;
                loProxy = null;
                loCredentials = null;
                loDsServerData = null;
            }

            return loRetVal;
        }
    }
}
