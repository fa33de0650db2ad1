/*
 * Builds one consolidated file from a document's main file and its comment files, and attaches
 * user-reviewed consolidated files back to the main document. CommentConsolidation validates the
 * input, reads server and document data from the database, and copies each file out of the vault.
 * It hands the list of files either to the satellite FileManager web service or to the local
 * CFileManager, depending on the server type. It then returns the resulting URL to the caller or
 * records it as an associated document. GetSchemaReviewedComments builds the input shape that
 * ProcessReviewedComments expects, and ProcessReviewedComments swaps the user's previous
 * reviewed-comments attachment for the new file. All methods share moBaton for messages, server
 * id, token and login, and report failure by adding to its Messages and returning a non-success
 * code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using Attachment = Wrench_Shared.CEnumerator.Object.Document.Attachment;

namespace PelvaNix
{
    public partial class CDocument

    {

        /// <summary>
        ///  Consolidates the comment files of a document into a single file.
        /// </summary>
        public ReturnCode CommentConsolidation(DataSet oDsInput)
        {
            // Every exit, including the early returns, passes through the finally block, so the
            // Start diagnosis logged here is always paired with an End.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            WrenchSatelliteFileServer.FileManager oFileManager = null;
            CFileManager oWrenchFileManager = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oDsCommentsData = null;
            DataSet oDsAttachedFile = null;
            string sMsg = string.Empty;
            string sSourceFileUrl = string.Empty;
            string sConsolidatedFileUrl = string.Empty;
            string sTempFileURL = string.Empty;
            string sServerURL = string.Empty;
            string[] arrTokens = null;
            WebProxy proxy = null;
            NetworkCredential creds = null;
            int iFileCount = -1;
            int iFileId = -1;
            int iChkOn = -1;
            int iProcessStatus = -1;
            int iIntRevNo = -1;
            int iShareType = -1;
            int iDocType = -1;
            // Stays DefaultError until the very last step of the try block, so every early return
            // and every caught exception reports failure.
            ReturnCode retCode = ReturnCode.DefaultError;
            List<string> arrDbParam, arrProject;
            List<string> arrErrors = null;
            DataRow drow = null;


            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Check for the atleast 1 record

                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId)
                    || iFileId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Wrench.DocumentMessageCodes.DatasetValidationFailed, null, 1));
                    return retCode;
                }

                if (ValidateCommentConsolidation(oDsInput) != ReturnCode.Success)
                {
                    return retCode;
                }
                // PURPOSE chooses the final step: 1 writes the consolidated URL back into the
                // input, and 0 attaches the file to the document. Because TryParse sets its output
                // to 0 when it fails, a non-numeric PURPOSE leads to the attach path.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PURPOSE"].ToString(), out iProcessStatus);
                // A DBNull ASSO_TYPE leaves iChkOn at -1, which later becomes association type 1.
                // A non-null but non-numeric value parses to 0, and 0 is then used as the type.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_TYPE"] != DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_TYPE"].ToString(), out iChkOn);
                }

                oDBManager = new CDBManager(ref moBaton);

                // Get Schema to get the required values to consolidate
                arrDbParam = new List<string>();
                arrProject = new List<string>();
                arrProject.Add(moBaton.iServerId.ToString());
                arrDbParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DB, (int)WrenchDBCodes.GetServerURL, arrProject), "SERVER_TYPE, SERVER_URL"));
                arrProject = new List<string>();
                arrProject.Add(iFileId.ToString());
                arrDbParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, (int)Wrench.DocumentQueryCodes.GetConsolidationData, arrProject), "LOGIN_NAME, USER_NAME, FILE_ID, ORIGINAL_F_NAME, IDOC_ID, INT_REV_NO, REV_NO_VALUE, VERSION_NO"));
                oDsCommentsData = new DataSet();
                oDsCommentsData = oDBManager.GetData(arrDbParam, false);

                // Both result tables need a row, because their first rows are read below without
                // further checks.
                if (oDsCommentsData == null || oDsCommentsData.Tables.Count < 2 || oDsCommentsData.Tables[0].Rows.Count < 1 || oDsCommentsData.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Wrench.DocumentMessageCodes.NoDataToConsolidation, null, 1));
                    return retCode;
                }

                // Check and copy from vault regarding the Main File
                sTempFileURL = oTools.GetServerToServerURL(moBaton.iServerId);
                // SERVER_URL is handed on to the consolidation call. The SERVER_TYPE read into
                // iFileCount decides between the satellite and the local branch, both here and
                // when the temporary file is deleted at the end.
                sServerURL = oDsCommentsData.Tables[0].Rows[0]["SERVER_URL"].ToString();
                int.TryParse(oDsCommentsData.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iFileCount);
                int.TryParse(oDsCommentsData.Tables[1].Rows[0]["IDOC_ID"].ToString(), out iDocType);
                int.TryParse(oDsCommentsData.Tables[1].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);

                // CopyFromVault fills sSourceFileUrl with the location of the copied main file,
                // and that location becomes the FILE_URL of the first FILE_DETAILS row.
                if (CopyFromVault(iFileId, moBaton.iServerId, ref sSourceFileUrl) != ReturnCode.Success)
                {
                    return retCode;
                }

                // Get Schema to process file
                oDsAttachedFile = new DataSet();
                oDsAttachedFile.Tables.Add();
                oDsAttachedFile.Tables[0].TableName = "FILE_DETAILS";
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("FILE_ID", typeof(int));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("MAIN_COMMENT", typeof(int));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("ORIGINAL_F_NAME", typeof(string));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("REV_NO_VALUE", typeof(string));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("VERSION_NO", typeof(int));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("LOGIN_NAME", typeof(string));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("FILE_URL", typeof(string));
                oDsAttachedFile.Tables["FILE_DETAILS"].Columns.Add("USER_NAME", typeof(string));
                drow = oDsAttachedFile.Tables["FILE_DETAILS"].NewRow();
                drow["FILE_ID"] = iFileId;
                drow["MAIN_COMMENT"] = 0;
                drow["ORIGINAL_F_NAME"] = oDsCommentsData.Tables[1].Rows[0]["ORIGINAL_F_NAME"].ToString();
                drow["REV_NO_VALUE"] = oDsCommentsData.Tables[1].Rows[0]["REV_NO_VALUE"].ToString();
                drow["VERSION_NO"] = oDsCommentsData.Tables[1].Rows[0]["VERSION_NO"];
                drow["LOGIN_NAME"] = oDsCommentsData.Tables[1].Rows[0]["LOGIN_NAME"].ToString();
                drow["FILE_URL"] = sSourceFileUrl;
                // The display name has the form name(login). For example, USER_NAME "A" with
                // LOGIN_NAME "b" gives "A(b)".
                drow["USER_NAME"] = oDsCommentsData.Tables[1].Rows[0]["USER_NAME"].ToString() + "(" + oDsCommentsData.Tables[1].Rows[0]["LOGIN_NAME"].ToString() + ")";
                oDsAttachedFile.Tables["FILE_DETAILS"].Rows.Add(drow);
                // For each comment file: load its owner data, copy it from the vault, and add a
                // row. Any comment file without data or without a vault copy stops the whole
                // consolidation.
                for (int iCount = 0; iCount < oDsInput.Tables["INPUT_COMMENTS"].Rows.Count; iCount++)
                {
                    // iFileId is reused here, so from now on it holds the current comment file's
                    // id rather than the main file's id.
                    int.TryParse(oDsInput.Tables["INPUT_COMMENTS"].Rows[iCount]["FILE_ID"].ToString(), out iFileId);
                    // Check and copy from vault regarding the each attached file
                    arrDbParam = new List<string>();
                    arrProject = new List<string>();
                    arrProject.Add(iFileId.ToString());
                    // This query returns only one table, so its row is read as Tables[0], not
                    // Tables[1] as above.
                    arrDbParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, (int)Wrench.DocumentQueryCodes.GetConsolidationDataComments, arrProject), "LOGIN_NAME, USER_NAME, FILE_ID, ORIGINAL_F_NAME"));

                    oDsCommentsData = new DataSet();
                    oDsCommentsData = oDBManager.GetData(arrDbParam, false);

                    if (oDsCommentsData == null || oDsCommentsData.Tables.Count < 1 || oDsCommentsData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Wrench.DocumentMessageCodes.NoDataAttachmentToConsolidation, null, 1));
                        return retCode;
                    }

                    if (CopyFromVault(iFileId, moBaton.iServerId, ref sSourceFileUrl) != ReturnCode.Success)
                    {
                        return retCode;
                    }
                    // Comment rows set only FILE_ID, MAIN_COMMENT, LOGIN_NAME, FILE_URL and
                    // USER_NAME. ORIGINAL_F_NAME, REV_NO_VALUE and VERSION_NO stay DBNull.
                    drow = oDsAttachedFile.Tables["FILE_DETAILS"].NewRow();
                    drow["FILE_ID"] = iFileId;
                    drow["MAIN_COMMENT"] = 1;
                    drow["LOGIN_NAME"] = oDsCommentsData.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    drow["FILE_URL"] = sSourceFileUrl;
                    drow["USER_NAME"] = oDsCommentsData.Tables[0].Rows[0]["USER_NAME"].ToString() + "(" + oDsCommentsData.Tables[0].Rows[0]["LOGIN_NAME"].ToString() + ")";
                    oDsAttachedFile.Tables["FILE_DETAILS"].Rows.Add(drow);
                }
                // A satellite server is reached through the FileManager web service. Any other
                // server type is handled in-process by CFileManager.
                if (iFileCount == (int)WrenchServer.ServerType.Satellite)
                {
                    try
                    {
                        oFileManager = new WrenchSatelliteFileServer.FileManager();
                        // On an XML web service client proxy, a timeout of -1 means the call waits
                        // without limit, which allows a long consolidation to finish.
                        oFileManager.Timeout = -1;
                        // The FileManager endpoint comes from the server-to-server URL by swapping
                        // the page name, ignoring case. For example, ".../WrenchENTService.asmx"
                        // becomes ".../FileManager.asmx".
                        oFileManager.Url = Regex.Replace(sTempFileURL, "WrenchENTService.asmx",
                        "FileManager.asmx", RegexOptions.IgnoreCase);
                        #region Proxy and Credentials
                        try
                        {
                            CConfigurator oConfigurator = new CConfigurator(ref this.moBaton);
                            string isProxyEnable = string.Empty;
                            string proxyUserName = string.Empty;
                            string proxyServer = string.Empty;
                            oConfigurator.GetProxyDetails(ref isProxyEnable, ref proxyUserName, ref proxyServer);
                            // A proxy is set only when the configured isProxyEnable value is
                            // non-blank, and that value is passed as the proxy address. The second
                            // WebProxy argument makes local addresses skip the proxy.
                            if (isProxyEnable.Trim().Length > 0)
                            {
                                proxy = new WebProxy(isProxyEnable, true);
                                // Credentials are attached to the proxy only when both
                                // proxyUserName and proxyServer are non-blank. proxyServer is
                                // passed as the credential's password argument.
                                if (proxyUserName.Trim().Length > 0 && proxyServer.Trim().Length > 0)
                                {
                                    creds = new NetworkCredential(proxyUserName, proxyServer);
                                    proxy.Credentials = creds;
                                }
                                oFileManager.Proxy = proxy;
                            }
                        }
                        catch { }
                        // Cleared so that any proxy credential is not reused. The service
                        // credentials are set only when GetServerCredentials succeeds.
                        creds = null;
                        if (oTools.GetServerCredentials(this.moBaton.iServerId, ref creds) == ReturnCode.Success)
                            oFileManager.Credentials = creds;
                        #endregion
                        // InitializeService must run before CommentConsolidation. Both calls share
                        // the session token and the arrTokens array, which returns messages from
                        // the service.
                        oFileManager.InitializeService(this.moBaton.msToken, ref arrTokens);
                        // A result of 1 means success, and sConsolidatedFileUrl then holds the new
                        // file's location. On any other result, the service's messages are joined
                        // with commas into a single message.
                        if (oFileManager.CommentConsolidation(ref this.moBaton.msToken, sServerURL, oDsAttachedFile,
                           ref sConsolidatedFileUrl, ref arrTokens) != 1)
                        {
                            if (arrTokens != null && arrTokens.Length > 0)
                                this.moBaton.Messages.Add(string.Join(",", arrTokens));

                            return retCode;
                        }
                    }
                    catch (Exception oEx)
                    {
                        this.moBaton.Messages.Add(oEx.Message);
                        return retCode;
                    }
                }
                else
                {
                    oWrenchFileManager = new CFileManager(ref moBaton);

                    // The local manager follows the same contract, where 1 means success, but it
                    // returns its errors as a list that is added item by item.
                    if (oWrenchFileManager.CommentConsolidation(sServerURL, oDsAttachedFile, ref sConsolidatedFileUrl, ref arrErrors) != 1)
                    {

                        this.moBaton.Messages.AddRange(arrErrors);
                        return retCode;
                    }
                }

                // Return the consolidated file or attach it to the main document
                if (iProcessStatus == 1)
                {
                    // The caller's own input DataSet is changed in place. A FILE_URL column is
                    // added if it is missing, so the caller can read the consolidated URL from
                    // INPUT_MAIN after the call.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_URL"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_URL", typeof(string));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = sConsolidatedFileUrl;
                }
                else if (iProcessStatus == 0)
                {
                    // A SHARE_TYPE that is missing from the value or not numeric parses to 0, and
                    // the attachment then gets no SHARE_TYPE.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString(), out iShareType);
                    arrDbParam = new List<string>();
                    arrProject = new List<string>();
                    // The lookup parameters are, in order: main document id, internal revision,
                    // current login, the ConsolidationFile document type, and the association type
                    // (iChkOn, or 1 when it is negative).
                    arrProject.Add(iDocType.ToString());
                    arrProject.Add(iIntRevNo.ToString());
                    arrProject.Add(moBaton.msLoginName);
                    arrProject.Add(((int)Document.DocumentType.ConsolidationFile).ToString());
                    if (iChkOn >= 0)
                    {
                        arrProject.Add(iChkOn.ToString());
                    }
                    else
                    {
                        arrProject.Add((1).ToString());
                    }
                    arrDbParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document,
                        (int)Wrench.DocumentQueryCodes.GetAssociatedDoc, arrProject), "DOC_ID_ASSO,ASSO_ID"));

                    oDsCommentsData = new DataSet();
                    oDsCommentsData = oDBManager.GetData(arrDbParam, false);
                    // When an earlier consolidation attachment matches, the association in the
                    // first returned row is deleted before the new one is added. A failed delete
                    // stops the process before anything is attached.
                    if (oDsCommentsData != null && oDsCommentsData.Tables.Count > 0 && oDsCommentsData.Tables[0].Rows.Count > 0)
                    {
                        oDsAttachedFile = new DataSet();
                        oDsAttachedFile = GetSchemaDeleteAssoDocument();
                        drow = oDsAttachedFile.Tables["INPUT_MAIN"].NewRow();
                        drow["PROCESS_ID"] = 1;
                        drow["ASSO_ID"] = oDsCommentsData.Tables[0].Rows[0]["ASSO_ID"];
                        oDsAttachedFile.Tables["INPUT_MAIN"].Rows.Add(drow);
                        if (DeleteAssoDocument(oDsAttachedFile) != ReturnCode.Success)
                        {
                            return retCode;
                        }
                    }
                    // The new association is built in two tables: INPUT_MAIN names the main
                    // document and revision, and INPUT_DOC_ATTACHMENTS describes the file.
                    oDsAttachedFile = new DataSet();
                    oDsAttachedFile = GetSchemaAddAssoDocument();
                    drow = oDsAttachedFile.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["MAIN_DOC_ID"] = iDocType;
                    drow["MAIN_DOC_REV_NO"] = iIntRevNo;
                    oDsAttachedFile.Tables["INPUT_MAIN"].Rows.Add(drow);
                    drow = oDsAttachedFile.Tables["INPUT_DOC_ATTACHMENTS"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    if (iChkOn >= 0)
                    {
                        drow["ASSO_TYPE"] = iChkOn;
                    }
                    else
                    {
                        drow["ASSO_TYPE"] = 1;
                    }
                    // Name and type come from the consolidated URL. For example, "...\\out.pdf"
                    // gives FILE_NAME "out.pdf" and FILE_TYPE ".pdf", with the dot included.
                    drow["FILE_NAME"] = Path.GetFileName(sConsolidatedFileUrl);
                    drow["FILE_TYPE"] = Path.GetExtension(sConsolidatedFileUrl);
                    drow["TEMP_FILE_URL"] = sConsolidatedFileUrl;
                    drow["DESCRIPTION"] = ("Attached by " + moBaton.sUserName);
                    drow["ASSO_PURPOSE"] = "Consolidated File";
                    drow["AUTO_ATTACH"] = (int)Attachment.AttachmentType.NonAutoAttachment;
                    drow["DOC_TYPE"] = (int)Document.DocumentType.ConsolidationFile;
                    if (iShareType > 0)
                    {
                        drow["SHARE_TYPE"] = iShareType;
                    }
                    oDsAttachedFile.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Add(drow);

                    // Only a result whose integer value is -1 counts as failure here.
                    if ((int)AddAssoDocument(oDsAttachedFile) == -1)
                    {
                        return retCode;

                    }
                    // Once the file is attached, its copy in the server's temp folder is deleted,
                    // built from that folder plus the file name. The same server-type test chooses
                    // the manager that created the file, and any error here is ignored.
                    try
                    {
                        // In this branch oFileManager is always the instance created by the
                        // satellite branch above, because iFileCount has not changed since then.
                        if (iFileCount == (int)WrenchServer.ServerType.Satellite)
                        {
                            sMsg = Path.Combine(oFileManager.GetTempFilePath(ref this.moBaton.msToken, ref arrTokens),
                                Path.GetFileName(sConsolidatedFileUrl));
                            oFileManager.DeleteFile(ref this.moBaton.msToken, sMsg, ref arrTokens);
                        }
                        else
                        {
                            sMsg = Path.Combine(oWrenchFileManager.GetTempFilePath(), Path.GetFileName(sConsolidatedFileUrl));
                            oWrenchFileManager.DeleteFile(sMsg, ref arrErrors);
                        }

                    }
                    catch { }

                }

                // Reached only when no step returned early, for every PURPOSE value.
                retCode = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Unexpected exceptions are turned into a SoftwareError message that carries the
                // exception text, and the method returns DefaultError.
                arrProject = new List<string>();
                arrProject.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document,
                    (int)Wrench.DocumentMessageCodes.SoftwareError, arrProject, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                arrProject = null;
                oDsCommentsData = null;
                oFileManager = null;
                oWrenchFileManager = null;
                oDsCommentsData = null;
                oDsAttachedFile = null;
                oTools = null;
                proxy = null;
                creds = null;
                arrDbParam = null;
                drow = null;
            }

            return retCode;
        }

        //This method is used to get Schema dataset to process reviewed comments.
        public DataSet GetSchemaReviewedComments()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable dt = null;
            DataSet dsInput = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // AddInputDataColumn receives the table by ref and adds each named column with the
                // given data type and flags.
                CTools oTools = new CTools(ref moBaton);

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";
                //Column which specifies the current process  like Processinsert, ProcessDelete, ProcessUpdate.
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", DataTypes.NumberType, true, true);
                oTools.AddInputDataColumn(ref dt, "FILE_ID", DataTypes.NumberType);

                oTools.AddInputDataColumn(ref dt, "REVIEWED_FILE_URL", DataTypes.StringType, true);
                oTools.AddInputDataColumn(ref dt, "DESCRIPTION", DataTypes.StringType, true);
                oTools.AddInputDataColumn(ref dt, "ASSO_PURPOSE", DataTypes.StringType, true);
                oTools.AddInputDataColumn(ref dt, "RUN_ID", DataTypes.NumberType, true);
                oTools.AddInputDataColumn(ref dt, "ROUTING_ID", DataTypes.NumberType, true);
                oTools.AddInputDataColumn(ref dt, "ROUTING_SUB_ID", DataTypes.NumberType, true);
                oTools.AddInputDataColumn(ref dt, "SHARE_TYPE", DataTypes.NumberType, true);

                dsInput.Tables.Add(dt);
                // PROCESS_ID is the primary key, so a second row with the same PROCESS_ID is
                // rejected by the DataTable when it is added.
                dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);
                oDiagnostics = null;
                dt = null;
            }

            return dsInput;
        }

        //This method is used to attach the user's reviewed consolidated file to the main document.
        public ReturnCode ProcessReviewedComments(DataSet oDsInput)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            ReturnCode retCode = ReturnCode.DefaultError;
            List<string> arrProject = null;
            DataSet oDsFile = null;
            DataSet oDsData = null;
            string sSourceFileUrl = string.Empty;
            string sConsolidatedFileName = string.Empty;
            string sOriginalFileName = string.Empty;
            string sRevNoValue = string.Empty;
            string sSelectedFileURL = string.Empty;
            int iFileId = -1;
            int iIntRevNo = -1;
            int iMainDocId = -1;
            int iVersionNo = -1;
            List<string> arrDbParam, arrProjectData;
            DataRow drow = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Check for the atleast 1 record
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId)
                    || iFileId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Wrench.DocumentMessageCodes.DatasetValidationFailed, null, 1));
                    return retCode;
                }

                if (ValidateReviewedComments(oDsInput) != ReturnCode.Success)
                {
                    return retCode;
                }

                oDBManager = new CDBManager(ref moBaton);

                //Get file URL from the inputDataset.
                sSelectedFileURL = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVIEWED_FILE_URL"].ToString();

                //Get DataSet to get required values copy the selected file to attached file location.
                arrDbParam = new List<string>();
                arrProjectData = new List<string>();
                arrProjectData.Add(iFileId.ToString());

                // This is the same consolidation-data query as in CommentConsolidation, but sent
                // on its own, so its row is in Tables[0].
                arrDbParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document,
                    (int)Wrench.DocumentQueryCodes.GetConsolidationData, arrProjectData), "LOGIN_NAME, USER_NAME, FILE_ID, ORIGINAL_F_NAME, IDOC_ID, INT_REV_NO, REV_NO_VALUE, VERSION_NO"));

                oDsData = new DataSet();
                oDsData = oDBManager.GetData(arrDbParam, false);

                if (oDsData == null || oDsData.Tables.Count < 1 || oDsData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Wrench.DocumentMessageCodes.NoDataToConsolidation, null, 1));
                    return retCode;
                }
                // A non-numeric IDOC_ID, INT_REV_NO or VERSION_NO parses to 0.
                sOriginalFileName = oDsData.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                sRevNoValue = oDsData.Tables[0].Rows[0]["REV_NO_VALUE"].ToString();
                int.TryParse(oDsData.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iMainDocId);
                int.TryParse(oDsData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                int.TryParse(oDsData.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);

                // Get Schema to process file.

                oDsFile = new DataSet();
                oDsFile.Tables.Add();
                oDsFile.Tables[0].TableName = "FILE_DETAILS";
                oDsFile.Tables["FILE_DETAILS"].Columns.Add("FILE_ID", typeof(int));
                oDsFile.Tables["FILE_DETAILS"].Columns.Add("LOGIN_NAME", typeof(string));
                oDsFile.Tables["FILE_DETAILS"].Columns.Add("FILE_URL", typeof(string));

                drow = oDsFile.Tables["FILE_DETAILS"].NewRow();
                drow["FILE_ID"] = iFileId;
                drow["LOGIN_NAME"] = oDsData.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                drow["FILE_URL"] = sSourceFileUrl;
                oDsFile.Tables["FILE_DETAILS"].Rows.Add(drow);

                //call to added file document in associated document table.

                arrDbParam = new List<string>();
                arrProjectData = new List<string>();
                // The lookup matches the main document id, internal revision, current login, the
                // Comments document type and association type 1. A reviewed file therefore
                // replaces only this user's earlier Comments attachment with that association
                // type.
                arrProjectData.Add(iMainDocId.ToString());
                arrProjectData.Add(iIntRevNo.ToString());
                arrProjectData.Add(moBaton.msLoginName);
                arrProjectData.Add(((int)Document.DocumentType.Comments).ToString());
                arrProjectData.Add((1).ToString());

                arrDbParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document,
                    (int)Wrench.DocumentQueryCodes.GetAssociatedDoc, arrProjectData), "DOC_ID_ASSO,ASSO_ID"));

                oDsData = new DataSet();
                oDsData = oDBManager.GetData(arrDbParam, false);
                // If a match exists, the association in the first row is removed first. A failed
                // delete returns before the new file is attached.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    oDsFile = new DataSet();
                    oDsFile = GetSchemaDeleteAssoDocument();
                    drow = oDsFile.Tables["INPUT_MAIN"].NewRow();
                    drow["PROCESS_ID"] = 1;
                    drow["ASSO_ID"] = oDsData.Tables[0].Rows[0]["ASSO_ID"];
                    oDsFile.Tables["INPUT_MAIN"].Rows.Add(drow);
                    if (DeleteAssoDocument(oDsFile) != ReturnCode.Success)
                    {
                        return retCode;
                    }
                }

                // The stored name is derived from the original name. For example, "Plan.docx" with
                // login "u1", REV_NO_VALUE "A" and VERSION_NO 3 gives
                // "Plan_CONSOLIDATED_REVIEWED_u1_A_3.docx".
                sConsolidatedFileName = Path.GetFileNameWithoutExtension(sOriginalFileName)
                                    + "_CONSOLIDATED_REVIEWED_" + moBaton.msLoginName + "_" + sRevNoValue + "_" + iVersionNo + Path.GetExtension(sOriginalFileName);
                oDsFile = new DataSet();
                oDsFile = GetSchemaAddAssoDocument();
                drow = oDsFile.Tables["INPUT_MAIN"].NewRow();
                drow["PROCESS_ID"] = 1;
                drow["MAIN_DOC_ID"] = iMainDocId;
                drow["MAIN_DOC_REV_NO"] = iIntRevNo;
                oDsFile.Tables["INPUT_MAIN"].Rows.Add(drow);
                drow = oDsFile.Tables["INPUT_DOC_ATTACHMENTS"].NewRow();
                drow["PROCESS_ID"] = 1;
                drow["ASSO_TYPE"] = 1;
                drow["FILE_NAME"] = sConsolidatedFileName;
                // FILE_TYPE is always ".pdf", whatever extension FILE_NAME carries. TEMP_FILE_URL
                // points at the caller's uploaded file.
                drow["FILE_TYPE"] = ".pdf";
                drow["TEMP_FILE_URL"] = sSelectedFileURL;
                // DESCRIPTION, ASSO_PURPOSE and the three routing values are copied from the input
                // row as they are, so DBNull values pass through unchanged.
                drow["DESCRIPTION"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString();
                drow["ASSO_PURPOSE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_PURPOSE"].ToString();
                drow["AUTO_ATTACH"] = (int)Attachment.AttachmentType.NonAutoAttachment;
                drow["DOC_TYPE"] = (int)Document.DocumentType.Comments;
                drow["RUN_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"];
                drow["ROUTING_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"];
                drow["ROUTING_SUB_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"];
                // A DBNull SHARE_TYPE has an empty string form and is skipped by the length test,
                // so the attachment keeps its default.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SHARE_TYPE")
                && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"] != null
                && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString().Length > 0)
                {
                    drow["SHARE_TYPE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString();
                }
                oDsFile.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Add(drow);
                // As in CommentConsolidation, only an integer result of -1 counts as a failed
                // attach.
                if ((int)AddAssoDocument(oDsFile) == -1)
                {
                    return retCode;
                }
                retCode = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any unexpected exception becomes a SoftwareError message that carries the
                // exception text, and DefaultError is returned.
                arrProject = new List<string>();
                arrProject.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document,
                    (int)Wrench.DocumentMessageCodes.SoftwareError, arrProject, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                arrProject = null;
                oDsData = null;
                oDsData = null;
                oDsFile = null;
                arrDbParam = null;
                arrProjectData = null;
            }

            return retCode;
        }
    }
}
