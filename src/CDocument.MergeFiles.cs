/*
 * Checks live comment sessions for a set of files, renames a file record, and merges several PDF
 * files into one temporary PDF whose URL is handed back. RenameFile and MergeFiles each run a
 * private validator first; the validators add one or more messages to moBaton.Messages and return
 * Failure on the first rule broken. Both validators reuse GetSchemaCopyDocument and
 * ValidateCopyDocument as a view-access check by building a one-row INPUT_MAIN table with
 * PROCESS_ID 1. Every method brackets its work with Enter and Exit diagnostics and turns
 * exceptions into messages instead of rethrowing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Reports through bLiveSessionExists whether any listed file has a live session. It is set
        /// to false before anything else, so every early return leaves it false. The return value
        /// is Success whenever the query ran, even when a session was found, so callers must read
        /// the flag. bIsCheckLiveEnableFileEdit picks query 379 with message 479; false picks query
        /// 386 with message 494.
        /// </summary>
        public CEnumerator.ReturnCode CheckLiveCommentSessionExists(List<int> iFileId, ref bool bLiveSessionExists, bool bIsCheckLiveEnableFileEdit = true)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            DataSet oDS = new DataSet();
            List<string> oParms = new List<string>();
            bLiveSessionExists = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                // A null or empty list fails with message 2 before any query is run.
                if (iFileId == null || iFileId.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                oDS = new DataSet();
                oParms = new List<string>();

                // All ids travel as one comma-separated parameter, for example [4, 7, 9] becomes
                // "4,7,9".
                oParms.Add(string.Join(",", iFileId));

                if (bIsCheckLiveEnableFileEdit)
                {
                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 379, oParms), false);
                    // Any returned row counts as a live session; the row contents are never read.
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                    {
                        bLiveSessionExists = true;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 479), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    }
                }
                else
                {
                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 386, oParms), false);
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                    {
                        bLiveSessionExists = true;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 494), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    }
                }
                
                eRetVal = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // Only the raw exception text is added here, and eRetVal stays Failure.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDS = null;
                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Renames a file by running statement 1063 with FILE_ID and the new FILE_NAME, and only
        /// after ValidateRenameFile passes. Only the database statement is run here; no file on
        /// disk is touched in this method. Success comes back only when ExecuteSQL reports Success.
        /// </summary>
        public CEnumerator.ReturnCode RenameFile(Wrench_DataContract.Document.FileRename oFileRename)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            List<string> oParms = new List<string>();
            string ssql = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);

                if (oFileRename == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                // The validator has already added its own message, so nothing more is added on
                // failure.
                if(ValidateRenameFile(oFileRename) == CEnumerator.ReturnCode.Failure)
                    return eRetVal;

                oParms = new List<string>();
                oParms.Add(oFileRename.FILE_ID.ToString());
                oParms.Add(oFileRename.FILE_NAME);

                ssql = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1063, oParms);

                if (oDBManager.ExecuteSQL(ssql) == CEnumerator.ReturnCode.Success)
                {
                        eRetVal = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eRetVal = CEnumerator.ReturnCode.Failure;
                }


            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Runs the rename checks in a fixed order: name present, base name length, valid
        /// characters, FILE_INDEX row exists, view access, then the order and file-type lookup. The
        /// first failing check adds one message and returns Failure; only passing all of them gives
        /// Success.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRenameFile(Wrench_DataContract.Document.FileRename oFileRename)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDS = null;
            List<string> oParams = null;
            bool bValid = true;

            List<string> oParm = null;
            DataSet oResults = null;
            DataSet oClonedDS = new DataSet();
            DataRow oDRow = null;

            CTools oTools = new CTools(ref moBaton);

            int iOrderId = -1;
            string sFileType = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);

                if (oFileRename == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                // IsNullOrEmpty already covers a zero-length name, so the second test adds
                // nothing.
                if (string.IsNullOrEmpty(oFileRename.FILE_NAME) || oFileRename.FILE_NAME.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 492), "", -1, -1, "", MessageLevel: 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                // Only the name without its extension counts, so a 255-character base name plus
                // ".pdf" still passes, while 256 characters fail with message 493.
                if (System.IO.Path.GetFileNameWithoutExtension(oFileRename.FILE_NAME).Length > 255)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 493), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                if (!oTools.IsValidFilename(oFileRename.FILE_NAME))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 491), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, Convert.ToString(oFileRename.FILE_ID));
                // A count under one means no FILE_INDEX row for this id, reported as message 243.
                if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDS) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 243), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                //Access check
                oClonedDS = new DataSet();
                // The copy-document validation is borrowed for the access check: a one-row
                // INPUT_MAIN with PROCESS_ID 1 and this file id is validated, and CAN_VIEW is then
                // read back from that same table.
                oClonedDS = GetSchemaCopyDocument();

                oDRow = oClonedDS.Tables["INPUT_MAIN"].NewRow();
                oDRow["PROCESS_ID"] = 1;
                oDRow["FILE_ID"] = oFileRename.FILE_ID;

                oClonedDS.Tables["INPUT_MAIN"].Rows.Add(oDRow);

                // The view check is only made when ValidateCopyDocument returns Success; any other
                // result skips it and validation continues.
                if (ValidateCopyDocument(oClonedDS) == CEnumerator.ReturnCode.Success)
                {
                    // CAN_VIEW must be exactly "1" to pass; a table without the CAN_VIEW column
                    // passes.
                    if (oClonedDS.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW") && oClonedDS.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString() != "1")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 465), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        return eRetVal;
                    }
                }

                oParm = new List<string>();
                oParm.Add(oFileRename.FILE_ID.ToString());

                oResults = new DataSet();
                // Query 385 supplies the file's FILE_TYPE and ORDER_ID; with no row back, the
                // following check is skipped.
                oResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 385, oParm), false);
                if (oResults != null && oResults.Tables.Count > 0 && oResults.Tables[0].Rows.Count > 0)
                {
                    sFileType = oResults.Tables[0].Rows[0]["FILE_TYPE"].ToString();
                    // When ORDER_ID does not parse, TryParse sets iOrderId to 0, and that 0 is
                    // what query 384 receives.
                    int.TryParse(oResults.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);                    

                    if (sFileType != null && sFileType.Length > 0)
                    {
                        oParm = new List<string>();
                        oParm.Add(iOrderId.ToString());
                        oParm.Add(sFileType);

                        oResults = new DataSet();
                        // Query 384 is given only the order id and file type; any row it returns
                        // rejects the rename with message 490.
                        oResults = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 384, oParm), false);
                        if (oResults != null && oResults.Tables.Count > 0 && oResults.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 490), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return eRetVal;
                        }
                    }
                }



                if (bValid)
                    eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in message 1, and eRetVal stays Failure.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oDS = null;
                oResults = null;
                oParm = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Merges the given files into one PDF in the temp folder and returns its URL in
        /// sMergedFileUrl. Each distinct file is first copied out of the vault for reading, its
        /// temp copy is renamed to a .pdf extension, and the list of those copies is passed to
        /// CFileManager.MergeFiles. sMergedFileUrl is only set when the merge succeeds.
        /// </summary>
        public CEnumerator.ReturnCode MergeFiles(Wrench_DataContract.Document.MergeFiles oMergeFiles, ref string sMergedFileUrl)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CFileManager oFileManager = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                oFileManager = new CFileManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);


                if (oMergeFiles == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                if (ValidateMergeFiles(oMergeFiles) == CEnumerator.ReturnCode.Failure)
                    return eRetVal;

                string sFilePath = String.Empty;
                string sNewFilePath = String.Empty;

                List<int> iFileIds = new List<int>();

                List<string> sInputFilesPath = new List<string>();

                string sMergedFilePath = string.Empty;

                // Duplicate ids are dropped with first-seen order kept, so a file listed twice is
                // merged once and the page order follows the first listing.
                iFileIds = oMergeFiles.FILE_ID.Distinct().ToList();

                for (int i = 0; i < iFileIds.Count; i++)
                {
                    // Any copy failure stops the whole merge with Failure; the copies already made
                    // are not merged.
                    if (CopyFromVault(iFileIds[i], moBaton.iServerId, ref sFilePath, null, CEnumerator.Document.FileOperation.Read) != CEnumerator.ReturnCode.Success)
                        return eRetVal;

                    // Only the file name of the path CopyFromVault filled in is kept and joined to
                    // the temp folder; for example "x.dat" there is moved to "x.pdf" in the same
                    // folder.
                    sFilePath = Path.Combine(oFileManager.GetTempFilePath(), Path.GetFileName(sFilePath));
                    sNewFilePath = Path.ChangeExtension(sFilePath, ".pdf");

                    // File.Move throws when the target already exists, and that exception ends up
                    // as a message in the catch below.
                    File.Move(sFilePath, sNewFilePath);

                    sInputFilesPath.Add(sNewFilePath);

                }

                // The merged name is fourteen digits of local time, a hyphen, a
                // Path.GetRandomFileName value and ".pdf", so two merges in the same second still
                // get different names.
                sMergedFilePath = Path.Combine(oFileManager.GetTempFilePath(), DateTime.Now.ToString("yyyyMMddHHmmss").Replace(@"\", "").Replace("/", "").Trim() + "-" + Path.GetRandomFileName() + ".pdf");

                // -1 from the file manager means the merge failed; eRetVal stays Failure and
                // sMergedFileUrl is left as it was.
                if (oFileManager.MergeFiles(sMergedFilePath, sInputFilesPath.ToArray()) != -1)
                {
                    string sPath = oTools.GetServerURL(moBaton.iServerId);
                    // The last path segment of the server URL is cut off, for example
                    // "h/app/Svc.asmx" becomes "h/app/", and the next line appends "TEMP//" and
                    // the merged file name.
                    sMergedFileUrl = sPath.Substring(0, sPath.Length - Path.GetFileName(sPath).Length);
                    sMergedFileUrl = Path.Combine(sMergedFileUrl, "TEMP//" + Path.GetFileName(sMergedFilePath));
                    eRetVal = CEnumerator.ReturnCode.Success;
                }



            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDBManager = null;
                oFileManager = null;
            }
            return eRetVal;
        }
        /// <summary>
        /// Checks a merge request before any file is copied: a non-empty id list, rows from query
        /// 402, a total size of at most 400 MB, every file uploaded, every file a PDF, and view
        /// access for each distinct id. The size test runs before the upload test, so an oversized
        /// set fails on size first.
        /// </summary>
        private CEnumerator.ReturnCode ValidateMergeFiles(Wrench_DataContract.Document.MergeFiles oMergeFiles)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            List<string> oParams = null;
            List<string> oParm = null;
            DataSet oDS = null;
            DataSet oClonedDS = new DataSet();
            DataRow oDRow = null;
            List<int> iFileIds = new List<int>();
            DataRow[] drRows = null;
            long iTotalMergedFileSizeInKB = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);

                // A null request, a null list or an empty list all fail with message 2.
                if (oMergeFiles == null || oMergeFiles.FILE_ID == null || oMergeFiles.FILE_ID.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                iFileIds = oMergeFiles.FILE_ID.Distinct().ToList();
                oParm = new List<string>();
                oParm.Add(string.Join(",", iFileIds));

                oDS = new DataSet();
                oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 402, oParm), false);

                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // Only rows with UPLOAD_STATUS 2 and a non-null FILE_SIZE_KB are summed; Sum
                    // over long? skips nulls, and the total is parsed back from its string form.
                    long.TryParse(oDS.Tables[0].AsEnumerable().Where(x => x.Field<int?>("UPLOAD_STATUS") != null &&
                                                                            x.Field<int?>("UPLOAD_STATUS") == 2 && x.Field<long?>("FILE_SIZE_KB") != null
                                                                    ).Select(x => x.Field<long?>("FILE_SIZE_KB")).Sum().ToString(), out iTotalMergedFileSizeInKB);

                    // Integer division truncates: 410,623 KB gives 400 and passes, while 410,624
                    // KB gives 401 and fails with message 500.
                    if ((iTotalMergedFileSizeInKB / 1024) > 400) // total file size should not be more than 400 MB 
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 500), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        return eRetVal;
                    }

                    // Every row not yet uploaded gets its own message 160 tagged with its IDOC_ID,
                    // so the caller sees all offending files at once before Failure is returned.
                    drRows = oDS.Tables[0].Select("UPLOAD_STATUS <> 2");
                    if (drRows != null && drRows.Length > 0)
                    {
                        for (int j = 0; j < drRows.Length; j++)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 160), "", 0, Convert.ToInt32(drRows[j]["IDOC_ID"]), "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        }
                        return eRetVal;
                    }
                    // DataTable.Select compares strings without case by default, so ".pdf" matches
                    // '.PDF'; every other type gets message 499 with its IDOC_ID.
                    drRows = oDS.Tables[0].Select("FILE_TYPE <> '.PDF'");

                    if (drRows != null && drRows.Length > 0)
                    {
                        for (int j = 0; j < drRows.Length; j++)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 499), "", 0, Convert.ToInt32(drRows[j]["IDOC_ID"]), "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        }
                        return eRetVal;
                    }
                }
                else
                {
                    // No rows for the requested ids at all fails with message 261.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 261), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                // The access check runs per distinct id, and the first file whose CAN_VIEW is not
                // "1" stops validation with message 465.
                for (int i = 0; i < iFileIds.Count; i++)
                {
                    //Access check
                    oClonedDS = new DataSet();
                    oClonedDS = GetSchemaCopyDocument();

                    oDRow = oClonedDS.Tables["INPUT_MAIN"].NewRow();
                    oDRow["PROCESS_ID"] = 1;
                    oDRow["FILE_ID"] = iFileIds[i];

                    oClonedDS.Tables["INPUT_MAIN"].Rows.Add(oDRow);

                    if (ValidateCopyDocument(oClonedDS) == CEnumerator.ReturnCode.Success)
                    {
                        if (oClonedDS.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW") && oClonedDS.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString() != "1")
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 465), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return eRetVal;
                        }
                    }
                }
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oDS = null;
                oParm = null;
            }
            return eRetVal;
        }

    }
}
