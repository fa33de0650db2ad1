/*
 * Rolls a document back to an earlier stored version and revision. ValidateRollbackVersion checks
 * the input, the document's existence and status, that the target row exists in DOC_INFO_VER, both
 * permission checks and the checkout state, and adds a message to moBaton for each failure it
 * reports itself. RollBackVersion runs that validation, then finds the target version's vault file
 * and the document's current file. It adds a new version row and copies the target file into a new
 * file record. It then points DOC_INFO at that record with the next version number and, for native
 * vaults, writes the file out and registers it. Finally it logs the rollback and triggers the
 * document checklist.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Checklist;
using Wrench_FileManager;

#endregion Using directives

namespace PelvaNix
{
    /// <summary>
    /// The 'CDocument' defines the business rule for Document.
    /// </summary>
    public partial class CDocument
    {
        #region Roll Back Document Version

        /// <summary>
        /// Validates for all Business Rules required for Roll Back Version
        /// </summary>
        /// <param name="oDsInput">Input DataSet containing INPUT_MAIN table with ITEMID, IDOC_ID, VERSION_NO and REVISION_NO.</param>
        /// <returns>It returns Return Code Success if validation passes, Failed if validation does not pass</returns>
        public CEnumerator.ReturnCode ValidateRollbackVersion(DataSet oDsInput)
        {
            // The GatewayEntry call at the top of the try is paired with the GatewayExit call in
            // finally, so the exit is recorded on every return path, including the early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Failed so every early return reports failure; only the final check after
            // all rules sets Success.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            DataSet oDs = null;
            System.Collections.Generic.List<string> oParam = null;

            string sOperatedBy = string.Empty;
            int iIDocId = 0;
            int iDocStatus = 0;
            int iVersionNo = 0;
            int iRevisionNo = 0;
            // Once the document's status has been read, the checks below do not return early: each
            // one clears this flag and adds its message, so a caller gets every failed rule from a
            // single call.
            bool bRetValidation = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.GatewayEntry);

                // Check for SP Inputs
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDocId))
                {
                    // Covers a null DataSet, a missing INPUT_MAIN table, an empty table and an
                    // IDOC_ID that is not an integer, such as "abc"; all of them give message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                    return eRetVal;
                }

                // Check for Standard Inputs.
                if (ValidateDataRollBackVersion(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // No message is added at this level when the standard input check fails.
                    return eRetVal;
                }

                // The TryParse results are not checked, so a value that does not parse leaves 0,
                // and 0 is what the DOC_INFO_VER lookup below then matches on. A missing column
                // makes the DataRow indexer throw, and the catch turns that into message 1.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_NO"].ToString(), out iRevisionNo);

                // Check whether document exists or not
                if (!IsDocumentExists(iIDocId))
                {
                    // Message 19 is added when no document has this IDOC_ID.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19));
                    return eRetVal;
                }

                oDs = new DataSet();
                // Builds a single equality filter on IDOC_ID, which GetFieldValue uses to pick the
                // DOC_INFO row.
                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                oDBManager = new CDBManager(ref moBaton);
                // Failing to read DOC_STATUS stops validation at once with message 258, unlike the
                // rule checks after it.
                if (oDBManager.GetFieldValue("DOC_INFO", "DOC_STATUS", ref iDocStatus, oDs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return eRetVal;
                }
                // A document whose DOC_STATUS is 4 is rejected with message 98, but validation
                // continues so the later messages are still collected.
                if (iDocStatus == 4)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 98));
                    bRetValidation = false;
                }

                // A new DataSet starts an empty filter set, so the three equality filters below
                // together select one document, version and revision.
                oDs = new DataSet();

                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "VERSION_NO", CEnumerator.DBManager.DataTypes.Int, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Counts matching DOC_INFO_VER rows; with none, for example version 3 revision 2
                // never having been stored, message 104 is added.
                if (oDBManager.GetRowCount("DOC_INFO_VER", "FILE_ID", oDs) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 104));
                    bRetValidation = false;
                }

                // This is the operation-level check for AdminVersionRollback; no message is added
                // on this line when it denies.
                if (!CanUserDoThisOperation(iIDocId, moBaton.msLoginName, CEnumerator.Document.Operations.AdminVersionRollback, -1, -1, CEnumerator.Document.DocumentType.Empty))
                {
                    bRetValidation = false;
                }

                // To validate Functional Security
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The functional check must return exactly SecurityAccess.Success; any other
                // access value fails validation.
                if (oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, iIDocId, CEnumerator.Document.Security.AdminVersionRollback, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Success)
                {
                    bRetValidation = false;
                }
                // sOperatedBy is filled by the checkout check but is not used further in this
                // method.
                if (IsDocCheckedOut(iIDocId, ref sOperatedBy))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 24));
                    bRetValidation = false;
                }

                // Success is returned only when no Business Rule or Functional Security check has failed
                if (bRetValidation == true)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // Any exception becomes message 1 with the exception text as its parameter, and
                // the method returns the Failed value it started with.
                oParam = new System.Collections.Generic.List<string>();
                oParam.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oParam));
            }
            finally
            {
                // Runs on every return from the try, so the exit diagnosis and the reference
                // clearing always happen.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.GatewayExit);
                oDiag = null;
                oDBManager = null;
                oDs = null;
                oParam = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Roll Back Version of Document
        /// </summary>
        /// <param name="oDsInput">Input DataSet containing INPUT_MAIN table with ITEMID, IDOC_ID, VERSION_NO and REVISION_NO.</param>
        /// <returns>It returns Return Code Success if Roll Back Successful, Failed Operation fails</returns>
        public CEnumerator.ReturnCode RollBackVersion(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;

            // Filled from FILE_INDEX.DOC_TYPE of the target version's file and passed on to
            // CopyVaultToVault.
            CEnumerator.Document.DocumentType eDocType = CEnumerator.Document.DocumentType.Empty;
            DataSet oDs = null;
            DataSet oDsOS = null;
            System.Collections.Generic.List<string> oParam = null;
            System.Collections.Generic.List<string> osParams = null;
            System.Collections.Generic.List<string> osParament = null;
            string msQuery = string.Empty;
            string msMsgString = string.Empty;
            string sOriginalFileName = string.Empty;
            string sSourceLocation = string.Empty;
            string sCurFileName = string.Empty;
            string sFileName = string.Empty;
            string sNewFileName = string.Empty;
            int iIDocId = 0;
            int iVaultFileId = 0;
            int iVersionNo = 0;
            int iRevisionNo = 0;
            // Keeps -1 only if DOC_INFO is never read. When DOC_INFO holds no positive FILE_ID,
            // the native-vault block is skipped and iVaultType stays 0.
            int iLocalFileId = -1;
            int iDocType = 0;
            int iVaultType = 0;
            int iDocVersion = 0;
            int iNewLocalFileId = 0;
            int iIsEncrypted = -1;
            // Set once CreateDocVersion has succeeded; the catch uses it so DeleteDocVersion runs
            // only when a version row was actually added.
            bool bIsVersionIncreased = false;
            ChecklistTransactionHeader oCTHeader = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.GatewayEntry);

                // Check for SP Inputs
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDocId))
                {
                    // Repeats the input check so a malformed DataSet is rejected before the full
                    // validation's database lookups start.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                    return eRetVal;
                }

                // Check for Business Rules and Functional Security
                if (ValidateRollbackVersion(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // The validation has already added its messages to moBaton, so none is added
                    // here.
                    return eRetVal;
                }

                // Parsed again because the validator's local values are not shared with this
                // method.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_NO"].ToString(), out iRevisionNo);

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "VERSION_NO", CEnumerator.DBManager.DataTypes.Int, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                oDBManager = new CDBManager(ref moBaton);
                // The FILE_ID of the target version row is the file whose content is restored.
                if (oDBManager.GetFieldValue("DOC_INFO_VER", "FILE_ID", ref iVaultFileId, oDs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return eRetVal;
                }

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, iVaultFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Without a DOC_TYPE for the target file the rollback stops with message 261.
                if (oDBManager.GetFieldValue("FILE_INDEX", "DOC_TYPE", ref iDocType, oDs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 261));
                    return eRetVal;
                }
                // The text is always an integer, so the parse succeeds and eDocType carries that
                // number even when no named member has it.
                Enum.TryParse(iDocType.ToString(), out eDocType);

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // This FILE_ID is the document's current file, which is replaced later.
                if (oDBManager.GetFieldValue("DOC_INFO", "FILE_ID", ref iLocalFileId, oDs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return eRetVal;
                }
                // Only Checked in documents contain vault file ID
                if (iLocalFileId > 0)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, iLocalFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // The current file's VAULT_TYPE decides whether the native steps run, both
                    // here and after the new version is created.
                    if (oDBManager.GetFieldValue("FILE_INDEX", "VAULT_TYPE", ref iVaultType, oDs) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                        return eRetVal;
                    }
                    // Get the original file which should replace the latest file in doc info and doc version.
                    if (iVaultType == (int)CEnumerator.Document.VaultType.Native)
                    {
                        // Copies the current file out of the vault using the adjust operation; a
                        // failure returns Failed with no message added here.
                        if (CopyFromVault(iLocalFileId, moBaton.iServerId, ref sCurFileName, null, CEnumerator.Document.FileOperation.adjust) != CEnumerator.ReturnCode.Success)
                        {
                            return eRetVal;
                        }

                        osParams = new System.Collections.Generic.List<string>();
                        osParams.Add(iLocalFileId.ToString());
                        // SQL 40 returns the file's metadata, cut down to the three columns; no
                        // row gives message 261.
                        oDsOS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 40, osParams), "ORIGINAL_F_NAME, SOURCE_LOCATION, IS_ENCRYPTED"), false);
                        if (oDsOS == null || oDsOS.Tables.Count == 0 || oDsOS.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 261));
                            return eRetVal;
                        }
                        // These values are reset and read again for the new file in the later
                        // native step, before ManageFile uses them.
                        if (oDsOS != null && oDsOS.Tables.Count > 0 && oDsOS.Tables[0].Rows.Count > 0)
                        {
                            sOriginalFileName = oDsOS.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                            sSourceLocation = oDsOS.Tables[0].Rows[0]["SOURCE_LOCATION"].ToString();
                            Int32.TryParse(oDsOS.Tables[0].Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);
                        }
                    }
                }

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Reads the document's current version number, which becomes the base for the
                // rolled-back version.
                if (oDBManager.GetFieldValue("DOC_INFO", "VERSION_NO", ref iDocVersion, oDs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return eRetVal;
                }
                // Example: DOC_INFO holds 5 and the user rolls back to version 2; iDocVersion
                // becomes 6 and is later written back to DOC_INFO.VERSION_NO.
                iDocVersion++;

                // Insert a new Version before creating a physical backup.
                if (CreateDocVersion(iIDocId) == CEnumerator.ReturnCode.Success)
                {
                    // From here on, a failure can leave a new version row behind, which is why
                    // some later failure paths call DeleteDocVersion.
                    bIsVersionIncreased = true;
                    if (iVaultType == (int)CEnumerator.Document.VaultType.Native)
                    {
                        msQuery = string.Empty;
                        osParams = new System.Collections.Generic.List<string>();
                        oDs = new DataSet();
                        // GetSetStatement turns the parameter rows into SET text using the client
                        // time zone. SQL 1007 applies that text to the file id given as its second
                        // parameter, here marking the old current file NonNative.
                        CSQLManager.MakeParm(ref oDs, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Document.VaultType.NonNative).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        msQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        osParams.Add(msQuery);
                        osParams.Add(iLocalFileId.ToString());
                        if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, osParams)) != CEnumerator.ReturnCode.Success)
                        {
                            eRetVal = CEnumerator.ReturnCode.Failed;
                            return eRetVal;
                        }
                        // Tag the current latest non native physical file as non Archived 
                        if (iVaultType == (int)CEnumerator.Document.VaultType.Native)
                        {
                            // Runs ManageVault on the old current file with false as its second
                            // argument; a failure adds message 173.
                            if (ManageVault(iLocalFileId, false) == CEnumerator.ReturnCode.Failed)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 173));
                                eRetVal = CEnumerator.ReturnCode.Failed;
                                return eRetVal;
                            }
                        }
                    }
                    // Create a back ground copy of the archived vault file before extracting the original version file.
                    if (CopyVaultToVault(iVaultFileId, moBaton.iServerId, ref iNewLocalFileId, eDocType, "", true, CEnumerator.Document.FileOperation.adjust) == CEnumerator.ReturnCode.Success)
                    {
                        // Make the Document Version back as per the current value in doc info.
                        // Delete the latest version which got wrongly created in the phase of background inserting a new local vault for rollback.
                        RemoveDocVersion(iIDocId);
                        // Update DOC_INFO_VER with file id as iNewLocalFileId
                        oDs = new DataSet();
                        // iNewLocalFileId comes from CopyVaultToVault. When it is not positive,
                        // neither FILE_ID column is set and only VERSION_NO goes into the DOC_INFO
                        // update.
                        if (iNewLocalFileId > 0)
                        {
                            CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, iNewLocalFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // Retain the original checkedin version file id in DOC_INFO table.
                            CSQLManager.MakeParm(ref oDs, "FILE_ID_ON_CHECK_IN", CEnumerator.DBManager.DataTypes.Int, iNewLocalFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        // Roll Back the DOC_INFO to its original state. 
                        if (iDocVersion > 0)
                        {
                            // Adds the incremented version number, for example 6 when DOC_INFO
                            // held 5.
                            CSQLManager.MakeParm(ref oDs, "VERSION_NO", CEnumerator.DBManager.DataTypes.Int, iDocVersion.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        // SQL 1001 builds the DOC_INFO update for this document. At this point
                        // sFileName holds SQL text, not a file name, until CopyFromVault
                        // overwrites it below. osParament collects statements so that both updates
                        // run in a single ExecuteSQL call.
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            msQuery = string.Empty;
                            msQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                            osParams = new System.Collections.Generic.List<string>();
                            osParams.Add(msQuery);
                            osParams.Add(iIDocId.ToString());
                            sFileName = CSQLManager.GetSQL(CEnumerator.Modules.Document, 1001, osParams);
                            osParament = new System.Collections.Generic.List<string>();
                            osParament.Add(sFileName);
                        }
                        oDs = new DataSet();
                        // With DOC_INFO at 5 and a rollback to 2, the text reads " The file
                        // version 5 has been rollbacked to old version 2."; the same text is
                        // passed to LogOperation.
                        msMsgString = " The file version " + (iDocVersion - 1) + " has been rollbacked to old version " + iVersionNo + ".";
                        CSQLManager.MakeParm(ref oDs, "CIN_COMMENT", CEnumerator.DBManager.DataTypes.Str, msMsgString, CEnumerator.DBManager.DBOperators.EqualTo);
                        // The new file record gets the rollback comment and a Complete upload
                        // status.
                        CSQLManager.MakeParm(ref oDs, "UPLOAD_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Document.Upload.Complete).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        msQuery = string.Empty;
                        msQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        osParams = new System.Collections.Generic.List<string>();
                        osParams.Add(msQuery);
                        osParams.Add(iNewLocalFileId.ToString());
                        sNewFileName = CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, osParams);
                        osParament.Add(sNewFileName);
                        // The list overload runs the DOC_INFO update and the new file update
                        // together; if it does not succeed, the method returns Failed.
                        if (osParament.Count > 0 && oDBManager.ExecuteSQL(osParament) != CEnumerator.ReturnCode.Success)
                        {
                            eRetVal = CEnumerator.ReturnCode.Failed;
                            return eRetVal;
                        }
                        // Copy the vault file to local and update DOC_INFO_VER indicating the file location.
                        if (iVaultType == (int)CEnumerator.Document.VaultType.Native)
                        {
                            sOriginalFileName = string.Empty;
                            sSourceLocation = string.Empty;
                            oDsOS = new DataSet();
                            // Writes the new file out with the create operation, and sFileName now
                            // receives the resulting file name; a failure deletes the document
                            // version before returning.
                            if (CopyFromVault(iNewLocalFileId, moBaton.iServerId, ref sFileName, null, CEnumerator.Document.FileOperation.create) != CEnumerator.ReturnCode.Success)
                            {
                                DeleteDocVersion(iIDocId);
                                return eRetVal;
                            }
                            oDs = new DataSet();
                            if (iVaultType == (int)CEnumerator.Document.VaultType.Native)
                            {
                                // The copied record is marked Native, while the file it replaces
                                // was set to NonNative earlier.
                                CSQLManager.MakeParm(ref oDs, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Document.VaultType.Native).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            }
                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                            {
                                msQuery = string.Empty;
                                msQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                                osParams = new System.Collections.Generic.List<string>();
                                osParams.Add(msQuery);
                                osParams.Add(iNewLocalFileId.ToString());
                                sNewFileName = CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, osParams);
                                osParament = new System.Collections.Generic.List<string>();
                                osParament.Add(sNewFileName);
                                if (osParament.Count > 0 && oDBManager.ExecuteSQL(osParament) != CEnumerator.ReturnCode.Success)
                                {
                                    eRetVal = CEnumerator.ReturnCode.Failed;
                                    return eRetVal;
                                }
                            }
                            osParams = new System.Collections.Generic.List<string>();
                            osParams.Add(iNewLocalFileId.ToString());
                            // Reads the metadata of the new record so ManageFile gets the values
                            // for the restored file, not the old current one.
                            oDsOS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 40, osParams), "ORIGINAL_F_NAME, SOURCE_LOCATION, IS_ENCRYPTED"), false);
                            if (oDsOS == null || oDsOS.Tables.Count == 0 || oDsOS.Tables[0].Rows.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 261));
                                return eRetVal;
                            }
                            if (oDsOS != null && oDsOS.Tables.Count > 0 && oDsOS.Tables[0].Rows.Count > 0)
                            {
                                sOriginalFileName = oDsOS.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                                sSourceLocation = oDsOS.Tables[0].Rows[0]["SOURCE_LOCATION"].ToString();
                                Int32.TryParse(oDsOS.Tables[0].Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);
                            }
                            // Hands the written file, its original name, source location and
                            // encryption flag to ManageFile as an AdminVersionRollback; a failure
                            // deletes the document version.
                            if (ManageFile(iNewLocalFileId, sOriginalFileName, sFileName, sSourceLocation, iIsEncrypted, "", (int)CEnumerator.Document.Operations.AdminVersionRollback, "") != CEnumerator.ReturnCode.Success)
                            {
                                DeleteDocVersion(iIDocId);
                                return eRetVal;
                            }
                        }
                        // Log the roll back operation.
                        if (LogOperation(CEnumerator.Document.Operations.AdminVersionRollback, iIDocId, iVaultFileId, iRevisionNo, iDocVersion, msMsgString) == CEnumerator.ReturnCode.Failed)
                        {
                            // The log entry records the source vault file, the requested revision,
                            // the new version number and the comment text. A failure returns
                            // Failed even though the database changes have already been run.
                            return eRetVal;
                        }
                    }
                    else
                    {
                        // Roll Back the Version as a Physical File insertion has failed.
                        DeleteDocVersion(iIDocId);
                        // Reached when CopyVaultToVault fails; the version row added by
                        // CreateDocVersion is deleted before returning.
                        return eRetVal;
                    }
                }
                else
                {
                    // CreateDocVersion failed, so nothing has been changed yet and no cleanup is
                    // needed.
                    eRetVal = CEnumerator.ReturnCode.Failed;
                    return eRetVal;
                }

                // Trigger the checklist of the document
                CChecklist oChecklist = new CChecklist(ref moBaton);
                // The checklist is keyed by the document id and the Document object type, and it
                // is triggered only after every rollback step has succeeded.
                oCTHeader = new ChecklistTransactionHeader();
                oCTHeader.OBJECT_ID = iIDocId;
                oCTHeader.OBJECT_TYPE = (int)CEnumerator.Objects.Document;
                if (oChecklist.TriggerChecklist(oCTHeader) == CEnumerator.ReturnCode.Failed)
                {
                    return eRetVal;
                }

                // Success is set only after the checklist trigger has not returned Failed.
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                // Undoes the added version only if CreateDocVersion had succeeded before the
                // exception; the exception text then goes out as message 1.
                if (bIsVersionIncreased)
                {
                    DeleteDocVersion(iIDocId);
                }
                oParam = new System.Collections.Generic.List<string>();
                oParam.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oParam));
            }
            finally
            {
                // Runs on every exit from the try, so the exit diagnosis is always recorded.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.GatewayExit);
                oDiag = null;
                oDBManager = null;
                oDs = null;
                osParams = null;
                oParam = null;
                osParament = null;
                sOriginalFileName = string.Empty;
                sSourceLocation = string.Empty;
                sCurFileName = string.Empty;
                sFileName = string.Empty;
                oDsOS = null;
                oCTHeader = null;
            }
            // Returns Success only when the whole sequence, including the checklist trigger, has
            // completed.
            return eRetVal;
        }
        #endregion Roll Back Document Version
    }
}
