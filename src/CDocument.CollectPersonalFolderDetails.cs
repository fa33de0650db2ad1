/*
 * Two private helpers turn input rows into query or filter text for the caller.
 * CollectPersonalFolderDetails reads the user's project-security flags once. For each FOLDER_ID
 * row it then loads the folder's details, picks a query template from the folder's sub-type and
 * manual-add mode, fills the owner and sync-date tags, and may wrap the query in a
 * project-security filter before adding a final wrapped query to sFolderInfo. ContentSearch looks
 * up the vault path and server type for the session's server, runs a desktop search either in
 * process or through a remote FileManager service, and turns numeric file-name prefixes into an
 * OR-joined FILE_ID filter. Both methods report through moBaton.Messages, call the diagnosis hook
 * with OpenConnection first and CloseConnection in finally, and return WrenchExceptionOccurred
 * unless they reach their success line.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.DirectoryServices;
using System.Web;
using System.Net.Mail;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Radar;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Net;
namespace PelvaNix
{
    /// <summary>
    /// CDocument class shall provide all the methods
    /// for documents related operations.
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// Builds the document queries of the given personal folders
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="sFolderInfo"></param>  
        private CEnumerator.ReturnCode CollectPersonalFolderDetails(DataSet oDsInput,
                                                         ref List<string> sFolderInfo)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.WrenchExceptionOccurred;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);

            CPersonalFolder oCPersonalFolder = new CPersonalFolder(ref moBaton);
            CDBManager oDbMngr = null;
            List<string> sWhereVals = null;
            List<string> sFilteredFields = null;
            List<string> sLookupSql = null;

            DataSet odsResults = null;
            DataSet odsResults1 = null;
            DataSet odsResults2 = null;

            int iFolderType = -1;
            int iManualyAdd = -1;
            int iSubFolderType = -1;
            int iEnableProjSecurity = -1;
            int iShowProjIndependingDocs = -1;
            // Reassigned before any check, so the caller's earlier list is dropped. If the method
            // returns early part-way through the loop, the list holds only the queries already
            // added for earlier rows.
            sFolderInfo = new List<string>();
            int iCriId = -1;
            List<string> sRetSql = new List<string>();
            string sCriVals = string.Empty;
            string sCriDesc = string.Empty;

            string sOwnerSearchTag = string.Concat("_#WRENCH_TAG_START#_", CEnumerator.PersonalFolder.LiveCriteria.OWNER_FLD.ToString(), "_#WRENCH_TAG_END#_");

            string sDateSearchTag = string.Concat("_#WRENCH_TAG_START#_", CEnumerator.PersonalFolder.LiveCriteria.LAST_SYNCH.ToString(), "_#WRENCH_TAG_END#_");
            // Captured once before the loop at seconds accuracy, so every folder query built in
            // one call gets the same sync timestamp in place of the date tag.
            string sLastSynchDate = oCTools.GetDate(CEnumerator.TimeAccuracy.Seconds);

            string sMaxLevel = string.Empty;

            try
            {
                // Paired with the CloseConnection call in finally, which runs on every return
                // path, including the early returns below.
                oDiag.WrenchDiagnosis(((CEnumerator.DiagnosisTrigger)CEnumerator.Database.OpenConnection));

                // A null DataSet, a DataSet with no tables, or an empty first table each log
                // NO_RECORDS_FOUND and return the exception code. sFolderInfo is left empty.
                if ((oDsInput == null) || (oDsInput.Tables.Count == 0) || (oDsInput.Tables[0].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                    (int)(CEnumerator.BizlogicErrorIDs.NO_RECORDS_FOUND), null),
                                        string.Empty, -1, -1, string.Empty,
                                        1, null, CEnumerator.MessageType.Error,
                                        null, CEnumerator.ReturnCode.WrenchExceptionOccurred, null);

                    return iRetVal;
                }

                oDbMngr = new CDBManager(ref moBaton);
                odsResults = new DataSet();
                odsResults1 = new DataSet();

                sWhereVals = new List<string>();
                sFilteredFields = new List<string>();
                sWhereVals.Add(moBaton.msLoginName);
                // Runs once per call for the login name. FilterFields narrows the
                // GET_CHECKBOX_DEFAULTS query to the two columns read below.
                sFilteredFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN,
                    (int)(CEnumerator.AdminSQLIds.GET_CHECKBOX_DEFAULTS), sWhereVals),
                    "ENABLE_PROJ_SECURITY,SHOW_PROJ_INDEPENDENT_DOCS"));

                odsResults1 = oDbMngr.GetData(sFilteredFields, false);

                if ((odsResults1 != null) && (odsResults1.Tables.Count > 0) &&
                    (odsResults1.Tables[0].Rows.Count > 0))
                {
                    // int.TryParse writes 0 when parsing fails, so an empty or DBNull column
                    // (ToString gives "") sets the flag to 0 rather than leaving it at -1.
                    int.TryParse(odsResults1.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjSecurity);

                    int.TryParse(odsResults1.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependingDocs);
                }

                for (int iCntLoop = 0; iCntLoop < oDsInput.Tables[0].Rows.Count; iCntLoop++)
                {
                    sWhereVals = new List<string>();
                    sFilteredFields = new List<string>();
                    sWhereVals.Add(oDsInput.Tables[0].Rows[iCntLoop]["FOLDER_ID"].ToString());
                    sFilteredFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN,
                                        (int)(CEnumerator.AdminSQLIds.GET_PERSONAL_FOLDER_DETAILS), sWhereVals),
                                        "RULE_DESC,FOLDER_SUB_TYPE,FOLDER_TYPE," +
                                        "MANUALY_ADDED_ONLY,CRITERIA_ID"));

                    // If any folder has no details row, the whole call stops at that folder with
                    // WrenchFailure and later rows are not processed.
                    odsResults = oDbMngr.GetData(sFilteredFields, false);

                    if ((odsResults == null) || (odsResults.Tables.Count == 0) || (odsResults.Tables[0].Rows.Count == 0))
                    {
                        iRetVal = CEnumerator.ReturnCode.WrenchFailure;
                        return iRetVal;
                    }
                    // Reset on every row because CRITERIA_ID is parsed only when it is non-null
                    // and non-empty. Without the reset, an earlier folder's criterion id would
                    // carry over to a folder that has none.
                    iCriId = -1;
                    // These three are not reset per row, but TryParse always overwrites them, with
                    // 0 when the column is not numeric.
                    int.TryParse(odsResults.Tables[0].Rows[0]["FOLDER_TYPE"].ToString(), out iFolderType);
                    int.TryParse(odsResults.Tables[0].Rows[0]["MANUALY_ADDED_ONLY"].ToString(), out iManualyAdd);
                    int.TryParse(odsResults.Tables[0].Rows[0]["FOLDER_SUB_TYPE"].ToString(), out iSubFolderType);
                    sCriDesc = odsResults.Tables[0].Rows[0]["RULE_DESC"].ToString();
                    if ((odsResults.Tables[0].Rows[0]["CRITERIA_ID"] != System.DBNull.Value) && odsResults.Tables[0].Rows[0]["CRITERIA_ID"].ToString().Length > 0)
                    {
                        int.TryParse(odsResults.Tables[0].Rows[0]["CRITERIA_ID"].ToString(), out iCriId);
                    }
                    // Only folder type 0 continues; any other value ends the call with
                    // WrenchFailure. A non-numeric FOLDER_TYPE parses to 0 and passes this check.
                    if (iFolderType != 0)
                    {
                        iRetVal = CEnumerator.ReturnCode.WrenchFailure;
                        return iRetVal;
                    }
                    //////Multilevel Retreivement
                    if (iSubFolderType == 0)
                    {
                        // Only sub-type 0 looks up the max level, passing "GD" and the integer
                        // value of MAX_LEVEL. sMaxLevel is not cleared per row, so if this query
                        // returns no row it keeps the value from an earlier folder in the same
                        // call.
                        odsResults2 = new DataSet();
                        sWhereVals = new List<string>();
                        sWhereVals.Add("GD");
                        sWhereVals.Add(((int)Wrench_Shared.CEnumerator.Data.IrmGetMaxLevelOrUsers.MAX_LEVEL).ToString());

                        odsResults2 = oDbMngr.GetData((CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                                (int)(CEnumerator.CommonSQLIds.GET_MAX_LEVEL_OF_USER_IN_MASTER), sWhereVals)), false);
                        if ((odsResults2 != null) && (odsResults2.Tables.Count > 0) &&
                            (odsResults2.Tables[0].Rows.Count > 0))
                        {
                            sMaxLevel = odsResults2.Tables[0].Rows[0]["LEVEL"].ToString();
                        }
                    }

                    // A fixed condition on DOC_INFO.IDOC_ID. It is the criterion text for
                    // manual-add modes 1 and 3, and the fallback when RULE_DESC is empty.
                    sCriVals = "DOC_INFO.IDOC_ID =-1";

                    if (sCriDesc.Length == 0)
                    {
                        sCriDesc = sCriVals;
                    }
                    // This list is positional for the template chosen below: a single space, then
                    // the folder id, then the criterion text and a folder value, then the sub-type
                    // values.
                    sWhereVals = new List<string>();
                    sWhereVals.Add(" ");
                    sWhereVals.Add(oDsInput.Tables[0].Rows[iCntLoop]["FOLDER_ID"].ToString());
                    ////Retrieving The Documents
                    if (iManualyAdd == 0)
                    {
                        // Single quotes in the rule text are replaced by the marker
                        // "*_NCS_SINGLE_QUOTES_*" before the text is handed to GetSQL. The marker
                        // itself contains no quote.
                        sWhereVals.Add(sCriDesc.ToString().Replace(
                                        "'", "*_NCS_SINGLE_QUOTES_*"));
                        sWhereVals.Add(oDsInput.Tables[0].Rows[iCntLoop]["FOLDER_ID"].ToString());
                    }
                    else if (iManualyAdd == 2)
                    {
                        sWhereVals.Add(sCriDesc.ToString().Replace(
                                        "'", "*_NCS_SINGLE_QUOTES_*"));
                        sWhereVals.Add("-1");
                    }
                    else if (iManualyAdd == 1)
                    {
                        sWhereVals.Add(sCriVals);
                        sWhereVals.Add(oDsInput.Tables[0].Rows[iCntLoop]["FOLDER_ID"].ToString());
                    }
                    else if (iManualyAdd == 3)
                    {
                        sWhereVals.Add(sCriVals);
                        sWhereVals.Add("-1");
                    }

                    // Sub-type 0 adds the login name. Sub-types 1 to 4 each add a literal code and
                    // a DocFolderRecentDocs value. Sub-types 5 and 6 add a recycle-bin value and a
                    // DocFolderRecentDocs value. Sub-type 7 adds only "7". Any other sub-type adds
                    // nothing.
                    switch (iSubFolderType)
                    {
                        case 0:     ////MY DOCUMENTS
                            sWhereVals.Add(moBaton.msLoginName.ToString());
                            break;
                        case 1:     ////CHECKED IN DOCUMENTS
                            sWhereVals.Add("4");
                            sWhereVals.Add(((int)CEnumerator.DocFolderRecentDocs.CHECKED_IN).ToString());
                            break;
                        case 2:    ////CHECKED OUT DOCUMENTS
                            sWhereVals.Add("6");
                            sWhereVals.Add(((int)CEnumerator.DocFolderRecentDocs.CHECKED_OUT).ToString());
                            break;
                        case 3:     ////FAVORITE DOCUMENTS
                            sWhereVals.Add("1");
                            sWhereVals.Add(((int)CEnumerator.DocFolderRecentDocs.FAVORITE).ToString());
                            break;
                        case 4:    ////RECENT DOCUMENT
                            sWhereVals.Add("0");
                            sWhereVals.Add(((int)CEnumerator.DocFolderRecentDocs.RENCENT).ToString());
                            break;
                        case 5:     ////RECYCLED DOCUMENTS
                            sWhereVals.Add(((int)Wrench_Shared.CEnumerator.Data.IrmRecyclebin.USER_DELETEED_DOC).ToString());
                            sWhereVals.Add(((int)CEnumerator.DocFolderRecentDocs.RECYCLED).ToString());
                            break;
                        case 6:     ////RECYCLED FOLDER
                            sWhereVals.Add(((int)Wrench_Shared.CEnumerator.Data.IrmRecyclebin.USER_DELETED_FOLDER).ToString());
                            sWhereVals.Add(((int)CEnumerator.DocFolderRecentDocs.RECYCLED_FOLDERS).ToString());
                            break;
                        case 7:        ////CHECK OUT FOLDERS
                            sWhereVals.Add("7");
                            break;
                    }

                    sFilteredFields = new List<string>();
                    // Picks the template: sub-type 0 is built from the criterion, 1 to 4 use the
                    // recent-docs query plus the user id, 5 and 6 use the recycled query, and 7
                    // uses the checked-out folder query. Any other sub-type leaves sFilteredFields
                    // empty, and the folder is skipped.
                    if (iSubFolderType == 0)    ////BASED ON CRI ID
                    {
                        // With no criterion and mode 0, the list becomes [" ", id, rule, id,
                        // login, "", maxLevel, "", ""] before the
                        // GET_DOC_FROM_PER_CRITERIA_WITHOUT_LEVEL template is filled.
                        if (iCriId == -1)
                        {
                            sWhereVals.Add(string.Empty);
                            sWhereVals.Add(sMaxLevel);
                            sWhereVals.Add(string.Empty);
                            sWhereVals.Add(string.Empty);
                            sFilteredFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC,
                                (int)(CEnumerator.DocSQLIds.GET_DOC_FROM_PER_CRITERIA_WITHOUT_LEVEL), sWhereVals));
                        }
                        else
                        {
                            if (oCPersonalFolder.GetCustomPersonalFolderSQL(iCriId, string.Empty, sWhereVals, ref sRetSql) ==
                                CEnumerator.ReturnCode.WrenchSuccess &&
                                (sRetSql.Count > 0))
                            {
                                sFilteredFields.Add(sRetSql[0]);
                            }
                        }
                    }
                    else if (iSubFolderType == 1 || iSubFolderType == 2 || iSubFolderType == 3 || iSubFolderType == 4)    ////CHECKED IN/OUT/FAV/REC
                    {
                        sWhereVals.Add(moBaton.iUserId.ToString());
                        sFilteredFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC,
                            (int)(CEnumerator.BizlogicSQLIds.GET_RECENT_DOCS), sWhereVals));
                    }
                    else if (iSubFolderType == 5 || iSubFolderType == 6)   ////REC DOCS/REC FOLDERS
                    {
                        sFilteredFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC,
                                (int)(CEnumerator.BizlogicSQLIds.GET_RECYCLED_DOCS), sWhereVals));
                    }
                    else if (iSubFolderType == 7)   ////CHECK OUT FOLDERS
                    {
                        sFilteredFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC,
                            (int)(CEnumerator.BizlogicSQLIds.GET_CHECKED_OUT_FOLDER_DOCS), sWhereVals));
                    }

                    // A folder with no template is skipped quietly: no entry is added and the call
                    // does not fail.
                    if (sFilteredFields.Count == 0)
                    {
                        continue;
                    }
                    if (sFilteredFields.Count > 0)
                    {
                        // Only the first query is edited. The owner tag becomes the login name and
                        // the date tag becomes the timestamp captured before the loop.
                        sFilteredFields[0] = sFilteredFields[0].Replace(sOwnerSearchTag, moBaton.msLoginName);
                        sFilteredFields[0] = sFilteredFields[0].Replace(sDateSearchTag, sLastSynchDate);
                    }
                    // When project security is enabled, the built query is escaped and passed
                    // along with the login name to a PROJ filter template. If
                    // SHOW_PROJ_INDEPENDENT_DOCS is also ENABLED, the WITH_NULL variant is chosen
                    // instead.
                    if (iEnableProjSecurity == ((int)CEnumerator.ModuleWiseDefaults.ENABLED))
                    {
                        sWhereVals = new List<string>();
                        sWhereVals.Add(sFilteredFields[0].Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sWhereVals.Add(moBaton.msLoginName);
                        sFilteredFields = new List<string>();
                        if (iShowProjIndependingDocs == (int)CEnumerator.ModuleWiseDefaults.ENABLED)
                        {
                            sFilteredFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)(CEnumerator.ProjSQLIds.FILTER_QUERY_WITH_PROJECT_SECURITY_WITH_NULL), sWhereVals));
                        }
                        else
                        {
                            sFilteredFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJ, (int)(CEnumerator.ProjSQLIds.FILTER_QUERY_WITH_PROJECT_SECURITY), sWhereVals));
                        }
                    }
                    // Recycled sub-types 5 and 6 are wrapped with GET_ALL_FILES_UNDER_FOLDER; all
                    // other sub-types use the _NEW variant. Each wrapping layer escapes the quotes
                    // of the query it wraps. Text already turned into the marker contains no
                    // quotes, so it is not changed again.
                    if ((iSubFolderType == 5) || (iSubFolderType == 6))
                    {
                        sWhereVals = new List<string>();
                        sWhereVals.Add(sFilteredFields[0].Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sFolderInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                        (int)(CEnumerator.CommonSQLIds.GET_ALL_FILES_UNDER_FOLDER), sWhereVals));
                    }
                    else
                    {
                        sWhereVals = new List<string>();
                        sWhereVals.Add(sFilteredFields[0].Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sFolderInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                        (int)(CEnumerator.CommonSQLIds.GET_ALL_FILES_UNDER_FOLDER_NEW), sWhereVals));
                    }
                }
                // Reached only when every input row was either wrapped or skipped without a
                // failing return.
                iRetVal = CEnumerator.ReturnCode.WrenchSuccess;
                return iRetVal;
            }
            catch (Exception ex)
            {
                // The exception message becomes the WRENCH_EXCEPTION argument. iRetVal is still
                // the exception code here, because each other assignment is followed directly by a
                // return.
                sLookupSql = new List<string>();
                sLookupSql.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                    (int)(CEnumerator.BizlogicErrorIDs.WRENCH_EXCEPTION), sLookupSql),
                                    string.Empty, -1, -1, string.Empty,
                                    1, null, CEnumerator.MessageType.Error,
                                    null, CEnumerator.ReturnCode.WrenchExceptionOccurred, null);
                return iRetVal;
            }
            finally
            {
                // Runs on every return. It clears only local references; sFolderInfo is not
                // touched, so the caller keeps whatever was added.
                oDiag.WrenchDiagnosis((CEnumerator.DiagnosisTrigger)(CEnumerator.Database.CloseConnection));

                sLookupSql = null;
                sWhereVals = null;
                sFilteredFields = null;
                odsResults = null;
                odsResults1 = null;
                oDbMngr = null;
                oDiag = null;
                oCPersonalFolder = null;
                sRetSql = null;
                odsResults2 = null;
            }
        }

        /// <summary>
        /// Content search on the file server of the current server
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="iRowCount"></param>
        /// <param name="sFileids"></param>  
        private CEnumerator.ReturnCode ContentSearch(DataSet oDsInput, int iRowCount, ref string sFileids)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.WrenchExceptionOccurred;

            WrenchSatelliteFileServer.FileManager WrenchDesktopSearch = null;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CFileManager oCFileManager = null;
            WebProxy oProxy;
            NetworkCredential ProxyCredentials;

            CTools oBWorkRules = null;
            List<string> sWhereVals = null;
            List<string> sFilteredFields = null;
            List<string> sLookupSql = null;
            List<string> sSatelliteMsg = null;

            string[] sWrenchSatelliteErrorMessage = null;

            DataSet odsResults = null;
            DataSet odsSearchResults = null;
            DataSet odsTempResults = null;
            string sCommand = string.Empty;
            string sFileName = string.Empty;
            string sVaultPath = string.Empty;
            string sItemId = string.Empty;

            // Cleared first, so every failing return hands back an empty string, and the filter is
            // only built during a successful pass.
            sFileids = string.Empty;
            string[] sDesktopErrorMessage = new string[1];
            int iPos = -1;
            int iServerType = -1;
            int iFileId = 0;
            bool bRetVal = false;
            try
            {
                oDiag.WrenchDiagnosis(((CEnumerator.DiagnosisTrigger)CEnumerator.Database.OpenConnection));

                // Null input, no tables, or no rows log NO_RECORDS_FOUND and return the exception
                // code.
                if ((oDsInput == null) || (oDsInput.Tables.Count == 0) || (oDsInput.Tables[0].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                    (int)(CEnumerator.BizlogicErrorIDs.NO_RECORDS_FOUND), null),
                                        string.Empty, -1, -1, string.Empty,
                                        1, null, CEnumerator.MessageType.Error,
                                        null, CEnumerator.ReturnCode.WrenchExceptionOccurred, null);

                    return iRetVal;
                }

                CDBManager oDbMngr = new CDBManager(ref moBaton);
                oBWorkRules = new CTools(ref moBaton);
                oCFileManager = new CFileManager(ref moBaton);

                odsResults = new DataSet();

                // The search command is taken only from the first row's VALUE column; any other
                // rows are ignored.
                sCommand = oDsInput.Tables[0].Rows[0]["VALUE"].ToString();

                sWhereVals = new List<string>();
                // Looks up the type and vault path of the session's server. If no row is found,
                // the method returns the exception code without adding a message.
                sWhereVals.Add(moBaton.iServerId.ToString());
                sFilteredFields = new List<string>();
                sFilteredFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN,
                    (int)(CEnumerator.AdminSQLIds.GET_SERVER_VAULT_PATH), sWhereVals),
                    "SERVER_TYPE,SERVER_VAULT_PATH"));
                odsSearchResults = new DataSet();
                odsSearchResults = oDbMngr.GetData(sFilteredFields, false);

                if ((odsSearchResults == null) || (odsSearchResults.Tables.Count == 0) || (odsSearchResults.Tables[0].Rows.Count == 0))
                {
                    return iRetVal;
                }

                // A non-numeric SERVER_TYPE parses to 0. Only Local_Ver4_6 searches through the
                // in-process CFileManager; every other type goes through the remote service.
                int.TryParse(odsSearchResults.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iServerType);
                sVaultPath = odsSearchResults.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();
                if (iServerType == ((int)(Wrench_Shared.CEnumerator.ServerType.Local_Ver4_6)))
                {
                    sSatelliteMsg = new List<string>();


                    // The local search counts as successful only when it returns 1. On any other
                    // result, the first entry of sSatelliteMsg is added to the messages.
                    if (oCFileManager.DesktopSearch(sCommand, iRowCount, sVaultPath, ref odsTempResults, ref sSatelliteMsg) != 1)
                    {
                        moBaton.Messages.Add(sSatelliteMsg[0]);
                        return iRetVal;
                    }
                }
                else
                {
                    // The service address is derived from the server-to-server URL.
                    // "WrenchENTService.asmx" is matched in any letter case and replaced, so
                    // ".../wrenchentservice.asmx" becomes ".../FileManager.asmx".
                    string sServerUrl = oBWorkRules.GetServerToServerURL(moBaton.iServerId);
                    bRetVal = false;
                    try
                    {
                        WrenchDesktopSearch = new WrenchSatelliteFileServer.FileManager();
                        WrenchDesktopSearch.Timeout = -1;
                        WrenchDesktopSearch.Url = Regex.Replace(sServerUrl, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);
                        //// Setting Proxy If 'Use System Proxy' Is Specified
                        try
                        {
                            CConfigurator oCGtor = new CConfigurator(ref moBaton);
                            string sProxyServer = string.Empty;
                            string sProxyUser = string.Empty;
                            string sProxyPassword = string.Empty;
                            oCGtor.GetProxyDetails(ref sProxyServer, ref sProxyUser, ref sProxyPassword);

                            // A proxy is set only when the server name is non-blank. The second
                            // WebProxy argument bypasses the proxy for local addresses, and
                            // credentials are attached only when both user and password are
                            // non-blank.
                            if (sProxyServer.Trim().Length > 0)
                            {
                                oProxy = new WebProxy(sProxyServer, true);
                                if ((sProxyUser.Trim().Length > 0) && (sProxyPassword.Trim().Length > 0))
                                {
                                    ProxyCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                                    oProxy.Credentials = ProxyCredentials;
                                }
                                WrenchDesktopSearch.Proxy = oProxy;
                            }
                        }
                        catch
                        {
                        }

                        NetworkCredential oFileManagerCreds;
                        oFileManagerCreds = null;

                        // Server credentials are applied only when the lookup succeeds; otherwise
                        // the service object keeps its default credentials.
                        if (oBWorkRules.GetServerCredentials(moBaton.iServerId, ref oFileManagerCreds) == Wrench_Shared.CEnumerator.ReturnCode.WrenchSuccess)
                        {
                            WrenchDesktopSearch.Credentials = oFileManagerCreds;
                        }

                        WrenchDesktopSearch.InitializeService(moBaton.msToken, ref sDesktopErrorMessage);
                        bRetVal = true;
                    }
                    catch (Exception exService)
                    {
                        sLookupSql = new List<string>();
                        sLookupSql.Add(exService.Message);

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                            (int)(CEnumerator.BizlogicErrorIDs.WRENCH_EXCEPTION), sLookupSql),
                                            string.Empty, -1, -1, string.Empty,
                                            1, null, CEnumerator.MessageType.Error,
                                            null, CEnumerator.ReturnCode.WrenchExceptionOccurred, null);
                    }
                    if (bRetVal == false)
                    {
                        return iRetVal;
                    }
                    // The token is passed by ref, so the service call can update moBaton.msToken.
                    // The result is compared with WrenchSuccess as an int; on failure the first
                    // error text is added to the messages.
                    if (WrenchDesktopSearch.DesktopSearch(ref moBaton.msToken, sCommand, iRowCount, sVaultPath, ref odsTempResults, ref sWrenchSatelliteErrorMessage) != ((int)CEnumerator.ReturnCode.WrenchSuccess))
                    {
                        moBaton.Messages.Add(sWrenchSatelliteErrorMessage[0]);
                        return iRetVal;
                    }
                }

                // An empty or missing result set skips this block and still returns success with
                // sFileids empty.
                if ((odsTempResults != null) && (odsTempResults.Tables.Count > 0) && (odsTempResults.Tables[0].Rows.Count > 0))
                {
                    // Each hit's file name must start with a positive integer followed by "_".
                    // Hits "C:\v\123_a.doc" and "C:\v\456_b.pdf" produce "FILE_ID= 123 OR FILE_ID=
                    // 456".
                    for (int iCnt = 0; iCnt < odsTempResults.Tables[0].Rows.Count; iCnt++)
                    {
                        // Errors on a single row are swallowed, so one bad row does not stop the
                        // other rows.
                        try
                        {
                            sFileName = Path.GetFileName(odsTempResults.Tables[0].Rows[iCnt]["ITEM_PATH"].ToString());

                            iPos = sFileName.IndexOf("_", 0);
                            // No underscore (-1) or an underscore at position 0 (an empty prefix)
                            // skips the row.
                            if (iPos <= 0)
                            {
                                continue;
                            }
                            sItemId = sFileName.Substring(0, iPos);
                            int.TryParse(sItemId.ToString(), out iFileId);

                            // A non-numeric prefix such as "abc" parses to 0 and is skipped.
                            // Duplicate ids are not checked and are appended again.
                            if (iFileId <= 0)
                            {
                                sItemId = string.Empty;
                                continue;
                            }

                            if (sItemId.Length > 0)
                            {
                                if (sFileids.Length == 0)
                                {
                                    sFileids = string.Format("FILE_ID= {0}", sItemId);
                                }
                                else
                                {
                                    sFileids = string.Concat(sFileids, string.Format(" OR FILE_ID= {0}", sItemId));
                                }
                            }
                            sItemId = string.Empty;
                        }
                        catch
                        {
                        }
                    }
                }
                // Success covers the case with no usable hits too, in which sFileids stays empty.
                iRetVal = CEnumerator.ReturnCode.WrenchSuccess;
                return iRetVal;
            }
            catch (Exception ex)
            {
                // Any exception outside the inner blocks is logged as WRENCH_EXCEPTION and returns
                // the exception code.
                sLookupSql = new List<string>();
                sLookupSql.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                    (int)(CEnumerator.BizlogicErrorIDs.WRENCH_EXCEPTION), sLookupSql),
                                    string.Empty, -1, -1, string.Empty,
                                    1, null, CEnumerator.MessageType.Error,
                                    null, CEnumerator.ReturnCode.WrenchExceptionOccurred, null);

                return iRetVal;
            }
            finally
            {
                // Runs on every return and clears local references only; sFileids keeps whatever
                // was built.
                oDiag.WrenchDiagnosis((CEnumerator.DiagnosisTrigger)(CEnumerator.Database.CloseConnection));

                sLookupSql = null;
                sWhereVals = null;
                sFilteredFields = null;
                odsSearchResults = null;
                odsResults = null;
                WrenchDesktopSearch = null;
                sWrenchSatelliteErrorMessage = null;
                oCFileManager = null;
                odsTempResults = null;
                oProxy = null;
                ProxyCredentials = null;
                oBWorkRules = null;
                sSatelliteMsg = null;
                sDesktopErrorMessage = null;
            }
        }
    }
}
