/*
 * Decides whether a user may copy and view a stored file, and writes the answer as CAN_COPY and
 * CAN_VIEW (1 or 0) into the first row of the caller's INPUT_MAIN table, so the decision travels
 * back inside the input DataSet rather than in the return code. The checks run in a fixed order:
 * input shape, ValidateDataCopyDocument, a SKIP_SECURITY shortcut, the file's properties, a
 * deleted-file shortcut, vault upload state, and file-level CheckOut security. After that the
 * method works out which document and revision the file belongs to, runs CanUserDoThisOperation,
 * and applies rules chosen by document type. Success means a decision was written, even when both
 * values are 0. Failure means no decision was written.
 */
#pragma warning disable 1591

namespace PelvaNix
{
    using System;
    using System.Web;
    using System.Data;
    using System.Linq;
    using System.Timers;
    using System.Data.SqlClient;
    using Wrench_Shared;
    using Wrench_Radar;
    using Wrench_MessageBank;
    using Wrench_Utilities;
    using Wrench_SQLBank;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using DocType = Wrench_Shared.CEnumerator.Document.DocumentType;
    public partial class CDocument
    {
        #region Validator Methods

        /// <summary>
        /// None of the early Failure returns writes CAN_COPY or CAN_VIEW, so a caller should read
        /// those columns only after Success. The method changes oDsInput in place by adding the two
        /// int columns when they are missing.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCopyDocument(DataSet oDsInput, string sLoginName)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            CSecurity oSecurity;

            // nRetCode starts as Failure, so each early return that does not reassign it reports
            // Failure.
            CEnumerator.ReturnCode nRetCode = CEnumerator.ReturnCode.Failure;
            CEnumerator.Document.DocumentType nDocType = CEnumerator.Document.DocumentType.Link;
            CEnumerator.SecurityAccess nAccess = CEnumerator.SecurityAccess.None;

            DataSet oDsGetParm = null;
            DataSet oDsGetTemp = null;
            DataTable oDtGetData = null;

            List<string> asParms = null;
            List<string> asParmsErr = null;

            bool blLatestVersion = false;
            bool bAllowCopy = false;
            bool bAllowView = false;
            int nIDocId = -1;
            int nDocType1 = -1;
            int nIntRev = -1;
            int nFileId = -1;
            int nDocId = -1;
            int nVerNo = -1;
            int nDocStatus = -1;
            int nIsLatest = -1;
            int nUploadStatus = -1;
            int nRelatedFileId = -1;
            string sVaultPath = string.Empty;
            int nIsDeleted = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The conditions short-circuit from left to right, so Rows[0] is read only once
                // the table is known to exist and to have a row. A missing FILE_ID column still
                // throws inside the condition and ends in the catch block rather than here.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out nFileId))
                {
                    // A null DataSet, a missing INPUT_MAIN table, an empty table and a non-numeric
                    // FILE_ID all add this same message. For example, FILE_ID "abc" stops here
                    // before any database object is created.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
                    return nRetCode;
                }
                oDB = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                asParms = new List<string>();
                asParmsErr = new List<string>();



