/*
 * Uploads a file already registered under a file ID and records where it went. ManageFile reads
 * the file's stored properties and resolves a local source path. It runs the order IP check and
 * the restricted-extension checks for mail and social-media files, copies the file with
 * CopyToVault, then picks a target path in the server vault or the drive path. The path, size,
 * type, uploader and optional GPS values go out in one SET statement; only if that succeeds are
 * the thumbnail, parent link, file-linking, PDF request and task scheduling done. Failures are
 * reported through moBaton's message list, and moBaton also supplies the user and time zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Data;
using Wrench_Shared;
using Wrench_FileManager;
using System.IO;
using Wrench_Radar;
using System.Web;
using Wrench_DataContract.Utilities;
using System.Security.Policy;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Utilities = Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Upload file, update respective tables with the necessary data.
        /// </summary>
        /// <returns>0 im-success, 1 success, -1 fail</returns>
        public CEnumerator.ReturnCode ManageFile(int iFileID, string sFileName,
            string sFileURL, string sSourceLocation, int IEncrypted, string sFileType = "",
            int iDocOperation = -1, string
            sSourcePath = "", string sThumbnail = "", decimal dGpsLatitude = 0.0M, decimal dGpsLongitude = 0.0M,
            float fGpsAltitude = 0.0f, string sGpsLocation = null, int iRelatedFileID = -1, int iParentFileID = -1)
        {
            // The diagnostics object is paired: enter is logged at the start of the try and exit
            // in the finally block, so both are recorded on every path, including early returns
            // and exceptions.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            // Starts as fail so that every early return before the main update reports failure
            // without setting the code again; only the steps after a successful update change it
            // to success or abort.
            CEnumerator.ReturnCode eRtnCode = CEnumerator.ReturnCode.fail;
            CTools loCTools = null;
            DataSet loWhere = null;
            DataSet loDataConfigDoc = null;
            DataTable loDataTbl = new DataTable();
            DataSet loDataSet = new DataSet();
            DataSet loMailDocLinkInfo = null;
            List<string> loParm = null;
            List<string> lsParm = null;
            string sSQL = string.Empty;
            string sFileExt = string.Empty;
            string sFileTarget = string.Empty;
            string sSetStmt = string.Empty;
            string sFilePath = string.Empty;
            string sRelativePath = string.Empty;
            string sServerPath = string.Empty;
            string sDocTitle = string.Empty;
            string sSheetNo = string.Empty;
            DataRow loRow = null;
            int iDocType = -1;
            int iToDocType = -1;
            int iOrderID = -1;
            int iErrCode = -1;
            int iIDocID = -1;
            int iId = -1;
            int iDocExists = -1;
            int iPdfId = -1;
            int iAttchId = -1;
            long lFileSizeB = 0;
            long lFileSizeKB = 0;
            List<Utilities.SQL> loSQLParms = null;
            int iOrgID = -1;
            // Filled from the GENO_KEY column of the mail-link query below; it stays -1 when no
            // row comes back, and that skips the mail extension check.
            int genoKey = -1;
            int iAssocFeature = -1;
            // Stays -1 unless the first table of the mail-link query has a row;
            // GetObjectSubtypeByDocumentType then supplies the subtype passed to
            // IsRestrictedFileType.
            int iParentFileExtAllowed = -1;
            // Created once here and reused later for the IP check and for ScheduledProcessRequest
            // on each task row.
            var loUtil = new CUtility(ref moBaton);
            int iIsCheckedOut = -1;

            List<string> loMessages = new List<string>();

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enter);

                loDBManager = new CDBManager(ref moBaton);
                // An ID below 1 throws inside the try, so the catch block turns it into a fail
                // return with the OPERATION_FAILED message that wraps this text.
                if (iFileID < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                        2, null, 1));

                // The first row of the file's properties supplies DOC_TYPE, UPLOAD_STATUS and
                // later ORIGINAL_F_NAME. A missing row returns fail with no message added.
                loDataTbl = GetFileProperties(iFileID);
                if (loDataTbl == null || loDataTbl.Rows.Count < 1)
                {
                    return eRtnCode;
                }
                // int.TryParse writes 0 into the out value when parsing fails, so an empty
                // DOC_TYPE gives iDocType 0 rather than the initial -1; the same holds for
                // iErrCode.
                int.TryParse(loDataTbl.Rows[0]["DOC_TYPE"].ToString(), out iDocType);
                int.TryParse(loDataTbl.Rows[0]["UPLOAD_STATUS"].ToString(), out iErrCode);

                // A URL that names an existing local file is used directly as the source and
                // overrides any sSourcePath the caller gave. Otherwise a non-blank caller path is
                // kept.
                if (File.Exists(sFileURL))
                    sSourcePath = sFileURL;
                // With no usable source path, the URL is mapped into the temp folder: for
                // ".../TEMP/a/b.dwg" the part after "/TEMP/" becomes "a\b.dwg" under
                // GetTempFilePath().
                if (!string.IsNullOrEmpty(sFileURL) && sSourcePath.Trim().Length < 1)
                {
                    CFileManager loFileManager = new CFileManager(ref moBaton);
                    sFilePath = loFileManager.GetTempFilePath();
                    sRelativePath = sFileURL.Substring(sFileURL.IndexOf("/TEMP/") + 6).Replace("/", "\\");
                    sSourcePath = Path.Combine(sFilePath, sRelativePath);
                    // When the mapped subfolder path does not exist, only the URL's file name is
                    // tried directly under the temp folder, for example "b.dwg".
                    if (!File.Exists(sSourcePath))
                    {
                        sRelativePath = Path.GetFileName(sFileURL);
                        sSourcePath = Path.Combine(sFilePath, sRelativePath);
                    }
                }
                if (iParentFileID > 0)
                {
                    loWhere = new DataSet();
                    CSQLManager.MakeParm(ref loWhere, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                        iParentFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    loDBManager.GetFieldValue("FILE_INDEX", "IS_CHECKEDOUT", ref iIsCheckedOut, loWhere);
                }

                if (iFileID > 0)
                {
                    // Both queries are sent in one GetData call and share the same parameter list
                    // holding the file ID. Table 0 carries GENO_KEY, DOC_TYPE and ORDER_ID; table
                    // 1 carries ORDER_ID from the second query.
                    loSQLParms = new List<Utilities.SQL>();

                    loParm = new List<string>();
                    loParm.Add(iFileID.ToString());
                    loSQLParms.Add(new Utilities.SQL
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CSApp, 294),
                        "GENO_KEY,DOC_TYPE,ORDER_ID"),
                        Parameter = loParm,
                    });

                    loSQLParms.Add(new Utilities.SQL
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CSApp, 323),
                        "ORDER_ID"),
                        Parameter = loParm,
                    });

                    loMailDocLinkInfo = loDBManager.GetData(loSQLParms, true);
                    // Each table is checked for existence and a first row before any column is
                    // read, so a missing mail link just leaves genoKey and iParentFileExtAllowed
                    // at -1.
                    if (loMailDocLinkInfo != null && loMailDocLinkInfo.Tables.Count > 0 && loMailDocLinkInfo.Tables[0].Rows.Count > 0)
                    {
                        // The provider passed for the subtype depends on the linked row's
                        // DOC_TYPE: Normal uses the iCloud provider value and every other type
                        // uses Default.
                        if (int.Parse(loMailDocLinkInfo.Tables[0].Rows[0]["DOC_TYPE"].ToString()) == (int)CEnumerator.Document.Type.Normal)
                            iParentFileExtAllowed = GetObjectSubtypeByDocumentType(int.Parse(loMailDocLinkInfo.Tables[0].Rows[0]["DOC_TYPE"].ToString()), (int)CEnumerator.Object.Document.Mail.Provider.iCloud);
                        else
                            iParentFileExtAllowed = GetObjectSubtypeByDocumentType(int.Parse(loMailDocLinkInfo.Tables[0].Rows[0]["DOC_TYPE"].ToString()), (int)CEnumerator.Object.Document.Mail.Provider.Default);

                        int.TryParse(loMailDocLinkInfo.Tables[0].Rows[0]["GENO_KEY"].ToString(), out genoKey);
                    }
                    if (loMailDocLinkInfo != null && loMailDocLinkInfo.Tables.Count > 1 && loMailDocLinkInfo.Tables[1].Rows.Count > 0)
                    {
                        // iOrderID set here is reused later by IsFileLinkingEnabled, and may be
                        // replaced by the DOCUMENT_INFO lookup in the designated-path branch.
                        int.TryParse(loMailDocLinkInfo.Tables[1].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    }
                    // The IP check runs only when an order is known. A fail result returns fail at
                    // once, before any copy, and adds no message here.
                    if (iOrderID > 0)
                    {
                        loUtil = new CUtility(ref moBaton);
                        if (loUtil.IsProjectConfiguredIPAddress(iOrderID, moBaton.miLoginId, true) == CEnumerator.ReturnCode.fail)
                        {
                            eRtnCode = CEnumerator.ReturnCode.fail;
                            return eRtnCode;
                        }
                    }

                    // The mail restriction check needs both a positive genoKey and a positive
                    // subtype. Otherwise only DigitalSocialMedia files are checked, against the
                    // SOCIALSIGN feature with -1 for both key and subtype.
                    if (genoKey > 0 && iParentFileExtAllowed > 0)
                    {
                        string sExt = Path.GetExtension(sFileName);
                        if (IsRestrictedFileType(genoKey, (int)CEnumerator.Resource.CUM.Features.MAIL,
                            iParentFileExtAllowed, sExt, ref iAssocFeature))
                        {
                            // IsRestrictedFileType reports through iAssocFeature which message to
                            // show: 0 selects the restricted-repository text, any other value
                            // selects the retention-policy text. Either way the method returns
                            // fail.
                            if (iAssocFeature == 0)
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                    CSMsg.RESTRICTED_REPO_OBJ, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                                null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                            else
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                    CSMsg.RESTRICTED_UPDATE_RETENTION_POLICY_MAIL, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                                (null), CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                            return eRtnCode;
                        }
                    }
                    else
                    {
                        if (iDocType == (int)CEnumerator.Document.Type.DigitalSocialMedia)
                        {
                            string sExt = Path.GetExtension(sFileName);
                            if (IsRestrictedFileType(-1, (int)CEnumerator.Resource.CUM.Features.SOCIALSIGN, -1, sExt, ref iAssocFeature))
                            {
                                if (iAssocFeature == 0)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                        CSMsg.RESTRICTED_REPO_OBJ, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                                    null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                                else
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                        CSMsg.RESTRICTED_UPDATE_RETENTION_POLICY, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                                (null), CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                                return eRtnCode;
                            }
                        }
                    }
                }


                /// copy the file to server location from source
                if (CopyToVault(sSourcePath,
                    iFileID, sFileName, ref lFileSizeB, null, iDocOperation) == CEnumerator.ReturnCode.fail)
                    return eRtnCode;

                // Rounds bytes up to whole kilobytes: 2049 bytes gives 2 + 1 = 3 KB and 1024 gives
                // exactly 1. A zero size skips this and stays 0.
                if (lFileSizeB > 0)
                    lFileSizeKB = (lFileSizeB / 1024) + ((lFileSizeB % 1024) > 0 ? 1 : 0);

                /// get the directory information
                if (iDocType == (int)CEnumerator.Document.Type.Drawing ||
                    iDocType == (int)CEnumerator.Document.Type.Normal)
                {
                    if ((GetWrenchDrivePath(iFileID, ref sServerPath, -1)) == CEnumerator.ReturnCode.fail)
                        return eRtnCode;
                }
                else
                {
                    sServerPath = string.Empty;
                }

                /// Assign the path where file to be copied respectively based on where file should be checked-in
                if (sServerPath.Equals(string.Empty))
                {
                    loParm = new List<string>();
                    loSQLParms = new List<Utilities.SQL>();
                    loParm.Add(iFileID.ToString());
                    loSQLParms.Add(new Utilities.SQL
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CSApp,
                            40), "SERVER_VAULT_PATH"),
                        Parameter = loParm,
                    });
                    loDataConfigDoc = loDBManager.GetData(loSQLParms);

                    if (loDataConfigDoc == null || loDataConfigDoc.Tables.Count < 1 ||
                        loDataConfigDoc.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                            CSMsg.NO_SERVER_PATH_FILE, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                            null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                        return eRtnCode;
                    }
                    sFileTarget = loDataConfigDoc.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();
                    if (iDocOperation == (int)CEnumerator.Document.Operations.MailImport)
                    {
                        sFileTarget += "\\MAILS\\" + iFileID + "_" + sFileName;
                    }
                    else
                    {
                        sFileTarget = loDataConfigDoc.Tables[0].Rows[0]["SERVER_VAULT_PATH"] + "\\" + iFileID + "_" + sFileName;
                    }
                    // The check-in kind chosen here is written as VAULT_TYPE in the update below:
                    // Vault for this branch and Designated for the drive-path branch.
                    iId = (int)CEnumerator.Document.CheckIn.Vault;
                }
                else
                {
                    // The caller's sFileType wins over the extension of sFileName. File linking
                    // for that extension on the order marks the file as an attachment, which skips
                    // the duplicate-name handling.
                    if (sFileType.Length > 0)
                        sFileExt = sFileType;
                    else
                        sFileExt = Path.GetExtension(sFileName);
                    if (sFileExt.Length > 0 && IsFileLinkingEnabled(iOrderID, sFileExt) == true)
                        iAttchId = (int)CEnumerator.Document.CheckIn.Attachment;

                    if (iAttchId != (int)CEnumerator.Document.CheckIn.Attachment)
                    {
                        // ORDER_ID is read again from DOCUMENT_INFO and overwrites the value from
                        // the mail-link query; a failed read adds GENERIC_FATAL_ERROR and fails.
                        loWhere = new DataSet();
                        CSQLManager.MakeParm(ref loWhere, "FILE_ID",
                            CEnumerator.DBManager.DataTypes.INTEGER, iFileID.ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        if ((loDBManager.GetFieldValue(CSQLManager.GetTable(
                            CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.DOCUMENT_INFO), CSQLManager.GetFieldName(
                            CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.DOCUMENT_INFO, CEnumerator.ViewDoc.Fields.ORDER_ID),
                            ref iOrderID, loWhere)) == CEnumerator.ReturnCode.fail)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                            CSMsg.GENERIC_FATAL_ERROR, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                            null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                            return eRtnCode;
                        }

                        // ALLOW_DUPLICATE_FILE_NAME comes from the order's master row when an
                        // order exists. Otherwise it comes from CONFIG_DOC with no filter, and the
                        // value lands in iDocExists.
                        if (iOrderID > 0)
                        {
                            loWhere = new DataSet();
                            CSQLManager.MakeParm(ref loWhere, "ORDER_ID",
                                CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            if ((loDBManager.GetFieldValue(CSQLManager.GetTable(
                                CEnumerator.Modules.CSApp, CEnumerator.RefOrderMaster.Tables.ORDER_MASTER), CSQLManager.GetFieldName(
                                CEnumerator.Modules.CSApp, CEnumerator.RefOrderMaster.Tables.ORDER_MASTER, CEnumerator.RefOrderMaster.Fields.ALLOW_DUPLICATE_FILE_NAME),
                                ref iDocExists, loWhere)) == CEnumerator.ReturnCode.fail)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                CSMsg.GENERIC_FATAL_ERROR, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                                null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
                                return eRtnCode;
                            }
                        }
                        else
                        {
                            if ((loDBManager.GetFieldValue(CSQLManager.GetTable(
                                CEnumerator.Modules.CSApp, CEnumerator.ConfigDoc.Tables.CONFIG_DOC), CSQLManager.GetFieldName(
                                CEnumerator.Modules.CSApp, CEnumerator.ConfigDoc.Tables.CONFIG_DOC, CEnumerator.ConfigDoc.Fields.ALLOW_DUPLICATE_FILE_NAME),
                                ref iDocExists, null)) == CEnumerator.ReturnCode.fail)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                CSMsg.GENERIC_FATAL_ERROR, null, 1), "", -1, -1, "", (int)CEnumerator.Message.Type.Error,
                                null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);

                                return eRtnCode;
                            }
                        }
                        // When duplicates are flagged (value 1), a renamed file or a revise
                        // check-in is stored under "DOC_NO_SHEET_NO_name", e.g.
                        // "P\D-100_01_a.dwg". An unchanged name reuses the URL's file name. Any
                        // other flag uses the plain file name.
                        if (iDocExists == 1)
                        {
                            if (loDataTbl.Rows[0]["ORIGINAL_F_NAME"].ToString() != sFileName || iDocOperation == (int)CEnumerator.Document.Operations.ReviseCheckIn)
                            {
                                loDataSet = new DataSet();
                                loParm = new List<string>();
                                loParm.Add(iFileID.ToString());
                                loSQLParms = new List<Utilities.SQL>();
                                loSQLParms.Add(new Utilities.SQL
                                {
                                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CSApp,
                                    28), "DOC_NO,SHEET_NO"),
                                    Parameter = loParm,
                                });

                                loDataSet = loDBManager.GetData(loSQLParms);
                                // If query 28 returns no row, sDocTitle and sSheetNo stay empty
                                // and the target becomes "P\__a.dwg".
                                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                                {
                                    sDocTitle = loDataSet.Tables[0].Rows[0]["DOC_NO"].ToString();
                                    sSheetNo = loDataSet.Tables[0].Rows[0]["SHEET_NO"].ToString();
                                }
                                sFileTarget = sServerPath + "\\" + sDocTitle + "_" + sSheetNo + "_" + sFileName;
                            }
                            else
                            {
                                sFileTarget = sServerPath + "\\" + Path.GetFileName(sFileURL);
                            }
                        }
                        else
                        {
                            sFileTarget = sServerPath + "\\" + sFileName;
                        }
                    }
                    else
                    {
                        sFileTarget = sServerPath + "\\" + sFileName;
                    }

                    iId = (int)CEnumerator.Document.CheckIn.Designated;
                }

                // The extension is recomputed for both branches because the vault branch never set
                // it. It is stored upper-cased, so ".dwg" is written as ".DWG".
                if (sFileType.Length > 0)
                    sFileExt = sFileType;
                else
                    sFileExt = Path.GetExtension(sFileName);

                loCTools = new CTools(ref moBaton);
                loWhere = new DataSet();
                // Each MakeParm call adds one column to the SET clause built below; the upload
                // status is always written as COMPLETED.
                CSQLManager.MakeParm(ref loWhere, "SOURCE_LOCATION", CEnumerator.DBManager.DataTypes.STRING, sSourceLocation, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "UPLOAD_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.CadDispatch.ErrorCode.COMPLETED).ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "ORIGINAL_F_NAME", CEnumerator.DBManager.DataTypes.STRING, sFileName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                        CEnumerator.Modules.CSApp, CEnumerator.FileIndex.Tables.FILE_INDEX, CEnumerator.FileIndex.Fields.FILE_TYPE),
                        CEnumerator.DBManager.DataTypes.STRING, sFileExt.ToUpper(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "VAULT_PATH", CEnumerator.DBManager.DataTypes.STRING,
                    sFileTarget, CEnumerator.DBManager.DBOperators.Equal);
                // The upload date is written only when the stored status was not already
                // COMPLETED, so re-uploading a completed file keeps its first upload date.
                if (iErrCode != (int)CEnumerator.CadDispatch.ErrorCode.COMPLETED)
                   CSQLManager.MakeParm(ref loWhere, "FILE_UPLOADED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                        loCTools.GetDate(CEnumerator.TimeAccuracy.DayMinute, true, CEnumerator.Utilities.CustomDateFormat.dd_slash_mm_slash_yyyy),
                        CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "UPLOADED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                    CEnumerator.Modules.CSApp, CEnumerator.FileIndex.Tables.FILE_INDEX,
                    CEnumerator.FileIndex.Fields.IS_ENCRYPTED), CEnumerator.DBManager.DataTypes.INTEGER, IEncrypted.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "VAULT_TYPE",
                    CEnumerator.DBManager.DataTypes.INTEGER, iId.ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "FILE_SIZE_B",
                    CEnumerator.DBManager.DataTypes.INTEGER, lFileSizeB.ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loWhere, "FILE_SIZE_KB",
                    CEnumerator.DBManager.DataTypes.INTEGER, lFileSizeKB.ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);

                // GPS columns are included only when sGpsLocation is non-null, so a call without a
                // location leaves those columns out of the SET clause.
                if (sGpsLocation != null)
                {
                    CSQLManager.MakeParm(ref loWhere, "GPS_LATITUDE",
                        CEnumerator.DBManager.DataTypes.NUMERIC, dGpsLatitude.ToString(),
                        CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loWhere, "GPS_LONGITUDE",
                        CEnumerator.DBManager.DataTypes.NUMERIC, dGpsLongitude.ToString(),
                        CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loWhere, "GPS_ALTITUDE",
                        CEnumerator.DBManager.DataTypes.FLOAT, fGpsAltitude.ToString(),
                        CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loWhere, "GPS_LOCATION",
                        CEnumerator.DBManager.DataTypes.STRING, sGpsLocation,
                        CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                    CEnumerator.Modules.CSApp, CEnumerator.FileIndex.Tables.FILE_INDEX,
                    CEnumerator.FileIndex.Fields.RELATED_FILE_ID), CEnumerator.DBManager.DataTypes.INTEGER, iRelatedFileID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);

                // The collected columns become one SET clause formatted for the client time zone.
                // Template 1007 takes that clause and the file ID as its two parameters, and the
                // same template is reused for the parent link below.
                sSetStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loWhere);
                loParm = new List<string>();
                loParm.Add(sSetStmt);
                loParm.Add(iFileID.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CSApp, 1007, loParm);
                // An empty statement or a failed execute skips every follow-up step and leaves
                // eRtnCode at fail, though the document-access block below still runs.
                if (sSQL.Length > 0)
                {                    
                    if(loDBManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.success)
                    {
                        // A non-empty Base64 thumbnail is stored against the file ID in
                        // FILE_THUMBNAIL_INDEX; failure to store it returns fail even though the
                        // main update already succeeded.
                        if (sThumbnail != null && sThumbnail.Length > 0)
                        {
                            loWhere = new DataSet();
                            CSQLManager.MakeParm(ref loWhere, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                    iFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref loWhere, "BASE64_STRING", CEnumerator.DBManager.DataTypes.STRING,
                                    sThumbnail.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            sSQL = CSQLManager.GetSQL(CEnumerator.FileThumbnailIndex.Tables.FILE_THUMBNAIL_INDEX.ToString(), loWhere);

                            if (loDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.success)
                            {
                                eRtnCode = CEnumerator.ReturnCode.fail;
                                return eRtnCode;
                            }
                        }
                        /// Set parent-child ralation for Cached and Orignal files
                        if (iParentFileID > 0)
                        {
                            sSetStmt = string.Empty;
                            lsParm = new List<string>();
                            loWhere = new DataSet();

                            CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                                CEnumerator.Modules.CSApp, CEnumerator.FileIndex.Tables.FILE_INDEX,
                                CEnumerator.FileIndex.Fields.CACHE_FILE_ID), CEnumerator.DBManager.DataTypes.INTEGER, iFileID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            sSetStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loWhere);
                            lsParm.Add(sSetStmt);
                            lsParm.Add(iParentFileID.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CSApp, 1007, lsParm);

                            if (loDBManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.success)
                                eRtnCode = CEnumerator.ReturnCode.success;
                            else
                            {
                                eRtnCode = CEnumerator.ReturnCode.fail;
                                return eRtnCode;
                            }
                        }

                        /// manage the file-linking only for plant-projects:
                        /// A: if check-in is AutoCAD : extract the layout names, save in db
                        /// B: If check-in is Revit and contain family : extract, save in db
                        eRtnCode = ManagePreservedFileLinking(sFileName, iFileID);
                        // A linking failure is turned into abort so the remaining steps still run;
                        // the method then ends with abort instead of success unless a later step
                        // fails.
                        if (eRtnCode == CEnumerator.ReturnCode.fail)
                        {
                            /// not to discontinue the operation.
                            eRtnCode = CEnumerator.ReturnCode.abort;
                        }
                        else
                            eRtnCode = CEnumerator.ReturnCode.success;

                        // PDF conversion is considered only for check-in operations whose
                        // upper-cased extension appears in PDF_CONVERTABLE_FILETYPES.
                        if (iDocOperation == (int)CEnumerator.Document.Operations.CheckIn)
                        {
                            loWhere = new DataSet();
                            CSQLManager.MakeParm(ref loWhere, "FILE_TYPE", CEnumerator.DBManager.DataTypes.STRING, sFileExt.ToString().ToUpper(), CEnumerator.DBManager.DBOperators.Equal);
                            if (loDBManager.GetRowCount(CSQLManager.GetTable(CEnumerator.Modules.CSApp,
                                CEnumerator.ConfigPDFConvertableFileTypes.Tables.PDF_CONVERTABLE_FILETYPES), CSQLManager.GetFieldName(CEnumerator.Modules.CSApp,
                                CEnumerator.ConfigPDFConvertableFileTypes.Tables.PDF_CONVERTABLE_FILETYPES,
                                CEnumerator.ConfigPDFConvertableFileTypes.Fields.FILE_TYPE), loWhere) > 0)
                            {
                                // Drawings look up their IDOC_ID and are associated as iDocs with
                                // the PLANT organisation value. NeedPDFConversion then decides
                                // through iPdfId whether a request is sent.
                                if (iDocType == (int)CEnumerator.Document.Type.Drawing)
                                {
                                    /// Start: Auto create PDF feature for plant area
                                    loDBManager = new CDBManager(ref moBaton);
                                    loWhere = new DataSet();
                                    CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                                        CEnumerator.Modules.CSApp, CEnumerator.FileIndex.Tables.FILE_INDEX,
                                        CEnumerator.FileIndex.Fields.FILE_ID), CEnumerator.DBManager.DataTypes.INTEGER, iFileID.ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);

                                    if ((loDBManager.GetFieldValue(CSQLManager.GetTable(
                                        CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.DOCUMENT_INFO), CSQLManager.GetFieldName(
                                        CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.DOCUMENT_INFO, CEnumerator.ViewDoc.Fields.IDOC_ID),
                                        ref iIDocID, loWhere)) == CEnumerator.ReturnCode.fail)
                                    {
                                        eRtnCode = CEnumerator.ReturnCode.fail;
                                        return eRtnCode;
                                    }

                                    iToDocType = (int)CEnumerator.Object.Document.Attachment.AssociationType.iDocs;
                                    iOrgID = (int)CEnumerator.Organization.Fields.PLANT;
                                    NeedPDFConversion(CEnumerator.Objects.iDocs, CEnumerator.Document.Operations.CheckIn, ref iPdfId);

                                }
                                else if (iDocType == (int)CEnumerator.Document.Type.Transmittal)
                                {
                                    // Transmittal files look up the transmittal ID through
                                    // TRANSMITTAL_ATTACHMENT and use it as the object ID, with
                                    // association value 1.
                                    loDBManager = new CDBManager(ref moBaton);
                                    loWhere = new DataSet();
                                    CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                                        CEnumerator.Modules.CSApp, CEnumerator.TransmittalAttachment.Tables.TRANSMITTAL_ATTACHMENT,
                                        CEnumerator.TransmittalAttachment.Fields.FILE_ID), CEnumerator.DBManager.DataTypes.INTEGER, iFileID.ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);

                                    if ((loDBManager.GetFieldValue(CSQLManager.GetTable(
                                        CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.TRANSMITTAL_ATTACHMENT), CSQLManager.GetFieldName(
                                        CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.TRANSMITTAL_ATTACHMENT, CEnumerator.ViewDoc.Fields.TRANS_ID),
                                        ref iIDocID, loWhere)) == CEnumerator.ReturnCode.fail)
                                        return eRtnCode;

                                    iToDocType = (int)CEnumerator.Object.Document.Attachment.AssociationType.Transmittal;
                                    iOrgID = 1;
                                    NeedPDFConversion(CEnumerator.Objects.Transmittal, CEnumerator.Transmittal.Operations.Forward, ref iPdfId);
                                }
                                else if (iDocType == (int)CEnumerator.Document.Type.MeetingMinutes)
                                {
                                    // Meeting minutes use the Transmittal association with
                                    // organisation value 0. No object ID lookup happens here, so
                                    // iIDocID keeps its value of -1.
                                    iToDocType = (int)CEnumerator.Object.Document.Attachment.AssociationType.Transmittal;
                                    iOrgID = 0;
                                    NeedPDFConversion(CEnumerator.Objects.Transmittal, CEnumerator.Transmittal.Operations.Forward, ref iPdfId);
                                }
                                else
                                {
                                    // Any other document type sets iPdfId to -1 before the success
                                    // check below.
                                    iPdfId = -1;
                                }
                                // One INPUT_MAIN row describes the request: a DeleteCurrent
                                // process for this file with FORCE_CREATE 0, plus the object type,
                                // object ID and association set above.
                                loDataSet = GetSchemaCreatePDFRequest();
                                loRow = loDataSet.Tables[CEnumerator.PDFConversion.PDFConversionExchangeFields.INPUT_MAIN.ToString()].NewRow();

                                loRow[CEnumerator.PDFConversion.PDFConversionExchangeFields.PROCESS_ID.ToString()] = (int)CEnumerator.PDFConversion.ProcessType.DeleteCurrent;
                                loRow[CEnumerator.PDFConversion.PDFConversionExchangeFields.FILE_ID.ToString()] = iFileID;
                                loRow[CEnumerator.PDFConversion.PDFConversionExchangeFields.FORCE_CREATE.ToString()] = 0;
                                loRow[CEnumerator.PDFConversion.PDFConversionExchangeFields.OBJECT_TYPE.ToString()] = iToDocType;
                                loRow[CEnumerator.PDFConversion.PDFConversionExchangeFields.OBJECT_ID.ToString()] = iIDocID;
                                loRow[CEnumerator.PDFConversion.PDFConversionExchangeFields.OBJECT_ASSO_TYPE.ToString()] = iOrgID;

                                loDataSet.Tables[CEnumerator.PDFConversion.PDFConversionExchangeFields.INPUT_MAIN.ToString()].Rows.Add(loRow);

                                // The request is sent only when iPdfId, as set by
                                // NeedPDFConversion, equals the success code; otherwise the row is
                                // built but not submitted.
                                if (iPdfId == (int)CEnumerator.ReturnCode.success)
                                    CreatePDFRequest(loDataSet);
                            }
                        }
                                                
                        // Query 228 returns the TASK_ID rows tied to this file, and each one gets
                        // a scheduled process request for DocManager.
                        lsParm = new List<string>();
                        lsParm.Add(iFileID.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CSApp, 228);
                        loSQLParms = new List<Utilities.SQL>();
                        loSQLParms.Add(new Utilities.SQL
                        {
                            Query = sSQL,
                            Parameter = lsParm,
                        });
                        loDataSet = new DataSet();
                        loDataSet = loDBManager.GetData(loSQLParms);

                        if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                        {
                            CWorkBreakdownStructure loTask = new CWorkBreakdownStructure(ref moBaton);

                            for (int i = 0; i < loDataSet.Tables[0].Rows.Count; i++)
                            {
                                if (loDataSet.Tables[0].Rows[i].ToString().Length > 0)
                                    loUtil.ScheduledProcessRequest((int)loDataSet.Tables[0].Rows[i]["TASK_ID"],
                                        CEnumerator.Objects.DocManager, 2, 0);

                            }
                        }
                    }
                }

                // This block runs whether or not the main update succeeded. For Drawing, Normal,
                // Attachment and MailAttachment it re-reads IDOC_ID for the file, and a failed
                // read returns fail.
                if (iDocType == (int)CEnumerator.Document.Type.Drawing ||
                    iDocType == (int)CEnumerator.Document.Type.Normal ||
                    iDocType == (int)CEnumerator.Document.Type.Attachment ||
                    iDocType == (int)CEnumerator.Document.Type.MailAttachment)
                {
                    loWhere = new DataSet();
                    CSQLManager.MakeParm(ref loWhere, CSQLManager.GetFieldName(
                        CEnumerator.Modules.CSApp, CEnumerator.FileIndex.Tables.FILE_INDEX,
                        CEnumerator.FileIndex.Fields.FILE_ID), CEnumerator.DBManager.DataTypes.INTEGER, iFileID.ToString(),
                        CEnumerator.DBManager.DBOperators.Equal);

                    if ((loDBManager.GetFieldValue(CSQLManager.GetTable(
                        CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.DOCUMENT_INFO), CSQLManager.GetFieldName(
                        CEnumerator.Modules.CSApp, CEnumerator.ViewDoc.Tables.DOCUMENT_INFO, CEnumerator.ViewDoc.Fields.IDOC_ID),
                        ref iIDocID, loWhere)) == CEnumerator.ReturnCode.fail)
                    {
                        eRtnCode = CEnumerator.ReturnCode.fail;
                        return eRtnCode;
                    }

                    // Origin access is created only when a positive document ID was found; a
                    // non-success result from CreateDocUserOriginAccess returns fail.
                    if (iIDocID > 0 && (CreateDocUserOriginAccess(iIDocID, 0) != CEnumerator.ReturnCode.success))
                    {
                        eRtnCode = CEnumerator.ReturnCode.fail;
                        return eRtnCode;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception thrown in the try, including the invalid-ID case above, ends here
                // as fail, with the exception text passed into OPERATION_FAILED.
                eRtnCode = CEnumerator.ReturnCode.fail;
                loMessages = new List<string>();
                loMessages.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSApp,
                                        CSMsg.OPERATION_FAILED, loMessages, 1), "",
                        -1, -1, "", (int)CEnumerator.Message.Type.Error,
                        null, CEnumerator.MessageType.BottomInfo, null, CEnumerator.ReturnCode.fail, null);
            }
            finally
            {
                // The finally block runs for every early return as well, so the exit diagnosis is
                // logged once per call and local references are cleared.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.exit);
                loDiagnostics = null;
                loDBManager = null;
                loWhere = null;
                loDataSet = null;
                loDataTbl = null;
                sSQL = string.Empty;
                loMessages = null;
                loParm = null;
                lsParm = null;
                sServerPath = null;
                loMailDocLinkInfo = null;
                loCTools = null;
                loSQLParms = null;
            }
            // Reached after the catch or after the full flow. It returns fail when the update did
            // not run or failed, abort when only file linking failed, and otherwise success.
            return eRtnCode;
        }

    }
}
