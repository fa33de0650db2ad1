/*
 * Creates a document record automatically from a LINK task's INPUT_MAIN row, and separately works
 * out a file's vault path. AutoLinkDocument runs a fixed chain of lookups through one CDBManager:
 * the task's AUTO_LINK_DOC flag, a check for an existing document and sheet, the WBS order id, an
 * optional template and its file name, and revision series details from
 * GetRevisionSeriesDetailsDocument. It then reads the sheet data, the workflow team and the values
 * keyed by the task id. From these it fills one INPUT_MAIN row of the schema from
 * GetSchemaAddDocument, may add DOCUMENT_CUSTOM_PROPERTY rows copied from the task, and hands the
 * dataset to AddDocument. Errors go to moBaton.Messages, and every method here passes moBaton to
 * its CDiagnostics and CDBManager. ManageVault reads file properties, builds a path under the
 * server's vault directory and delegates to a six-argument overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    ///
    /// CLASS:			CDocument
    /// 
    /// is the main document class, containing all methods and functions concerned with the manipulation of documents
    /// basic document functions like AddDocument, EditDocument, GetDocument are all enlisted in this class
    /// All methods required for LINK and the functions supporting various modules will be coded here
    /// </summary>
    /// 

    public partial class CDocument
    {
        #region CLASS LEVEL FUNCTIONS
        #region PUBLIC FUNCTIONS

        /// <summary>
        /// 
        /// FUNCTION:		AutoLinkDocument()
        /// 
        /// DESCRIPTION:	This Auto LINKS The Document and sent Document No and Sheet which are saved in the appropriate temporary tables
        ///                 This function is invoked from LINK Task AutoLinkDocument
        /// </summary>
        /// <param name="oDsInput">input required for auto linking of document</param>
        /// <param name="roDsSchema">output dataset</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode.SUCCESS, if successful
        /// Wrench_Shared.CEnumerator.ReturnCode.FAILURE, if error</returns>
        public Wrench_Shared.CEnumerator.ReturnCode AutoLinkDocument(DataSet oDsInput, ref DataSet roDsSchema)
        {
            // The diagnostics object is created outside the try so that the finally block can
            // always log the EXIT trigger, even after the early returns inside the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;

            List<string> paramArray = null;
            DataSet oDsGetData = null;
            DataSet oDsDocRevisionDetails = null;
            DataSet oDsDocInputDetails = null;
            DataSet oDsDocData = null;
            DataSet oDsCustomPropertyMap = null;
            DataSet oDsCustomPropertyDefn = null;
            DataRow[] drCPFMasterArray = null;
            DataRow[] drLovMasterArray = null;

            // The integer ids start at -1 so that the later "> 0" checks treat a value never read
            // as absent. When int.TryParse cannot parse, it writes 0, which those checks also
            // treat as absent.
            int iTaskid = -1;
            int iDocTimeReq = -1;
            int iTemplateId = -1;
            int iGenoKey = -1;
            int iDocGenoKey = -1;
            int iWbsId = -1;
            int itMpIdInt32 = 0;
            int iRevSeriesId = -1;
            int iRevNoIndex = -1;
            int iOrderid = 1;
            int iNoOfSheets = -1;
            int iFileId = -1;
            int iAreacodeId = -1;
            int iSystemId = -1;
            int iWorkFlowTeamId = 0;
            // iDocOriginTypeId is written to DOC_ORIGIN_TYPE as it stands when the task-keyed data
            // has no origin code, so the new document then gets 0 unless query 6 supplied a value.
            int iDocOriginTypeId = 0;
            // Read as a byte from ORDER_MASTER; only the value 1 turns on the copying of custom
            // properties further down.
            byte bInherit = 0;

            // The strings start empty so that the Length > 0 checks before filling the new row
            // skip any column that received no value.
            string strSheetNo = "";
            string strClientDocNo = "";
            string strVendorDocNo = "";
            string strApprovalReqCode = "";
            string sSQL = String.Empty;
            string sOriginalFName = String.Empty;
            DataSet oDsAuditTrialData = null;
            DataSet oDsDocTemplate = null;
            DataSet oDsTemplateId = null;
            DataRow[] foundTemplateIdRows = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);

                //initialize the DB Manager required for the function with the BATON
                oDBManager = new CDBManager(ref moBaton);

                //input validation
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskid);
                // Only the first INPUT_MAIN row is read, and a table with no rows makes the
                // indexer throw into the catch. A blank or non-numeric GENO_KEY or WBS_ID parses
                // to 0 with no error here, so the later lookups run with 0 (for example WBS_ID ""
                // gives iWbsId 0).
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWbsId);

                //check if auto link doc is enabled for this task
                oDsGetData = new DataSet();
                // Builds a one-parameter filter dataset (GENO_KEY equal to iGenoKey), which
                // GetFieldValue uses to read AUTO_LINK_DOC from DP_LEVEL_TASK into iDocTimeReq.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsGetData, "GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iGenoKey.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                eRetVal = oDBManager.GetFieldValue<int>("DP_LEVEL_TASK", "AUTO_LINK_DOC", ref iDocTimeReq, oDsGetData);
                // Only an explicit FAILURE from the lookup counts as an error here; any other
                // return code falls through to the flag test.
                if (eRetVal == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                {
                    List<string> oStringCollectionOne = new List<string>();
                    oStringCollectionOne.Add("Auto linking of document");
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 3, oStringCollectionOne), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    return eRetVal;
                }

                // Auto linking runs only when the flag is exactly 1. Any other value, including
                // the starting -1, ends the call as SUCCESS with nothing created.
                if (iDocTimeReq != 1)
                {
                    eRetVal = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                    return eRetVal;
                }

                //check if document exist in the system
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_NO") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim().Length > 0)
                {
                    // The caller's dataset reference is replaced here, so whatever the caller
                    // passed in roDsSchema is not used.
                    roDsSchema = new DataSet();

                    // Query 118 takes the trimmed document number and sheet number. A blank
                    // SHEET_NO goes in as an empty string; it is not skipped.
                    paramArray = new List<string>();
                    paramArray.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim());
                    paramArray.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim());
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 118, paramArray);
                    roDsSchema = oDBManager.GetData(sSQL);
                    // Any returned row means the pair is already present. The method then returns
                    // SUCCESS with roDsSchema holding those rows instead of a new record, and
                    // AddDocument is not called.
                    if (roDsSchema != null && roDsSchema.Tables.Count > 0 && roDsSchema.Tables[0].Rows.Count > 0)
                    {
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                        return eRetVal;
                    }
                    // DOC_GENO_KEY is optional. Without the column iDocGenoKey stays -1 and the
                    // flow goes on. With the column, its value must parse to a positive number:
                    // "abc" parses to 0 and stops the call with an error.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_GENO_KEY"))
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocGenoKey);
                        if (iDocGenoKey <= 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 221, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                            return eRetVal;
                        }
                    }
                }
                else
                {
                    // Reached when the DOC_NO column is missing or blank after trimming; with no
                    // document number there is nothing to link.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 149, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    return eRetVal;
                }

                // A new filter dataset is built for WBS_ID so that ORDER_ID can be read from
                // WBS_HEADER; the GENO_KEY filter built earlier is dropped.
                oDsGetData = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsGetData, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iWbsId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // Unlike the AUTO_LINK_DOC read, this check treats any result other than SUCCESS
                // as an error and stops the call.
                if (oDBManager.GetFieldValue<Int32>("WBS_HEADER", "ORDER_ID", ref iOrderid, oDsGetData) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 354, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    return eRetVal;
                }
                //Get Template Id using Genokey and orderid
                oDsTemplateId = new DataSet();
                // Query 396 takes the task geno key and the order id. Its rows are then narrowed
                // in memory below to choose one template.
                paramArray = new List<string>();
                paramArray.Add(iGenoKey.ToString());
                paramArray.Add(iOrderid.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 396, paramArray);
                oDsTemplateId = oDBManager.GetData(sSQL);
                if (oDsTemplateId != null && oDsTemplateId.Tables.Count > 0 && oDsTemplateId.Tables[0].Rows.Count > 0)
                {
                    // Narrowing is tried in three steps, each only when the step before found
                    // nothing: geno key and order id together, then order id alone, then geno key
                    // alone.
                    foundTemplateIdRows = oDsTemplateId.Tables[0].Select("GENO_KEY = " + iGenoKey + "AND ORDER_ID = " + iOrderid);
                    if (foundTemplateIdRows == null || foundTemplateIdRows.Length == 0)
                    {
                        foundTemplateIdRows = oDsTemplateId.Tables[0].Select("ORDER_ID = " + iOrderid);
                    }
                    if (foundTemplateIdRows == null || foundTemplateIdRows.Length == 0)
                    {
                        foundTemplateIdRows = oDsTemplateId.Tables[0].Select("GENO_KEY = " + iGenoKey);
                    }
                    // A template is taken only when the last filter applied leaves exactly one
                    // row. Two or more matches leave iTemplateId at -1, so the document is created
                    // without a template; for example, two rows for ORDER_ID lead to
                    // IS_PHYSICAL_FILE_AVAILABLE 0 further down.
                    if (foundTemplateIdRows != null && foundTemplateIdRows.Length == 1)
                    {
                        int.TryParse(foundTemplateIdRows[0]["TEMPLATE_ID"].ToString(), out iTemplateId);
                    }
                }

                // A template is optional, but once an id has been chosen its row from query 391
                // must exist, or the call ends with an error.
                if (iTemplateId > 0)
                {
                    oDsDocTemplate = new DataSet();
                    paramArray = new List<string>();
                    paramArray.Add(iTemplateId.ToString());
                    oDsDocTemplate = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 391, paramArray));
                    if (oDsDocTemplate != null && oDsDocTemplate.Tables.Count > 0 && oDsDocTemplate.Tables[0].Rows.Count > 0)
                    {
                        // A blank FILE_ID parses to 0, which skips the file-name lookup;
                        // TEMPLATE_FILE_NAME is then written as an empty string.
                        int.TryParse(oDsDocTemplate.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileId);
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 352, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                        return eRetVal;
                    }
                    if (iFileId > 0)
                    {
                        oDsGetData = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsGetData, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iFileId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // Reads ORIGINAL_F_NAME of the template's file from FILE_INDEX; this name
                        // is later stored as TEMPLATE_FILE_NAME on the new document.
                        if (oDBManager.GetFieldValue<string>("FILE_INDEX", "ORIGINAL_F_NAME", ref sOriginalFName, oDsGetData) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 353, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                            eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                            return eRetVal;
                        }
                    }
                }

                //fetch rev_series id & rev_no_index from order_master
                GetRevisionSeriesDetailsDocument(iOrderid, iDocGenoKey, ref oDsDocRevisionDetails);

                if (oDsDocRevisionDetails != null && oDsDocRevisionDetails.Tables.Count > 0 && oDsDocRevisionDetails.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is used. Its INTERNAL_REV_NO becomes REV_NO_INDEX on the
                    // new document, and its REV_SERIES_ID becomes REV_SERIES_ID.
                    int.TryParse(oDsDocRevisionDetails.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesId);
                    int.TryParse(oDsDocRevisionDetails.Tables[0].Rows[0]["INTERNAL_REV_NO"].ToString(), out iRevNoIndex);
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 355, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    return eRetVal;
                }
                // Query 117 runs with the document number alone, without the sheet. Its first row
                // supplies NO_OF_SHEETS and, when needed, the sheet number.
                paramArray = new List<string>();
                paramArray.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 117, paramArray);
                oDsDocData = oDBManager.GetData(sSQL);


                // A sheet number given in the input takes precedence; otherwise the first returned
                // row's SHEET_NO is used. For example, an input SHEET_NO of "  " trims to empty,
                // so the stored sheet number is taken.
                if (oDsDocData != null && oDsDocData.Tables.Count > 0 && oDsDocData.Tables[0].Rows.Count > 0)
                {

                    //get the number of sheets from doc_master
                    int.TryParse(oDsDocData.Tables[0].Rows[0]["NO_OF_SHEETS"].ToString(), out iNoOfSheets);

                    //get the sheet number from doc_master
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim().Length > 0)
                        strSheetNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim();
                    else
                        strSheetNo = oDsDocData.Tables[0].Rows[0]["SHEET_NO"].ToString();
                }
                else
                {
                    // If the document number matches no row, nothing is created and the call ends
                    // here.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 356, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    return eRetVal;
                }


                //work flow team logic
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_WF_TEAM_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString().Trim().Length > 0)
                {
                    // A team id from the input overrides the lookup. In that case query 6 is not
                    // run, so iDocOriginTypeId stays 0 for the origin-type fallback further down.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString(), out iWorkFlowTeamId);
                }
                else
                {
                    paramArray = new List<string>();
                    paramArray.Add(iDocGenoKey.ToString());
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 6, paramArray);
                    // The field list given to FilterFields names exactly the two columns read from
                    // the result below.
                    sSQL = Wrench_SQLBank.CSQLManager.FilterFields(sSQL, "WORK_FLOW_TEAM_ID,DOC_ORIGIN_CODE");
                    oDsDocInputDetails = new DataSet();
                    oDsDocInputDetails = oDBManager.GetData(sSQL);
                    // An empty result ends the call with an error, because this branch is the only
                    // source of the team id when the input has none.
                    if (oDsDocInputDetails != null && oDsDocInputDetails.Tables.Count > 0 && oDsDocInputDetails.Tables[0].Rows.Count > 0)
                    {
                        //get the Vendor's work flow team id'
                        if (oDsDocInputDetails.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"].ToString().Length > 0)
                        {
                            // A blank column is skipped so the default of 0 remains; a non-numeric
                            // value also ends as 0 through TryParse.
                            int.TryParse(oDsDocInputDetails.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"].ToString(), out iWorkFlowTeamId);
                        }
                        //get the Vendor's Orginator Name Id
                        if (oDsDocInputDetails.Tables[0].Rows[0]["DOC_ORIGIN_CODE"].ToString().Length > 0)
                        {
                            int.TryParse(oDsDocInputDetails.Tables[0].Rows[0]["DOC_ORIGIN_CODE"].ToString(), out iDocOriginTypeId);
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 232, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                        return eRetVal;
                    }
                }

                //Get the required values From Temp_doc_master
                paramArray = new List<string>();
                // Query 4 of the NetBLtask module is keyed by the task id and narrowed to seven
                // columns. Unlike the earlier lookups, an empty result is not an error here.
                paramArray.Add(iTaskid.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NetBLtask, 4, paramArray);
                sSQL = Wrench_SQLBank.CSQLManager.FilterFields(sSQL, "AREACODE_ID,SYSTEM_ID,CLIENT_DOC_NO, VENDOR_DOC_NO,APR_REQ_CODE,ORGIN_NAME_CODE,DOC_ORGIN_CODE");
                oDsAuditTrialData = new DataSet();
                oDsAuditTrialData = oDBManager.GetData(sSQL);

                if (oDsAuditTrialData != null && oDsAuditTrialData.Tables.Count > 0 && oDsAuditTrialData.Tables[0].Rows.Count > 0)
                {
                    // Each column is copied only when it is not blank. Otherwise the default (-1
                    // or empty) remains and the matching column of the new row is left unassigned.
                    if (oDsAuditTrialData.Tables[0].Rows[0]["AREACODE_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oDsAuditTrialData.Tables[0].Rows[0]["AREACODE_ID"].ToString(), out iAreacodeId);
                    }

                    if (oDsAuditTrialData.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oDsAuditTrialData.Tables[0].Rows[0]["SYSTEM_ID"].ToString(), out iSystemId);
                    }
                    if (oDsAuditTrialData.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString().Length > 0)
                        strClientDocNo = Convert.ToString(oDsAuditTrialData.Tables[0].Rows[0]["CLIENT_DOC_NO"]);
                    if (oDsAuditTrialData.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString().Length > 0)
                        strVendorDocNo = Convert.ToString(oDsAuditTrialData.Tables[0].Rows[0]["VENDOR_DOC_NO"]);
                    if (oDsAuditTrialData.Tables[0].Rows[0]["APR_REQ_CODE"].ToString().Length > 0)
                        strApprovalReqCode = Convert.ToString(oDsAuditTrialData.Tables[0].Rows[0]["APR_REQ_CODE"]);
                }

                // GetSchemaAddDocument must return INPUT_MAIN and DOCUMENT_CUSTOM_PROPERTY tables
                // with the columns assigned below; if one is missing, the indexers throw and the
                // catch reports the error.
                roDsSchema = GetSchemaAddDocument();

                DataRow drNewDoc = roDsSchema.Tables["INPUT_MAIN"].NewRow();
                // PROCESS_ID is set to 1 here and on every custom property row added below.
                drNewDoc["PROCESS_ID"] = 1;

                drNewDoc["DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim();
                // The description is the task name from the input, so INPUT_MAIN must carry a
                // TASK_NAME column.
                drNewDoc["DOC_DESCRIPTION"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_NAME"].ToString().Trim();
                drNewDoc["DOC_TYPE"] = 1;
                drNewDoc["SHEET_NO"] = strSheetNo;
                drNewDoc["NO_OF_SHEETS"] = iNoOfSheets;
                drNewDoc["ORDER_ID"] = iOrderid;
                // GENO_KEY of the new row is the document geno key, not the task geno key read
                // from the input's GENO_KEY column, and it may be -1 when DOC_GENO_KEY was absent.
                drNewDoc["GENO_KEY"] = iDocGenoKey;
                // The team id is written only when it is positive; otherwise the column is left
                // unassigned.
                if (iWorkFlowTeamId > 0)
                {
                    drNewDoc["DOC_WF_TEAM_ID"] = iWorkFlowTeamId;
                }
                drNewDoc["REV_SERIES_ID"] = iRevSeriesId;
                drNewDoc["REV_NO_INDEX"] = iRevNoIndex;
                // With a template the row gets the template id and file name; without one it is
                // flagged with IS_PHYSICAL_FILE_AVAILABLE 0 instead.
                if (iTemplateId > 0)
                {
                    drNewDoc["TEMPLATE_ID"] = iTemplateId;
                    drNewDoc["TEMPLATE_FILE_NAME"] = sOriginalFName;
                }
                else
                {

                    drNewDoc["IS_PHYSICAL_FILE_AVAILABLE"] = 0;
                }
                if (iAreacodeId > 0)
                    drNewDoc["AREACODE_ID"] = iAreacodeId;
                if (iSystemId > 0)
                    drNewDoc["SYSTEM_ID"] = iSystemId;
                if (strClientDocNo.Length > 0)
                    drNewDoc["CLIENT_DOC_NO"] = strClientDocNo;
                if (strVendorDocNo.Length > 0)
                    drNewDoc["VENDOR_DOC_NO"] = strVendorDocNo;
                if (strApprovalReqCode.Length > 0)
                    drNewDoc["APR_REQ_CODE"] = strApprovalReqCode;
                // The origin values are read directly from the first task-keyed row.
                // DOC_ORIGIN_TYPE falls back to the value from query 6: for example, a blank
                // DOC_ORGIN_CODE and 3 from query 6 give 3, and a team id taken from the input
                // gives 0.
                if (oDsAuditTrialData.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString().Length > 0)
                    drNewDoc["DOC_ORIGIN"] = Convert.ToString(oDsAuditTrialData.Tables[0].Rows[0]["ORGIN_NAME_CODE"]);
                if (oDsAuditTrialData.Tables[0].Rows[0]["DOC_ORGIN_CODE"].ToString().Length > 0)
                    drNewDoc["DOC_ORIGIN_TYPE"] = Convert.ToString(oDsAuditTrialData.Tables[0].Rows[0]["DOC_ORGIN_CODE"]);
                else
                    drNewDoc["DOC_ORIGIN_TYPE"] = iDocOriginTypeId;
                // AcceptChanges marks the added row Unchanged before the dataset is handed to
                // AddDocument.
                roDsSchema.Tables["INPUT_MAIN"].Rows.Add(drNewDoc);
                roDsSchema.Tables["INPUT_MAIN"].AcceptChanges();

                oDsGetData = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsGetData, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iOrderid.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT decides whether properties are copied. A
                // failed read stops the call before AddDocument, so no document is created.
                if (oDBManager.GetFieldValue<byte>("ORDER_MASTER", "INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT", ref bInherit, oDsGetData) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 280, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    return eRetVal;
                }
                //handling custom properties, copy cp from task to doc.
                if (Convert.ToInt32(bInherit) == 1)
                {
                    CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
                    oDsCustomPropertyDefn = new DataSet();
                    // The properties held on the LINK task, keyed by the task id, supply the
                    // values. Table 0 holds one row per property, and table 1, when present, holds
                    // the list-of-values rows read further down.
                    oCustomProperties.GetCustomProperties(Wrench_Shared.CEnumerator.Objects.LINK, iTaskid, 0, ref oDsCustomPropertyDefn);

                    if (oDsCustomPropertyDefn != null && oDsCustomPropertyDefn.Tables.Count > 0 && oDsCustomPropertyDefn.Tables[0].Rows.Count > 0)
                    {
                        CCustomProperties oCustomPropertiesFrm = new CCustomProperties(ref moBaton);
                        oDsCustomPropertyMap = new DataSet();
                        // The properties of the document, keyed by the document geno key, decide
                        // which fields receive values; nothing is copied when the document has
                        // none.
                        oCustomPropertiesFrm.GetCustomProperties(Wrench_Shared.CEnumerator.Objects.DOCUMENT, iDocGenoKey, 0, ref oDsCustomPropertyMap);

                        if (oDsCustomPropertyMap != null && oDsCustomPropertyMap.Tables.Count > 0 && oDsCustomPropertyMap.Tables[0].Rows.Count > 0)
                        {
                            // For each of the document's property rows, the first task row with
                            // the same CHAR_ID and CLASS_ID supplies the value; a row without a
                            // match is skipped.
                            for (itMpIdInt32 = 0; itMpIdInt32 < oDsCustomPropertyMap.Tables[0].Rows.Count; itMpIdInt32++)
                            {
                                // CLASS_ID is unboxed with (int), so a DBNull value or a column
                                // type other than Int32 throws InvalidCastException, which ends in
                                // the catch.
                                drCPFMasterArray = oDsCustomPropertyDefn.Tables[0].Select("CHAR_ID = '" + oDsCustomPropertyMap.Tables[0].Rows[itMpIdInt32]["CHAR_ID"].ToString() + "' AND CLASS_ID = " + ((int)oDsCustomPropertyMap.Tables[0].Rows[itMpIdInt32]["CLASS_ID"]));
                                if (drCPFMasterArray != null && drCPFMasterArray.Length > 0)
                                {
                                    // A LOV_TYPE of "0" or "2" is copied as a single row carrying
                                    // CHAR_VALUE; any other LOV_TYPE is copied as one row per
                                    // matching LOV entry.
                                    if (drCPFMasterArray[0]["LOV_TYPE"].ToString().Equals("0") || drCPFMasterArray[0]["LOV_TYPE"].ToString().Equals("2"))
                                    {
                                        // drNewDoc is reused here. The INPUT_MAIN row is already
                                        // in its table, so assigning a new row to the variable
                                        // leaves that row intact.
                                        drNewDoc = roDsSchema.Tables["DOCUMENT_CUSTOM_PROPERTY"].NewRow();
                                        drNewDoc["PROCESS_ID"] = 1;
                                        drNewDoc["OBJECT_ID"] = iDocGenoKey;
                                        drNewDoc["OBJECT_TYPE"] = 10;
                                        drNewDoc["CHAR_FIELD"] = oDsCustomPropertyMap.Tables[0].Rows[itMpIdInt32]["FIELD_NAME"].ToString();
                                        // A blank CHAR_VALUE leaves the column unassigned rather
                                        // than storing an empty string.
                                        if (drCPFMasterArray[0]["CHAR_VALUE"].ToString().Length > 0)
                                            drNewDoc["CHAR_VALUE"] = drCPFMasterArray[0]["CHAR_VALUE"];
                                        roDsSchema.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add(drNewDoc);
                                        roDsSchema.Tables["DOCUMENT_CUSTOM_PROPERTY"].AcceptChanges();
                                    }
                                    else
                                    {
                                        // The LOV rows come from the second table of the task's
                                        // property data; if that table is absent or empty, no row
                                        // is added for this property.
                                        if ((oDsCustomPropertyDefn.Tables.Count > 1) && (oDsCustomPropertyDefn.Tables[1].Rows.Count > 0))
                                        {
                                            // Every LOV row with this CHAR_ID becomes its own
                                            // property row; for example, three matches give three
                                            // rows that differ only in LOV_ID.
                                            drLovMasterArray = oDsCustomPropertyDefn.Tables[1].Select("CHAR_ID = " + oDsCustomPropertyMap.Tables[0].Rows[itMpIdInt32]["CHAR_ID"]);
                                            if (drLovMasterArray != null && drLovMasterArray.Length > 0)
                                            {
                                                for (int iCount = 0; iCount < drLovMasterArray.Length; iCount++)
                                                {
                                                    drNewDoc = roDsSchema.Tables["DOCUMENT_CUSTOM_PROPERTY"].NewRow();
                                                    drNewDoc["PROCESS_ID"] = 1;
                                                    drNewDoc["OBJECT_ID"] = iDocGenoKey;
                                                    drNewDoc["OBJECT_TYPE"] = 10;
                                                    drNewDoc["CHAR_FIELD"] = oDsCustomPropertyMap.Tables[0].Rows[itMpIdInt32]["FIELD_NAME"].ToString();
                                                    drNewDoc["LOV_ID"] = drLovMasterArray[iCount]["LOV_ID"];
                                                    roDsSchema.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add(drNewDoc);
                                                    roDsSchema.Tables["DOCUMENT_CUSTOM_PROPERTY"].AcceptChanges();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // AddDocument receives the assembled schema by ref, and its SUCCESS returns
                // SUCCESS here. Any other result falls through past the finally block to the final
                // return.
                if (AddDocument(ref roDsSchema, false, true) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    eRetVal = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                    return eRetVal;
                }
            }
            catch (Exception err)
            {
                // Any exception from the steps above, such as a missing table or column, is
                // reported through moBaton.Messages with the exception text as its parameter.
                paramArray = new List<string>();
                paramArray.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 1, paramArray), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                // The finally block also runs on every return inside the try, so the EXIT
                // diagnosis is recorded exactly once per call.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                paramArray = null;
                oDsGetData = null;
                sSQL = String.Empty;
                sOriginalFName = String.Empty;
                oDsDocInputDetails = null;
                oDsAuditTrialData = null;
                oDsDocData = null;
                drCPFMasterArray = null;
                drLovMasterArray = null;
                oDsDocRevisionDetails = null;
                oDsCustomPropertyMap = null;
                oDsCustomPropertyDefn = null;
                oDsDocTemplate = null;
                oDsTemplateId = null;
                foundTemplateIdRows = null;
            }

            return eRetVal;
        }

        #endregion PUBLIC FUNCTIONS

        #region PRIVATE FUNCTIONS
        /// <summary>
        /// 
        /// FUNCTION:		GetRevisionSeriesDetailsDocument()
        /// 
        /// DESCRIPTION:	This sub procedure will gets the revision series for the document
        /// </summary>
        /// <param name="iOrderid">Order Id</param>
        /// <param name="iDocGenoKey">Document Geno Key</param>
        /// <param name="oDsRevisionDetails">dataset with revision series details</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode.SUCCESS, if successful
        /// Wrench_Shared.CEnumerator.ReturnCode.FAILURE, if error</returns>
        private Wrench_Shared.CEnumerator.ReturnCode GetRevisionSeriesDetailsDocument(int iOrderid, int iDocGenoKey, ref DataSet oDsRevisionDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;

            List<string> paramArray = null;
            string sSQL = String.Empty;
            DataSet oDsInput = null;

            int iRevSeriesId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                oDBManager = new CDBManager(ref moBaton);

                // Without a positive order id the series lookup is skipped and iRevSeriesId stays
                // -1, so the document geno key decides which query runs.
                if (iOrderid > 0)
                {
                    oDsInput = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsInput, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iOrderid.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // Only an explicit FAILURE is an error here. A non-positive DOC_REV_SERIES_ID
                    // simply sends control to the geno-key branch below.
                    if (oDBManager.GetFieldValue<int>("ORDER_MASTER", "DOC_REV_SERIES_ID", ref iRevSeriesId, oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 281, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                        return eRetVal;
                    }
                }

                // For example, order 12 with series 4 runs query 114 with "4". Order 12 with
                // series 0 and document geno key 7 runs query 115 with "7", and if that returns
                // nothing, query 116 runs.
                if (iRevSeriesId > 0)
                {
                    paramArray = new List<string>();
                    paramArray.Add(iRevSeriesId.ToString());
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 114, paramArray);
                    oDsRevisionDetails = oDBManager.GetData(sSQL);
                }
                else if (iDocGenoKey > 0)
                {
                    paramArray = new List<string>();
                    paramArray.Add(iDocGenoKey.ToString());
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 115, paramArray);
                    oDsRevisionDetails = oDBManager.GetData(sSQL);
                    if (oDsRevisionDetails == null || oDsRevisionDetails.Tables.Count == 0 || oDsRevisionDetails.Tables[0].Rows.Count == 0)
                    {
                        // The fallback query 116 takes no parameters, so its result does not
                        // depend on this document or order.
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 116);
                        oDsRevisionDetails = oDBManager.GetData(sSQL);
                    }
                }
                // SUCCESS is also returned when neither id is positive. The dataset is then left
                // as the caller passed it, and the caller's own row check decides what happens
                // next.
                eRetVal = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception err)
            {
                paramArray = new List<string>();
                paramArray.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 1, paramArray), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                paramArray = null;
                sSQL = String.Empty;
                oDsInput = null;
                paramArray = null;
            }

            return eRetVal;
        }


        /// <summary>        
        /// Move the file to local vault for the given fileid.
        /// </summary>
        /// <param name="iFileId">integer with file id</param>
        /// <returns>success or failure code</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ManageVault(int iFileId, bool bResolveAllVaultPaths = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;

            DataSet oDsInput = null;
            // This empty table is replaced by the result of GetFileProperties before it is read.
            DataTable oDrOutputFile = new DataTable();

            string sOriginalFName = string.Empty;
            string sManagedFName = string.Empty;
            string sVaultServerManagedFileName = string.Empty;
            List<string> paramArray = null;

            Int32 iServerId = -1;
            Int32 iVaultType = 0;
            bool bModified = false;
            bool bExists = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);

                oDBManager = new CDBManager(ref moBaton);

                //get file properties
                oDrOutputFile = GetFileProperties(iFileId);

                // With no file row the method returns FAILURE without adding a message.
                if (oDrOutputFile == null || oDrOutputFile.Rows.Count < 1)
                    return eRetVal;

                int.TryParse(oDrOutputFile.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);

                // A VAULT_TYPE of 1 ends the call with NONE, a code other than SUCCESS or FAILURE,
                // before any server lookup. A blank or non-numeric type parses to 0 and continues.
                if (iVaultType == 1)
                    return Wrench_Shared.CEnumerator.ReturnCode.NONE;

                int.TryParse(oDrOutputFile.Rows[0]["SERVER_ID"].ToString(), out iServerId);
                sOriginalFName = oDrOutputFile.Rows[0]["ORIGINAL_F_NAME"].ToString();

                //upload the file to vault
                if (iServerId > 0)
                {
                    // The SERVER_VAULT_PATH of the file's server forms the base directory of the
                    // managed file name.
                    oDsInput = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsInput, "SERVER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, iServerId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBManager.GetFieldValue<string>("SERVER_MST", "SERVER_VAULT_PATH", ref sManagedFName, oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 2, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
                    }
                    else
                    {
                        sVaultServerManagedFileName = System.IO.Path.Combine(sManagedFName, iFileId + "_" + sOriginalFName);
                    }

                    // Delegates to the six-argument overload with bModified and bExists both
                    // false. Only FAILURE from it is passed on; any other code counts as SUCCESS
                    // here.
                    if (ManageVault(iFileId, sVaultServerManagedFileName, iVaultType, bModified, bExists, bResolveAllVaultPaths) == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                        return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;

                    eRetVal = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
                else
                {
                    // A non-positive server id, including a blank SERVER_ID parsed to 0, returns
                    // FAILURE without adding a message.
                    return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                }
            }
            catch (Exception err)
            {
                paramArray = new List<string>();
                paramArray.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CORE_BIZLOGIC, 1, paramArray), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                oDsInput = null;
                oDrOutputFile = null;
                sOriginalFName = string.Empty;
                sManagedFName = string.Empty;
                sVaultServerManagedFileName = string.Empty;

                paramArray = null;
            }
            return eRetVal;
        }
        #endregion PRIVATE FUNCTIONS
        #endregion
    }
}
