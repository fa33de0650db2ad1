/*
 * Validates a request to add a document, held in a DataSet whose single INPUT_MAIN row carries the
 * document fields. Optional INPUT_DOC_CORRESPONDENCE and DOCUMENT_CUSTOM_PROPERTY tables can come
 * with it. Malformed input, missing lookups, restricted file types and a failed property
 * validation return Failure at once. Most other checks add an error to moBaton.Messages and clear
 * bCanEdit, so one call can report several problems before the flag becomes Failure at the end.
 * The method also writes to the caller's dataset: it fills REV_SERIES_ID and the USER_REV fields
 * and adds an _ADD_REVISION_ column. Any exception becomes an EXCEPTION message and Failure, and
 * the finally block always stops the diagnostics timer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;

using Wrench_SQLBank;
using PelvaNix;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region ID82936 -- Validation Of Document
        /// <summary>
        /// Validates Data Required for Adding Document
        /// </summary>
        /// <param name="oDsInput">Input dataset with the document details</param>
        /// <param name="CanAddOldRevision">Whether an older revision may be added</param>
        /// <returns>public Enumerator return code</returns>
        public CEnumerator.ReturnCode ValidateAddDocument(DataSet oDsInput, bool CanAddOldRevision = false)
        {
            // Starts a diagnostics bracket that the finally block closes with Stop, including on
            // every early return and on exceptions.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Success;
            CSecurity oSecurity = null;
            CCustomProperties oProps = null;
            CDBManager oDBManager = null;

            // Numeric keys start at -1, but Int32.TryParse writes 0 on failure, so a missing or
            // non-numeric GENO_KEY ends up 0 and is rejected by the `iGenoKey <= 0` test below.
            int liTemplateId = -1;
            int iDocumentType = -1;
            int iWrenchDocId = -1;
            int iNumbering = -1;
            int iGenoKey = -1;
            int iOrderId = -1;
            int isMandatory = -1;
            int fileId = -1;
            int subObjectType = -1;

            string sDocNo = string.Empty;
            string sSheetNo = string.Empty;
            string sFileName = string.Empty;
            string extn = string.Empty;

            List<string> OParamList = null;
            List<string> ErrorParamList = null;
            DataSet oResultDataset = new DataSet();
            DataSet oDsProperty = null;
            DataSet oDsProp = null;

            bool bCanEdit = true;
            bool bSkipSecurity = false;
            DataSet oDsCustProp = null;
            DataSet oDsDuplicateDocument = null;
            string sCivilDP = string.Empty;
            DataRow[] oCustPropRows = null;
            List<Wrench_DataContract.Utilities.SQL> oSQL = null;
            string sDocumentType = string.Empty;
            int subType = -1;
            // Despite its name, this holds the parsed AGEING_DAYS_PRIORITY of the first
            // correspondence row.
            int checkSameDocNoInProject = -1;
            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Precondition: INPUT_MAIN must exist with at least one row, because every later
                // read uses Rows[0] of that table.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    // This throw is inside the try block, so the caller never sees the exception;
                    // the catch turns it into an EXCEPTION message and a Failure return code.
                    throw new NucleusException(CMsgManager.GetMessage(
                        CEnumerator.Modules.WRENCH_BUSINESS_LOGIC, (int)MEnumerator.Document.MsgNumbers.PARAMETERS_NOT_CORRECT
                        , null, 1));
                }

                // Basic field validation runs first; on failure the method returns without opening
                // a database manager.
                if (ValidateDataAddDocument(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    iRetVal = CEnumerator.ReturnCode.Failure;
                    return iRetVal;
                }

                // One manager instance serves every lookup below and is released in the finally
                // block.
                oDBManager = new CDBManager(ref moBaton);

                // None of these parses is checked; an empty or bad value becomes 0, and the later
                // `> 0` tests treat 0 as not supplied.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WRENCH_DOC_ID"].ToString(), out iWrenchDocId);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString(), out iDocumentType);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out iNumbering);

                // GENO_KEY is the only key that must be positive before any lookups run; it is the
                // object id for security, correspondence and custom properties.
                if (iGenoKey <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                        (int)MEnumerator.Document.MsgNumbers.INVALID_GENO_KEY, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                      CEnumerator.ReturnCode.Failure);
                    iRetVal = CEnumerator.ReturnCode.Failure;
                    return iRetVal;
                }

                // FILE_ID is optional, so the column is tested first; without it fileId stays -1
                // and every file-based check is skipped.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID"))
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out fileId);

                // The project IP check runs only when the request names both an order and an
                // existing file; adding a document without a file skips it.
                if (iOrderId > 0 && fileId > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    if (oUtility.IsProjectConfiguredIPAddress(iOrderId, moBaton.miLoginId, true) == CEnumerator.ReturnCode.Failure)
                    {
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.
                    Contains("ORIGINAL_F_NAME"))
                {
                    // The original file name is kept as a fallback source for the extension and as
                    // the file name in the duplicate check.
                    sFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString();
                }

                // For a registered file, its FILE_TYPE in FILE_INDEX is the extension used for the
                // restriction check; a failed lookup means the file id is unknown and ends the
                // call.
                if (fileId > 0)
                {
                    oDsProp = new DataSet();
                    CSQLManager.MakeParm(ref oDsProp, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                        fileId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oDBManager.GetFieldValue<string>("FILE_INDEX", "FILE_TYPE",
                        ref extn, oDsProp) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.PARAMETERS_NOT_CORRECT, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                      CEnumerator.ReturnCode.Failure);
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }
                }

                // The stored file type takes priority; only when it is empty is the extension
                // taken from the name, e.g. "spec.docx" gives ".docx" (Path.GetExtension keeps the
                // dot).
                if (!String.IsNullOrEmpty(sFileName) && String.IsNullOrEmpty(extn))
                    extn = Path.GetExtension(sFileName);
                if (!string.IsNullOrEmpty(extn))
                {
                    // The subtype passed to the restriction check depends on DOC_TYPE: a process
                    // document asks for the DOCUMENT_PROCESS subtype, any other type passes 0, and
                    // a missing DOC_TYPE falls back to the DOCUMENT module id.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_TYPE")
                        && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] != DBNull.Value)
                        )
                    {
                        // Int32.Parse throws on a non-numeric DOC_TYPE; that exception reaches the
                        // catch block and the call returns Failure.
                        if (Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString()) ==
                            (int)CEnumerator.Document.DocumentType.PROCESS_DOCUMENT)
                            subObjectType = GetObjectSubtypeByDocumentType(Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString()), (int)CEnumerator.Document.ObjectSubtype.DOCUMENT_PROCESS);
                        else
                            subObjectType = GetObjectSubtypeByDocumentType(Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString()), 0);

                    }
                    else
                        subObjectType = (int)CEnumerator.Module_Identifier.DOCUMENT;
                    // IsRestrictedFileType also fills subType, and that value picks which of the
                    // three restriction messages is shown.
                    if (IsRestrictedFileType(iGenoKey, (int)CEnumerator.Objects.DOCUMENT, subObjectType, extn, ref subType))
                    {
                        // subType 0 gives RESTRICT_FILE_ADDITION. A non-zero subType gives
                        // RESTRICT_FILE_ADDITION_SKIPPED when correspondence rows are present, and
                        // RESTRICT_FILE_ADDITION_HIGHER otherwise.
                        if (subType == 0)
                        {
                            // if same copy exists blocking the addition is correct, bcos editing of the same copy is not supported.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                (int)MEnumerator.Document.MsgNumbers.RESTRICT_FILE_ADDITION, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure);
                        }
                        else if ((oDsInput.Tables.Count > 1) && (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                (int)MEnumerator.Document.MsgNumbers.RESTRICT_FILE_ADDITION_SKIPPED, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                (int)MEnumerator.Document.MsgNumbers.RESTRICT_FILE_ADDITION_HIGHER, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                                CEnumerator.ReturnCode.Failure);
                        }
                        // Each restricted path ends the validation here, so no later check runs
                        // for a restricted extension.
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }
                }

                #region Calculate Revision Number if not exists
                // A drawing with no revision series gets one from the first positive source. The
                // order is ORDER_MASTER.DOC_REV_SERIES_ID for the order, then
                // DP_LEVEL_DOC.REVISION_SERIES_ID for the GENO_KEY, then CONFIG_DOC.REV_SERIES_ID.
                // For example, order 12 with series 0 and DP_LEVEL_DOC giving 4 sets REV_SERIES_ID
                // to 4.
                if (iDocumentType == (int)CEnumerator.Document.DocumentType.DRAWING && iNumbering <= 0)
                {
                    oDsProperty = new DataSet();

                    CSQLManager.MakeParm(ref oDsProperty, "ORDER_ID"
                        , CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString()
                        , CEnumerator.DBManager.DBOperators.EQUALTO);
                    // The order lookup is tried only for a positive order id, and it counts only
                    // if the call succeeds and returns a positive series.
                    if (iOrderId > 0
                            && (oDBManager.GetFieldValue<int>("ORDER_MASTER", "DOC_REV_SERIES_ID"
                            , ref iNumbering, oDsProperty) == CEnumerator.ReturnCode.Success) && iNumbering > 0)
                    {
                        // The series is written back into the caller's INPUT_MAIN row so that
                        // later steps see it.
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] = iNumbering;
                    }
                    else
                    {
                        oDsProperty = new DataSet();
                        CSQLManager.MakeParm(ref oDsProperty, "GENO_KEY"
                            , CEnumerator.DBManager.DataTypes.INTEGER, iGenoKey.ToString()
                            , CEnumerator.DBManager.DBOperators.EQUALTO);

                        oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "REVISION_SERIES_ID",
                            ref iNumbering, oDsProperty);

                        if (iNumbering > 0)
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] = iNumbering;
                        }
                        else
                        {
                            // The configuration lookup passes no filter parameters and is the last
                            // source tried.
                            oDBManager.GetFieldValue<int>("CONFIG_DOC", "REV_SERIES_ID",
                            ref iNumbering, null);
                            if (iNumbering > 0)
                            {
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] = iNumbering;
                            }
                            else
                            {
                                // With no positive series from any of the three sources, a drawing
                                // cannot be numbered and the method returns Failure.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                    (int)MEnumerator.Document.MsgNumbers.REVISION_NUMBERING_SERIES_NOT_FOUND,
                                    null, 1), string.Empty, -1, -1
                                    , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                iRetVal = CEnumerator.ReturnCode.Failure;
                                return iRetVal;
                            }
                        }
                    }
                }
                #endregion Calculate Revision Number if not exists

                #region Set User Rev to Rev if not sent
                // This block runs after the revision series is filled, so a drawing whose user
                // revision is blank copies the looked-up REV_SERIES_ID into USER_REV_SERIES_ID,
                // together with REV_NO_INDEX.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0][
                        "USER_REV_NO_VALUE"].ToString().Length == 0)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0][
                        "USER_REV_SERIES_ID"] =
                        oDsInput.Tables["INPUT_MAIN"].Rows[0][
                        "REV_SERIES_ID"];
                    oDsInput.Tables["INPUT_MAIN"].Rows[0][
                        "USER_REV_NO_INDEX"] =
                         oDsInput.Tables["INPUT_MAIN"].Rows[0][
                        "REV_NO_INDEX"];
                }
                #endregion Set User Rev to Rev if not sent

                oSecurity = new CSecurity(ref moBaton);

                // Only the exact string "1" skips the edit-security check; "true" or "01" do not.
                if (oDsInput.Tables["INPUT_MAIN"].Columns
                    .Contains("SKIP_EDIT_SECURITY")
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    bSkipSecurity = true;
                }
                // Any access answer other than Yes clears bCanEdit, but validation goes on so that
                // more errors can be collected.
                if (!bSkipSecurity && oSecurity.CheckSecurity(CEnumerator.Objects.NONE,
                        iGenoKey, CEnumerator.Document.Security.EDIT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                    bCanEdit = false;

                // Project membership is enforced only when an order is given and the user's
                // ENABLE_PROJ_SECURITY flag is 1.
                if (iOrderId > 0)
                {
                    oDsProperty = new DataSet();
                    CSQLManager.MakeParm(ref oDsProperty, "LOGIN_NAME",
                        CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName,
                        CEnumerator.DBManager.DBOperators.EQUALTO);

                    // If the user's flag cannot be read, the method returns Failure at once
                    // instead of recording a collected error.
                    if (oDBManager.GetFieldValue<int>("USER_MSTR",
                        "ENABLE_PROJ_SECURITY", ref isMandatory, oDsProperty)
                            == CEnumerator.ReturnCode.Success)
                    {
                        if (isMandatory == 1)
                        {
                            oDsProperty = new DataSet();

                            CSQLManager.MakeParm(ref oDsProperty, "ORDER_ID",
                                CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUALTO);

                            CSQLManager.MakeParm(ref oDsProperty, "LOGIN_NAME",
                               CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName,
                               CEnumerator.DBManager.DBOperators.EQUALTO);

                            // The user must have at least one ORDER_RESOURCES row for this order
                            // and login; with none, PROJECT_ACCESS_DENIED is recorded.
                            if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDsProperty) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                    (int)MEnumerator.Document.MsgNumbers.PROJECT_ACCESS_DENIED,
                                    null, 1), string.Empty, -1, -1
                                    , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                bCanEdit = false;
                            }
                        }
                    }
                    else
                    {
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }
                }
                #region set for ID 83894 -- File Linking For Assigned Document From File Register
                // FILE_ID is parsed again here, and iDocumentType is overwritten with the file's
                // DOC_TYPE from FILE_INDEX. Only DOCUMENT, DRAWING and RESTORED_ORIGINAL_MODEL
                // files may be assigned.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_ID")
                 && Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out fileId) && fileId > 0)
                {
                    oDsProperty = new DataSet();
                    CSQLManager.MakeParm(ref oDsProperty, "FILE_ID",
                        CEnumerator.DBManager.DataTypes.INTEGER, fileId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oDBManager.GetFieldValue<int>("FILE_INDEX",
                        "DOC_TYPE", ref iDocumentType, oDsProperty) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.FILE_DOES_NOT_EXISTS,
                            null, 1), string.Empty, -1, -1
                           , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }

                    if (iDocumentType != (int)CEnumerator.Document.DocumentType.DOCUMENT && iDocumentType != (int)CEnumerator.Document.DocumentType.DRAWING
                        && iDocumentType != (int)CEnumerator.Document.DocumentType.RESTORED_ORIGINAL_MODEL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.INVALID_DOC_TYPE_ASSIGNED,
                            null, 1), string.Empty, -1, -1
                           , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }
                }
                #endregion

                oDsProperty = new DataSet();
                OParamList = new List<string>();
                OParamList.Add(iGenoKey.ToString());
                oSQL = new List<Wrench_DataContract.Utilities.SQL>();
                // Fetches the GENO_CORRES value for this GENO_KEY, filtered to that single field;
                // the result feeds both correspondence checks below.
                oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = CSQLManager.FilterFields(
                            CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_CORRESPONDENCE,
                                6)
                                , "GENO_CORRES"
                               )
                    ,
                    Parameter = OParamList

                });
                oResultDataset = oDBManager.GetData(oSQL, false);

                // iDocumentType is read from the input again, so the file's DOC_TYPE read above
                // does not affect the checks that follow.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"]
                   .ToString().Trim(), out iDocumentType);

                // A drawing is rejected with COR_NOT_SUPPORTED only when GENO_CORRES is exactly
                // "0". A missing row, an empty value or any other value passes.
                if (iDocumentType == (int)CEnumerator.Document.DocumentType.DRAWING)
                {
                    if (oResultDataset != null
                        && oResultDataset.Tables.Count > 0
                        && oResultDataset.Tables[0].Rows.Count > 0
                        && oResultDataset.Tables[0].Rows[0]["GENO_CORRES"] != null
                        && !oResultDataset.Tables[0].Rows[0]["GENO_CORRES"].ToString().Trim().Equals(string.Empty)
                        && oResultDataset.Tables[0].Rows[0]["GENO_CORRES"].ToString().Trim().Equals("0"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.COR_NOT_SUPPORTED, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                      CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }
                }
                else if (oDsInput.Tables.Count > 1
                    && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    if (oResultDataset != null
                        && oResultDataset.Tables.Count > 0
                        && oResultDataset.Tables[0].Rows.Count > 0
                        && oResultDataset.Tables[0].Rows[0]["GENO_CORRES"] != null
                        && !oResultDataset.Tables[0].Rows[0]["GENO_CORRES"].ToString().Trim().Equals(string.Empty)
                        && oResultDataset.Tables[0].Rows[0]["GENO_CORRES"].ToString().Trim().Equals("0"))
                    {
                        OParamList = new List<string>();
                        OParamList.Add("document");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                          (int)CEnumerator.Common.CommonMessages.INVALID_PARAM, OParamList, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }
                }
                // The ageing priority check runs only when more than one correspondence row is
                // present, and it reads the first row only.
                if (oDsInput != null && oDsInput.Tables.Count > 1 &&
                    oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 1)
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["AGEING_DAYS_PRIORITY"]
                            .ToString(), out checkSameDocNoInProject);
                    // The value must be a defined AgeingDaysPriority member. A non-numeric entry
                    // parses to 0 and passes only if 0 is a defined member.
                    if (!Enum.IsDefined(typeof(CEnumerator.Document.AgeingDaysPriority), checkSameDocNoInProject))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                       (int)MEnumerator.Document.MsgNumbers.DATE_FROM_YEAR_MONTH_PERIOD_TYPE,
                       null, 1), string.Empty, -1, -1
                       , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }
                }

                // validate Fileextension if linking is configured
                int blinkOnlyRevPopulatedTable = -1;
                // fileCount stays -1 unless the duplicate query returns a row, so a failed query
                // cannot also raise the already-exists error.
                int fileCount = -1;
                // The file name comes from the first non-empty source: INPUT_MAIN.FILE_NAME, then
                // FILE_INDEX.ORIGINAL_F_NAME for the file id, then the extension found earlier.
                // For example, "plan.pdf" sets sCivilDP to ".pdf".
                string sExt = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                if (!string.IsNullOrEmpty(sExt))
                {
                    sCivilDP = Path.GetExtension(sExt);
                    sFileName = sExt;
                }
                else if (fileId > 0)
                {
                    oDsProperty = new DataSet();
                    CSQLManager.MakeParm(ref oDsProperty, "FILE_ID",
                        CEnumerator.DBManager.DataTypes.INTEGER, fileId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    oDBManager.GetFieldValue<string>("FILE_INDEX", "ORIGINAL_F_NAME", ref sExt, oDsProperty);
                    if (!string.IsNullOrEmpty(sExt))
                    {
                        sCivilDP = Path.GetExtension(sExt);
                        sFileName = sExt;
                    }
                }
                else
                {
                    // On this path sFileName keeps any ORIGINAL_F_NAME read from the input, so the
                    // duplicate check below can still run.
                    sCivilDP = extn;
                }

                // The duplicate check needs both an extension and a file name, and it runs only
                // when file linking is enabled for that order and extension.
                if (sCivilDP.Length > 0 && sFileName.Length > 0)
                {
                    if (IsFileLinkingEnabled(iOrderId, sCivilDP)) blinkOnlyRevPopulatedTable = 1;

                    if (blinkOnlyRevPopulatedTable == 1)
                    {
                        oDsDuplicateDocument = new DataSet();
                        OParamList = new List<string>();

                        // Parameter 0 is the order id, or "-2" when there is no order. Parameter 1
                        // is the file name, and parameter 2 is always "-2".
                        if (iOrderId > 0)
                        {
                            OParamList.Add(iOrderId.ToString());  //0
                        }
                        else
                        {
                            OParamList.Add("-2");  //0
                        }
                        OParamList.Add(sFileName);    //1

                        OParamList.Add("-2"); //2
                        oDsDuplicateDocument = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            38, OParamList), false);
                        // An empty result means the count could not be read, which records
                        // CHECK_REVISION_DUPLICATE_FAILED. Otherwise ROW_COUNT is parsed into
                        // fileCount.
                        if (oDsDuplicateDocument == null || oDsDuplicateDocument.Tables.Count < 1 || oDsDuplicateDocument.Tables[0].Rows.Count < 1)
                        {
                            // There is some mistake

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                (int)MEnumerator.Document.MsgNumbers.CHECK_REVISION_DUPLICATE_FAILED,
                                null, 1), string.Empty, -1, -1
                            , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            bCanEdit = false;
                        }
                        else
                            Int32.TryParse(oDsDuplicateDocument.Tables[0].Rows[0]["ROW_COUNT"].ToString(), out fileCount);
                        // Any positive count means the file name is already in use, and
                        // DOCUMENT_ALREADY_EXISTS is recorded with the name as its parameter.
                        if (fileCount > 0)
                        {
                            OParamList = new List<string>();
                            OParamList.Add(sFileName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                                (int)MEnumerator.Document.MsgNumbers.DOCUMENT_ALREADY_EXISTS, OParamList, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure);
                            bCanEdit = false;
                        }
                    }

                }

                #region Template validation
                // A DBNull TEMPLATE_ID gives an empty string, so an absent template is skipped by
                // the second test.
                if (oDsInput.Tables["INPUT_MAIN"]
                    .Rows[0]["TEMPLATE_ID"] != null
                    && !oDsInput.Tables["INPUT_MAIN"]
                    .Rows[0]["TEMPLATE_ID"].ToString().Trim().Equals(string.Empty))
                {
                    oDsProperty = new DataSet();
                    // A non-numeric template id parses to 0 and is then looked up as template 0.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"]
                    .Rows[0]["TEMPLATE_ID"].ToString(), out liTemplateId);

                    CSQLManager.MakeParm(ref oDsProperty, "TEMPLATE_ID",
                       CEnumerator.DBManager.DataTypes.INTEGER, liTemplateId.ToString(),
                       CEnumerator.DBManager.DBOperators.EQUALTO);

                    // The template is accepted if it exists in either TEMPLATE_HDR or
                    // TEMPLATE_HEADER; both queries use the same parameter set.
                    if (oDBManager.GetRowCount("TEMPLATE_HDR"
                        , "TEMPLATE_ID", oDsProperty) < 1
                        && oDBManager.GetRowCount("TEMPLATE_HEADER"
                        , "TEMPLATE_ID", oDsProperty) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.TEMPLATE_DOES_NOT_EXISTS,
                            null, 1), string.Empty, -1, -1
                           , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }
                }
                #endregion Template validation

                #region IntStatusCode validation

                // A non-blank internal approval status code must match a row in INT_STAT_MSTR.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"] != DBNull.Value
                    && !oDsInput.Tables["INPUT_MAIN"]
                    .Rows[0]["INT_APPR_STATUS_CODE"].ToString().Trim().Equals(string.Empty))
                {
                    oDsProperty = new DataSet();

                    CSQLManager.MakeParm(ref oDsProperty, "INTR_STAT_CODE",
                        CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"]
                        .Rows[0]["INT_APPR_STATUS_CODE"].ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALTO);

                    if (oDBManager.GetRowCount("INT_STAT_MSTR"
                        , "INTR_STAT_CODE", oDsProperty) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.INVALID_INT_STATUS, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                      CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }
                }
                #endregion IntStatusCode validation

                // When an existing document id is given, the document must exist and the user must
                // hold EDIT rights on it; both checks only clear bCanEdit.
                if (iWrenchDocId > 0)
                {
                    if (!IsDocumentExists(iWrenchDocId))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.OLD_VERSION_NEWVERIONEXISTS,
                            OParamList, 1), string.Empty, -1, -1
                           , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                    }

                    if (!CanUserDoThisOperation(iWrenchDocId, moBaton.msLoginName, CEnumerator.Document.Operations.EDIT))
                        bCanEdit = false;
                }

                // The _ADD_REVISION_ column is added to the caller's INPUT_MAIN if absent, so
                // ValidateDocumentProperties always receives the column.
                if (!oDsInput.Tables["INPUT_MAIN"]
                        .Columns.Contains("_ADD_REVISION_"))
                {
                    oDsInput.Tables["INPUT_MAIN"]
                    .Columns.Add("_ADD_REVISION_", typeof(int));
                }

                // A property validation failure returns at once, which skips the project ownership
                // and custom-property checks.
                if (ValidateDocumentProperties(oDsInput, CanAddOldRevision) == CEnumerator.ReturnCode.Failure)
                {
                    iRetVal = CEnumerator.ReturnCode.Failure;
                    return iRetVal;
                }

                #region ID 75667    Add Document outside the project ; based on that allowed to modify.
                // With an order given, looks up the order that already holds this DOC_NO and
                // SHEET_NO. DOC_NO is trimmed but SHEET_NO is not.
                if (iOrderId > 0)
                {
                    int iDocOrderId = 0;
                    oDsProp = new DataSet();
                    sDocNo = oDsInput.Tables["INPUT_MAIN"]
                        .Rows[0]["DOC_NO"].ToString().Trim();
                    sSheetNo = oDsInput.Tables["INPUT_MAIN"]
                        .Rows[0]["SHEET_NO"].ToString();

                    OParamList = new List<string>();
                    oSQL = new List<Wrench_DataContract.Utilities.SQL>();
                    OParamList.Add(sDocNo);        //0
                    OParamList.Add(sSheetNo);      //1
                    oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                        207),
                        Parameter = OParamList
                    });
                    oDsProp = oDBManager.GetData(oSQL, false);
                    if (oDsProp != null && oDsProp.Tables.Count > 0 && oDsProp.Tables[0].Rows.Count > 0
                        && oDsProp.Tables[0].Rows[0]["ORDER_ID"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDsProp.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iDocOrderId);
                        // Conflict only when the stored order is positive and differs from the
                        // request. For example, request 12 against stored 15 is rejected, while
                        // stored 12 or 0 passes.
                        if (iDocOrderId > 0 && iDocOrderId != iOrderId)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.DOC_ASSIGNED_TO_OTHER_PROJECT,
                            null, 1), string.Empty, -1, -1
                            , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            // Failure is recorded here without returning, so the custom-property
                            // checks still run and may add more messages.
                            iRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }

                }
                #endregion

                #region Validating Custom Properties
                // The DataTableCollection indexer gives null for a missing table, so the
                // supplied-properties path needs the table, at least one row, and at least one row
                // of the DOCUMENT object type.
                if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null
                    && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0
                    && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].AsEnumerable()
                        .Any(row => (int)CEnumerator.Objects.DOCUMENT == row.Field<int>("OBJECT_TYPE")))
                {
                    oProps = new CCustomProperties(ref moBaton);
                    oDsCustProp = new DataSet();
                    oDsDuplicateDocument = new DataSet();

                    oDsCustProp = oProps.GetSchemaSaveCustomProperties();

                    // The save schema must have at least two tables, because INPUT_MAIN and
                    // INPUT_PROPERTIES are both filled below.
                    if (oDsCustProp == null || oDsCustProp.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.PARAMETERS_NOT_CORRECT,
                            OParamList, 1), string.Empty, -1, -1
                        , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bCanEdit = false;
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }

                    oCustPropRows = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Select(string.Concat(
                                "OBJECT_TYPE =",
                                (int)CEnumerator.Objects.DOCUMENT,
                                "AND OBJECT_ID=",
                                iGenoKey
                        ));

                    // No rows for this document and GENO_KEY means the required properties were
                    // not sent, and the call returns Failure.
                    if (oCustPropRows == null || oCustPropRows.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                            (int)MEnumerator.Document.MsgNumbers.REQUIRED_PROHIBIT_FIELDS_MISSING,
                            null, 1), string.Empty, -1, -1
                        , string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        iRetVal = CEnumerator.ReturnCode.Failure;
                        return iRetVal;
                    }

                    // oDsDuplicateDocument is reused to hold a copy of the document's property
                    // rows, taken from the input table.
                    oDsDuplicateDocument.Merge(oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].AsEnumerable()
                        .Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.DOCUMENT
                            && row.Field<int>("OBJECT_ID") == iGenoKey)
                        .CopyToDataTable());

                    DataRow oPropRow = null;
                    // Builds the single header row that the property validator reads: the process
                    // id from the input, the GENO_KEY as object id, the DOCUMENT type, and
                    // revision 0.
                    oPropRow = oDsCustProp.Tables["INPUT_MAIN"].NewRow();
                    oPropRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    oPropRow["OBJECT_ID"] = iGenoKey;
                    oPropRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.DOCUMENT;
                    oPropRow["OBJECT_REV_NO"] = 0;
                    oDsCustProp.Tables["INPUT_MAIN"].Rows.Add(oPropRow);

                    // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are copied into
                    // INPUT_PROPERTIES; any other input columns are dropped.
                    oDsCustProp.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsDuplicateDocument.Tables[0])
                        .ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                    // AcceptChanges marks the assembled rows as unchanged before validation.
                    oDsCustProp.AcceptChanges();

                    if (oProps.ValidateSaveCustomProperties(ref oDsCustProp) == CEnumerator.ReturnCode.Failure)
                    {
                        bCanEdit = false;
                    }
                }
                else
                {
                    #region ID 84256 [C-32138] - While proxy edit, Mandatory properties are not validated
                    // With no document properties in the request, the stored properties for the
                    // GENO_KEY are loaded. Any mandatory, non-obsolete property then blocks the
                    // add.
                    oProps = new CCustomProperties(ref moBaton);
                    oDsCustProp = new DataSet();
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    if (iGenoKey > 0)
                    {
                        oProps.GetCustomProperties(CEnumerator.Objects.DOCUMENT, iGenoKey, -1, ref oDsCustProp);
                        if (oDsCustProp != null
                            && oDsCustProp.Tables.Count > 0
                            && oDsCustProp.Tables[0].Rows.Count > 0
                            && oDsCustProp.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0").Length > 0)
                        {
                            // The caption in the message depends on DOC_TYPE: FLOW_DIAGRAM uses
                            // the PandIDiagram text, and every other type uses SSMaster.
                            Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString().Trim(), out iDocumentType);
                            switch (iDocumentType)
                            {
                                case (int)CEnumerator.Document.DocumentType.DOCUMENT:
                                    sDocumentType = CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DOCUMENT_MANAGEMENT,
                                        (int)CEnumerator.DocumentConstants.SSMaster,
                                      null, 1).ToString();
                                    break;
                                case (int)CEnumerator.Document.DocumentType.FLOW_DIAGRAM:
                                    sDocumentType = CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DOCUMENT_MANAGEMENT,
                                        (int)CEnumerator.DocumentConstants.PandIDiagram,
                                      null, 1).ToString();
                                    break;
                                default:
                                    sDocumentType = CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DOCUMENT_MANAGEMENT,
                                        (int)CEnumerator.DocumentConstants.SSMaster,
                                      null, 1).ToString();
                                    break;
                            }
                            OParamList = new List<string>();
                            OParamList.Add(sDocumentType);
                            // The listed names include every row with IS_MANDATORY 1, obsolete
                            // ones too. For example, mandatory A plus mandatory obsolete B gives
                            // "A,B".
                            OParamList.Add(string.Join(",", oDsCustProp.Tables[0].AsEnumerable().Where(row => (row.Field<int>("IS_MANDATORY") == 1)).Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DOCUMENT_MANAGEMENT,
                                (int)CEnumerator.DocumentConstants.CaptionChar,
                              OParamList,
                              1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            bCanEdit = false;
                        }
                    }
                    #endregion ID 84256 [C-32138] - While proxy edit, Mandatory properties are not validated
                }
                #endregion Validating Custom Properties

                // Turns every collected error into the Failure return code; a Failure already set
                // for a project conflict stays as it is.
                if (!bCanEdit)
                    iRetVal = CEnumerator.ReturnCode.Failure;

            }
            catch (Exception exp)
            {
                // Every exception, including the parameter error thrown at the start, becomes
                // Failure, with its message passed as the text parameter.
                iRetVal = CEnumerator.ReturnCode.Failure;

                ErrorParamList = new List<string>();
                ErrorParamList.Add(exp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_BUSINESS_LOGIC,
                    (int)CEnumerator.Common.CommonMessages.EXCEPTION, ErrorParamList, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                  CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs on every exit path, so the diagnostics Stop always pairs with the Start
                // above.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnose = null;
                oSecurity = null;
                oDsProperty = null;
                oDsCustProp = null;
                oDsProp = null;
                oDsDuplicateDocument = null;
                oProps = null;
                oDBManager = null;
                OParamList = null;
                ErrorParamList = null;
                sDocNo = string.Empty;
                sSheetNo = string.Empty;
                sFileName = string.Empty;
                sCivilDP = string.Empty;
                oResultDataset = null;
                oSQL = null;

            }
            // Success is returned only when no check failed and no exception was caught.
            return iRetVal;
        }

        #endregion ID82936 -- Validation Of Document
    }
}