                // This data validation runs before the SKIP_SECURITY shortcut, so skipping
                // security never skips it. No message is added here on failure.
                if (ValidateDataCopyDocument(oDsInput) != CEnumerator.ReturnCode.Success)
                    return nRetCode;
                // When SKIP_SECURITY is exactly the string "1", both permissions are granted
                // without reading the file or calling any security check. Any other value, such as
                // "true" or "01", falls through to the full checks.
                if(oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY")&& oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SECURITY"].ToString().Equals("1"))
                {
                        // Each column is added only when it is absent, so a caller may supply
                        // CAN_COPY and CAN_VIEW already. The same add-if-missing step comes before
                        // every write of the two values below.
                        if(!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY"))
                      oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_COPY", typeof(int));
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_VIEW", typeof(int));
                            oDsInput.Tables[0].Rows[0]["CAN_COPY"] = 1;
                        oDsInput.Tables[0].Rows[0]["CAN_VIEW"] = 1;
                    nRetCode = CEnumerator.ReturnCode.Success;
                    return nRetCode;
                }

                // Only the first row of the file's properties is read. An empty or null result
                // adds a message and ends with Failure.
                oDtGetData = GetFileProperties(nFileId);
                if (oDtGetData == null || oDtGetData.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
                    return nRetCode;
                }
                // int.TryParse sets its out argument to 0 when parsing fails, so an empty or
                // non-numeric column turns these -1 starting values into 0. For example, an empty
                // IS_DELETED gives nIsDeleted 0, so the file is treated as not deleted.
                int.TryParse(oDtGetData.Rows[0]["DOC_TYPE"].ToString(), out nDocType1);
                int.TryParse(oDtGetData.Rows[0]["IDOC_ID"].ToString(), out nIDocId);
                int.TryParse(oDtGetData.Rows[0]["IS_LATEST_REV"].ToString(), out nIsLatest);
                int.TryParse(oDtGetData.Rows[0]["INT_REV_NO"].ToString(), out nIntRev);
                int.TryParse(oDtGetData.Rows[0]["UPLOAD_STATUS"].ToString(), out nUploadStatus);
                int.TryParse(oDtGetData.Rows[0]["VERSION_NO"].ToString(), out nVerNo);
                sVaultPath = oDtGetData.Rows[0]["VAULT_PATH"].ToString();
                // Enum.TryParse succeeds on any integer string, even one that matches no named
                // member. Such a value matches no case in the switch below and reaches the default
                // branch.
                Enum.TryParse(nDocType1.ToString(), out nDocType);
                int.TryParse(oDtGetData.Rows[0]["RELATED_FILE_ID"].ToString(), out nRelatedFileId);
                int.TryParse(oDtGetData.Rows[0]["IS_DELETED"].ToString(), out nIsDeleted);

                // A deleted file is granted both copy and view before the vault check and every
                // security check run.
                if (nIsDeleted == 1)
                {
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_COPY", typeof(int));
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_VIEW", typeof(int));
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"] = 1;
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"] = 1;
                    nRetCode = CEnumerator.ReturnCode.Success;
                    return nRetCode;
                }
                // The file must be marked as uploaded to the vault and must have a non-empty vault
                // path. If either is missing, the method ends with Failure.
                if (nUploadStatus != (int)CEnumerator.VaultUpload.VaultUploaded || sVaultPath.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 82, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
                    return nRetCode;
                }


                // File-level CheckOut security can settle the result on its own. Allow writes 1/1
                // and Deny writes 0/0, and both return Success. Any other access value falls
                // through to the document-level checks.
                if (nFileId > 0)
                {
                    nAccess = oSecurity.CheckSecurity(CEnumerator.Objects.FILE, nFileId, CEnumerator.Document.Security.CheckOut, sLoginName, false);
                    if (nAccess == CEnumerator.SecurityAccess.Allow)
                    {
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_COPY", typeof(int));
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_VIEW", typeof(int));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"] = 1;
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"] = 1;
                        nRetCode = CEnumerator.ReturnCode.Success;
                        return nRetCode;
                    }
                    else if (nAccess == CEnumerator.SecurityAccess.Deny)
                    {
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_COPY", typeof(int));
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_VIEW", typeof(int));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"] = 0;
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"] = 0;
                        nRetCode = CEnumerator.ReturnCode.Success;
                        return nRetCode;
                    }
                }

                // The file row's IS_LATEST_REV sets this flag first. For the associated types
                // below, a matching DOC_INFO revision can also set it to true, but nothing sets it
                // back to false.
                if (nIsLatest == (int)CEnumerator.YesNo.Yes)
                    blLatestVersion = true;

                // For these associated types, the permissions come from the document the file is
                // linked to rather than from the file's own IDOC_ID. IFD and Letter appear in the
                // associated-type switch case further down but are not listed here, so for them
                // nDocId comes from the final else branch.
                if (nDocType == CEnumerator.Document.DocumentType.IFL || nDocType == CEnumerator.Document.DocumentType.IFR
                    || nDocType == CEnumerator.Document.DocumentType.TCD
                    || nDocType == CEnumerator.Document.DocumentType.PDFASSO || nDocType == CEnumerator.Document.DocumentType.WorkingDwgIFD || nDocType == CEnumerator.Document.DocumentType.WorkingDwgIFP
                    || nDocType == CEnumerator.Document.DocumentType.ACDColorSheets || nDocType == CEnumerator.Document.DocumentType.URSColorSheets || nDocType == CEnumerator.Document.DocumentType.ACDLKP
                    || nDocType == CEnumerator.Document.DocumentType.ARCColorSheets || nDocType== CEnumerator.Document.DocumentType.PDFASSOColorSheets || nDocType== CEnumerator.Document.DocumentType.PDFASSOForClientUse || nDocType== CEnumerator.Document.DocumentType.BIM_MODELASSO)
                {
                    asParms = new List<string>();
                    asParms.Add(nIDocId.ToString());
                    // The link query takes the file's IDOC_ID as its only parameter, and only the
                    // first returned row is used. If no link row is found, the method ends with
                    // Failure.
                    oDsGetParm = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 14, asParms),
                        "LINK_OBJECT_ID,LINK_OBJECT_TYPE,LINK_OBJECT_INT_REV_NO,LINK_OBJECT_VER_NO"), false);
                    if (oDsGetParm == null || oDsGetParm.Tables.Count < 1 || oDsGetParm.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258, null, 1),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
                        return nRetCode;
                    }
                    // LINK_OBJECT_TYPE is compared as a string against the DOCUMENT enum's integer
                    // value. For example, if the link points to document 500, nDocId becomes 500
                    // and its revision is read from DOC_INFO.
                    if (oDsGetParm.Tables[0].Rows[0]["LINK_OBJECT_TYPE"].ToString().Equals(((int)CEnumerator.Objects.DOCUMENT).ToString()))
                    {
                        int.TryParse(oDsGetParm.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out nDocId);
                        oDsGetTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsGetTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, nDocId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        // The revision comes from DOC_INFO. The revision stored on the link row is
                        // used only when that lookup does not succeed.
                        if (oDB.GetFieldValue("DOC_INFO", "INT_REV_NO", ref nIntRev, oDsGetTemp) != CEnumerator.ReturnCode.Success)
                        {
                            int.TryParse(oDsGetParm.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out nIntRev);
                        }
                        oDsGetTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsGetTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, nDocId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        // The return code of the VERSION_NO lookup is not checked, so a failed
                        // lookup does not stop the method.
                        oDB.GetFieldValue("DOC_INFO", "VERSION_NO", ref nVerNo, oDsGetTemp);
                    }
                    else
                    {
                        int.TryParse(oDsGetParm.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out nDocId);
                        int.TryParse(oDsGetParm.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out nIntRev);
                        int.TryParse(oDsGetParm.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(), out nVerNo);
                    }

                    oDsGetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDsGetTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, nDocId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    CSQLManager.MakeParm(ref oDsGetTemp, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, nIntRev.ToString(), CEnumerator.DBManager.DBOperators.EQ);

                    // If DOC_INFO has a row with this document id and revision, the linked
                    // revision is treated as the latest version.
                    if (oDB.GetRowCount("DOC_INFO", "IDOC_ID", oDsGetTemp) > 0)
                        blLatestVersion = true;
                }
                else if (nDocType == CEnumerator.Document.DocumentType.LinkApproved)
                {
                    // With nDocId at -1, the CanUserDoThisOperation check is skipped. LinkApproved
                    // also has no case in the switch, so it reaches the default branch and gets
                    // 1/1.
                    nDocId = -1;
                    nIntRev = -1;
                    nVerNo = -1;
                }
                else
                {
                    // All other types use the file's own IDOC_ID as the document to check.
                    nDocId = nIDocId;
                    nVerNo = nVerNo;
                }
                oDsGetTemp = new DataSet();
                // Only a positive document id goes through the operation check. A false result
                // returns Failure without adding a message in this method.
                if (nDocId > 0 && !CanUserDoThisOperation(nDocId, sLoginName, CEnumerator.Document.Operations.CopyDocument, nIntRev, nVerNo, nDocType))
                {
                    return nRetCode;
                }

                switch (nDocType)
                {
                    case CEnumerator.Document.DocumentType.ACD:
                    case CEnumerator.Document.DocumentType.Link:
                        // The latest-version path grants copy and view separately: copy depends on
                        // CheckOut and view depends on CheckIn. For example, CheckOut denied,
                        // CheckIn allowed and a document that is not checked out gives CAN_COPY 0
                        // and CAN_VIEW 1.
                        if (blLatestVersion)
                        {
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, nDocId, CEnumerator.Document.Security.CheckOut, sLoginName, true) == CEnumerator.SecurityAccess.Allow)
                                bAllowCopy = true;
                            nAccess = oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, nDocId, CEnumerator.Document.Security.CheckIn, sLoginName, false);
                            if (nAccess == CEnumerator.SecurityAccess.Allow)
                                bAllowView = true;
                            // The document's status is read only when CheckIn allowed view. If
                            // reading DOC_STATUS fails, the method ends with Failure.
                            if (nAccess == CEnumerator.SecurityAccess.Allow)
                            {
                                oDsGetTemp = new DataSet();
                                CSQLManager.MakeParm(ref oDsGetTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, nDocId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                                if (oDB.GetFieldValue("DOC_INFO", "DOC_STATUS", ref nDocStatus, oDsGetTemp) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258, null, 1),
                                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
                                    return nRetCode;
                                }
                                // While the document is checked out, UndoCheckOut permission
                                // replaces both earlier results. Allow gives 1/1, and anything
                                // else gives 0/0 even when CheckOut had allowed copying.
                                if (nDocStatus == (int)CEnumerator.CheckOutStatus.Checked_Out)
                                {
                                    if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, nDocId, CEnumerator.Document.Security.UndoCheckOut, sLoginName, false) == CEnumerator.SecurityAccess.Allow)
                                    {
                                        bAllowCopy = true;
                                        bAllowView = true;
                                    }
                                    else
                                    {
                                        bAllowView = false;
                                        bAllowCopy = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For an older revision, _NO_REV_SECURITY grants both permissions. If
                            // it is not allowed, a Link document keeps both flags at their initial
                            // false, and an ACD document gets a second chance below.
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, nDocId, CEnumerator.Document.Security._NO_REV_SECURITY, sLoginName, false) == CEnumerator.SecurityAccess.Allow)
                            {
                                bAllowCopy = true;
                                bAllowView = true;
                            }
                            else if (nDocType == CEnumerator.Document.DocumentType.ACD)
                            {
                                // An ACD revision that IsMyCorrespondenceAttachment reports for
                                // this user gets both permissions. Otherwise it gets neither.
                                if (IsMyCorrespondenceAttachment(nDocId, nIntRev))
                                {
                                    bAllowCopy = true;
                                    bAllowView = true;
                                }
                                else
                                {
                                    bAllowView = false;
                                    bAllowCopy = false;
                                }
                            }
                        }
                        break;
                    case CEnumerator.Document.DocumentType.ACDColorSheets:
                    case CEnumerator.Document.DocumentType.ACDLKP:
                    case CEnumerator.Document.DocumentType.IFD:
                    case CEnumerator.Document.DocumentType.IFL:
                    case CEnumerator.Document.DocumentType.IFR:
                    case CEnumerator.Document.DocumentType.Letter:
                    case CEnumerator.Document.DocumentType.PDFASSO:
                    case CEnumerator.Document.DocumentType.PDFASSOColorSheets:
                    case CEnumerator.Document.DocumentType.TCD:
                    case CEnumerator.Document.DocumentType.URSColorSheets:
                    case CEnumerator.Document.DocumentType.WorkingDwgIFD:
                    case CEnumerator.Document.DocumentType.WorkingDwgIFP:
                    case CEnumerator.Document.DocumentType.ARCColorSheets:
                    case (DocType.PDFASSOForClientUse):
                    case CEnumerator.Document.DocumentType.BIM_MODELASSO:
                        // ValidateCopyAssoDocument sets both flags through ref. If it does not
                        // return Success, message 263 is added and the method ends with Failure,
                        // and neither column is written.
                        if (ValidateCopyAssoDocument(nDocId, nIntRev, nDocType, ref bAllowCopy, ref bAllowView, sLoginName, nFileId) == CEnumerator.ReturnCode.Success)
                        {
                            if (bAllowCopy || bAllowView)
                                nAccess = CEnumerator.SecurityAccess.Allow;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 263, null, 1),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
                            return nRetCode;
                        }
                        break;
                    case DocType.SUBMITTAL:
                    case DocType.EXTERNAL_LINK:
                        // Both permissions depend on a single workflow-level Edit_Submittal check,
                        // made without reference to the file or document id.
                        nAccess = oSecurity.CheckSecurity(CEnumerator.Objects.WORKFLOW, 39, CEnumerator.Submittal.Security.Edit_Submittal, sLoginName, false);
                        if (nAccess == CEnumerator.SecurityAccess.Allow)
                        {
                            bAllowCopy = true;
                            bAllowView = true;
                        }
                        break;
                    case CEnumerator.Document.DocumentType.TaskFile:
                        // RELATED_FILE_ID is used as the task's object id here. TaskFile_Modify on
                        // that task grants both copy and view.
                        nAccess = oSecurity.CheckSecurity(CEnumerator.Objects.TASK, nRelatedFileId, CEnumerator.Task.Security.TaskFile_Modify, sLoginName, false);
                        if (nAccess == CEnumerator.SecurityAccess.Allow)
                        {
                            bAllowCopy = true;
                            bAllowView = true;
                        }
                        break;
                    default:
                        // Any type without its own case, including LinkApproved and any undefined
                        // numeric type, is granted both permissions and returns Success at once.
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_COPY", typeof(int));
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_VIEW", typeof(int));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"] = 1;
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"] = 1;
                        nRetCode = CEnumerator.ReturnCode.Success;
                        return nRetCode;
                }
                // Only the ACD/Link, associated, submittal and task cases reach this point. Their
                // flags start false, so a case that granted nothing writes 0/0 and still returns
                // Success.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY"))
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_COPY", typeof(int));
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("CAN_VIEW", typeof(int));
                if (bAllowCopy)
                    oDsInput.Tables[0].Rows[0]["CAN_COPY"] = 1;
                else
                    oDsInput.Tables[0].Rows[0]["CAN_COPY"] = 0;
                if (bAllowView)
                    oDsInput.Tables[0].Rows[0]["CAN_VIEW"] = 1;
                else
                    oDsInput.Tables[0].Rows[0]["CAN_VIEW"] = 0;
                nRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // An exception, including one thrown while reading a missing column, adds the
                // general message with the exception text. nRetCode is still Failure at that point
                // unless it had already been set.
                asParmsErr = new List<string>();
                asParmsErr.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, asParmsErr, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The finally block also runs on every early return, so each Start diagnosis is
                // paired with an End diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDB = null;
                oDsGetTemp = null;
                oDsGetParm = null;
                oSecurity = null;
                asParms = null;
                asParmsErr = null;
            }
            return nRetCode;
        }
        #endregion Validator Methods
    }
}
