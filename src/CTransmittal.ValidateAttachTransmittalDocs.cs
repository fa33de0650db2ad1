/*
 * Checks whether the documents listed in an input DataSet may be attached to an existing
 * transmittal, and reports the outcome both as a return code and as messages on moBaton.
 * Structural checks run first and return at once on failure: the input shape, repeated document
 * ids, the transmittal's category and project, and whether every document (new plus already
 * attached) fits that project. For check-in and withdrawn-released transmittals, each document
 * then goes through workflow, sign-off queue, continuous-material and earlier-transmittal checks.
 * Other categories only check whether the document is already on this transmittal. Per-document
 * failures accumulate instead of stopping the run, and each one becomes a row of a process-details
 * table that ends up in the input's PROCESS_DETAILS table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Returns EC_NO_ERRORS only when every check passed; any early return, any recorded
        /// document failure or an exception leaves the EC_FATAL_ERRORS default. It reads TRANS_ID,
        /// PROCESS_ID and the optional IS_LEGACY from the first INPUT_MAIN row only, and IDOC_ID
        /// from every INPUT_TRANS_DOC_DETAILS row. Besides the return code, it adds messages to
        /// moBaton and may add or extend a PROCESS_DETAILS table inside oDsInput, so a caller can
        /// read per-document errors from that table after a failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAttachTransmittalDocs(DataSet oDsInput)
        {
            CDiagnostics oDgsLocal = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CTools oCTools = null;
            CWorkflow oWF = null;
            // Starts as a failure and only the final success branch changes it, so every return
            // before that point reports EC_FATAL_ERRORS.
            CEnumerator.ReturnCode iRC = CEnumerator.ReturnCode.EC_FATAL_ERRORS;
            DataSet oDs = null;
            // OoDsTemp is filled by CWorkflow.IsActiveUser: the active-user branch reads
            // STAGE_TYPE and WF_TEAM_ID from its first table, and the inactive branch looks for a
            // PROCESS_DETAILS table in it whose error text is reused as the message.
            DataSet OoDsTemp = null;
            DataSet oDsTemp = null;
            DataSet oDsProcessTransDocs = null;
            DataSet oDsNcleusDetails = null;
            DataTable oDtProcessDetails = null;

            DataTable oDtNucleusIDOCIDs = null;
            DataRow[] oDrs = null;
            DataRow[] oDrProjectMissing = null;
            DataRow[] oDrProjectMatching = null;
            List<string> oParams = null;
            List<string> oMsgFlds = null;
            List<string> oMsgFlds1 = null;
            string sSql = string.Empty;
            string sDocNo = string.Empty;
            string sAction = string.Empty;
            string sIDOC_ID;
            int iIdoc_ID = 0;
            int iProcessID = 0;
            int iDocCategory = 0;
            int iQueueCount = 0;
            int iObjectID = 0;
            // Passed as the second parameter of the pending-queue query. For check-in, every
            // document that reaches that query has just set it to 1, because other stage types
            // leave the iteration with continue; for withdrawn-released it is reset to 0 before
            // each query.
            int iDocMissingCount = 0;
            int iTransID = 0;
            // Stays -1 until read from the transmittal; any value of zero or below takes the
            // no-project branch of the project check.
            int iProjectID = -1;
            // Cleared by any per-document failure; the loops keep running after that, so all
            // failing documents are reported in one call.
            bool bValidationSuccess = true;
            // These two flags record whether a document with a workflow (indirect) or without one
            // (direct) has been seen, across both loops. Once both are set, every later document
            // is rejected with TR_M007, whichever kind it is.
            bool bContainsIndirectSignoff = false;
            bool bContainsDirectSignoff = false;
            int iRefDocLegacy = 0;

            try
            {
                // The matching end trace sits in finally, so it is also logged for each early
                // return.
                oDgsLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DT_TRACE_FUNCTION_START);
                oCTools = new CTools(ref moBaton);

                // Requires at least two tables and a non-empty INPUT_MAIN; the other table read
                // below is INPUT_TRANS_DOC_DETAILS.
                if (oDsInput == null
                    || oDsInput.Tables.Count < 2
                    || !oDsInput.Tables.Contains(SubObjects.INPUT_MAIN)
                    || oDsInput.Tables[SubObjects.INPUT_MAIN].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        Modules.TRANSMITTAL_MST_MODULE,
                        (int)CEnumerator.TransmittalMessages.TR_M002_PASSING_EMPTY_INPUT_DETAILS,
                        null, 1), string.Empty);
                    return iRC;
                }

                // Any result other than Success stops here, and this method adds no message of its
                // own for that case.
                if (ValidateDataAttachTransmittalDocs(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iRC;
                }
                // IS_LEGACY is optional. int.TryParse leaves iRefDocLegacy at 0 when the value is
                // missing or not a number, so only an explicit non-zero integer skips the
                // ValidateTransmittalDocs call below and every workflow check in the per-document
                // loops.
                if (oDsInput.Tables[SubObjects.INPUT_MAIN].Columns.Contains("IS_LEGACY"))
                {
                    int.TryParse(oDsInput.Tables[SubObjects.INPUT_MAIN].Rows[0]["IS_LEGACY"].ToString(), out iRefDocLegacy);
                }

                // Only EC_FATAL_ERRORS counts as failure here, and it does not return: the flag is
                // cleared and the remaining checks still run so their messages are collected too.
                if (iRefDocLegacy == 0 && ValidateTransmittalDocs(oDsInput, CEnumerator.Transmittal.Operations.TRANSMITTAL_DOCUMENT) == CEnumerator.ReturnCode.EC_FATAL_ERRORS)
                {
                    bValidationSuccess = false;
                }

                oDB = new CDBManager(ref moBaton);

                // A missing or non-numeric value becomes 0 through TryParse and is then used as-is
                // in the lookups below.
                int.TryParse(oDsInput.Tables[SubObjects.INPUT_MAIN].Rows[0]["TRANS_ID"].ToString(), out iTransID);
                int.TryParse(oDsInput.Tables[SubObjects.INPUT_MAIN].Rows[0]["PROCESS_ID"].ToString(), out iProcessID);

                // Get the transmittal category.
                // Check if transmittal category is to be process for check in (D2NTransmittal) or process for supersede (Recall Emergency)

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.DTYPE_INT, iTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // Reads TRANS_CATEGORY for this transmittal into iDocCategory; that value selects
                // the per-document branch further down. Only EC_FATAL_ERRORS from the lookup
                // aborts.
                if (oDB.GetFieldValue(SQLParameters.TRANSMITTAL_MST.TABLE, "TRANS_CATEGORY", ref iDocCategory, oDs) == CEnumerator.ReturnCode.EC_FATAL_ERRORS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE, (int)CEnumerator.TransmittalMessages.TR_M026_NO_RECORDS_FOUND, null, 1), string.Empty);
                    return iRC;
                }
                // Rejects repeated ids in the input itself by comparing the row count with the
                // count of distinct IDOC_ID values. For example, input ids 5, 7, 5 give 3 rows but
                // 2 distinct values, so the call returns with TR_M016 before any document is
                // examined.
                if (oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].Rows.Count >
                    (new DataView(oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS])).ToTable(true, SQLParameters.TRANS_DOC_DET.IDOC_ID).Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                        (int)CEnumerator.TransmittalMessages.TR_M016_DUPLICATE_ADD_DOCUMENTS,
                        null, 1), string.Empty);
                    return iRC;
                }

                //check if same project's WF template
                oParams = new List<string>();
                oParams.Add(iTransID.ToString());
                // Loads the IDOC_ID values of documents the query returns for this TRANS_ID, so
                // the project check below covers those documents together with the new ones.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TRANSMITTAL_MST_MODULE,
                    Queries.BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_TRANS_DOCS, oParams),
                    SQLParameters.IDOC_MST.IDOC_ID);

                oDsNcleusDetails = new DataSet();
                oDsNcleusDetails = oDB.GetData(sSql, false);
                if (oDsNcleusDetails != null && oDsNcleusDetails.Tables.Count > 0
                    && oDsNcleusDetails.Tables[0].Rows.Count > 0)
                {
                    oDtNucleusIDOCIDs = new DataTable();
                    oDtNucleusIDOCIDs = oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].DefaultView.ToTable(false, SQLParameters.TRANS_DOC_DET.IDOC_ID);
                    // Merge appends the input ids to the fetched ids and Distinct removes
                    // overlaps. For example, fetched ids 10, 11 and input ids 11, 12 produce the
                    // list "10,11,12" used as the parameter of the next query.
                    oDsNcleusDetails.Tables[0].Merge(oDtNucleusIDOCIDs);

                    var distinct = oDsNcleusDetails.Tables[0].AsEnumerable()
                                        .Select(row => row.Field<int?>(SQLParameters.IDOC_MST.IDOC_ID))
                                        .Distinct()
                                        .ToArray();

                    sIDOC_ID = String.Join(",", distinct);
                }
                else
                {
                    // When the first query returns nothing, only the input ids form the list.
                    var distinct = oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].AsEnumerable()
                                    .Select(row => row.Field<int?>(SQLParameters.IDOC_MST.IDOC_ID))
                                    .Distinct()
                                    .ToArray();

                    sIDOC_ID = String.Join(",", distinct);
                }

                oParams = new List<string>();
                oParams.Add(sIDOC_ID);
                // Fetches each listed document with its ORDER_ID, which the project check compares
                // with the transmittal's project; an empty result aborts with MST_M019.
                sSql = CSQLManager.GetSQL(Modules.IDOC_MST_MODULE, Queries.IDOC_MST_QUERY_GROUP_DBQ_DOC_AND_PROJECT, oParams);
                oDsProcessTransDocs = new DataSet();
                oDsProcessTransDocs = oDB.GetData(sSql, false);

                if (oDsProcessTransDocs == null || oDsProcessTransDocs.Tables.Count < 1 || oDsProcessTransDocs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.IDOC_MST_MODULE, (int)CEnumerator.MSTMessages.MST_M019_NO_RECORDS_FOUND, null, 1), string.Empty);
                    return iRC;
                }

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.DTYPE_INT, iTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // Reads PROJECT_ID into iProjectID; a failed lookup returns, otherwise the value
                // picks one of the two project checks.
                if (oDB.GetFieldValue(SQLParameters.TRANSMITTAL_MST.TABLE, SQLParameters.TRANSMITTAL_MST.PROJECT_ID, ref iProjectID, oDs) == CEnumerator.ReturnCode.EC_FATAL_ERRORS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE, (int)CEnumerator.TransmittalMessages.TR_M026_NO_RECORDS_FOUND, null, 1), string.Empty);
                    return iRC;
                }
                if (iProjectID > 0)//if the transmittal has been created for project
                {
                    //Verify if there is proper mapping of all with the transmittal project ans project of documents being added
                    oDrProjectMatching = oDsProcessTransDocs.Tables[0].Select(SQLParameters.IDOC_MST.ORDER_ID + " =" + iProjectID.ToString() + " OR "
                       + SQLParameters.IDOC_MST.ORDER_ID + " = -2 " + " OR "
                       + SQLParameters.IDOC_MST.ORDER_ID + " = 0 OR "
                       + SQLParameters.IDOC_MST.ORDER_ID + " IS NULL");
                    // Every row must match the filter: the transmittal's project, -2, 0 or NULL.
                    // For example, with project 42 the ORDER_ID values 42, -2 and NULL pass, while
                    // a single row with 17 makes the counts differ and the call returns TR_M017.
                    if (oDsProcessTransDocs.Tables[0].Rows.Count != oDrProjectMatching.Length)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                            (int)CEnumerator.TransmittalMessages.TR_M017_PROJECT_MISMATCH,
                            null, 1), string.Empty);
                        return iRC;
                    }
                }
                else
                {
                    // A transmittal without a project accepts only documents whose ORDER_ID is -2;
                    // a row with any other value returns TR_M017.
                    oDrProjectMissing = oDsProcessTransDocs.Tables[0].Select("ORDER_ID <> -2");
                    if (oDrProjectMissing != null && oDrProjectMissing.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                            (int)CEnumerator.TransmittalMessages.TR_M017_PROJECT_MISMATCH,
                            null, 1), string.Empty);
                        return iRC;
                    }
                }


                // validate the input documents, whether they have been mapped with correct workflow
                // remove the transmittal documents from previous transmittals
                oDtProcessDetails = new DataTable();
                // Collects one row per recorded document failure; it is copied into oDsInput at
                // the end, or earlier inside the check-in stage checks.
                oDtProcessDetails = oCTools.CreateTableProcessDetails();
                // Only these two categories run the workflow, queue and earlier-transmittal
                // checks; every other category only checks, in the else branch, whether each
                // document is already on this transmittal.
                if (iDocCategory == (int)CEnumerator.Transmittal.TransmittalCategory.D2N_CHECK_IN ||
                    iDocCategory == (int)CEnumerator.Transmittal.TransmittalCategory.ROTW_WITHDRAWN_RELEASED)
                {
                    //check if the doc is part of any transmittal?THis is to replace in transmittal
                    oDsNcleusDetails = new DataSet();
                    oParams = new List<string>();
                    oParams.Add(iTransID.ToString());
                    oParams.Add(string.Empty);
                    // Fetches IDOC_ID and DOC_NO rows from the replace query for this TRANS_ID
                    // with an empty second parameter; their workflow kind seeds the two sign-off
                    // flags before the input documents are checked.
                    sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TRANSMITTAL_MST_MODULE,
                        Queries.BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_TRANS_DOCS_FOR_REPLACE, oParams),
                        SQLParameters.IDOC_MST.IDOC_ID + "," + SQLParameters.IDOC_MST.DOC_NO);
                    oDsNcleusDetails = oDB.GetData(sSql,false);
                    // Legacy references skip this seeding loop. Otherwise each returned document
                    // sets one flag, so a new document of the other kind is rejected in the second
                    // loop. For example, if a returned document has a workflow, a new document
                    // without one reaches the direct branch with bContainsIndirectSignoff already
                    // true.
                    if (iRefDocLegacy == 0 && oDsNcleusDetails != null && oDsNcleusDetails.Tables.Count > 0 && oDsNcleusDetails.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsNcleusDetails.Tables[0].Rows.Count; i++)
                        {
                            int.TryParse(oDsNcleusDetails.Tables[0].Rows[i][SQLParameters.IDOC_MST.IDOC_ID].ToString(), out iIdoc_ID);
                            sDocNo = oDsNcleusDetails.Tables[0].Rows[i][SQLParameters.IDOC_MST.DOC_NO].ToString();

                            oWF = new CWorkflow(ref moBaton);
                            // A true result counts as indirect sign-off, false as direct sign-off.
                            bool bHasWF = oWF.HasDirectOrIndirectWF(iIdoc_ID, CEnumerator.Objects.IDOC);
                            if (bHasWF)
                            {
                                bContainsIndirectSignoff = true;

                                if (bContainsDirectSignoff == true)
                                {
                                    bValidationSuccess = false;

                                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                        Modules.TRANSMITTAL_MST_MODULE,
                                                        (int)CEnumerator.TransmittalMessages.TR_M007_CONTAINS_BOTH_NON_WF_DOC,
                                                        null, 1), string.Empty);
                                    // sAction is still empty in this loop, so rows recorded here
                                    // carry no action text; the message passed is the one just
                                    // added, read back as the last entry of moBaton.Messages.
                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction, CEnumerator.Objects.IDOC, iIdoc_ID, 
                                        sDocNo,
                                        CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                        moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    continue;
                                }
                            }
                            else
                            {
                                bContainsDirectSignoff = true;
                                if (bContainsIndirectSignoff == true)
                                {
                                    bValidationSuccess = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                        Modules.TRANSMITTAL_MST_MODULE,
                                                        (int)CEnumerator.TransmittalMessages.TR_M007_CONTAINS_BOTH_NON_WF_DOC,
                                                        null, 1), string.Empty);
                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction, CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                        CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                        moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    continue;
                                }
                            }
                        }
                    }

                    // sDocNo keeps the previous document's number until this document's row is
                    // read. A document that does not exist is therefore recorded with an empty
                    // number.
                    for (int i = 0; i < oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].Rows.Count; i++)
                    {
                        // A non-numeric IDOC_ID becomes 0 and is looked up as such. Of the four
                        // columns filtered in the next query only DOC_NO is read below, and an
                        // empty result means the document does not exist.
                        int.TryParse(oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].Rows[i][SQLParameters.IDOC_MST.IDOC_ID].ToString(), out iIdoc_ID);
                        oParams = new List<string>();
                        oParams.Add(iIdoc_ID.ToString());
                        sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.IDOC_MST_MODULE,
                            Queries.IDOC_MST_QUERY_GROUP_DBQ_IDOC_MST_BY_DOCID, oParams),
                            SQLParameters.IDOC_MST.DOC_STATUS + ","
                            + SQLParameters.IDOC_MST.ORDER_ID + ","
                            + SQLParameters.IDOC_MST.DOC_NO + ","
                            + SQLParameters.IDOC_MST.IS_CHECKEDOUT);
                        oDsProcessTransDocs = oDB.GetData(sSql, false);
                        // Every process-details row recorded in this loop uses this action text.
                        sAction = "Attach Transmittal Document";
                        // A missing document is recorded and no further check runs for it, since
                        // the rest of the iteration lies in the else branch.
                        if (oDsProcessTransDocs == null || oDsProcessTransDocs.Tables.Count < 1 || oDsProcessTransDocs.Tables[0].Rows.Count < 1)
                        {
                            bValidationSuccess = false;
                            sDocNo = string.Empty;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.IDOC_MST_MODULE,
                                (int)CEnumerator.MSTMessages.MST_M079_DOCUMENT_DOESNOT_EXISTS,
                                null, 1), string.Empty);
                            oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                            CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                            moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        }
                        else//iff the document exists
                        {
                            // From here sDocNo holds this document's number for every row recorded
                            // below.
                            sDocNo = oDsProcessTransDocs.Tables[0].Rows[0][SQLParameters.IDOC_MST.DOC_NO].ToString();

                            oWF = new CWorkflow(ref moBaton);
                            // Get the direct sign off 

                            if (iRefDocLegacy == 0)
                            {
                                if (oWF.HasDirectOrIndirectWF(iIdoc_ID, CEnumerator.Objects.IDOC))
                                {
                                    // IsActiveUser is called with the current login name and fills
                                    // OoDsTemp; only the first row of its first table is read in
                                    // the active branch.
                                    if (oWF.IsActiveUser(iIdoc_ID, CEnumerator.Objects.IDOC, moBaton.msLoginName,
                                        ref OoDsTemp, false))
                                    {
                                        if (iDocCategory == (int)CEnumerator.Transmittal.TransmittalCategory.D2N_CHECK_IN)
                                        {
                                            // For check-in, a stage type other than one-signature
                                            // sign-off rejects the document: an alternative-user
                                            // stage whose WF_TEAM_ID is not "1" gives TR_M023, and
                                            // every other case gives TR_M003. Only a one-signature
                                            // stage goes on to the queue checks, with
                                            // iDocMissingCount set to 1.
                                            if (int.Parse(OoDsTemp.Tables[0].Rows[0][SQLParameters.WF_DEFINITION.STAGE_TYPE].ToString())
                                                != (int)CEnumerator.WorkFlow.StageTypes.STAGE_WITH_SIGN_OFF_ALLOWED_ONE_SIGNATURE)
                                            {
                                                if (int.Parse(OoDsTemp.Tables[0].Rows[0][SQLParameters.WF_DEFINITION.STAGE_TYPE].ToString())
                                                    == (int)CEnumerator.WorkFlow.StageTypes.STAGE_ALTERNATIVE_USER
                                                    && OoDsTemp.Tables[0].Rows[0][SQLParameters.USER_MST.WF_TEAM_ID].ToString()
                                                    != "1")
                                                {
                                                    bValidationSuccess = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                        (int)CEnumerator.TransmittalMessages.TR_M023_REVIEW_STAGE_NOT_PERFORMED,
                                                        null, 1), string.Empty);
                                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                        CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                    CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                    moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                                    // This branch copies the rows collected so far into
                                                    // oDsInput's PROCESS_DETAILS at once, merging when
                                                    // that table exists and otherwise adding
                                                    // oDtProcessDetails itself under that name, before
                                                    // skipping the document's remaining checks.
                                                    if (oDtProcessDetails != null && oDtProcessDetails.Rows.Count > 0)
                                                    {
                                                        if (oDsInput.Tables.Contains(SubObjects.PROCESS_DETAILS))
                                                        {
                                                            oDsInput.Tables[SubObjects.PROCESS_DETAILS].Merge(oDtProcessDetails);
                                                        }
                                                        else
                                                        {
                                                            oDtProcessDetails.TableName = SubObjects.PROCESS_DETAILS;
                                                            oDsInput.Tables.Add(oDtProcessDetails);
                                                        }
                                                    }
                                                    continue;
                                                }
                                                else
                                                {
                                                    bValidationSuccess = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                        (int)CEnumerator.TransmittalMessages.TR_M003_DOCUMENTS_NOT_IN_APPROVED_LIST,
                                                        null, 1), string.Empty);
                                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                        CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                    CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                    moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                                    if (oDtProcessDetails != null && oDtProcessDetails.Rows.Count > 0)
                                                    {
                                                        if (oDsInput.Tables.Contains(SubObjects.PROCESS_DETAILS))
                                                        {
                                                            oDsInput.Tables[SubObjects.PROCESS_DETAILS].Merge(oDtProcessDetails);
                                                        }
                                                        else
                                                        {
                                                            oDtProcessDetails.TableName = SubObjects.PROCESS_DETAILS;
                                                            oDsInput.Tables.Add(oDtProcessDetails);
                                                        }
                                                    }
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                iDocMissingCount = 1;
                                            }
                                        }

                                        // For withdrawn-released transmittals the current stage
                                        // must be the alternative-user stage, otherwise TR_M020 is
                                        // recorded; there is no continue, so the queue checks
                                        // still run and can add more errors for the same document.
                                        if (iDocCategory == (int)CEnumerator.Transmittal.TransmittalCategory.ROTW_WITHDRAWN_RELEASED)
                                        {
                                            iDocMissingCount = 0;
                                            if (int.Parse(OoDsTemp.Tables[0].Rows[0][SQLParameters.WF_DEFINITION.STAGE_TYPE].ToString())
                                                != (int)CEnumerator.WorkFlow.StageTypes.STAGE_ALTERNATIVE_USER)
                                            {
                                                bValidationSuccess = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                    (int)CEnumerator.TransmittalMessages.TR_M020_SIGN_OFF_STAGE_NOT_PERFORMED,
                                                    null, 1), string.Empty);
                                                oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                    CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                            }
                                        }
                                        // The pending-queue query runs first in its
                                        // without-sign-off-date form, with the document id and
                                        // iDocMissingCount; QUEUE_COUNT, OBJECT_TYPE and OBJECT_ID
                                        // are read from its first row.
                                        iQueueCount = 0;
                                        oParams = new List<string>();
                                        oParams.Add(iIdoc_ID.ToString());
                                        oParams.Add(iDocMissingCount.ToString());
                                        oParams.Add(((int)CEnumerator.TaskQueueQueryTypes.WITHOUT_SIGN_OFF_DATE).ToString());
                                        sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TRANSMITTAL_MST_MODULE, Queries.IDOC_MST_QUERY_GROUP_DBQ_DOCS_WITH_PENDING_QUEUE, oParams),
                                            SQLParameters.IDOC_MST.QUEUE_COUNT + ","
                                            + SQLParameters.TASKQUEUE_TRN.OBJECT_TYPE + ","
                                            + SQLParameters.TASKQUEUE_TRN.OBJECT_ID);

                                        oDsTemp = new DataSet();
                                        oDsTemp = oDB.GetData(sSql, false);
                                        // When the first form finds nothing, the
                                        // with-sign-off-date form is tried, and every path through
                                        // this block records an error and skips the document:
                                        // TR_M025 when that form returns a positive QUEUE_COUNT,
                                        // TR_M024 when it returns no row or a count of 0 or less.
                                        // For example, QUEUE_COUNT 2 gives TR_M025; no row gives
                                        // TR_M024.
                                        if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                                        {
                                            oParams = new List<string>();
                                            oParams.Add(iIdoc_ID.ToString());
                                            oParams.Add(iDocMissingCount.ToString());
                                            oParams.Add(((int)CEnumerator.TaskQueueQueryTypes.WITH_SIGN_OFF_DATE).ToString());
                                            sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TRANSMITTAL_MST_MODULE, Queries.IDOC_MST_QUERY_GROUP_DBQ_DOCS_WITH_PENDING_QUEUE, oParams),
                                          SQLParameters.IDOC_MST.QUEUE_COUNT + ","
                                          + SQLParameters.TASKQUEUE_TRN.OBJECT_TYPE + ","
                                          + SQLParameters.TASKQUEUE_TRN.OBJECT_ID);

                                            oDsTemp = new DataSet();
                                            oDsTemp = oDB.GetData(sSql, false);
                                            if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                                            {
                                                int.TryParse(oDsTemp.Tables[0].Rows[0][SQLParameters.IDOC_MST.QUEUE_COUNT].ToString(), out iQueueCount);
                                                if (iQueueCount > 0)
                                                {
                                                    bValidationSuccess = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                        (int)CEnumerator.TransmittalMessages.TR_M025_FIRM_SUPERSEDE_NOT_DONE,
                                                        null, 1), string.Empty);
                                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                        CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                    CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                    moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                                    continue;
                                                }
                                            }

                                            bValidationSuccess = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                (int)CEnumerator.TransmittalMessages.TR_M024_FIRM_SUPERSEDE_MUST_BE_PERFORMED,
                                                null, 1), string.Empty);
                                            oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                            continue;
                                        }
                                        else
                                        {
                                            // The count is compared as text: exactly "0" records
                                            // TR_M004, but does not skip the continuous-material
                                            // check below.
                                            if (oDsTemp.Tables[0].Rows[0][SQLParameters.IDOC_MST.QUEUE_COUNT].ToString().Equals("0"))
                                            {
                                                bValidationSuccess = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                    (int)CEnumerator.TransmittalMessages.TR_M004_WF_NOT_COMPLETED,
                                                    null, 1), string.Empty);
                                                oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                    CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                            }
                                            // If the task is of continous mat then check if number of count of idoc_id in the continuous mat
                                            // table matches the given transmittal continuous mat count
                                            if (oDsTemp.Tables[0].Rows[0][SQLParameters.TASKQUEUE_TRN.OBJECT_TYPE].ToString().Equals("TSK"))
                                            {
                                                // For a task object, OBJECT_ID is the task id; its
                                                // continuous-material IDOC_ID rows are fetched with
                                                // 0 as the second parameter.
                                                int.TryParse(oDsTemp.Tables[0].Rows[0][SQLParameters.TASKQUEUE_TRN.OBJECT_ID].ToString(), out iObjectID);
                                                oParams = new List<string>();
                                                oParams.Add(iObjectID.ToString());
                                                oParams.Add(0.ToString());
                                                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.IDOC_MST_MODULE,
                                                    Queries.TASK_MST_QUERY_GROUP_DBQ_CONT_MAT_FOR_REPAIR,
                                                    oParams),
                                                    SQLParameters.TASK_CONTINUOUS_MATERIAL_MST.IDOC_ID);

                                                oDsProcessTransDocs = new DataSet();
                                                oDsProcessTransDocs = oDB.GetData(sSql, false);
                                                // When no continuous-material rows are found, the
                                                // error is recorded and the document is skipped.
                                                if (oDsProcessTransDocs == null || oDsProcessTransDocs.Tables.Count < 1 || oDsProcessTransDocs.Tables[0].Rows.Count < 1)
                                                {
                                                    bValidationSuccess = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TASK_MST_MODULE,
                                                        (int)CEnumerator.TaskMessages.TSK_M254_TASK_DOESNOT_EXIST,
                                                        null, 1), string.Empty);
                                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                       CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                     CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                     moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                                    continue;
                                                }
                                                // iQueueCount is reused here as the number of
                                                // material documents the task lists. The loop joins
                                                // their ids for the DataTable IN filter, so rows 21,
                                                // 22, 23 give "21,22,23".
                                                iQueueCount = oDsProcessTransDocs.Tables[0].Rows.Count;
                                                sIDOC_ID = string.Empty;
                                                for (int j = 0; j < oDsProcessTransDocs.Tables[0].Rows.Count; j++)
                                                {
                                                    if (sIDOC_ID.Length == 0)
                                                    {
                                                        sIDOC_ID = oDsProcessTransDocs.Tables[0].Rows[j][SQLParameters.TASK_CONTINUOUS_MATERIAL_MST.IDOC_ID].ToString();
                                                    }
                                                    else
                                                    {
                                                        sIDOC_ID = sIDOC_ID + "," + oDsProcessTransDocs.Tables[0].Rows[j][SQLParameters.TASK_CONTINUOUS_MATERIAL_MST.IDOC_ID].ToString();
                                                    }
                                                }
                                                oDrs = oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].Select(SQLParameters.IDOC_MST.IDOC_ID + " IN (" + sIDOC_ID + ")");
                                                // All of the task's documents must be in this input.
                                                // For example, if the task lists 21, 22 and 23 but
                                                // the input holds only 21 and 23, the filter returns
                                                // 2 rows against 3 expected and TR_M011 is recorded.
                                                // Repeated input ids cannot inflate the count, since
                                                // the distinct check near the top already rejected
                                                // them.
                                                if (iQueueCount != oDrs.Length)
                                                {
                                                    bValidationSuccess = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                        (int)CEnumerator.TransmittalMessages.TR_M011_NO_OF_MATERIAL_SPECIFICATION_DO_NOT_MATCH,
                                                        oMsgFlds, 1), string.Empty);
                                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                                       CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                                     CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                                     moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Inactive user: when IsActiveUser left a PROCESS_DETAILS
                                        // table with rows, its first NUCLEUS_ERRORS_WARNINGS text
                                        // becomes the message, otherwise TR_M002 is used. Either
                                        // way execution falls through to the sign-off flag check
                                        // below.
                                        bValidationSuccess = false;
                                        if (OoDsTemp != null && OoDsTemp.Tables.Contains(SubObjects.PROCESS_DETAILS) && OoDsTemp.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                                        {
                                            moBaton.Messages.Add(OoDsTemp.Tables["PROCESS_DETAILS"].Rows[0]["NUCLEUS_ERRORS_WARNINGS"].ToString());
                                            oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                               CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                             CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                             moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                                (int)CEnumerator.TransmittalMessages.TR_M002_USER_NOT_ACTIVE_ON_WF,
                                                null, 1), string.Empty);
                                            oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                               CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                             CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                             moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                        }
                                    }
                                    // Reached after the active-user checks that did not continue,
                                    // and after the inactive-user case; it marks a workflow
                                    // document and rejects it if a document without a workflow was
                                    // seen earlier in either loop.
                                    bContainsIndirectSignoff = true;

                                    if (bContainsDirectSignoff == true)
                                    {
                                        bValidationSuccess = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                                            Modules.TRANSMITTAL_MST_MODULE,
                                                            (int)CEnumerator.TransmittalMessages.TR_M007_CONTAINS_BOTH_NON_WF_DOC,
                                                            null, 1), string.Empty);
                                        oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                           CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                         CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                         moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Document without any workflow: marks direct sign-off and
                                    // rejects it if a workflow document was seen earlier in either
                                    // loop.
                                    bContainsDirectSignoff = true;
                                    if (bContainsIndirectSignoff == true)
                                    {
                                        bValidationSuccess = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                                            Modules.TRANSMITTAL_MST_MODULE,
                                                            (int)CEnumerator.TransmittalMessages.TR_M007_CONTAINS_BOTH_NON_WF_DOC,
                                                            null, 1), string.Empty);
                                        oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                            CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                            CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                            moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                        continue;
                                    }
                                }
                            }

                            // Check if the the doc was part of any other transmittal.
                            oParams = new List<string>();
                            // Each continue above skips this block, so a document that already
                            // failed a workflow or queue check is not tested for earlier
                            // transmittals or pending ESG submissions.
                            oParams.Add(iIdoc_ID.ToString());
                            oMsgFlds1 = new List<string>();
                            oMsgFlds1.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL_MST_MODULE,
                                Queries.BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_DOCUMENT_TRANSMITTED,
                                oParams));
                            oMsgFlds1.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL_MST_MODULE,
                                Queries.BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_DOCUMENT_ESG_SUBMITTED_PENDING,
                                oParams));

                            oDsTemp = new DataSet();
                            // Both queries are passed together and the result must hold at least
                            // two tables; table 0 is read as earlier transmittals and table 1 as
                            // pending ESG submissions. Fewer tables records MST_M019 for this
                            // document.
                            oDsTemp = oDB.GetData(oMsgFlds1, false);
                            if (oDsTemp == null || oDsTemp.Tables.Count < 2)
                            {
                                bValidationSuccess = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.IDOC_MST_MODULE,
                                    (int)CEnumerator.MSTMessages.MST_M019_NO_RECORDS_FOUND,
                                    null, 1), string.Empty);
                                oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                    CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                    CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                    moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                            }
                            else
                            {
                                if (oDsTemp.Tables[0].Rows.Count > 0)
                                {
                                    bValidationSuccess = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                        (int)CEnumerator.TransmittalMessages.TR_M005_DOCUMENT_ALREADY_TRANSMITTED,
                                        null, 1), string.Empty);
                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                           CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                         CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                         moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                }
                                if (oDsTemp.Tables[1].Rows.Count > 0)
                                {
                                    bValidationSuccess = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                        (int)CEnumerator.TransmittalMessages.TR_M006_ESG_PENDING,
                                        null, 1), string.Empty);
                                    oCTools.FillProcessDetails(oDtProcessDetails, iProcessID, sAction,
                                           CEnumerator.Objects.IDOC, iIdoc_ID, sDocNo,
                                         CEnumerator.ReturnCode.EC_FATAL_ERRORS,
                                         moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                }
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.DTYPE_INT,
                                    iIdoc_ID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.DTYPE_INT,
                                    iTransID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                // Counts TRANS_DOC_DET rows with this IDOC_ID and TRANS_ID; a
                                // document already on this transmittal adds TR_M016 and clears the
                                // flag, but no process-details row is recorded for it.
                                if (oDB.GetRowCount(SQLParameters.TRANS_DOC_DET.TABLE, SQLParameters.TRANS_DOC_DET.TRANS_ID, oDs) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                                       (int)CEnumerator.TransmittalMessages.TR_M016_DUPLICATE_ADD_DOCUMENTS,
                                        null, 1), string.Empty);
                                    bValidationSuccess = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //this is getTransDoc case
                    for (int i = 0; i < oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].Rows.Count; i++)
                    {
                        // For the other categories this is the only per-document check; as in the
                        // check-in path, a hit adds TR_M016 without a process-details row.
                        int.TryParse(oDsInput.Tables[SubObjects.INPUT_TRANS_DOC_DETAILS].Rows[i][SQLParameters.IDOC_MST.IDOC_ID].ToString(), out iIdoc_ID);
                        //Check if the document is already present in the transmittal
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.DTYPE_INT,
                            iIdoc_ID.ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.DTYPE_INT,
                            iTransID.ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        if (oDB.GetRowCount(SQLParameters.TRANS_DOC_DET.TABLE, SQLParameters.TRANS_DOC_DET.TRANS_ID, oDs) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                               (int)CEnumerator.TransmittalMessages.TR_M016_DUPLICATE_ADD_DOCUMENTS,
                                null, 1), string.Empty);
                            bValidationSuccess = false;
                        }
                    }
                }



                // On success oDsInput is left unchanged. On failure the collected rows go into
                // PROCESS_DETAILS, merged when that table already exists, including one added
                // earlier by the check-in stage branch, or added as oDtProcessDetails itself when
                // it does not.
                if (bValidationSuccess == true)
                {
                    iRC = CEnumerator.ReturnCode.EC_NO_ERRORS;
                }
                else
                {
                    if (oDtProcessDetails != null && oDtProcessDetails.Rows.Count > 0)
                    {
                        if (oDsInput.Tables.Contains(SubObjects.PROCESS_DETAILS))
                        {
                            oDsInput.Tables[SubObjects.PROCESS_DETAILS].Merge(oDtProcessDetails);
                        }
                        else
                        {
                            oDtProcessDetails.TableName = SubObjects.PROCESS_DETAILS;
                            oDsInput.Tables.Add(oDtProcessDetails);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Any exception becomes TR_M001 carrying the exception text; iRC keeps its fatal
                // default and the exception is not rethrown.
                oMsgFlds = new List<string>();
                oMsgFlds.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TRANSMITTAL_MST_MODULE,
                    (int)CEnumerator.TransmittalMessages.TR_M001_IN_FUN_VALIDATE_ATTACH_TRANS_DOCS,
                    oMsgFlds, 1), string.Empty);
            }
            finally
            {
                // Runs after every return inside try as well, logging the end trace and dropping
                // local references. A table already added to oDsInput stays there, because the
                // DataSet holds its own reference.
                oDgsLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DT_TRACE_FUNCTION_END);
                oDgsLocal = null;
                oDB = null;
                oCTools = null;
                oWF = null;
                oDs = null;
                OoDsTemp = null;
                oDsTemp = null;
                oDtProcessDetails = null;
                oParams = null;
                oMsgFlds = null;
                oMsgFlds1 = null;
                oDrs = null;
                oDrProjectMissing = null;
                oDrProjectMatching = null;
                oDtNucleusIDOCIDs = null;
                oDsNcleusDetails = null;
                oDsProcessTransDocs = null;
            }
            // Reached when the try block completes or after an exception; the early returns inside
            // try leave through finally with their own value.
            return iRC;
        }
    }
}
