/*
 * Validates and runs a comparison of two stored PDF files, and builds the input schema for a
 * comment-consolidation call. ComparePDF is the entry point: it calls ValidateComparePDF, which in
 * turn calls ValidateDataComparePDF. It then reads the current server's type and URL, copies both
 * files out of the vault, and hands the enriched INPUT_MAIN row either to a satellite FileManager
 * web service or to a local CFileManager. Results and errors go back to the caller through the
 * shared moBaton messages and through columns added to the caller's own DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using Newtonsoft.Json;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using PelvaNix.WrenchSatelliteFileServer;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region ComparePDF

        /// <summary>
        /// Returns Success only when the DataSet exists, has at least one table, and
        /// ValidateInputDataTable returns true for INPUT_MAIN with the three listed columns; every
        /// other outcome, including a thrown exception, leaves Unknown.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataComparePDF(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unknown;
            string sDataTableName = string.Empty;
            string sMandtCols = string.Empty;
            string sOptCols = string.Empty;
            List<CMessage> lstMessage = null;
            List<string> lstManMsg = null;

            try
            {
                // The matching Exit call sits in finally, so every path through this method,
                // including the thrown ones, logs both an Entry and an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // These throws are not meant to reach the caller: the catch below turns the text
                // into a DatabaseElement error message on the baton and the method returns
                // Unknown.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CEnumerator.Messages.General, null, (int)CEnumerator.Languages.English));
                }
                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Viewer_COMPARE_FILE, (int)CEnumerator.Messages.VCF_INPUT_IS_INVALID, null, (int)CEnumerator.Languages.English));
                }

                CTools oTools = new CTools(ref moBaton);
                lstMessage = new List<CMessage>();
                sDataTableName = "INPUT_MAIN";
                sMandtCols = "PROCESS_ID,FILE_ID_1,FILE_ID_2";
                sOptCols = "PROCESS_ID,FILE_ID_1,FILE_ID_2";

                // ValidateInputDataTable can fill lstMessage even on success; the finally block
                // moves those messages onto moBaton whichever way the check ends.
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.DATABASE, ref lstMessage, ref oDsInput, sDataTableName, sMandtCols, sOptCols) == true)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exp)
            {
                iReturn = CEnumerator.ReturnCode.Unknown;
                lstManMsg = new List<string>();
                lstManMsg.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.DatabaseElement, lstManMsg, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                            null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // This runs after the catch has added its own error, so the exception message is
                // placed ahead of any messages collected by ValidateInputDataTable.
                if ((lstMessage != null) && (lstMessage.Count > 0))
                {
                    moBaton.Messages.AddRange(lstMessage);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                lstMessage = null;
                lstManMsg = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Confirms that both FILE_ID values in row 0 of INPUT_MAIN are positive integers, that the
        /// input passes ValidateDataComparePDF, and that each id has a FILE_INDEX row whose
        /// FILE_TYPE is ".PDF" in any case; any failed check adds one error to the baton and
        /// returns Unknown.
        /// </summary>
        private CEnumerator.ReturnCode ValidateComparePDF(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unknown;
            List<string> lstManMsg = null;
            DataSet oDSInput = null;
            string sFileType = string.Empty;
            int iFileId1 = -1;
            int iFileId2 = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Validate input table
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID_1"].ToString(), out iFileId1) || iFileId1 <= 0 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID_2"].ToString(), out iFileId2) || iFileId2 <= 0)
                {
                    // Reached for a missing table, an empty table, or an id such as "abc", "0" or
                    // -5. A DBNull value converts to "" and fails TryParse. A missing FILE_ID_1 or
                    // FILE_ID_2 column makes the row indexer throw instead, so that case ends in
                    // the catch.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.General, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                // Basic Validations
                if (ValidateDataComparePDF(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);
                // Cleared before each MakeParm call, so that each FILE_INDEX lookup is built only
                // from its own FILE_ID filter.
                oDSInput = null;
                CSQLManager.MakeParm(ref oDSInput, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFileId1.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Only a Failure code is treated as "file not found"; any other code falls through
                // to the file-type check below.
                if (oDBManager.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref sFileType, oDSInput) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.VCF_FILE_NOT_FOUND, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                // The check is against the stored extension with its dot. ".pdf" and ".PDF" both
                // pass, while "pdf" or ".pdfx" are rejected as not PDF.
                if (sFileType.ToUpper() != ".PDF")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.VCF_FILE_IS_NOT_PDF, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                oDSInput = null;
                CSQLManager.MakeParm(ref oDSInput, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFileId2.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (oDBManager.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref sFileType, oDSInput) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.VCF_FILE_NOT_FOUND, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                if (sFileType.ToUpper() != ".PDF")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.VCF_FILE_IS_NOT_PDF, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                // Success is set only after both files have passed the lookup and the type check.
                iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exp)
            {
                // Database or parsing exceptions are reported with the same DatabaseElement
                // message used by ValidateDataComparePDF.
                lstManMsg = new List<string>();
                lstManMsg.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.DatabaseElement, lstManMsg, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lstManMsg = null;
                oDSInput = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Besides the return code, the caller's oDsInput is the output. On success, row 0 of
        /// INPUT_MAIN gains FILE_URL_1 and FILE_URL_2 from the vault copies and COMPARED_FILE_URL
        /// from the comparison. The ids are parsed again here because ValidateComparePDF does not
        /// return them.
        /// </summary>
        public CEnumerator.ReturnCode ComparePDF(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            FileManager oFileSatelliteWs = null;
            CTools oTools = new CTools(ref moBaton);
            WebProxy oWebProxy = null;
            NetworkCredential oCredential = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Unknown;
            List<string> lstManMsg = null;
            DataSet oDSInput = null;
            string sFileUrl1 = string.Empty;
            string sFileUrl2 = string.Empty;
            string sUrl = string.Empty;
            string sComparedFileUrl = string.Empty;
            int iFileId1 = -1;
            int iFileId2 = -1;
            int iServerType = -1;
            string[] asMessages = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Validate input table
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID_1"].ToString(), out iFileId1) || iFileId1 <= 0 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID_2"].ToString(), out iFileId2) || iFileId2 <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.General, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                // Basic Validations
                if (ValidateComparePDF(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                // Looks up the server that moBaton.iServerId points to, keeping only SERVER_TYPE
                // and SERVER_URL from the control-panel SQL.
                CDBManager oDBManager = new CDBManager(ref moBaton);
                List<string> lstQueryInput = new List<string>();
                List<string> lstParams = new List<string>();
                lstParams.Add(moBaton.iServerId.ToString());
                lstQueryInput.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ControlPanel, (Int32)CEnumerator.SQLStatement.SQLGetServerDetails, lstParams), "SERVER_TYPE, SERVER_URL"));
                oDSInput = new DataSet();
                oDSInput = oDBManager.GetData(lstQueryInput, false);

                // With no server row, the compare cannot be routed, so a configuration error is
                // reported before any file is copied.
                if (oDSInput == null || oDSInput.Tables.Count < 1 || oDSInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.VCF_INVALID_SERVER_CONFIGURATION, null, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                                null, CEnumerator.MessageType.Error, null);
                    return iReturn;
                }

                // sUrl is only used in the satellite branch, where it is the base for the
                // FileManager service address.
                sUrl = oTools.GetServerToServerURL(moBaton.iServerId);
                string sServerURL = oDSInput.Tables[0].Rows[0]["SERVER_URL"].ToString();
                // If SERVER_TYPE is not numeric, TryParse sets iServerType to 0. That value then
                // selects the local branch unless the satellite enum member itself is 0.
                int.TryParse(oDSInput.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iServerType);

                // Each file is copied out of the vault first, and its URL comes back through the
                // ref argument. If either copy fails, the method stops with Unknown before any
                // comparison is attempted.
                if (CopyFromVault(iFileId1, moBaton.iServerId, ref sFileUrl1) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                if (CopyFromVault(iFileId2, moBaton.iServerId, ref sFileUrl2) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                // Columns are added only when absent, because DataColumnCollection.Add throws a
                // DuplicateNameException if the same DataSet comes through this method again.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_URL_1"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_URL_1", typeof(string));
                }
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_URL_2"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_URL_2", typeof(string));
                }

                // The copied-file URLs are written into the same row that is then passed whole to
                // the comparison, so the compare service reads them from the DataSet rather than
                // from separate arguments.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL_1"] = sFileUrl1;
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL_2"] = sFileUrl2;

                // Satellite servers are reached through the FileManager web service; every other
                // server type uses the in-process CFileManager.
                if (iServerType == (int)CEnumerator.ServerType.WrenchENT_SatelliteServer)
                {
                    try
                    {
                        oFileSatelliteWs = new FileManager();
                        // A Timeout of -1 removes the client-side time limit, so a long comparison
                        // cannot be cut off by the SOAP proxy.
                        oFileSatelliteWs.Timeout = -1;
                        // Swaps only the service page name in the server-to-server URL and matches
                        // it case-insensitively. For example, ".../WrenchENTService.asmx" becomes
                        // ".../FileManager.asmx". The dots in the pattern are regex wildcards.
                        oFileSatelliteWs.Url = Regex.Replace(sUrl, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                        try
                        {
                            // Get proxy details from configuration, if logged in from proxy
                            CConfigurator oConfigurator = new CConfigurator(ref moBaton);
                            string sConfigValue = string.Empty;
                            string sProxyLogin = string.Empty;
                            string sProxyAddress = string.Empty;
                            // GetProxyDetails returns three strings through ref arguments. A blank
                            // first value means no proxy is set on the service.
                            oConfigurator.GetProxyDetails(ref sConfigValue, ref sProxyLogin, ref sProxyAddress);

                            // Set proxy
                            if (sConfigValue.Trim().Length > 0)
                            {
                                // The true argument makes requests to local addresses skip the
                                // proxy.
                                oWebProxy = new WebProxy(sConfigValue, true);

                                // For proxies that require authentication
                                if ((sProxyLogin.Trim().Length > 0) && (sProxyAddress.Trim().Length > 0))
                                {
                                    oCredential = new NetworkCredential(sProxyLogin, sProxyAddress);
                                    oWebProxy.Credentials = oCredential;
                                }
                                oFileSatelliteWs.Proxy = oWebProxy;
                            }
                        }
                        catch
                        { }

                        // Cleared so that the proxy's credential object is not passed into, or
                        // left behind from, the server credential lookup.
                        oCredential = null;

                        // Set Windows credentials for a third party server
                        if (oTools.GetServerCredentials(moBaton.iServerId, ref oCredential) == CEnumerator.ReturnCode.Success)
                        {
                            oFileSatelliteWs.Credentials = oCredential;
                        }

                        // The session token is used to start the service, and asMessages is shared
                        // by this call and the compare call below.
                        oFileSatelliteWs.InitializeService(moBaton.msToken, ref asMessages);

                        // The token is passed by ref, so the service can replace moBaton.msToken.
                        // On failure, the service messages are joined with commas into a single
                        // baton message.
                        if (oFileSatelliteWs.ComparePDFUsingdbAutoTrack(ref moBaton.msToken, sServerURL, oDsInput, ref sComparedFileUrl, ref asMessages) != (Int32)CEnumerator.ReturnCode.Success)
                        {
                            if (asMessages != null && asMessages.Length > 0)
                            {
                                moBaton.Messages.Add(string.Join(",", asMessages));
                            }
                            return iReturn;
                        }
                    }
                    catch (Exception exp)
                    {
                        // Errors from the satellite branch are added as the raw exception text,
                        // not as the DatabaseElement-formatted message used by the outer catch.
                        moBaton.Messages.Add(exp.Message);
                        return iReturn;
                    }
                }
                else
                {
                    List<string> lstErrMessages = null;
                    CFileManager oFileManager = new CFileManager(ref moBaton);

                    // The local path gets the same server URL and enriched DataSet, and returns
                    // its errors as a list that is copied onto the baton.
                    if (oFileManager.ComparePDFUsingdbAutoTrack(sServerURL, oDsInput, ref sComparedFileUrl, ref lstErrMessages) != (Int32)CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.AddRange(lstErrMessages);
                        return iReturn;
                    }
                }

                // COMPARED_FILE_URL is written only after either branch has reported Success, so a
                // failed comparison never leaves a result column value behind.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("COMPARED_FILE_URL"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("COMPARED_FILE_URL", typeof(string));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPARED_FILE_URL"] = sComparedFileUrl;

                iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exp)
            {
                // Any other exception, such as one from a DataRow indexer or from CopyFromVault,
                // becomes a DatabaseElement error, and the method returns Unknown.
                lstManMsg = new List<string>();
                lstManMsg.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (Int32)CEnumerator.Messages.DatabaseElement, lstManMsg, (Int32)CEnumerator.Languages.English), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Application,
                                                            null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                lstManMsg = null;
                oDSInput = null;
                oFileSatelliteWs = null;
                oDSInput = null;
                oTools = null;
                oWebProxy = null;
                oCredential = null;
            }
            return iReturn;
        }
        #endregion

        #region Schema Methods
        // GetSchema for CommentConsolidation
        public DataSet GetSchemaCommentConsolidation()
        {
            // Builds a DataSet holding only the schema. It has no catch block, so an exception
            // from AddInputDataColumn reaches the caller after the Exit diagnosis is logged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable dtDataTable = null;
            DataSet dsSchemaList = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                #region INPUT Schema - Tables

                // In INPUT_MAIN, PROCESS_ID and FILE_ID get false for the first flag, while
                // PURPOSE, ASSO_TYPE and SHARE_TYPE get true; all five columns are typed as
                // integers.
                dtDataTable = new DataTable();
                dtDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref dtDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref dtDataTable, "PURPOSE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref dtDataTable, "ASSO_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref dtDataTable, "SHARE_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);

                dsSchemaList.Tables.Add(dtDataTable);

                // INPUT_COMMENTS has no primary key, so several comment rows may share a
                // PROCESS_ID.
                dtDataTable = new DataTable();
                dtDataTable.TableName = "INPUT_COMMENTS";
                oTools.AddInputDataColumn(ref dtDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref dtDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                dsSchemaList.Tables.Add(dtDataTable);

                // Setting PROCESS_ID as the primary key makes the DataTable reject duplicate or
                // null PROCESS_ID values in any INPUT_MAIN data later loaded into this schema.
                dsSchemaList.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsSchemaList.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                #endregion INPUT Schema - Tables

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                dtDataTable = null;
            }

            return dsSchemaList;

        }
        #endregion GetSchema for CommentConsolidation
    }
}
