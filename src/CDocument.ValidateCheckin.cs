/*
 * Decides whether the logged-in user may check a revised file back into a document, running checks
 * in a fixed order. It checks the input shape and fields first, then
 * CheckLiveCommentSessionExists, the project IP and restricted file type, the attachment and name
 * rules, the stored file row, checkout ownership, and finally rights chosen by document type. Most
 * values come from row 0 of INPUT_MAIN and from the stored file row that GetFileProperties
 * returns. All outcomes are reported through moBaton.Messages, which the class shares with the
 * helpers it calls. Severe problems return FAIL at once, while softer ones clear blnValid so that
 * later checks can still add messages.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;

using System.IO;
using System.Linq;

using System.Timers;


using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Radar;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Modules;
using Wrench_FileManager;
using DocumentType = Wrench_Shared.CEnumerator.Document.DocumentType;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Decides whether the current login may check a revised file back in. It returns SUCCESS
        /// only when every check passes. Failure messages go to moBaton.Messages. Some checks
        /// return at once, while others only clear blnValid so that several messages can collect in
        /// one call.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCheckin(DataSet oDsInput)
        {

            // The diagnostics object records entry at the top of the try and exit in the finally
            // block, so it is created before the try to be available on every path.
            CDiagnostics oDg = new CDiagnostics(ref moBaton);
            // Both stay null until the checks that need them. The finally block clears them on
            // every path, including early returns and exceptions.
            CSecurity oCSecurity = null;
            CDBManager oDBManager = null;
            // Starts as FAIL so that every early return reports failure without setting it again.
            // Only the final blnValid test switches it to SUCCESS, and the catch block forces
            // FAIL.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.FAIL;
            // The Enum.TryParse call below always overwrites this, because it receives a numeric
            // string, so DOC is only a starting value.
            CEnumerator.Document.DocumentType enDocType = CEnumerator.Document.DocumentType.DOC;
            DataTable oDt = null;
            // Holds the link-name count result in the vault-type-1 branch. It is also passed by
            // ref to IsFileCheckedOut, which may replace it.
            DataSet oDsChk = null;
            // Filled only in the EXT branch with the stored status and revision columns. The
            // revision and transmittal checks compare the input against its row 0.
            DataSet oDsDocStatus = null;
            // Reused for many jobs: parameter sets for GetFieldValue and GetRowCount, and result
            // sets for the linkage queries. Each branch rebuilds it before use, so no value
            // carries over between checks.
            DataSet oDsExt = null;
            // Holds LINK_OBJECT_ID, LINK_OBJECT_INT_REV_NO and CREATED_BY for the branches that
            // resolve rights through a linked document. Every read of it takes row 0 only.
            DataSet oDsLink = null;
            // Used only in the EXT_DD_GLOBAL branch, where it supplies the GENO_KEY that selects
            // the template type.
            DataSet oDsDocDetail = null;
            // Used twice. It first holds the object details looked up from FILE_ID for the
            // restricted-type check, and later holds the ROW_COUNT of the EXT file-linking query.
            DataSet oDsDataAvailCheck = null;
            // Carries the exception text as the single message argument in the catch block.
            List<string> strErrColumns = null;
            // Positional parameter list for GetSQL, and message argument list for GetMessage. Each
            // use builds a new list, so the order of the Add calls defines the query or message
            // parameters.
            List<string> oLstAttach = null;
            // List of SQL strings handed to GetData in the branches that read linked-document
            // information.
            List<string> oLstSQL = null;
            // Holds the same ORIGINAL_F_NAME as strOldFileName. This copy is used by the
            // extension, rename and link checks.
            string strFileName = string.Empty;
            string strDefFileExt = string.Empty;
            // COUT_BY from the stored file row. It is compared case-insensitively with the login
            // name to decide checkout ownership.
            string strCheckedOutUser = string.Empty;
            string strNewFilePath = string.Empty;
            // Starts as the shared-drive root from the file row. In the IR/EXT branch it is
            // overwritten with the full path of the stored file.
            string strWrenchDrivePath = string.Empty;
            string strRelPath = string.Empty;

            // All these ints start at -1, but a failed int.TryParse writes 0, so once a value has
            // been parsed the -1 is gone even when the input was bad.
            int intDocStatus = -1;
            // Document id from the stored file row. Most security checks and document queries
            // below use it as their object.
            int intDocId = -1;
            int intOrderId = -1;
            // FILE_ID parsed a second time. This copy keys GetFileProperties, the path lookups and
            // IsFileCheckedOut.
            int intFileId = -1;
            // Reused in the EXT user-revision check: intFileType holds USER_REV_NO_STATUS and
            // intFileTypeId the chosen revision series id.
            int intFileType = -1;
            int intFileTypeId = -1;
            int intDocType = -1;
            // GENO_KEY that keys DP_LEVEL_DOC lookups, read either from the EXT status row or from
            // the latest details in the EXT_DD_GLOBAL branch.
            int intGenoKey = -1;
            // Reused for the link-name CNT in the vault-type-1 branch and for ROW_COUNT in the EXT
            // file-linking check. Any positive value refuses the check-in.
            int iCount = -1;
            // Holds CONFIG_DOC.ONLY_CREATOR_CAN_MODIFY_ATTACHMENT. A value of 1 turns on the
            // creator rules in the QTS group, GLO_RFQ_SUPPLEMENTS and PWBLCARD branches.
            int intUploadToVault = -1;
            // VAULT_TYPE of the stored file. The value 1 selects the rename-clash check, and every
            // other value leaves room for the IR/EXT existence check.
            int intVltType = -1;
            int intTyp = -1;
            // INC_REV_NO_ON_REPLACE from DP_LEVEL_DOC. Only the value 1 turns on the submitted
            // revision-index checks.
            int intReplaceAtt = -1;
            // Set to 1 only when file linking is enabled for the EXT document's order. It gates
            // the duplicate-link count query.
            int intEXTdocExists = -1;
            // Both hold LINK_OBJECT_ID values read from link queries. The rights checks in the
            // type branches use them as the object id.
            int intFromOrderID = -1;
            int intToOrderID = -1;
            // Object id, type and subtype of the document behind FILE_ID. They are passed with the
            // file extension to IsRestrictedFileType.
            int intObjectId = -1;
            int intObjectType = -1;
            int intObjectSubType = -1;

            // Number of DOC_INFO rows that match the linked document id and its
            // LINK_OBJECT_INT_REV_NO. Zero selects the submittal-remove right, and a positive
            // count selects a type-specific right.
            int iMapCount = 0;
            // NEW_FILE_ID parsed for the attachment rule. Below 1, the input must carry a
            // TEMP_FILE_URL.
            int iNewFileId = 0;

            // Cleared by soft failures so that several checks can report in one call. Success
            // requires it to still be true at the end.
            bool blnValid = true;
            // Set only for the LICENCE_ATTACHMOVE operation, where it suppresses the
            // external-agency transmittal requirement.
            bool blnInformation = false;
            List<int> oLstFileId = new List<int>();

            // Reused: it holds DOC_TEMPLATE_TYPE in the EXT_DD_GLOBAL branch and GTT_ID in the GTT
            // branches.
            int docDiscipId = -1;

            // FILE_ID parsed early for the comment-session check and the restricted-type lookup,
            // before the stored file row is read.
            int intFileId2 = -1;
            int intNewFileId = -1;
            // ORIGINAL_F_NAME from the input. Its extension is tested for restriction, and it is
            // the name shown in the FILE_ALREADY_LINKED message.
            string strOldFileName = String.Empty;
            // OPERATION code from the input, compared with CHECKOUT_TYPE values to choose between
            // move, additional-attachment and revise paths.
            int intVectorType = -1;

            // Everything runs inside one try, so any exception turns into a FAIL result with a
            // message instead of escaping to the caller. That includes a column missing from
            // INPUT_MAIN, because DataRow indexing by name throws.
            try
            {
                // Entry is logged before the input is inspected, so entry is recorded even for
                // calls that throw at once.
                oDg.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // INPUT_MAIN must exist with at least one row. Only row 0 is read anywhere below.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This is thrown rather than returned. The catch below turns it into FAIL and
                    // adds the exception text as a DOCUMENTS_EXCEPTION message.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.METHOD_PARAMETER_MISSING));
                }
                // Field-level validation of the input fails fast, before any database work.
                if (ValidateDataCheckin(oDsInput) == ReturnCode.FAIL)
                {
                    enReturn = CEnumerator.ReturnCode.FAIL;
                    return enReturn;
                }
                // Created here because the object and order lookup below runs before the stored
                // file properties are read.
                oDBManager = new CDBManager(ref moBaton);

                // A missing or non-numeric FILE_ID leaves intFileId2 at 0. The comment-session
                // check then receives a list holding 0, and the object lookup below is skipped
                // because 0 is not positive.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out intFileId2);
                strOldFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString();
                // The comment-session helper takes a list, so the single file id is wrapped in
                // one. The list is never empty here, so its null and count tests always pass.
                List<int> lstdocids = new List<int>();
                lstdocids.Add(intFileId2);
                bool msg2 = false;
                // A live comment session on the file blocks check-in only when the call succeeds
                // and sets msg2. If the call itself fails, validation carries on.
                if (lstdocids != null && lstdocids.Count > 0 && CheckLiveCommentSessionExists(lstdocids, ref msg2, true) == ReturnCode.SUCCESS)
                {
                    if (msg2)
                    {
                        enReturn = CEnumerator.ReturnCode.FAIL;
                        return enReturn;
                    }
                }
                // The IP and restricted-type checks run only when ORIGINAL_F_NAME is non-empty and
                // FILE_ID parses to a positive number.
                if (strOldFileName != null && strOldFileName != "")
                {
                    // Parsed here only to gate the project IP check. The same column is parsed
                    // again later into iNewFileId for the attachment rule.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"].ToString(), out intNewFileId);
                    if (intFileId2 > 0)
                    {
                        List<string> lstParam = new List<string>();
                        lstParam.Add(intFileId2.ToString());
                        // Looks up the document behind this file id. OBJECT_ID, OBJECT_TYPE and
                        // OBJECT_SUB_TYPE feed IsRestrictedFileType, and ORDER_ID gates the IP
                        // check. When no row comes back, both checks are skipped and validation
                        // continues.
                        oDsDataAvailCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, CSQLManager.Queries.GET_DOCNO_FROM_DTL_ID, lstParam), true);
                        if (oDsDataAvailCheck != null && oDsDataAvailCheck.Tables.Count > 0 && oDsDataAvailCheck.Tables[0].Rows.Count > 0)
                        {
                            // Blank or non-numeric columns parse to 0, and those zeros are what
                            // IsRestrictedFileType receives.
                            int.TryParse(oDsDataAvailCheck.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out intObjectId);
                            int.TryParse(oDsDataAvailCheck.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out intObjectType);
                            int.TryParse(oDsDataAvailCheck.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out intObjectSubType);
                            // ORDER_ID is read into intTyp. The project IP check runs only when
                            // there is both an order and a NEW_FILE_ID. Afterwards intTyp is put
                            // back to -1.
                            int.TryParse(oDsDataAvailCheck.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intTyp);

                            if (intTyp > 0 && intNewFileId > 0)
                            {
                                CUtility oUtility = new CUtility(ref moBaton);
                                // The login is checked against the IP addresses configured for the
                                // order. On FAIL this method returns without adding a message of
                                // its own.
                                ReturnCode enRdcode = oUtility.IsProjectConfiguredIPAddress(intTyp, moBaton.miLoginId, true);
                                if (enRdcode == CEnumerator.ReturnCode.FAIL)
                                {
                                    enReturn = CEnumerator.ReturnCode.FAIL;
                                    return enReturn;
                                }
                                intTyp = -1;
                            }

                            // The extension keeps its dot, so "plan.dwg" gives ".dwg". A name with
                            // no extension gives an empty string.
                            string fileExt = Path.GetExtension(strOldFileName);
                            // Filled by IsRestrictedFileType through ref to choose which of the
                            // two restriction messages is shown.
                            int msg = 0;
                            // The extension is passed with its dot and in the case used in the
                            // file name, because Path.GetExtension does not change case.
                            if (IsRestrictedFileType(intObjectId, intObjectType, intObjectSubType, fileExt, ref msg))
                            {
                                // msg picks the message. 0 means the file type itself is
                                // restricted, and any other value means it is restricted from the
                                // source system.
                                if(msg == 0)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT,CMsgManager.Messages.FILE_RESTRICTED_AND_CANNOT_UPLOAD));
                                else
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.FILETYPE_RESTRICTED_FROM_INSERT_IN_SOURCESYSTEM));
                                // enReturn is still FAIL here, so this returns failure.
                                return enReturn;
                            }
                        }
                    }
                }

                // Read again from the same column as strOldFileName. This copy feeds the
                // extension-match test, the rename comparison and the link queries.
                strFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString();
                // Expected extension or type text. The test below compares it, upper-cased and
                // trimmed, with the upper-cased and trimmed file name.
                strDefFileExt = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_TYPE"].ToString();
                // This is a substring test, not an ending test. "plan.pdf.txt" passes for
                // FILE_TYPE "pdf", and an empty FILE_TYPE always passes because Contains("") is
                // true. A mismatch does not stop the later checks.
                if (!strFileName.ToUpper().Trim().Contains(strDefFileExt.ToUpper().Trim()))
                {
                    strErrColumns = new List<string>();
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.FILE_EXTENSION_NOT_MATCHED));
                    blnValid = false;
                }
                // This FILE_ID copy is the one that identifies the stored file for every later
                // lookup and the checkout test.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out intFileId);
                // A NEW_FILE_ID that is missing, blank or non-numeric gives 0, which sends the
                // call into the TEMP_FILE_URL requirement below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"].ToString(), out iNewFileId);
                // A check-in without a NEW_FILE_ID must carry a TEMP_FILE_URL. A DBNull or empty
                // value stops the call.
                if (iNewFileId < 1)
                {
                    // DBNull.ToString returns an empty string, so the length test catches the same
                    // case. Either way, only a non-empty URL lets the call continue.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"] == System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.DOCUMENTS_FILE_NOT_ATTACHED));
                        return enReturn;
                    }
                }
                // Created after the attachment rule, because the security checks only begin once
                // the stored file is known.
                oCSecurity = new CSecurity(ref moBaton);
                oDt = new DataTable();
                // The stored file row supplies the document type, document id, checkout owner and
                // vault type. A missing row stops the call.
                oDt = GetFileProperties(intFileId);
                // Null or an empty table both mean that FILE_ID matches no stored file. The call
                // stops with DOC_DOES_NOT_EXIST.
                if (oDt == null || oDt.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.DOC_DOES_NOT_EXIST));
                    return enReturn;
                }
                oDBManager = new CDBManager(ref moBaton);
                // The shared-drive root is stripped from the renamed path in the vault-type-1
                // check so that the query receives a relative path.
                strWrenchDrivePath = oDt.Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString();
                int.TryParse(oDt.Rows[0]["DOC_TYPE"].ToString(), out intDocType);
                // A numeric string parses even when no enum member has that value. If DOC_TYPE did
                // not parse, intDocType stays -1, and that value is what reaches the enum.
                Enum.TryParse<CEnumerator.Document.DocumentType>(intDocType.ToString(), out enDocType);
                // IDOC_ID becomes the document id for the status lookup, most security checks and
                // every linkage query below.
                int.TryParse(oDt.Rows[0]["IDOC_ID"].ToString(), out intDocId);
                // COUT_BY decides ownership. COUT_BY_USER_NAME is used only as the name shown in
                // the DOC_ALREADY_CHECKOUT message.
                strCheckedOutUser = oDt.Rows[0]["COUT_BY"].ToString();
                string strRevysOwner = oDt.Rows[0]["COUT_BY_USER_NAME"].ToString();
                // A blank or non-numeric VAULT_TYPE parses to 0, which is not 1, so such a file
                // can still take the IR/EXT branch.
                int.TryParse(oDt.Rows[0]["VAULT_TYPE"].ToString(), out intVltType);
                // External document types cannot be checked in through this path at all.
                if (enDocType == DocumentType.EXT_DOP || enDocType == DocumentType.EXT_TKG || enDocType == DocumentType.EXT_REG || enDocType == DocumentType.EXT_DD_GLOSSARY || enDocType == DocumentType.EXT_DOC_L1 || enDocType == DocumentType.EXT_DOC_L2 || enDocType == DocumentType.EXT_DOC_L3 || enDocType == DocumentType.EXT_DOC_L4 || enDocType == DocumentType.EXT_DD_GLOB_GOVG_DOCS || enDocType == DocumentType.EXT_DD_GLOB_HPPGG || enDocType == DocumentType.EXT_DD_GLOB_OPGG || enDocType == DocumentType.EXT_DD_GLOB_FPG || enDocType == DocumentType.EXT_DD_GLOB_OTHDOCS || enDocType == DocumentType.EXT_ST_SRVY_VEC)
                {
                    // This refusal happens before the checkout test, so an external type is
                    // refused even when the file is checked out by the caller.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.EXT_ATTACHMENT_IS_NOT_APPLICABLE));
                    return enReturn;
                }

                // Vault type 1 checks only for a link-name clash, and only when the file is being
                // renamed. The IR and EXT branch below runs only for other vault types.
                if (intVltType == 1)
                {
                    // string.Equals with two strings compares ordinally, so changing only the case
                    // of the name counts as a rename. Because && stops early, the path lookup runs
                    // only when the names differ, and the query runs only when the lookup succeeds
                    // with a non-empty path.
                    if (!string.Equals(oDt.Rows[0]["ORIGINAL_F_NAME"].ToString(), strFileName) && (GetWrenchDriveFilePath(intFileId, ref strRelPath, (int)CFileManager.PATH_TYPE.FILE, "") == ReturnCode.SUCCESS) && strRelPath.Length > 0)
                    {
                        // The path keeps the directory of the stored file, swaps in the new name
                        // and strips the shared-drive root so the path is relative. For example,
                        // "\\srv\share\p\a.doc" with root "\\srv\share" and new name "b.doc" gives
                        // "\p\b.doc".
                        strNewFilePath = Path.Combine(Path.GetDirectoryName(strRelPath), strFileName).Replace(strWrenchDrivePath, "");
                        // The query takes the new relative path first and the file id second, so
                        // this Add order must be kept.
                        oLstAttach = new List<string>();
                        oLstAttach.Add(strNewFilePath);
                        oLstAttach.Add(intFileId.ToString());
                        oDsChk = new DataSet();
                        oDsChk = oDBManager.GetData(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_ISLINK_COUNT_BY_NAME_REVID, oLstAttach), false);
                        if (oDsChk != null && oDsChk.Tables.Count > 0 && oDsChk.Tables[0].Rows.Count > 0)
                        {
                            // A blank or non-numeric CNT parses to 0 and lets the rename pass. Any
                            // positive count returns FAIL with LINK_NAME_VALIDATION.
                            int.TryParse(oDsChk.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                            if (iCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.LINK_NAME_VALIDATION));
                                return enReturn;
                            }
                        }
                    }
                }
                else if (enDocType == DocumentType.IR || enDocType == DocumentType.EXT)
                {
                    // strWrenchDrivePath is overwritten here with the full file path. For IR or
                    // EXT documents, a file already present on the drive blocks insertion.
                    if (GetWrenchDriveFilePath(intFileId, ref strWrenchDrivePath, (int)CFileManager.PATH_TYPE.FILE, "") == ReturnCode.SUCCESS && strWrenchDrivePath.Length > 0 && System.IO.File.Exists(strWrenchDrivePath))
                    {
                        // File.Exists checks the drive directly, so this refusal depends on what
                        // is on disk, not only on database rows.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.IR_ALREADY_EXISTS_INSERTION_BLOCKED));
                        return enReturn;
                    }
                }

                // OPERATION is optional. When the column is absent or the value is empty,
                // intVectorType stays -1.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OPERATION") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString().Length > 0)
                {
                    // A non-numeric OPERATION leaves intVectorType at 0, not -1. Later tests
                    // against CHECKOUT_TYPE values then see 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString(), out intVectorType);
                }

                //893639 - start //IF LOCK IS NOT GRANTED FOR INITIAL ATTACHMENT, ATTACHMENT ADDITION/MODIFICATION SHOULD BE ALLOWED.
                if (enDocType != DocumentType.EXT && enDocType != DocumentType.EXT_DOP && enDocType != DocumentType.EXT_TKG && enDocType != DocumentType.EXT_REG && enDocType != DocumentType.EXT_DD_GLOSSARY && enDocType != DocumentType.EXT_DOC_L1 && enDocType != DocumentType.EXT_DOC_L2 && enDocType != DocumentType.EXT_DOC_L3 && enDocType != DocumentType.EXT_DOC_L4 && enDocType != DocumentType.SD && enDocType != DocumentType.SUBMITTAL_INFORMATION && enDocType != DocumentType.REVISION_INFORMATION_SHEET && enDocType != DocumentType.EXT_DD_GLOB_GOVG_DOCS && enDocType != DocumentType.QTS && enDocType != DocumentType.QTS_HANDOVER_SCORECARD && enDocType != DocumentType.QTS_HANDOVER_INSPECTION_PUNCH_LIST && enDocType != DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST && enDocType != DocumentType.GTT_ADD_DISCIPLINE && enDocType != DocumentType.DTL_ENHANCEMENT && enDocType != DocumentType.EXT_DD_GLOB_HPPGG && enDocType != DocumentType.EXT_DD_GLOB_OPGG && enDocType != DocumentType.EXT_DD_GLOB_FPG && enDocType != DocumentType.EXT_DD_GLOB_OTHDOCS && enDocType != DocumentType.IR && enDocType != DocumentType.EXT_ST_SRVY_VEC && enDocType != DocumentType.EXT_ST_CHECKLIST && enDocType != DocumentType.MAP_ANNOTATION_OBJECTS && enDocType != DocumentType.MAP_ANNOTATION_DATA)
                {
                    // The many document types listed in the condition above skip these general
                    // checkout checks, and many of them get their own checks in the type branches
                    // below. For the rest, MOVE_DOC requires a document that is not in NEW status
                    // plus the secondary-embed right. Any other operation requires
                    // CanUserDoThisOperation for CHECKOUT and the DOCUMENT_CHECKOUT right. The > 0
                    // test keeps -1 and 0 off the MOVE_DOC path.
                    if(intVectorType > 0 && intVectorType == (int)CEnumerator.CHECKOUT_TYPE.MOVE_DOC)
                    {
                        oDsExt = new DataSet();
                        // DOC_STATUS is read from DOC_INFO for this document's IDOC_ID. A failed
                        // read stops the call with DATAABSENCE_DOC_STATUS.
                        CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intDocId.ToString());
                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref intDocStatus, oDsExt) == ReturnCode.FAIL)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.DATAABSENCE_DOC_STATUS));
                            return enReturn;
                        }

                        // A document still in NEW status cannot be moved.
                        if(intDocStatus == (int)CEnumerator.Document.DocStatus.NEW)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.DOC_STATUS_NOT_DRAFT));
                            blnValid = false;
                        }

                        // A missing right here only clears blnValid, and this method adds no
                        // message of its own, so other checks still run and may add theirs.
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_MAINTENANCE_DOCUMENTS_SECONDARY_EMBED, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else
                    {
                        // The two -1 arguments are passed as given to CanUserDoThisOperation. A
                        // false result only clears blnValid and adds no message here.
                        if(!CanUserDoThisOperation(intDocId, moBaton.msLoginName, CEnumerator.Document.Operations.CHECKOUT, -1, -1))
                            blnValid = false;
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CHECKOUT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    
                }
                //893639 - end
                if (!IsFileCheckedOut(intFileId, ref oDsChk))
                {
                    // Being checked out is required, and this refusal returns at once even if
                    // earlier checks only cleared blnValid. The ref dataset may be replaced by
                    // IsFileCheckedOut.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.NOT_CHECKEDOUT));
                    blnValid = false;
                    return enReturn;
                }
                else
                {
                    // Both names are upper-cased before comparison, so "abc" and "ABC" count as
                    // the same user. Any other user is refused at once, and COUT_BY_USER_NAME is
                    // named in the message.
                    if (strCheckedOutUser.ToUpper() != moBaton.msLoginName.ToUpper())
                    {
                        oLstAttach = new List<string>();
                        oLstAttach.Add(strRevysOwner);
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.DOC_ALREADY_CHECKOUT, oLstAttach));
                        blnValid = false;
                        return enReturn;
                    }
                }

                // DP attachment validation
                if (enDocType == CEnumerator.Document.DocumentType.EXT)
                {
                    oLstAttach = new List<string>();
                    
                    // GET_EXT_DOP_ATT_STATUS takes this document's id as its only parameter.
                    oLstAttach.Add(intDocId.ToString());
                    oDsDocStatus = new DataSet();
                    
                    // Only the listed columns come back, so every column read from oDsDocStatus
                    // below must appear in this list.
                    oDsDocStatus = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_EXT_DOP_ATT_STATUS, oLstAttach), "ORDER_ID,DOC_STATUS,GENO_KEY,REV_NO_INDEX,REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_NO_STATUS,USER_REV_SERIES_ID,EXT_AGENCY_TRN_NO,EXT_AGENCY_TRN_RCPT_DATE"), false);
                    // A missing status row clears blnValid and returns FAIL without adding a
                    // message in this method.
                    if (oDsDocStatus == null || oDsDocStatus.Tables.Count <= 0 || oDsDocStatus.Tables[0].Rows.Count <= 0)
                    {
                        blnValid = false;
                        return enReturn;
                    }
                    // ORDER_ID feeds IsFileLinkingEnabled and the duplicate-link query. A blank
                    // value parses to 0, and the query then receives "-2".
                    int.TryParse(oDsDocStatus.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderId);

                    // DOC_STATUS is compared below with two values taken from the Security enum,
                    // not from DocStatus.
                    int.TryParse(oDsDocStatus.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out intDocStatus);

                    // GENO_KEY is the key for reading INC_REV_NO_ON_REPLACE from DP_LEVEL_DOC
                    // further down.
                    int.TryParse(oDsDocStatus.Tables[0].Rows[0]["GENO_KEY"].ToString(), out intGenoKey);
                    
                    // Documents in either of these two states also need the right to revise
                    // DP-controlled documents.
                    if (intDocStatus == (int)CEnumerator.Document.Security.DP_DOCUMENT_THAT_IS_IDCd_NOT_REVISED || intDocStatus == (int)CEnumerator.Document.Security.EXTERNAL_DP_DOCUMENT_THAT_IS_NOT_A_MASTER)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.REVISE_DP_DOCUMENT_CONTROLLED_BY_DP, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }

                    //added control for external dp attachment
                    //#start
                    if (IsFileLinkingEnabled(intOrderId, enDocType.ToString()))
                    {
                        // The type name is passed as text via enDocType.ToString(). In this branch
                        // that is the member name EXT.
                        intEXTdocExists = 1;
                    }
                    // The flag is set only in the line above, so this test matches the
                    // linking-enabled result.
                    if (intEXTdocExists == 1)
                    {
                        oDsDataAvailCheck = new DataSet();
                        oLstAttach = new List<string>();
                        // When there is no order, "-2" is sent in place of the order id.
                        if (intOrderId > 0)
                            oLstAttach.Add(intOrderId.ToString());
                        else
                            oLstAttach.Add("-2");
                        // Parameter order is order id (or "-2"), the new file name, then this
                        // document's id, and the query depends on that order.
                        oLstAttach.Add(strFileName);
                        oLstAttach.Add(intDocId.ToString());
                        // Counts rows that already use this file name for the order and document.
                        // The count is read from ROW_COUNT.
                        oDsDataAvailCheck = oDBManager.GetData(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_ID, oLstAttach), false);
                        if (oDsDataAvailCheck == null || oDsDataAvailCheck.Tables.Count < 1 || oDsDataAvailCheck.Tables[0].Rows.Count < 1)
                        {
                            // A missing count row counts as a program failure and stops the call,
                            // instead of letting the duplicate test pass unchecked.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE_CHK_BLOCKED));
                            return enReturn;
                        }
                        int.TryParse(oDsDataAvailCheck.Tables[0].Rows[0]["ROW_COUNT"].ToString(), out iCount);
                        // Any existing row means the new file name is already linked, so the
                        // check-in is refused.
                        if (iCount > 0)
                        {
                            oLstAttach = new List<string>();
                            // The message names strOldFileName, which holds the same
                            // ORIGINAL_F_NAME text as strFileName used in the query.
                            oLstAttach.Add(strOldFileName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.FILE_ALREADY_LINKED, oLstAttach));
                            blnValid = false;
                        }
                    }
                    //#end

                    if (intVectorType < 0 || intVectorType != (int)CEnumerator.CHECKOUT_TYPE.ADDITIONAL_ATTACHMENT)
                    {
                        // Every operation except ADDITIONAL_ATTACHMENT reaches this point,
                        // including -1 when there is no OPERATION column. An additional attachment
                        // therefore skips the revision and transmittal checks.
                        oDsExt = new DataSet();
                        CSQLManager.MakeParm(ref oDsExt, "GENO_KEY", DataTypes.INTEGER, intGenoKey.ToString());
                        if (oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "INC_REV_NO_ON_REPLACE", ref intReplaceAtt, oDsExt) == ReturnCode.FAIL)
                        {
                            // Unlike the revision mismatches below, failing to read
                            // INC_REV_NO_ON_REPLACE stops the call at once.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.ATTACH_REVISION_MISSING));
                            return enReturn;
                        }

                        // Revision checks apply only when replacing an attachment raises the
                        // revision number. A submitted index that differs from the stored one must
                        // exist in the revision series.
                        if (intReplaceAtt == 1)
                        {
                            // An empty submitted REV_NO_INDEX skips this check. For example, input
                            // "3" against stored "2" differs after trimming, so the stored
                            // REV_SERIES_ID is searched for internal number 3. Input "2" matches
                            // and needs no lookup.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Trim().Length > 0)
                            {
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Trim() != oDsDocStatus.Tables[0].Rows[0]["REV_NO_INDEX"].ToString().Trim())
                                {
                                    oDsExt = new DataSet();
                                    // Both values are passed as INTEGER parameters keyed by the
                                    // column names REV_SERIES_ID and INTERNAL_REV_NO. Zero
                                    // matching rows in REV_SERIES_DTL_MSTR produce
                                    // REVISION_INDEX_WRONG.
                                    CSQLManager.MakeParm(ref oDsExt, "REV_SERIES_ID", DataTypes.INTEGER, oDsDocStatus.Tables[0].Rows[0]["REV_SERIES_ID"].ToString());
                                    CSQLManager.MakeParm(ref oDsExt, "INTERNAL_REV_NO", DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString());
                                    if (oDBManager.GetRowCount(CDBNames.REV_SERIES_DTL_MSTR, "EXTERNAL_REV_NO", oDsExt) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.REVISION_INDEX_WRONG));
                                        blnValid = false;
                                    }
                                }
                            }
                            // The user revision index goes through the same empty, trim and
                            // mismatch tests as the internal index, but against the stored
                            // USER_REV_NO_INDEX.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length > 0)
                            {
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim() != oDsDocStatus.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim())
                                {
                                    // intFileType is reused to hold USER_REV_NO_STATUS. A blank
                                    // status parses to 0, which still runs the check.
                                    int.TryParse(oDsDocStatus.Tables[0].Rows[0]["USER_REV_NO_STATUS"].ToString(), out intFileType);
                                    // A USER_REV_NO_STATUS of 1 skips the user revision check.
                                    if (intFileType != 1)
                                    {
                                        oDsExt = new DataSet();
                                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out intFileTypeId);
                                        // The series is taken first from the input, then from the
                                        // stored user series, then from the stored revision
                                        // series, and the first positive value wins.
                                        if (intFileTypeId <= 0)
                                            int.TryParse(oDsDocStatus.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), out intFileTypeId);

                                        if (intFileTypeId <= 0)
                                            int.TryParse(oDsDocStatus.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out intFileTypeId);
                                        // For example, a blank input series parses to 0, a stored
                                        // user series of 7 then wins, and 7 is what the query
                                        // receives. Only when both are 0 or less is the stored
                                        // REV_SERIES_ID used.
                                        CSQLManager.MakeParm(ref oDsExt, "REV_SERIES_ID", DataTypes.INTEGER, intFileTypeId.ToString());
                                        CSQLManager.MakeParm(ref oDsExt, "INTERNAL_REV_NO", DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString());
                                        if (oDBManager.GetRowCount(CDBNames.REV_SERIES_DTL_MSTR, "EXTERNAL_REV_NO", oDsExt) < 1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.REVISION_INDEX_WRONG));
                                            blnValid = false;
                                        }
                                    }
                                }
                            }
                        }
                        // A LICENCE_ATTACHMOVE operation skips the transmittal requirements.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OPERATION"))
                        {
                            // OPERATION is compared as text with the enum's integer written as a
                            // string, so only an exact string match sets blnInformation.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString().Equals(((int)CHECKOUT_TYPE.LICENCE_ATTACHMOVE).ToString()))
                            {
                                blnInformation = true;
                            }
                        }

                        // When the workflow requires an external agency transmittal, both the
                        // number and the receipt date must already be stored.
                        if (!blnInformation && new CWorkflow(ref moBaton).ExternalAgencyTransmittalRequired(intDocId, CEnumerator.Objects.DOC) == true)
                        {
                            // The number and the date are checked separately, so a row missing
                            // both adds two messages in one call.
                            if (oDsDocStatus.Tables[0].Rows[0]["EXT_AGENCY_TRN_NO"].ToString().Trim().Length < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.EXT_TRANSM_MANDATORY));
                                blnValid = false;
                            }
                            if (oDsDocStatus.Tables[0].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString().Trim().Length < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.TRANSMITTAL_DATE_MANDATORY));
                                blnValid = false;
                            }
                        }
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.QTS || enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD || enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST || enDocType == CEnumerator.Document.DocumentType.REVISION_INFORMATION_SHEET || enDocType == CEnumerator.Document.DocumentType.EXT_ST_SRVY_VEC || enDocType == CEnumerator.Document.DocumentType.EXT_ST_CHECKLIST || enDocType == DocumentType.MAP_ANNOTATION_OBJECTS || enDocType == DocumentType.MAP_ANNOTATION_DATA)
                {
                    // ONLY_CREATOR_CAN_MODIFY_ATTACHMENT equal to 1 selects the creator-only
                    // rules. If the setting cannot be read, the call fails.
                    if (oDBManager.GetFieldValue<int>("CONFIG_DOC", "ONLY_CREATOR_CAN_MODIFY_ATTACHMENT", ref intUploadToVault, null) == ReturnCode.FAIL)
                    {
                        // The config value is read with a null parameter set. A failed read stops
                        // the call before any link data is fetched.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.ERROR_DOCUMENT_CONFIG));
                        blnValid = false;
                        return enReturn;
                    }

                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oLstSQL = new List<string>();
                    // FilterFields keeps only the three columns. LINK_OBJECT_ID names the linked
                    // document, LINK_OBJECT_INT_REV_NO its revision, and CREATED_BY the creator
                    // compared with the login.
                    oLstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"));
                    oDsLink = oDBManager.GetData(oLstSQL, false);
                    // Without link information none of the following permission targets can be
                    // resolved, so the call stops.
                    if (oDsLink == null || oDsLink.Tables.Count < 1 || oDsLink.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    // intFromOrderID holds the linked document's id for every rights check in this
                    // branch. A blank value parses to 0.
                    int.TryParse(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intFromOrderID);
                    if (intUploadToVault == 1)
                    {
                        // Under creator-only mode, QTS and handover scorecards demand that the
                        // login equal CREATED_BY exactly, case-sensitively. The remaining types in
                        // this group go to the else path.
                        if (enDocType == CEnumerator.Document.DocumentType.QTS || enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD)
                        {
                            // For QTS and handover scorecards under creator-only mode, a
                            // non-creator is refused outright with a type-specific message.
                            if (!moBaton.msLoginName.Equals(oDsLink.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                            {
                                // These two messages are taken from Modules.BASIC, not from
                                // DOCUMENT like most messages in this method.
                                if (enDocType == CEnumerator.Document.DocumentType.QTS)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASIC, CMsgManager.Messages.USER_NOT_CREATOR_QTS));
                                    blnValid = false;
                                }
                                else if (enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASIC, CMsgManager.Messages.USER_NOT_CREATOR_HANDOVER_SCORECARD));
                                    blnValid = false;
                                }
                            }
                            else
                            {
                                oDsExt = new DataSet();
                                CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                                // The DOC_INFO row count is keyed by the linked document id and
                                // its LINK_OBJECT_INT_REV_NO, passed as the parameters IDOC_ID and
                                // INT_REV_NO.
                                CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                                // A zero count means the linked revision (LINK_OBJECT_ID with
                                // LINK_OBJECT_INT_REV_NO) has no DOC_INFO row. In that case the
                                // submittal-remove right is required on the linked document
                                // instead of the type-specific modify right.
                                iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                                if (iMapCount <= 0)
                                {
                                    // The type list includes every type this branch admits, plus
                                    // QA_CHECKLIST, so the type test is always true here and the
                                    // right alone decides. The right is checked on LINK_OBJECT_ID
                                    // converted with Convert.ToInt32, which throws on a
                                    // non-numeric value and so ends in the catch.
                                    if ((enDocType == CEnumerator.Document.DocumentType.QTS || enDocType == CEnumerator.Document.DocumentType.REVISION_INFORMATION_SHEET || enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD || enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST || enDocType == CEnumerator.Document.DocumentType.QA_CHECKLIST || enDocType == CEnumerator.Document.DocumentType.EXT_ST_SRVY_VEC || enDocType == CEnumerator.Document.DocumentType.EXT_ST_CHECKLIST || enDocType == DocumentType.MAP_ANNOTATION_OBJECTS || enDocType == DocumentType.MAP_ANNOTATION_DATA) && oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                    {
                                        blnValid = false;
                                    }
                                }
                                else
                                {
                                    // When the linked revision exists, each type needs its own
                                    // modify right on the linked document. On this creator path
                                    // the QTS right does not depend on DOC_STATUS.
                                    if (enDocType == CEnumerator.Document.DocumentType.QTS)
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                    else if (enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD)
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_QTS_HANDOVER_SCORECARD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                    else if (enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST)
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_SHIPMENT_INSPECTION_PUNCH_LIST_MODIFY_ATTACHMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other types in this group under creator-only mode still need the
                            // linked-document permission checks, whoever created them.
                            oDsExt = new DataSet();
                            CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                            CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                            // Same keyed count as on the creator path. It picks between the
                            // submittal-remove right and the type-specific right.
                            iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                            if (iMapCount <= 0)
                            {
                                if ((enDocType == CEnumerator.Document.DocumentType.QTS || enDocType == CEnumerator.Document.DocumentType.REVISION_INFORMATION_SHEET || enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD || enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST || enDocType == CEnumerator.Document.DocumentType.QA_CHECKLIST || enDocType == CEnumerator.Document.DocumentType.EXT_ST_SRVY_VEC || enDocType == CEnumerator.Document.DocumentType.EXT_ST_CHECKLIST || enDocType == DocumentType.MAP_ANNOTATION_OBJECTS || enDocType == DocumentType.MAP_ANNOTATION_DATA) && oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    blnValid = false;
                                }
                            }
                            else
                            {
                                // QTS outside the creator path also reads DOC_STATUS of the linked
                                // revision to choose between two rights.
                                if (enDocType == CEnumerator.Document.DocumentType.QTS)
                                {
                                    oDsExt = new DataSet();
                                    CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                                    CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                                    // The return code of this read is not tested, so the status
                                    // test below uses whatever intDocStatus holds after the call.
                                    oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref intDocStatus, oDsExt);
                                    // Status 1 checked in by anyone but ADMIN needs the plain
                                    // modify-attachment right. Every other status, and ADMIN at
                                    // any status, needs the ON_DOCCD right.
                                    if (intDocStatus == 1 && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                    else
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_ON_DOCCD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                }
                                else if (enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD)
                                {
                                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_QTS_HANDOVER_SCORECARD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                    {
                                        blnValid = false;
                                    }
                                }
                                else if (enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST)
                                {
                                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_SHIPMENT_INSPECTION_PUNCH_LIST_MODIFY_ATTACHMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                    {
                                        blnValid = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside creator-only mode, the same linked-document rules apply to every
                        // user, creator or not. The type test always holds because it lists every
                        // type this branch admits.
                        if (enDocType == CEnumerator.Document.DocumentType.QTS || enDocType == CEnumerator.Document.DocumentType.REVISION_INFORMATION_SHEET || enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD || enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST || enDocType == CEnumerator.Document.DocumentType.QA_CHECKLIST || enDocType == CEnumerator.Document.DocumentType.EXT_ST_SRVY_VEC || enDocType == CEnumerator.Document.DocumentType.EXT_ST_CHECKLIST || enDocType == DocumentType.MAP_ANNOTATION_OBJECTS || enDocType == DocumentType.MAP_ANNOTATION_DATA)
                        {
                            oDsExt = new DataSet();
                            CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                            CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                            // Zero matching DOC_INFO rows switch to the submittal-remove right on
                            // LINK_OBJECT_ID. Otherwise a type-specific right is chosen below.
                            iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                            if (iMapCount <= 0)
                            {
                                if ((enDocType == CEnumerator.Document.DocumentType.QTS || enDocType == CEnumerator.Document.DocumentType.REVISION_INFORMATION_SHEET || enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD || enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST || enDocType == CEnumerator.Document.DocumentType.QA_CHECKLIST || enDocType == CEnumerator.Document.DocumentType.EXT_ST_SRVY_VEC || enDocType == CEnumerator.Document.DocumentType.EXT_ST_CHECKLIST || enDocType == DocumentType.MAP_ANNOTATION_OBJECTS || enDocType == DocumentType.MAP_ANNOTATION_DATA) && oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    blnValid = false;
                                }
                            }
                            else
                            {
                                if (enDocType == CEnumerator.Document.DocumentType.QTS)
                                {
                                    oDsExt = new DataSet();
                                    CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                                    CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                                    oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref intDocStatus, oDsExt);
                                    // For example, status 2 for any login, or status 1 for the
                                    // login "admin" in any case, needs the ON_DOCCD right. Status
                                    // 1 for any other login needs the plain modify right.
                                    if (intDocStatus == 1 && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                    else
                                    {
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_ON_DOCCD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                }
                                else if (enDocType == CEnumerator.Document.DocumentType.QTS_HANDOVER_SCORECARD)
                                {
                                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_QTS_HANDOVER_SCORECARD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                    {
                                        blnValid = false;
                                    }
                                }
                                else if (enDocType == CEnumerator.Document.DocumentType.QTS_SHIPMENT_INSPECTION_PUNCH_LIST)
                                {
                                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_SHIPMENT_INSPECTION_PUNCH_LIST_MODIFY_ATTACHMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                    {
                                        blnValid = false;
                                    }
                                }
                                else if (enDocType == CEnumerator.Document.DocumentType.REVISION_INFORMATION_SHEET)
                                {
                                    // For a revision information sheet, the creator needs no extra
                                    // right. Anyone else needs the submittal-remove right on this
                                    // document.
                                    if (!moBaton.msLoginName.Equals(oDsLink.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                                    {
                                        // Unlike every other right in this branch, which targets
                                        // the linked document, this one targets intDocId. The
                                        // CREATED_BY comparison is case-sensitive.
                                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.EXT_DD_GLOBAL)
                {
                    // EXT_DD_GLOBAL reaches its rights through two lookups: the linked object
                    // first, then the latest details of that link, which supply GENO_KEY.
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // Only LINK_OBJECT_ID is kept. No link row counts as a program failure and
                    // stops the call.
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    // Parameters are positional, so the list is now [docId, "342", "342",
                    // linkObjectId], and the query depends on that order.
                    oLstAttach.Add("342");
                    oLstAttach.Add("342");
                    oLstAttach.Add(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString());
                    // GET_LATEST_DOC_DETAILS yields the GENO_KEY that selects the DP_LEVEL_DOC
                    // row. A missing row stops the call.
                    oDsDocDetail = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LATEST_DOC_DETAILS, oLstAttach), "GENO_KEY"), false);
                    if (oDsDocDetail == null || oDsDocDetail.Tables.Count < 1 || oDsDocDetail.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    int.TryParse(oDsDocDetail.Tables[0].Rows[0]["GENO_KEY"].ToString(), out intGenoKey);
                    oDsExt = new DataSet();
                    CSQLManager.MakeParm(ref oDsExt, "GENO_KEY", DataTypes.INTEGER, intGenoKey.ToString());
                    // DOC_TEMPLATE_TYPE is read into docDiscipId and compared with DOC_DISCIPLINE
                    // values to choose the modify right. A failed read stops the call.
                    if (oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "DOC_TEMPLATE_TYPE", ref docDiscipId, oDsExt) == ReturnCode.FAIL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.DATAABSENCE_DOC_STATUS));
                        blnValid = false;
                        return enReturn;
                    }

                    // Each discipline maps to its own modify right. A discipline value not listed
                    // here adds no permission check.
                    if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.MECH)
                    {
                        // Every discipline right in this chain is checked against this document,
                        // intDocId, not the linked object.
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_MECHANICAL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.PIPES)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_PIPING, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.CIVIL)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_CIVIL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.PROCS)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_PROCESS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.STRUC)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_STRUCTURAL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.INSTR)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_INSTRUMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.ELECT)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_ELECTRICAL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.PROJ)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_PROJECT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.COMMN)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_COMMUNICATION, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.INFOR)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_INFORMATION, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.INDHI)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_INDUSTRIAL_HYGIENE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.HALSF)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_HEALTH_SAFTEY, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.ENVRN)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_ENVIRONMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.ACCEN)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_ACCESSED_EXIT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.DLVRY)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_DELIVERY, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.SPECL)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_SPECIAL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.AGGRE)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_AGGREGATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else if (docDiscipId == (int)CEnumerator.DOC_DISCIPLINE.LOGIS)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intDocId, CEnumerator.Document.Security.DOCUMENT_CONTROL_MODIFY_GLOBAL_DD_LOGISTICS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.GTT)
                {
                    // GTT documents resolve their right in two steps: the linked object id from
                    // the linkage query, then GTT_ID from GTT_INFO where DOC_ID equals that
                    // object.
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    // intToOrderID holds the linked object id and is used only as the DOC_ID
                    // parameter.
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intToOrderID);
                    oDsExt = new DataSet();
                    CSQLManager.MakeParm(ref oDsExt, "DOC_ID", DataTypes.INTEGER, intToOrderID.ToString());
                    // The return code of this read is not tested, so the >= 1 test below alone
                    // decides whether a rights check runs.
                    oDBManager.GetFieldValue<int>("GTT_INFO", "GTT_ID", ref docDiscipId, oDsExt);
                    // A GTT_ID below 1 means no GTT was found, and then no permission check
                    // applies.
                    if (docDiscipId >= 1 && oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, docDiscipId, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_GTT_DC, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.GTT_ADD_DISCIPLINE)
                {
                    // GTT_ADD_DISCIPLINE repeats the GTT lookup chain and the same GTT_DC right
                    // unchanged.
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intToOrderID);
                    oDsExt = new DataSet();
                    CSQLManager.MakeParm(ref oDsExt, "DOC_ID", DataTypes.INTEGER, intToOrderID.ToString());
                    oDBManager.GetFieldValue<int>("GTT_INFO", "GTT_ID", ref docDiscipId, oDsExt);
                    if (docDiscipId >= 1 && oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, docDiscipId, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_GTT_DC, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.GTT_CHANGE_REASON)
                {
                    // GTT_CHANGE_REASON repeats the same GTT lookup chain and right as the two
                    // branches above.
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intToOrderID);
                    oDsExt = new DataSet();
                    CSQLManager.MakeParm(ref oDsExt, "DOC_ID", DataTypes.INTEGER, intToOrderID.ToString());
                    oDBManager.GetFieldValue<int>("GTT_INFO", "GTT_ID", ref docDiscipId, oDsExt);
                    if (docDiscipId >= 1 && oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, docDiscipId, CEnumerator.Document.Security.DOCUMENT_CONTROL_QTS_MODIFY_ATTACHMENT_GTT_DC, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.MAP_ANNOTATION)
                {
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // No linkage row counts as a program failure. Otherwise the linked object id
                    // becomes the target of the map annotation right.
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intToOrderID);
                    // The map annotation right is checked against the linked document, not against
                    // this one.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intToOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_MAP_ANNOTATION, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.XL_DOWNLOAD_TEMPLATES)
                {
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // This branch uses GET_LINKAGE_INFO_NO_VALIDATION instead of GET_LINKAGE_INFO.
                    // A missing row still stops the call.
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO_NO_VALIDATION, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intToOrderID);
                    oDsExt = new DataSet();
                    // Template downloads need the template admin right on the linked document.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intToOrderID, CEnumerator.Document.Security.DOCUMENT_TEMPLATE_ADMIN, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }
                else if (enDocType == CEnumerator.Document.DocumentType.GLO_RFQ_SUPPLEMENTS)
                {
                    // GLO_RFQ_SUPPLEMENTS reads the same creator-only setting as the QTS group and
                    // stops if it cannot be read.
                    if (oDBManager.GetFieldValue<int>("CONFIG_DOC", "ONLY_CREATOR_CAN_MODIFY_ATTACHMENT", ref intUploadToVault, null) == ReturnCode.FAIL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.ERROR_DOCUMENT_CONFIG));
                        blnValid = false;
                        return enReturn;
                    }

                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oLstSQL = new List<string>();
                    oLstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"));
                    oDsLink = oDBManager.GetData(oLstSQL, false);
                    if (oDsLink == null || oDsLink.Tables.Count < 1 || oDsLink.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    // The linked document id drives both the DOC_INFO count and the DOCUMENT_10_1
                    // right below.
                    int.TryParse(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intFromOrderID);
                    // For GLO RFQ supplements in creator-only mode, the creator needs no extra
                    // right.
                    if (intUploadToVault == 1)
                    {
                        if (!moBaton.msLoginName.Equals(oDsLink.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                        {
                            // A non-creator needs SUBMITTAL_DOC_REMOVE on LINK_OBJECT_ID when the
                            // linked revision has no DOC_INFO row, and DOCUMENT_10_1 on the linked
                            // document when it has.
                            oDsExt = new DataSet();
                            CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                            CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                            iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                            if (iMapCount <= 0)
                            {
                                if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    blnValid = false;
                                }
                            }
                            else
                            {
                                if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_10_1, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    blnValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside creator-only mode the same two-way choice applies to every user,
                        // with no creator exemption.
                        oDsExt = new DataSet();
                        CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                        CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                        iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                        if (iMapCount <= 0)
                        {
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                            {
                                blnValid = false;
                            }
                        }
                        else
                        {
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_10_1, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                            {
                                blnValid = false;
                            }
                        }
                    }
                } else if (enDocType == DocumentType.GLO_RFQ_SUPPLEMENTS_TR)
				{
                    // The _TR variant has no creator-only mode. It requires a linkage row and
                    // linked OSD documents before any right is checked.
                    oDsExt = new DataSet();
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO_NO_VALIDATION, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    DataTable oDtTmp = null;
                    // ListLinkDocuments is asked for links of the OSD_DOCUMENT kind on this
                    // document. None, or a null table, stops the call.
                    oDtTmp = CDocHelper.ListLinkDocuments((int)CDBNames.CommLinkList.OSD_DOCUMENT, intDocId);
                    // The supplement must have at least one linked OSD document.
                    if (oDtTmp == null || oDtTmp.Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    // The linked id comes from the first linkage query, while the revision number
                    // comes from oDsLink below, and the DOC_INFO count combines both.
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intFromOrderID);
                    oLstSQL = new List<string>();
                    // oLstAttach still holds only this document's id, which is the single
                    // parameter this query needs.
                    oLstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"));
                    oDsLink = oDBManager.GetData(oLstSQL, false);
                    if (oDsLink == null || oDsLink.Tables.Count < 1 || oDsLink.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    oDsExt = new DataSet();
                    CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                    CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                    // Zero matching DOC_INFO rows select the submittal-remove right. Otherwise
                    // DOCUMENT_10_1 is checked on the linked id.
                    iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                    if (iMapCount <= 0)
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                    else
                    {
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_10_1, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                        {
                            blnValid = false;
                        }
                    }
                }

                //905268
                else if (enDocType == DocumentType.DTL_ENHANCEMENT)
                {
                    oDsExt = new DataSet();
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // The first linkage query serves as an existence test. Its LINK_OBJECT_ID is
                    // replaced by the second query's before the right check.
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_LINKAGE_INFO, oLstAttach), "LINK_OBJECT_ID"), false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intFromOrderID);
                    oDsExt = new DataSet();
                    oDsExt.Clear();
                    // The list is cleared and refilled, so the second query again receives only
                    // this document's id.
                    oLstAttach.Clear();
                    oLstAttach.Add(intDocId.ToString());
                    oLstSQL = new List<string>();
                    oLstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"));
                    oDsExt = oDBManager.GetData(oLstSQL, false);
                    if (oDsExt == null || oDsExt.Tables.Count < 1 || oDsExt.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }
                    int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intFromOrderID);
                    // The detail-enhancement right is checked on the LINK_OBJECT_ID from the
                    // second query.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_CONTROL_ATTACH_MODIFY_DETAIL_ENHANCEMENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }

                else if (enDocType == DocumentType.XLSTEMPLATE_COLUMN_MAPPING) // 2073 
                {
                    oDsExt = new DataSet();
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // Looks for an existing column-mapping attachment on this document. Any row
                    // refuses the check-in, and the mapping id is shown as the message argument.
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_XL_TEMPLATE_COLUMN_MAPPING_ATTACHMENT, oLstAttach), "XL_TEMP_COL_MAPPING_ID"), false);
                    // Only one column-mapping attachment may exist. The existing mapping id is
                    // named in the message.
                    if (oDsExt != null && oDsExt.Tables.Count > 0 && oDsExt.Tables[0].Rows.Count > 0)
                    {
                        List<string> lstp = new List<string>();
                        lstp.Add(oDsExt.Tables[0].Rows[0]["XL_TEMP_COL_MAPPING_ID"].ToString());

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.COLUMN_MAPPING_ATTACHEMNT_EXISTS, lstp));
                        blnValid = false;
                        return enReturn;
                    }
                    // The right is checked against the global project, not against the document.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, CSecurity.GLOBAL_PROJECT_ID, CEnumerator.Document.Security.XLSTEMPLATE_COLUMN_MAPPING_UPDATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                    {
                        blnValid = false;
                    }
                }
                
                else if (enDocType == DocumentType.GLO_RFQ)
                {
                    oDsExt = new DataSet();
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // With no link row this branch adds no check at all, and the call can still
                    // succeed.
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"), false);
                    if (oDsExt != null && oDsExt.Tables.Count > 0 && oDsExt.Tables[0].Rows.Count > 0)
                    {
                        // Only MOVE_DOC adds a check here. Other operations pass this branch.
                        if (intVectorType == (int)CHECKOUT_TYPE.MOVE_DOC)
                        {
                            // intOrderId is reused for the linked object id. The secondary-embed
                            // right is checked against it, not against this document.
                            int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intOrderId);
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intOrderId, CEnumerator.Document.Security.DOCUMENT_MAINTENANCE_DOCUMENTS_SECONDARY_EMBED, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                            {
                                blnValid = false;
                            }
                        }
                    }
                }

                else if (enDocType == DocumentType.GLO_INVITATION_TO_REQUEST_FOR_PROPOSAL || enDocType == DocumentType.GLO_TERMS_OF_REFFERENCE_AMAN || enDocType == DocumentType.GLO_TERMS_OF_REFFERENCE_GHASHAM || enDocType == DocumentType.GLO_FINAL_SOW)
                {
                    
                    oDsExt = new DataSet();
                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    // The log handler is handed to the manager before this query, and this branch
                    // is the only one in the method that sets it.
                    oDBManager.iLogHandler = iLogHandler;
                    oDsExt = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"), false);
                    if (oDsExt != null && oDsExt.Tables.Count > 0 && oDsExt.Tables[0].Rows.Count > 0)
                    {                            
                        // dtResult is read only on the non-MOVE_DOC path, through its Select call.
                        DataTable dtResult = CDocHelper.ListLinkDocuments((int)CDBNames.CommLinkList.OSD_DOCUMENT, intDocId);
                        if(intVectorType != (int)CHECKOUT_TYPE.MOVE_DOC)
                        {
                            // Only links to the listed document types trigger the markup check on
                            // the released document.
                            if (dtResult.Select("LINK_DOC_TYPE IN (75, 76, 77, 78, 79)").Length > 0)
                            {
                                List<int> enObjList = new List<int>();
                                enObjList.Add(intDocId);
                                bool isNotMaster = false;
                                // The markup check runs only for the revise, replace and sent-back
                                // operations listed here. int.Parse throws on a non-numeric
                                // LINK_OBJECT_ID, which the catch turns into FAIL. If
                                // CheckReleasedDocHasMarkups does not return SUCCESS, isNotMaster
                                // is ignored.
                                if (enObjList != null && enObjList.Count > 0 && (intVectorType == (int)CEnumerator.CHECKOUT_TYPE.NEW_REV || intVectorType == (int)CEnumerator.CHECKOUT_TYPE.UPLOAD_REPLACE || intVectorType == (int)CEnumerator.CHECKOUT_TYPE.GENERAL_REV || intVectorType == (int)CEnumerator.CHECKOUT_TYPE.UPLOAD_REPLACE_WITH_COMMENTS || intVectorType == (int)CEnumerator.CHECKOUT_TYPE.REVISE_RELEASED_DOC_ON_COMMENTS || intVectorType == (int)CEnumerator.CHECKOUT_TYPE.SENT_BACK) && CheckReleasedDocHasMarkups(int.Parse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString()), ref isNotMaster) == ReturnCode.SUCCESS)
                                {
                                    // Revision is refused when the linked released document is not
                                    // the master.
                                    if (isNotMaster)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BASIC, CMsgManager.Messages.REVISION_IS_NOT_ALLOWED));
                                        blnValid = false;
                                        return enReturn;
                                    }
                                }
                            }
                            
                        }
                        else
                        {
                            // Under MOVE_DOC the secondary-embed right is checked on the linked
                            // object, and the markup test is skipped.
                            int.TryParse(oDsExt.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intOrderId);
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intOrderId, CEnumerator.Document.Security.DOCUMENT_MAINTENANCE_DOCUMENTS_SECONDARY_EMBED, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                            {
                                blnValid = false;
                            }
                                
                        }
                    }
                }

                else if (enDocType == DocumentType.PWBLCARD)
                {
                    // PWBLCARD reads the creator-only setting first. A failed read stops the call
                    // with ERROR_DOCUMENT_CONFIG.
                    if (oDBManager.GetFieldValue<int>("CONFIG_DOC", "ONLY_CREATOR_CAN_MODIFY_ATTACHMENT", ref intUploadToVault, null) == ReturnCode.FAIL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.ERROR_DOCUMENT_CONFIG));
                        blnValid = false;
                        return enReturn;
                    }

                    oLstAttach = new List<string>();
                    oLstAttach.Add(intDocId.ToString());
                    oLstSQL = new List<string>();
                    oLstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, CSQLManager.Queries.GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT, oLstAttach), "LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,CREATED_BY"));
                    oDsLink = oDBManager.GetData(oLstSQL, false);

                    if (oDsLink == null || oDsLink.Tables.Count < 1 || oDsLink.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, CMsgManager.Messages.PROGRAM_FAILURE));
                        blnValid = false;
                        return enReturn;
                    }

                    // The linked document id is the target of both rights in this branch.
                    int.TryParse(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out intFromOrderID);
                    // In creator-only mode the creator needs no extra right, and a non-creator is
                    // checked only when the linked revision has no DOC_INFO row.
                    if (intUploadToVault == 1)
                    {
                        if (!moBaton.msLoginName.Equals(oDsLink.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                        {
                            oDsExt = new DataSet();
                            CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                            CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                            iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);

                            if (iMapCount <= 0)
                            {
                                if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    blnValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside creator-only mode an existing linked revision needs
                        // DOCUMENT_PWBLCARD_UPDATE on the linked document. A missing one needs the
                        // submittal-remove right on LINK_OBJECT_ID.
                        oDsExt = new DataSet();
                        CSQLManager.MakeParm(ref oDsExt, "IDOC_ID", DataTypes.INTEGER, intFromOrderID.ToString());
                        CSQLManager.MakeParm(ref oDsExt, "INT_REV_NO", DataTypes.INTEGER, oDsLink.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString());
                        iMapCount = oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsExt);
                        if (iMapCount <= 0)
                        {
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, Convert.ToInt32(oDsLink.Tables[0].Rows[0]["LINK_OBJECT_ID"]), CEnumerator.Document.Security.DOCUMENT_CONTROL_SUBMITTAL_DOC_REMOVE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                            {
                                blnValid = false;
                            }
                        }
                        else
                        {
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.DOC, intFromOrderID, CEnumerator.Document.Security.DOCUMENT_PWBLCARD_UPDATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                            {
                                blnValid = false;
                            }
                        }
                    }



                }

                // Success requires that no check above cleared blnValid.
                if (blnValid)
                {
                    // Reached only when no check cleared blnValid and no early return fired.
                    enReturn = CEnumerator.ReturnCode.SUCCESS;
                }

                // Returning from inside the try still runs the finally block before the value
                // reaches the caller.
                return enReturn;
            }
            catch (Exception exn)
            {
                // Any exception becomes FAIL, with the exception text added as a message. The
                // return after finally then delivers the result.
                enReturn = CEnumerator.ReturnCode.FAIL;
                strErrColumns = null;
                strErrColumns = new List<string>();
                strErrColumns.Add(exn.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, CMsgManager.Messages.DOCUMENTS_EXCEPTION, strErrColumns));
            }
            finally
            {
                // Exit diagnosis runs on every path, including early returns.
                oDg.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // The finally block only drops references and empties strings. Nothing here
                // changes enReturn, so the result set in the try or catch is what the caller
                // receives.
                oDg = null;
                strErrColumns = null;
                oLstAttach = null;
                oLstSQL = null;
                oDt = null;
                strWrenchDrivePath = string.Empty;
                oCSecurity = null;
                oDsDocStatus = null;
                oDsExt = null;
                oDsLink = null;
                strDefFileExt = string.Empty;
                oDBManager = null;
                oDsDocDetail = null;
                oDsDataAvailCheck = null;
                oLstFileId = null;
            }
            // Reached only after the catch has run, because every path through the try ends in a
            // return inside it.
            return enReturn;
        }

    }
}
