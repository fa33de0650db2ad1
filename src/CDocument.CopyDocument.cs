/*
 * Copies a vault file out for viewing or copying and writes the resulting path back into the
 * caller's DataSet. CopyDocument reads FILE_ID and its options from INPUT_MAIN, checks them
 * through ValidateCopyDocument and the CAN_VIEW/CAN_COPY flags, and loads the file's properties.
 * It then branches on the document type: file-like types also copy out each external reference
 * into an XREF_DETAILS table, while other types look up a linked object through SQL. Finally it
 * copies the main file, may swap in a generated EML file, logs the operation and stores FILE_URL,
 * VAULT_TYPE and IS_ENCRYPTED in INPUT_MAIN. Failures are reported through moBaton.Messages and a
 * general-failure return code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using Utilities = Wrench_Utilities;
using FileManager = Wrench_FileManager;
using Contract = Wrench_DataContract;
using Shared = Wrench_Shared;
using Radar = Wrench_Radar;
using SQLManager = Wrench_SQLBank.CSQLManager;
using MessageManager = Wrench_MessageBank.CMsgManager;
using Document = Wrench_Shared.CEnumerator.Document;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region PUBLIC METHODS

        /// <summary>
        /// Copies the document.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        public Shared.CEnumerator.ReturnCode CopyDocument(ref DataSet oDsInput)
        {

            // Created before the try block so the finally block can record the end-of-method
            // diagnosis on every exit path; it shares moBaton with the rest of the class.
            Utilities.CDiagnostics moDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            Utilities.CDBManager moDBManager = null;
            Utilities.CCryptography moCryptography = null;

            // Every early return and the catch path hand back this initial failure value; only the
            // assignment near the end of the try block turns it into SUCCESS.
            Shared.CEnumerator.ReturnCode iRC = Shared.CEnumerator.ReturnCode.e_general_failure;
            Shared.CEnumerator.Document.DocumentType nActualDocType = Shared.CEnumerator.Document.DocumentType.FILE;
            Shared.CEnumerator.Document.FileOperation nFileOperation = Shared.CEnumerator.Document.FileOperation.None;
            DataTable oDtFileProperties = null;
            DataSet oDsXRefDetails = null;
            DataRow[] oDrGetExtRef = null;
            List<string> mlstErrorMessage = null;
            string sFilePath = string.Empty, sEncryptedFilePath = string.Empty;
            string sEMailAsEMLFilePath = string.Empty;
            // The -1 values mean "not found". int.TryParse sets its out value to 0 when parsing
            // fails, so a field that fails to parse ends up as 0 rather than -1.
            int iFileId = -1, iIDOC_ID = -1, iVaultType = -1, iIsDuplicateCheck = -1;
            // iIsFile starts at 1 and is cleared only for file-like document types. iIDOC_ID is
            // filled only in that branch, and the separate IDOC_ID only in the default branch, so
            // the later iIDOC_ID > 0 tests fail for non-file types.
            int iIntRevNo = -1, iVerNo = -1, iExternalFileId = -1, iProcessId = -1, iIsEncrypted = -1, IDOC_ID = -1, iIsFile = 1;
            int iFileObject_ID = -1, iFileInt_Rev_No = -1, iFileVer_No = -1;
            // iCopyEMLBehaviour equal to 1 enables EML generation for correspondence;
            // iInEmailFileOperation keeps the raw FILE_OPERATION input value.
            int iCopyEMLBehaviour = -1, iInEmailFileOperation = 0;

            List<String> lstString = null;
            DataSet dsTemp = null;
            Utilities.CTools moTools = null;
            int iObjectType = -1;
            string sObjectTypeDescription = String.Empty;

            // Cleared further down for a fixed list of document types, which suppresses every
            // LogOperation call in this method.
            bool isLog = true;

            try
            {
                moDiagnostics.WrenchDiagnosis(Shared.CEnumerator.DiagnosisTrigger.e_BeginningOfMethod);

                moTools = new Utilities.CTools(ref moBaton);


                // The checks short-circuit left to right, so Rows[0] is indexed only after the
                // table and at least one row are known to exist. A non-numeric FILE_ID is rejected
                // here with a message from the message bank.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId))
                {
                    moBaton.Messages.Add(
                        MessageManager.GetMessage(Shared.CEnumerator.Modules.e_BIZ_LOGIC,
                            2), String.Empty, -1, -1, String.Empty);
                    return iRC;
                }

                // PROCESS_ID and COPY_CORRESPONDENCE_AS_EML are parsed leniently. A blank or bad
                // value gives 0, which disables EML generation. A missing column throws and is
                // handled by the catch block.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COPY_CORRESPONDENCE_AS_EML"].ToString(),
                    out iCopyEMLBehaviour);

                moDBManager = new Utilities.CDBManager(ref moBaton);

                moCryptography = new Utilities.CCryptography(ref moBaton);

                // The flags are read from Tables[0] as strings. A request is refused only when
                // both are exactly "0", and no message is added here. A DBNull flag reads as an
                // empty string, so it does not count as a refusal.
                if (ValidateCopyDocument(oDsInput) != Shared.CEnumerator.ReturnCode.SUCCESS ||
                    (oDsInput.Tables[0].Rows[0]["CAN_VIEW"].ToString().Equals("0") &&
                     oDsInput.Tables[0].Rows[0]["CAN_COPY"].ToString().Equals("0")))
                {
                    return iRC;
                }

                // Properties are keyed by FILE_ID. If no row is found, a message is added and the
                // method fails before any vault access.
                oDtFileProperties = GetFileProperties(iFileId);
                if (oDtFileProperties == null || oDtFileProperties.Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                        MessageManager.GetMessage(Shared.CEnumerator.Modules.e_BIZ_LOGIC, 258),
                        String.Empty, -1, -1, String.Empty);
                    return iRC;
                }

                // FILE_OPERATION is optional. Only the EMAIL_AS_EML value changes nFileOperation;
                // any other value leaves it at None for the main vault copy.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_OPERATION") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_OPERATION"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_OPERATION"].ToString(), out iInEmailFileOperation);
                    if (iInEmailFileOperation == (int)Shared.CEnumerator.Document.FileOperation.EMAIL_AS_EML)
                    {
                        nFileOperation = Shared.CEnumerator.Document.FileOperation.EMAIL_AS_EML;
                    }
                }

                // DOC_TYPE goes into iIsDuplicateCheck. It drives the switch below and is also
                // passed as the association code in the default branch.
                int.TryParse(oDtFileProperties.Rows[0]["DOC_TYPE"].ToString(), out iIsDuplicateCheck);
                int.TryParse(oDtFileProperties.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);
                int.TryParse(oDtFileProperties.Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);

                // Enum.TryParse accepts any numeric string, even one not defined in the enum, so
                // an unknown DOC_TYPE still parses and falls to the default branch.
                Enum.TryParse(iIsDuplicateCheck.ToString(), out nActualDocType);

                switch (nActualDocType)
                {
                    case Shared.CEnumerator.Document.DocumentType.FILE:
                    case Shared.CEnumerator.Document.DocumentType.PUBLISHED:
                    case Shared.CEnumerator.Document.DocumentType.INFORMATIONALFILE:
                    case Shared.CEnumerator.Document.DocumentType.CORRESPONDENCE:
                        {
                            // Marks the document as file-like, so the object-description logging
                            // path further down is not used for it.
                            iIsFile = 0;
                            int.TryParse(oDtFileProperties.Rows[0]["IDOC_ID"].ToString(), out iIDOC_ID);
                            int.TryParse(oDtFileProperties.Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                            int.TryParse(oDtFileProperties.Rows[0]["VERSION_NO"].ToString(), out iVerNo);

                            // Fills oDsXRefDetails by reference with the external references for
                            // this document's revision and version.
                            GetExternalRefDetails(iIDOC_ID, ref oDsXRefDetails, iIntRevNo, iVerNo);

                            if (oDsXRefDetails != null && oDsXRefDetails.Tables.Count > 0 &&
                                oDsXRefDetails.Tables[0].Rows.Count > 0)
                            {
                                // The column is added before merging so the per-row PROCESS_ID
                                // assignment inside the loop always has a target.
                                if (!oDsXRefDetails.Tables["XREF_DETAILS"].Columns.Contains("PROCESS_ID"))
                                {
                                    oDsXRefDetails.Tables["XREF_DETAILS"].Columns.Add("PROCESS_ID", typeof(int));
                                }

                                // Merging brings XREF_DETAILS into the caller's DataSet, so the
                                // per-reference results written below are returned to the caller.
                                // The extra result columns are added only when the source did not
                                // provide them.
                                oDsInput.Merge(oDsXRefDetails.Tables["XREF_DETAILS"]);
                                if (!oDsInput.Tables["XREF_DETAILS"].Columns.Contains("FILE_URL"))
                                {
                                    oDsInput.Tables["XREF_DETAILS"].Columns.Add("FILE_URL", typeof(string));
                                }

                                if (!oDsInput.Tables["XREF_DETAILS"].Columns.Contains("_PROCESS_STATUS_"))
                                {
                                    oDsInput.Tables["XREF_DETAILS"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                                }

                                if (!oDsInput.Tables["XREF_DETAILS"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                                {
                                    oDsInput.Tables["XREF_DETAILS"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                                }

                                if (!oDsInput.Tables["XREF_DETAILS"].Columns.Contains("CAN_COPY"))
                                {
                                    oDsInput.Tables["XREF_DETAILS"].Columns.Add("CAN_COPY", typeof(int));
                                }

                                if (!oDsInput.Tables["XREF_DETAILS"].Columns.Contains("CAN_VIEW"))
                                {
                                    oDsInput.Tables["XREF_DETAILS"].Columns.Add("CAN_VIEW", typeof(int));
                                }

                                // Each reference row is validated and copied on its own, using a
                                // fresh temporary DataSet so no state leaks between iterations.
                                for (int liCounter = 0; liCounter < oDsInput.Tables["XREF_DETAILS"].Rows.Count; liCounter++)
                                {
                                    DataSet oDsInputTemp = new DataSet();
                                    oDrGetExtRef = null;
                                    sFilePath = string.Empty;
                                    sEncryptedFilePath = string.Empty;

                                    oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["PROCESS_ID"] = iProcessId; //Setting the watchdog to the xref docs as well.
                                    int.TryParse(oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["FILE_ID"].ToString(), out iExternalFileId);

                                    // The filter takes the first row with this FILE_ID. If two
                                    // rows share id 12, for example, both iterations validate
                                    // using the first row's flags.
                                    oDrGetExtRef = oDsInput.Tables["XREF_DETAILS"].Select("FILE_ID = " + iExternalFileId).AsEnumerable().Take(1).ToArray();
                                    if (oDrGetExtRef != null && oDrGetExtRef.Length > 0 &&
                                        oDrGetExtRef != null && oDrGetExtRef.Length > 0)
                                    {
                                        // Merging the rows creates a table named after their
                                        // source, XREF_DETAILS, inside the temporary DataSet.
                                        oDsInputTemp.Merge(oDrGetExtRef);
                                    }



                                    if (oDsInputTemp.Tables.Contains("XREF_DETAILS"))
                                    {
                                        // Renamed so ValidateCopyDocument sees the reference row
                                        // in the same shape as the main input.
                                        oDsInputTemp.Tables["XREF_DETAILS"].TableName = "INPUT_MAIN";
                                    }

                                    // If validation fails or neither flag is "1", the row falls
                                    // through to the error-message assignment after this block,
                                    // and _PROCESS_STATUS_ stays unset.
                                    if (ValidateCopyDocument(oDsInputTemp) ==
                                        Shared.CEnumerator.ReturnCode.SUCCESS)
                                    {

                                        if (oDsInputTemp.Tables[0].Rows[0]["CAN_VIEW"].ToString().Equals("1") ||
                                            oDsInputTemp.Tables[0].Rows[0]["CAN_COPY"].ToString().Equals("1"))
                                        {

                                            // A vault copy failure for any single reference aborts
                                            // the whole method with failure, not just that row.
                                            if (CopyFromVault(iExternalFileId, moBaton.iServerId, ref sFilePath, null,
                                                Shared.CEnumerator.Document.FileOperation.None) !=
                                                Shared.CEnumerator.ReturnCode.SUCCESS)
                                                return iRC;

                                            if (oDsInputTemp.Tables[0].Rows[0]["CAN_COPY"].ToString().Equals("0"))
                                            {
                                                /*if file cannot be copied then assigning error message to _NUCLEUS_ERROR_MESSAGE_. If messages have more than one element in it then taking the last element. Last element is the one that stored the reason for failure.*/
                                                if (moBaton.Messages.Count > 0)
                                                    oDsInput.Tables["XREF_DETAILS"].Rows[liCounter][
                                                            "_NUCLEUS_ERROR_MESSAGE_"] =
                                                        moBaton.Messages[moBaton.Messages.Count - 1].ToString();
                                                // For view-only references the stored path is
                                                // encrypted, matching how the main file's URL is
                                                // handled.
                                                sEncryptedFilePath = moCryptography.EncryptString(sFilePath);
                                                oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["FILE_URL"] =
                                                    sEncryptedFilePath;
                                            }
                                            else
                                            {
                                                oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["FILE_URL"] =
                                                    sFilePath;
                                            }

                                            // The flags are copied back from the temporary row so
                                            // the caller sees the values that were validated.
                                            // Status 1 marks success, and continue skips the
                                            // error-message step.
                                            oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["CAN_COPY"] =
                                                oDsInputTemp.Tables[0].Rows[0]["CAN_COPY"];
                                            oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["CAN_VIEW"] =
                                                oDsInputTemp.Tables[0].Rows[0]["CAN_VIEW"];
                                            oDsInput.Tables["XREF_DETAILS"].Rows[liCounter]["_PROCESS_STATUS_"] = 1;
                                            continue;
                                        }
                                    }

                                    /*if file cannot be copied then assigning error message to _NUCLEUS_ERROR_MESSAGE_. If messages have more than one element in it then taking the last element. Last element is the one that stored the reason for failure.*/
                                    if (moBaton.Messages.Count > 0)
                                        oDsInput.Tables["XREF_DETAILS"].Rows[liCounter][
                                                "_NUCLEUS_ERROR_MESSAGE_"] =
                                            moBaton.Messages[moBaton.Messages.Count - 1].ToString();
                                }

                            }


                            break;
                        }

                    default:
                        {
                            // Fills iObjectType and sObjectTypeDescription for this type code. A
                            // non-empty description is what later enables the linked-object log
                            // message.
                            moTools.GetAssociationDescription(iIsDuplicateCheck, ref iObjectType, ref sObjectTypeDescription);
                            int.TryParse(oDtFileProperties.Rows[0]["IDOC_ID"].ToString(), out IDOC_ID);

                            // The parameter order matters to the SQL text: IDOC_ID first, then
                            // FILE_ID.
                            lstString = new List<string>
                            {
                                IDOC_ID.ToString(), iFileId.ToString()
                            };
                            // Only the first returned row is used. If no row comes back, the
                            // LINK_OBJECT values stay -1.
                            dsTemp = moDBManager.GetData(SQLManager.GetSQL(Shared.CEnumerator.Modules.e_BIZ_LOGIC,
                                397, lstString), false);
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(dsTemp.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(),
                                    out iFileObject_ID);
                                int.TryParse(dsTemp.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(),
                                    out iFileInt_Rev_No);
                                int.TryParse(dsTemp.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(),
                                    out iFileVer_No);
                            }

                            break;
                        }
                }

                // Both paths are reset because the reference loop reused them for each reference.
                sFilePath = String.Empty;
                sEncryptedFilePath = String.Empty;
                // The main file copy uses nFileOperation, so an EMAIL_AS_EML request affects only
                // this copy and not the reference copies.
                if (CopyFromVault(iFileId, moBaton.iServerId, ref sFilePath, null, nFileOperation) !=
                    Shared.CEnumerator.ReturnCode.SUCCESS)
                    return iRC;

                // Applies only to correspondence with the flag set to 1, where iIDOC_ID and the
                // revision numbers came from the file-like branch. An empty EML path keeps the
                // vault path.
                if (iCopyEMLBehaviour == 1 && nActualDocType == Shared.CEnumerator.Document.DocumentType.CORRESPONDENCE)
                {
                    if ((int)GenerateEMLFile(iIDOC_ID, iIntRevNo, iVerNo, sFilePath, ref sEMailAsEMLFilePath) == -1)
                        return iRC;

                    if (sEMailAsEMLFilePath.Trim().Length > 0)
                        sFilePath = sEMailAsEMLFilePath;
                }

                // Output columns are added only when missing, so callers that already supply them
                // keep their column types.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_URL"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_URL", typeof(string));
                }


                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_ENCRYPTED"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("IS_ENCRYPTED", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("VAULT_TYPE"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("VAULT_TYPE", typeof(int));
                }


                String lsMessage = string.Empty;
                // The message is built only when a description exists, which only the default
                // branch sets. For example, description "Part" and name "a.dwg" give "Part 'a.dwg'
                // delivered for view/copy out.".
                String lsOperation = oDtFileProperties.Rows[0]["ORIGINAL_F_NAME"].ToString();
                if (sObjectTypeDescription.Length > 0)
                    lsMessage = sObjectTypeDescription + " '" + lsOperation + "' delivered for view/copy out.";

                // None of these types is logged, whichever branch produced them.
                if (nActualDocType == Shared.CEnumerator.Document.DocumentType.OLE ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.INFO ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.ECO ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.ECN ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.ECR ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.DISPATCH ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.RNNOTICE ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.AGENDA ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.ATTENDANCE ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.MEMO ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.MINUTES ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.STANDARD ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.MATDATASHEET ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.ECM ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.REVIEWMATERIAL ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.PARTDRAWING ||
                    nActualDocType == Shared.CEnumerator.Document.DocumentType.REQUEST)
                    isLog = false;

                // CAN_COPY "0" means view only: the URL is encrypted and the operation is logged
                // as ViewDocument. Any other value logs CopyDocument and returns the plain path.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString().Equals("0"))
                {
                    sEncryptedFilePath = moCryptography.EncryptString(sFilePath);

                    // The log target is chosen in order: the document when the file-like branch
                    // found a positive IDOC_ID, then the linked object for described non-file
                    // types, and otherwise the file id alone.
                    if (iIDOC_ID > 0)
                    {
                        if (isLog)
                            LogOperation(Document.Operations.ViewDocument, iIDOC_ID, -1, iIntRevNo, iVerNo,
                                "Document delivered for view.");
                    }
                    else if (iIsFile == 1 && sObjectTypeDescription.Length > 0)
                    {
                        if (isLog)
                            LogOperation(Document.Operations.ViewDocument, iFileObject_ID, iFileId, iFileInt_Rev_No, iFileVer_No,
                                lsMessage);
                    }
                    else
                    {
                        if (isLog)
                            LogOperation(Document.Operations.ViewDocument, -1, iFileId, -1, -1,
                                "Document delivered for view.");
                    }

                    // The caller receives the encrypted path, never the plain one, for view-only
                    // requests.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = sEncryptedFilePath;
                }
                else
                {
                    if (iIDOC_ID > 0)
                    {
                        if (isLog)
                            LogOperation(Document.Operations.CopyDocument, iIDOC_ID, 0, iIntRevNo, iVerNo,
                                "Document delivered for view/copy out.");
                    }
                    else if (iIsFile == 1 && sObjectTypeDescription.Length > 0)
                    {
                        if (isLog)
                            LogOperation(Document.Operations.CopyDocument, iFileObject_ID, iFileId, iFileInt_Rev_No, iFileVer_No, lsMessage);

                    }
                    else
                    {
                        if (isLog)
                            LogOperation(Document.Operations.CopyDocument, -1, iFileId, iIntRevNo, iVerNo,
                                "Document delivered for view/copy out.");

                    }

                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = sFilePath;
                }

                // Vault type and encryption state come straight from the file properties, so the
                // caller can interpret FILE_URL.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["VAULT_TYPE"] = iVaultType;
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"] = iIsEncrypted;

                iRC = Shared.CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception loEx)
            {
                // The exception text is wrapped into a bank message on moBaton. iRC keeps its
                // failure value, so callers see failure rather than an exception.
                mlstErrorMessage = new List<string>();
                mlstErrorMessage.Add(loEx.Message);
                moBaton.Messages.Add(
                    MessageManager.GetMessage(Shared.CEnumerator.Modules.e_BIZ_LOGIC, 1,
                        mlstErrorMessage), String.Empty, -1, -1, String.Empty);
            }
            finally
            {
                // Runs on every exit, including early returns, so begin and end diagnoses always
                // pair up.
                moDiagnostics.WrenchDiagnosis(Shared.CEnumerator.DiagnosisTrigger.e_EndOfMethod);
                moDiagnostics = null;
                moDBManager = null;
                oDsXRefDetails = null;
                oDrGetExtRef = null;

                oDtFileProperties = null;
                mlstErrorMessage = null;
                moCryptography = null;

                lstString = null;
                dsTemp = null;
            }
            return iRC;
        }


        /// <summary>
        /// Validates the copy document.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        public Shared.CEnumerator.ReturnCode ValidateCopyDocument(DataSet oDsInput)
        {

            // Wraps the two-argument overload so callers that do not pass a login name can still
            // validate.
            List<string> mlstErrorMessage = null;
            Utilities.CDiagnostics moDiagnostics = new Utilities.CDiagnostics(ref moBaton);

            Shared.CEnumerator.ReturnCode iRC = Shared.CEnumerator.ReturnCode.e_general_failure;
            try
            {
                moDiagnostics.WrenchDiagnosis(Shared.CEnumerator.DiagnosisTrigger.e_BeginningOfMethod);

                // The login name comes from moBaton, and the overload's result is returned
                // unchanged unless it throws.
                iRC = ValidateCopyDocument(oDsInput, moBaton.msLoginName);
            }

            catch (Exception loEx)
            {
                // An exception becomes a bank message and a failure code. Callers such as the
                // reference loop then record the last message as the row's error.
                mlstErrorMessage = new List<string>();
                mlstErrorMessage.Add(loEx.Message);
                moBaton.Messages.Add(
                    MessageManager.GetMessage(Shared.CEnumerator.Modules.e_BIZ_LOGIC, 1,
                        mlstErrorMessage), String.Empty, -1, -1, String.Empty);

            }
            finally
            {
                // The end diagnosis runs on both the success and the exception path.
                moDiagnostics.WrenchDiagnosis(Shared.CEnumerator.DiagnosisTrigger.e_EndOfMethod);
                moDiagnostics = null;
                mlstErrorMessage = null;
            }

            return iRC;
        }



        #endregion PUBLIC METHODS
    }
}
