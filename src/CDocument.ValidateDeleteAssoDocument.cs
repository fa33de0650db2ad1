/*
 * Decides whether the current user may delete one document association, named by ASSO_ID in the
 * first row of the first input table, and returns Success or Failure with messages left on
 * moBaton. After a field check, it reads the association row, checks modify rights on the linked
 * document, and reads a config flag and the document's GENO_KEY. It then picks a permission path
 * from the flag, the association type, group-1 membership and creatorship. Next come the checkout,
 * default-PDF and live comment session checks. Most failures only clear lbResult, so several
 * messages can pile up, while a few failed lookups return at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_MessageBank;
using System.Web;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Validation

        /// <summary>
        /// Expects at least one table whose first row has an ASSO_ID column. The result is Failure
        /// on every path unless all checks pass and the last statement of the try sets Success.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDeleteAssoDocument(DataSet oDsnput)
        {
            // Created before the try, so the finally block always has an object on which to log
            // the end trigger, including after early returns and exceptions.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            CSecurity oSecurity = null;
            // Every CheckSecurity call overwrites this value, and each path then compares it only
            // against ReadWrite. Read or NoAccess both count as refusal.
            CEnumerator.SecurityAccess oSecAccess = CEnumerator.SecurityAccess.NoAccess;
            // Starts as Failure. Each early return hands back this value unchanged, so only the
            // final lbResult test can turn it into Success.
            CEnumerator.ReturnCode lnResult = CEnumerator.ReturnCode.Failure;
            List<string> lcSQLStrings = null;
            List<string> lcSQLStrings1 = null;
            List<string> lcSQLstr = null;
            DataSet idsAssoDocnfo = null;
            DataSet idsFileCheckStatus = null;
            DataSet lParms = null;
            int lnSourceDocumentID = 0;
            // The -1 sentinels do not survive parsing: Int32.TryParse writes 0 to its out argument
            // whenever the text cannot be parsed, including an empty string from a DBNull value.
            int lnAssoId = -1;
            int lnFileId = -1;
            int lnCreatorAccountId = -1;
            int lnAssoType = -1;
            int lnrevno = -1;
            int lnverno = -1;
            // Each failed permission or state check sets this to false and lets the method go on.
            // This lets later checks still add their own messages before the single decision at
            // the end.
            bool lbResult = true;
            int lnGeno = -1;
            // Holds the ONLY_CREATOR_CAN_MODIFY_ATTACHMENT config value first. The type-4 paths
            // later overwrite it with DOC_STATUS. The config value is tested only once, before any
            // overwrite, so the reuse does not change which branch runs.
            int lnDocStatus = -1;
            DataRow[] dr = null;
            // Filled by CheckLiveCommentSessionExists through its ref argument. True means a
            // comment session is open on one of the association's files.
            Boolean lbResultX = false;
            List<Int32> lcFileIds = new List<int>();
            DataSet dsFileIds = new DataSet();
            // Compared against CEnumerator.Document.DefaultPDF.G_DEFAULT to decide whether the
            // default-association hand-over rule applies.
            int lnIsDefaultAsso = 0;
            String fileType = String.Empty;
            try
            {
                // Pairs with the BIZ_LOGIC_END trigger in the finally block.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_LOGIC_START);
                // This manager serves every read up to the default-association block, which
                // replaces it with a new instance.
                oDBManager = new CDBManager(ref moBaton);

                // TryParse leaves 0 on a missing or non-numeric ASSO_ID, so the check below
                // rejects it. Indexing Tables[0].Rows[0] throws if the input is empty, and that
                // exception is caught below as a generic failure.
                Int32.TryParse(oDsnput.Tables[0].Rows[0]["ASSO_ID"].ToString(), out lnAssoId);

                // Catches both a failed parse, which leaves 0, and negative ids, before any
                // database work is done. Example: ASSO_ID "abc" gives 0 and ends here with message
                // 2.
                if (lnAssoId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 2, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                    // Returns Failure straight away; the finally block still logs the end
                    // diagnosis.
                    return lnResult;
                }

                // Field-level validation runs only after the id is known to be positive. Its
                // messages are added by that call, so none is added here.
                if (ValidateDataDeleteAssoDocument(oDsnput) != CEnumerator.ReturnCode.Success)
                {
                    // Returns Failure with nothing added here. Any explanation has to come from
                    // ValidateDataDeleteAssoDocument itself.
                    return lnResult;
                }

                lcSQLStrings = new List<string>();
                lcSQLStrings1 = new List<string>();
                // The association id is the only parameter substituted into SQL template 229.
                lcSQLStrings1.Add(lnAssoId.ToString());
                // Only the named columns are kept. Every later read of the association row expects
                // these column names.
                lcSQLStrings.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENTDETAILS, 229, lcSQLStrings1), "DOC_ID_ASSO,ASSOCIATION_TYPE,LINK_OBJECT_ID,FILE_ID,CREATED_BY,LINK_OBJECT_INT_REV_NO,LINK_OBJECT_VER_NO,IS_DEFAULT"));

                // The list holds a single statement, so the association data is expected in
                // Tables[0], and only its first row is read below.
                idsAssoDocnfo = oDBManager.GetData(lcSQLStrings, false);
                // A null result, no tables, or no rows all mean the association does not exist.
                // Validation returns Failure with message 19.
                if ((idsAssoDocnfo == null) || (idsAssoDocnfo.Tables.Count < 1) || (idsAssoDocnfo.Tables[0].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 19, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);

                    return lnResult;
                }
                // LINK_OBJECT_ID becomes the source document id used by every later permission
                // check and DOC_INFO lookup. A value that does not parse leaves 0.
                Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out lnSourceDocumentID);
                Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["ASSOCIATION_TYPE"].ToString(), out lnAssoType);
                // The revision number is paired with the document id in each DOC_INFO lookup, and
                // it is passed to the modify check and the default-association query together with
                // the version number.
                Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out lnrevno);
                Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(), out lnverno);
                // DOC_ID_ASSO is stored in lnCreatorAccountId and used as the object id for the
                // type-1 link permission.
                Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["DOC_ID_ASSO"].ToString(), out lnCreatorAccountId);
                // IS_DEFAULT parses to 0 when it is null or not numeric, and that value is then
                // compared against G_DEFAULT below.
                Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["IS_DEFAULT"].ToString(), out lnIsDefaultAsso);

                //Check Modify Documents by Model
                if (!CanUserDoThisOperation(lnSourceDocumentID, moBaton.msLoginName, CEnumerator.Document.Operations.MODIFY_DOCUMENTS, lnrevno, lnverno))
                {
                    lbResult = false;
                }

                //Check if the Attachments can be edited by only Creator
                if (oDBManager.GetFieldValue<Int32>("CONFIG_DOC", "ONLY_CREATOR_CAN_MODIFY_ATTACHMENT", ref lnDocStatus, null) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 259, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                    return lnResult;
                }

                lcSQLstr = new List<string>();
                lParms = new DataSet();
                // The parameter set filters DOC_INFO on both document id and revision, so GENO_KEY
                // comes from the row for that exact revision.
                CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // GENO_KEY for this document and revision is needed by the
                // DP_LEVEL_STAGE_RES_DOC_TYPES lookups further down. A failed read stops
                // validation with Failure.
                if (oDBManager.GetFieldValue<Int32>("DOC_INFO", "GENO_KEY", ref lnGeno, lParms) == CEnumerator.ReturnCode.Failure)
                {
                    // Without GENO_KEY the workflow doc-type lookups cannot be built, so the
                    // method returns Failure with message 258.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 258, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                    return lnResult;
                }
                // A fresh DataSet is used so that the ORDER_ID read filters on IDOC_ID alone,
                // without the revision parameter left from the GENO_KEY read.
                lParms = new DataSet();
                CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                int orderid = 0;
                // ORDER_ID is read here, but its return code is not checked.
                oDBManager.GetFieldValue<Int32>("DOC_INFO", "ORDER_ID", ref orderid, lParms);

                #region Security Assignment
                // Config flag is 1. Association types 6, 0 and 1 are restricted to the creator.
                // Every other type goes through the group-1 membership or creator test.
                if (lnDocStatus == 1)
                {
                    // Types 6, 0 and 1 follow the creator-only rule. Every other type, such as 4,
                    // goes to the group-1 and creator test in the else branch.
                    if (lnAssoType == 6 || lnAssoType == 0 || lnAssoType == 1)
                    {
                        //Uploaded document should be deleted by only document creator
                        if (!moBaton.msLoginName.Equals(idsAssoDocnfo.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                        {
                            // A non-creator is refused here without any permission lookup. Each
                            // type adds message 254 with its own ORDER_AND_DENT text (329, 332 or
                            // 330) as the parameter.
                            if (lnAssoType == 6)
                            {
                                lcSQLStrings1 = new List<string>();
                                // The cast assumes GetMessage returns a string for the
                                // ORDER_AND_DENT entry, which is then used as the single parameter
                                // of message 254.
                                lcSQLStrings1.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.ORDER_AND_DENT, 329, null));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM, 254, lcSQLStrings1), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                                lbResult = false;
                            }
                            else if (lnAssoType == 0)
                            {
                                lcSQLStrings1 = new List<string>();
                                lcSQLStrings1.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.ORDER_AND_DENT, 332, null));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM, 254, lcSQLStrings1), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                                lbResult = false;
                            }
                            else if (lnAssoType == 1)
                            {
                                lcSQLStrings1 = new List<string>();
                                lcSQLStrings1.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.ORDER_AND_DENT, 330, null));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM, 254, lcSQLStrings1), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                                lbResult = false;
                            }
                        }
                        else
                        {
                            // CSecurity is created only on the paths that call CheckSecurity.
                            oSecurity = new CSecurity(ref moBaton);

                            lParms = new DataSet();
                            CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The same document and revision filter is used here to ask whether
                            // DOC_INFO has a row for this revision.
                            CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // A row count of zero or less means DOC_INFO has no row for this
                            // document and revision. In that case the user must also hold
                            // DELETE_ATTACH_FILES_NEW. That result can only clear lbResult; the
                            // type-specific check below still runs and overwrites oSecAccess.
                            if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", lParms) <= 0)
                            {
                                // The DELETE_ATTACH_FILES_NEW check stands on its own: it can
                                // clear lbResult, but it cannot grant anything, because oSecAccess
                                // is reassigned by the type-specific check that follows.
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ATTACH_FILES_NEW
                                                                                , moBaton.msLoginName
                                                                                , false);
                                if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                                {
                                    lbResult = false;
                                }
                            }
                            // Each creator-only type maps to its own permission: 6 to
                            // DELETE_SO_ASSO_DOC, 0 to DELETE_ARF_ASSO_DOC and 1 to
                            // DELETE_ASSO_DOC_LINK.
                            if (lnAssoType == 6)
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_SO_ASSO_DOC
                                                                                , moBaton.msLoginName
                                                                                , false);
                            }
                            else if (lnAssoType == 0)
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ARF_ASSO_DOC
                                                                                , moBaton.msLoginName
                                                                                , false);
                            }
                            else if (lnAssoType == 1)
                            {
                                // For type 1, the security check runs against the value read from
                                // DOC_ID_ASSO rather than against the source document id.
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnCreatorAccountId
                                                                                , CEnumerator.Document.Security.DELETE_ASSO_DOC_LINK
                                                                                , moBaton.msLoginName
                                                                                , false);
                            }

                            // One test covers whichever permission was checked above. Example: the
                            // creator of a type-0 association who gets Read for
                            // DELETE_ARF_ASSO_DOC ends with lbResult false.
                            if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                            {
                                lbResult = false;
                            }
                        }
                    }
                    else
                    {
                        // Flag is 1 and the type is not 6, 0 or 1. Rights depend on group-1
                        // membership and on whether the user created the association.
                        oSecurity = new CSecurity(ref moBaton);

                        lParms = new DataSet();
                        CSQLManager.MakeParm(ref lParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Counts USERS_IN_GROUP rows for this login with group code 1. A positive
                        // count means the user belongs to that group.
                        CSQLManager.MakeParm(ref lParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, "1", CEnumerator.DBManager.DBOperators.Equal);
                        // This test passes only when the user is outside group code 1 and is also
                        // not the creator. Such users get the full permission checks. Group
                        // members and the creator take the lighter path in the else branch.
                        if (oDBManager.GetRowCount("USERS_IN_GROUP", "GROUP_CODE", lParms) <= 0 && !moBaton.msLoginName.Equals(idsAssoDocnfo.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                        {
                            lParms = new DataSet();
                            CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // This is the same DOC_INFO existence test as on the creator path. A
                            // missing revision row adds the DELETE_ATTACH_FILES_NEW requirement.
                            if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", lParms) <= 0)
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ATTACH_FILES_NEW
                                                                                , moBaton.msLoginName
                                                                                , false);
                                if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                                {
                                    lbResult = false;
                                }
                            }
                            // Type 4 picks its permission from the document's current status
                            // instead of from a fixed per-type permission.
                            if (lnAssoType == 4)
                            {
                                lParms = new DataSet();
                                CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The return code of this read is not checked. From here on,
                                // lnDocStatus holds the document status and no longer the config
                                // flag.
                                oDBManager.GetFieldValue<Int32>("DOC_INFO", "DOC_STATUS", ref lnDocStatus, lParms);

                                // Status 1 uses the approved-state permission. The login "ADMIN"
                                // is matched without regard to case and always uses the check-in
                                // permission instead.
                                if (lnDocStatus == 1 && !(moBaton.msLoginName.ToUpper().Equals("ADMIN")))    // 1 - Approved
                                {
                                    oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                             , lnSourceDocumentID
                                                                             , CEnumerator.Document.Security.DELETE_ATTACH_FILES_APPROVED
                                                                             , moBaton.msLoginName
                                                                             , false);
                                }
                                else
                                {
                                    oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ATTACH_FILES_CHECK_IN
                                                                                , moBaton.msLoginName
                                                                                , false);
                                }
                            }
                            else
                            {
                                // Every type other than 4 on this path needs DELETE_ASSO_DOC.
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ASSO_DOC
                                                                                , moBaton.msLoginName
                                                                                , false);
                            }

                            // One ReadWrite test covers whichever of the status-based or generic
                            // permissions was just checked.
                            if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                            {
                                lbResult = false;
                            }
                        }
                        else
                        {
                            // Members of group 1 and the creator are checked for type 4 only.
                            // Every other type is granted ReadWrite outright.
                            if (lnAssoType == 4)
                            {
                                lParms = new DataSet();
                                CSQLManager.MakeParm(ref lParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, lnGeno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // Doc type 8 is the value looked up for type-4 associations within
                                // this workflow generation.
                                CSQLManager.MakeParm(ref lParms, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, "8", CEnumerator.DBManager.DBOperators.Equal);
                                // This asks whether the workflow generation (GENO_KEY) lists doc
                                // type 8 as a required result type. If it does, the status-based
                                // approved or check-in permission applies. If it does not, only
                                // status 4 needs a permission.
                                if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", lParms) > 0)
                                {
                                    lParms = new DataSet();
                                    CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    // The status is read again for this document and revision
                                    // before the approved-or-check-in choice.
                                    oDBManager.GetFieldValue<Int32>("DOC_INFO", "DOC_STATUS", ref lnDocStatus, lParms);

                                    if (lnDocStatus == 1 && !(moBaton.msLoginName.ToUpper().Equals("ADMIN")))    // 1 - Approved
                                    {
                                        oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                 , lnSourceDocumentID
                                                                                 , CEnumerator.Document.Security.DELETE_ATTACH_FILES_APPROVED
                                                                                 , moBaton.msLoginName
                                                                                 , false);
                                    }
                                    else
                                    {
                                        oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                    , lnSourceDocumentID
                                                                                    , CEnumerator.Document.Security.DELETE_ATTACH_FILES_CHECK_IN
                                                                                    , moBaton.msLoginName
                                                                                    , false);
                                    }
                                }
                                else
                                {
                                    // Doc type 8 is not listed for the workflow, so only the
                                    // returned status (4) still needs a permission.
                                    lParms = new DataSet();
                                    CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    oDBManager.GetFieldValue<Int32>("DOC_INFO", "DOC_STATUS", ref lnDocStatus, lParms);

                                    // Status 4 requires DELETE_ATTACH_FILES_RETURNED. Every other
                                    // status is allowed without a permission check.
                                    if (lnDocStatus == 4)
                                    {
                                        oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                    , lnSourceDocumentID
                                                                                    , CEnumerator.Document.Security.DELETE_ATTACH_FILES_RETURNED
                                                                                    , moBaton.msLoginName
                                                                                    , false);
                                        if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                                        {
                                            lbResult = false;
                                        }
                                    }
                                    else
                                    {
                                        // Setting ReadWrite directly makes the shared test below
                                        // pass for every status except 4.
                                        oSecAccess = CEnumerator.SecurityAccess.ReadWrite;
                                    }
                                }
                            }
                            else
                            {
                                // Group-1 members and creators get ReadWrite for every type except
                                // 4, without a CheckSecurity call.
                                oSecAccess = CEnumerator.SecurityAccess.ReadWrite;
                            }

                            // This is reached on every branch above. It matters when a
                            // status-based check returned something other than ReadWrite.
                            if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                            {
                                lbResult = false;
                            }
                        }
                    }
                }
                else if (lnAssoType == 1)
                {
                    // When the flag is not 1, type 1 skips both the creator test and the group
                    // test. Only DELETE_ASSO_DOC_LINK on the DOC_ID_ASSO value decides.
                    oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                    , lnCreatorAccountId
                                                                    , CEnumerator.Document.Security.DELETE_ASSO_DOC_LINK
                                                                    , moBaton.msLoginName
                                                                    , false) != CEnumerator.SecurityAccess.ReadWrite)
                    {
                        lbResult = false;
                    }
                }
                else
                {
                    // Flag is not 1 and the type is not 1. The group-1 and creator split decides
                    // the path, and types 6 and 0 are not limited to the creator.
                    lParms = new DataSet();
                    CSQLManager.MakeParm(ref lParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref lParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, "1", CEnumerator.DBManager.DBOperators.Equal);
                    // This is the same group-1 and creator gate as in the flag-1 branch. Here,
                    // though, types 6 and 0 are not limited to the creator.
                    if (oDBManager.GetRowCount("USERS_IN_GROUP", "GROUP_CODE", lParms) <= 0 && !moBaton.msLoginName.Equals(idsAssoDocnfo.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                    {
                        oSecurity = new CSecurity(ref moBaton);

                        lParms = new DataSet();
                        CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // As on the other paths, a missing DOC_INFO row for this revision adds the
                        // DELETE_ATTACH_FILES_NEW requirement before the type-specific permission.
                        if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", lParms) <= 0)
                        {
                            oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                            , lnSourceDocumentID
                                                                            , CEnumerator.Document.Security.DELETE_ATTACH_FILES_NEW
                                                                            , moBaton.msLoginName
                                                                            , false);
                            if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                            {
                                lbResult = false;
                            }
                        }
                        // Type 1 never reaches this chain, because the branch above has already
                        // caught it. So type 1 cannot fall through to DELETE_ASSO_DOC.
                        if (lnAssoType == 6)
                        {
                            oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                            , lnSourceDocumentID
                                                                            , CEnumerator.Document.Security.DELETE_SO_ASSO_DOC
                                                                            , moBaton.msLoginName
                                                                            , false);
                        }
                        else if (lnAssoType == 0)
                        {
                            oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                            , lnSourceDocumentID
                                                                            , CEnumerator.Document.Security.DELETE_ARF_ASSO_DOC
                                                                            , moBaton.msLoginName
                                                                            , false);
                        }
                        else if (lnAssoType == 4)
                        {
                            lParms = new DataSet();
                            CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The status read fixes the permission for type 4: status 1 needs the
                            // approved permission, unless the login is ADMIN. Any other status
                            // needs the check-in permission.
                            oDBManager.GetFieldValue<Int32>("DOC_INFO", "DOC_STATUS", ref lnDocStatus, lParms);

                            if (lnDocStatus == 1 && !(moBaton.msLoginName.ToUpper().Equals("ADMIN")))    // 1 - Approved
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                         , lnSourceDocumentID
                                                                         , CEnumerator.Document.Security.DELETE_ATTACH_FILES_APPROVED
                                                                         , moBaton.msLoginName
                                                                         , false);
                            }
                            else
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                            , lnSourceDocumentID
                                                                            , CEnumerator.Document.Security.DELETE_ATTACH_FILES_CHECK_IN
                                                                            , moBaton.msLoginName
                                                                            , false);
                            }
                        }
                        else
                        {
                            // Types other than 6, 0 and 4 fall back to the generic DELETE_ASSO_DOC
                            // permission.
                            oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                            , lnSourceDocumentID
                                                                            , CEnumerator.Document.Security.DELETE_ASSO_DOC
                                                                            , moBaton.msLoginName
                                                                            , false);
                        }

                        // A refusal from any branch above clears lbResult; no message is added
                        // here.
                        if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                        {
                            lbResult = false;
                        }
                    }
                    else
                    {
                        // For group members or the creator, types 4, 6 and 0 need a permission
                        // only when the workflow generation lists the matching doc type (8, 6 or
                        // 47). Otherwise ReadWrite is granted.
                        oSecurity = new CSecurity(ref moBaton);

                        if (lnAssoType == 4)
                        {
                            lParms = new DataSet();
                            CSQLManager.MakeParm(ref lParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, lnGeno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // This is the same workflow lookup with doc type 8 as in the flag-1
                            // branch, keyed by the GENO_KEY read earlier.
                            CSQLManager.MakeParm(ref lParms, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, "8", CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", lParms) > 0)
                            {
                                lParms = new DataSet();
                                CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                oDBManager.GetFieldValue<Int32>("DOC_INFO", "DOC_STATUS", ref lnDocStatus, lParms);

                                if (lnDocStatus == 1 && !(moBaton.msLoginName.ToUpper().Equals("ADMIN")))    // 1 - Approved
                                {
                                    oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                             , lnSourceDocumentID
                                                                             , CEnumerator.Document.Security.DELETE_ATTACH_FILES_APPROVED
                                                                             , moBaton.msLoginName
                                                                             , false);
                                }
                                else
                                {
                                    oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ATTACH_FILES_CHECK_IN
                                                                                , moBaton.msLoginName
                                                                                , false);
                                }
                            }
                            else
                            {
                                lParms = new DataSet();
                                CSQLManager.MakeParm(ref lParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, lnSourceDocumentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref lParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, lnrevno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // Only status 4 needs a permission when doc type 8 is not listed.
                                // Other statuses are granted ReadWrite below.
                                oDBManager.GetFieldValue<Int32>("DOC_INFO", "DOC_STATUS", ref lnDocStatus, lParms);

                                if (lnDocStatus == 4)
                                {
                                    oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ATTACH_FILES_RETURNED
                                                                                , moBaton.msLoginName
                                                                                , false);
                                    if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                                    {
                                        lbResult = false;
                                    }
                                }
                                else
                                {
                                    oSecAccess = CEnumerator.SecurityAccess.ReadWrite;
                                }
                            }
                        }
                        else if (lnAssoType == 6)
                        {
                            lParms = new DataSet();
                            CSQLManager.MakeParm(ref lParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, lnGeno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // For type 6, the doc type looked up is 6. DELETE_SO_ASSO_DOC is
                            // checked only when the workflow generation lists it.
                            CSQLManager.MakeParm(ref lParms, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, "6", CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", lParms) > 0)
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_SO_ASSO_DOC
                                                                                , moBaton.msLoginName
                                                                                , false);
                            }
                            else
                            {
                                oSecAccess = CEnumerator.SecurityAccess.ReadWrite;
                            }
                        }
                        else if (lnAssoType == 0)
                        {
                            lParms = new DataSet();
                            CSQLManager.MakeParm(ref lParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, lnGeno.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // For type 0, the doc type looked up is 47, and it guards
                            // DELETE_ARF_ASSO_DOC in the same way.
                            CSQLManager.MakeParm(ref lParms, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, "47", CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", lParms) > 0)
                            {
                                oSecAccess = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT_DETAIL
                                                                                , lnSourceDocumentID
                                                                                , CEnumerator.Document.Security.DELETE_ARF_ASSO_DOC
                                                                                , moBaton.msLoginName
                                                                                , false);
                            }
                            else
                            {
                                oSecAccess = CEnumerator.SecurityAccess.ReadWrite;
                            }
                        }
                        else
                        {
                            // Any other type, such as 2, needs no permission from group-1 members
                            // or the creator.
                            oSecAccess = CEnumerator.SecurityAccess.ReadWrite;
                        }

                        // Only a CheckSecurity result from the type 4, 6 or 0 branches can fail
                        // this test; the directly assigned ReadWrite values always pass it.
                        if (oSecAccess != CEnumerator.SecurityAccess.ReadWrite)
                        {
                            lbResult = false;
                        }
                    }
                }
                #endregion

                // A checked-out file blocks the delete. Validation does not stop here, so the
                // default-PDF and live-session checks still add their messages.
                System.Int32.TryParse(idsAssoDocnfo.Tables[0].Rows[0]["FILE_ID"].ToString(), out lnFileId);
                // A FILE_ID that does not parse leaves 0, and that value is passed to
                // IsFileCheckedOut. A checked-out file adds message 26.
                if (IsFileCheckedOut(lnFileId, ref idsFileCheckStatus))
                {
                    lbResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 26, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                }

                // A default association may only be removed when exactly one other suitable PDF,
                // or no other association at all, remains for the same document, revision and
                // version.
                if (lnIsDefaultAsso == (Int32)CEnumerator.Document.DefaultPDF.G_DEFAULT)
                {
                    DataSet checkAssociations = new DataSet();
                    List<string> lcSQLDefaultAssoCheck = new List<string>();
                    // A fresh manager is built here, and the later file-id query also runs on this
                    // one.
                    oDBManager = new CDBManager(ref moBaton);

                    List<string> lsAssoId = new List<string>();
                    // The three values are added in the order document id, revision, version, to
                    // fill the GET_DEFAULTASSORELTD_DOCNFO template.
                    lsAssoId.Add(lnSourceDocumentID.ToString());
                    lsAssoId.Add(lnrevno.ToString());
                    lsAssoId.Add(lnverno.ToString());
                    lcSQLDefaultAssoCheck.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENTDETAILS, (Int32)(CEnumerator.Document.SQLQueries.GET_DEFAULTASSORELTD_DOCNFO), lsAssoId));
                    checkAssociations = oDBManager.GetData(lcSQLDefaultAssoCheck, false);
                    // When the query returns no rows, the default rule adds no message and does
                    // not change lbResult.
                    if ((checkAssociations != null) && (checkAssociations.Tables.Count > 0) && (checkAssociations.Tables[0].Rows.Count > 0))
                    {
                        dr = null;
                        // Rows other than the association being deleted are the candidates left to
                        // carry the default PDF role once this one is gone. With zero others there
                        // is nothing to hand over and the check passes. With exactly one, it must
                        // be a PDF. With two or more, the delete is refused.
                        dr = checkAssociations.Tables[0].Select("ASSO_ID <> " + lnAssoId);
                        //only one required
                        if ((dr != null) && (dr.Length == 0))
                        {
                        }
                        else if ((dr != null) && (dr.Length == 1))
                        {
                            lParms = new DataSet();
                            // The remaining association's FILE_ID keys the FILE_INDEX lookup for
                            // its file type.
                            CSQLManager.MakeParm(ref lParms, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, dr[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The file type comes from FILE_INDEX by the remaining association's
                            // FILE_ID. If that lookup fails, the method returns at once with
                            // Failure.
                            if (oDBManager.GetFieldValue<String>("FILE_INDEX", "FILE_TYPE", ref fileType, lParms) == CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 313, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                                // Returns Failure at once, so the live comment session check below
                                // does not run.
                                return lnResult;
                            }
                            // The comparison ignores case, so ".pdf" and ".PDF" are both accepted.
                            // Any other type blocks the delete and returns immediately.
                            if (fileType.ToUpper() != ".PDF")
                            {
                                lbResult = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 496, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                                // Returns Failure at once, before the live comment session check.
                                return lnResult;
                            }
                        }
                        else if ((dr != null) && (dr.Length > 1))
                        {
                            // More than one other association leaves the choice of a new default
                            // open, so the delete is refused without looking up file types.
                            lbResult = false;
                            // Unlike the single-row case, this does not return, so the live
                            // comment session check below still runs.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 496, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
                        }
                    }
                }

                lcSQLStrings1 = new List<string>();
                lcSQLStrings = new List<string>();
                // The association id is the only parameter for SQL template 77, and FilterFields
                // then keeps only FILE_ID and ASSOCIATION_TYPE.
                lcSQLStrings1.Add(lnAssoId.ToString());
                dsFileIds = new DataSet();
                // All file ids under this association are gathered, so that a live comment session
                // on any of them blocks the delete.
                lcSQLStrings.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENTDETAILS, 77, lcSQLStrings1), "FILE_ID,ASSOCIATION_TYPE"));

                // When the default-association block ran, this uses the manager created there.
                // Otherwise it uses the one created at the start.
                dsFileIds = oDBManager.GetData(lcSQLStrings, false);
                if ((dsFileIds != null) && (dsFileIds.Tables.Count > 0) && (dsFileIds.Tables[0].Rows.Count > 0))
                {
                    // The empty list is replaced straight away by the projected and de-duplicated
                    // ids.
                    lcFileIds = new List<int>();
                    // Field<Int32> throws when FILE_ID is null. Distinct keeps each file id only
                    // once before the session lookup.
                    lcFileIds = (from x in dsFileIds.Tables[0].AsEnumerable()
                                 select x.Field<Int32>("FILE_ID")).Distinct().ToList();

                    // The delete is refused either when the session lookup itself fails or when it
                    // reports a live session.
                    if ((lcFileIds != null && lcFileIds.Count > 0) && (CheckLiveCommentSessionExists(lcFileIds, ref lbResultX, false) == CEnumerator.ReturnCode.Failure || lbResultX == true))
                    {
                        // This only clears lbResult; no message is added here for a live session
                        // or a failed lookup.
                        lbResult = false;
                    }
                }
                else
                {
                    // An association with no file rows is treated as not deletable.
                    lbResult = false;
                }

                // Success is returned only when no check cleared lbResult. Every other outcome
                // leaves the initial Failure.
                if (lbResult)
                    lnResult = CEnumerator.ReturnCode.Success;

            }
            #region Catch and Finally

            catch (Exception exception)
            {
                // Any exception is reported with its message through message 1, and the method
                // returns Failure.
                lcSQLstr = new List<string>();
                // lnResult becomes Success only in the last statement of the try, so any exception
                // leaves it at Failure.
                lcSQLstr.Add(exception.Message);
                // Message 1 of DOCUMENTDETAILS is given the exception text as its single
                // parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTDETAILS, 1, lcSQLstr), "", -1, -1, "", Convert.ToInt32(CEnumerator.ObjectID.SYS_MODULE_LIST), null);
            }
            finally
            {
                // Clearing these locals does not affect the return value, which is a value held in
                // lnResult.
                oSecurity = null;
                // The end diagnosis is logged on every path, including the early returns.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_LOGIC_END);
                oDiagnostic = null;
                oDBManager = null;
                idsAssoDocnfo = null;
                idsFileCheckStatus = null;
                lParms = null;
                lcSQLstr = null;
                lcSQLStrings = null;
                lcSQLStrings1 = null;
                lcSQLstr = null;
                lParms = null;
                dr = null;
                lcFileIds = null;
                dsFileIds = null;
            }
            #endregion

            // Reached after normal completion or a caught exception; the early returns inside the
            // try hand back Failure directly.
            return lnResult;
        }

        #endregion
    }
}
