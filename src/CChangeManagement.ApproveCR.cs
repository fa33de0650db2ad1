/*
 * Approves one change request inside a single database transaction. It validates the input and,
 * when configured, revises the affected documents and tasks. It then completes the request's own
 * workflow, marks it approved, links its referenced documents and templates, attaches cloned
 * drawings and commits, and only after that sends the approval e-mail. Document revising chains
 * several collaborators in a fixed order: vault path updates for manual files, CDocument.Revise,
 * completion of the document's running workflow, a file copy, CDocument.UpdateDocument and an
 * internal revision number update. Tasks go through CWorkBreakdownStructure for revising and
 * auto-scheduling, and through CWorkflow for completion. A failed check returns Failed and the
 * finally block rolls back the open transaction, while an e-mail failure after commit turns
 * Success into Partial.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region Public

        #region ApproveCR

        /// <summary>
        /// Returns Success, Partial or Failed, and collects messages for the caller in
        /// moBaton.Messages. CR_ID, OBJECT_REVISE_REQUIRED, TASK_REVISE_REQUIRED and
        /// TASK_AUTO_SCHEDULE_REQUIRED are read from the first row of Tables[0], while IS_FASTTRACK
        /// is read from INPUT_MAIN. The whole input is also handed to ValidateApproveCR. The
        /// caller's DataSet gains a PROCESS_DETAILS table if it had none. Partial means all
        /// database work was committed but SendMail did not succeed.
        /// </summary>
        public CEnumerator.ReturnCode ApproveCR(DataSet oDsInput)
        {
            // Starts as Failed and stays so until the assignment at the end of the try block.
            // Every early return therefore reports Failed, and the finally block takes its
            // rollback branch.
            CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CWorkBreakdownStructure oWbs = null;
            // Holds the result of starting the transaction. The finally block commits or rolls
            // back only while this equals Success, and the explicit commit near the end resets it
            // first.
            CEnumerator.ReturnCode eTransactionRequest = default(CEnumerator.ReturnCode);
            CEnumerator.Document.AssociationType oAssociationType = CEnumerator.Document.AssociationType.REFERENCE;
            CWorkflow oWF = null;
            Wrench_FileManager.CFileManager oFileManager = null;
            CTools oTools = new CTools(ref moBaton);
            CDocument oDocument = null;
            CDBManager oDB = null;
            DataSet oDsChangeRequest = null;
            DataSet oDsGetSchemaRevise = null;
            DataSet oDsGetSchemaUpdateDoc = null;
            DataSet oRevisedDocs = null;
            DataSet oDsCR = null;
            DataSet oDsDocuments = null;
            DataSet oDsAssociatedDrawings = null;
            DataSet oDsAssociatedDocuments = null;
            DataSet oDsLinkDoc = null;
            DataSet oDSWFD = null;
            DataSet oDsWFComplete = null;
            DataSet oDsEmailNotification = null;
            DataTable oDtDoc = null;
            DataTable oDtFileProperties = null;
            DataTable oDtRevisedDocs = null;
            DataTable oDtAssoc = null;
            DataSet oDsTask = null;
            DataSet oDsTaskDetails = null;
            DataSet oDsGetSchemaManageTask = null;
            DataRow oDrInputRow = null;
            DataRow oDrInputNewRow = null;
            DataTable oDataTableProcessDetails = null;
            DataSet oDsLog = null;
            List<string> oSQL = null;
            List<string> oParameter = null;
            string sReferenceNo = string.Empty;
            string sEmailNotificationMessageString = string.Empty;
            string sDocFileDriverPath = string.Empty;
            string sDestWrenchFileName = string.Empty;
            string sComments = string.Empty;
            string sCopyFromPath = string.Empty;
            string sCopyToPath = string.Empty;
            string sErrorDescription = string.Empty;
            string sVaultRootPath = string.Empty;
            int iVaultType = 0;
            int iDocRowCount = -1;
            int iAffectedObjectTypeID = -1;
            int iAffectedObjectID = -1;
            int iCRID = -1;
            int iIsFastTrackCR = -1;
            int iRequiredRevisingFromCR = -1;
            // Defaults to 1. It is replaced from the input only when the CR configuration requires
            // it, and the revising section runs only when it equals AutiomatedRevising.
            int iObjectReviseRequired = 1;
            // Compared as text with IS_LCS_USER_REV_NO_OVERRIDEN of each CR object row. It is
            // never changed, so the comparison is always against "1".
            int iIsUserRevNoOverriden = 1;
            int iResult = -1;
            int iCRObjRowCount = -1;
            int iTaskID = -1;
            int iTaskRowCount = -1;
            int iFileID = -1;
            int iFileServerID = -1;
            int iReferenceFileID = -1;
            int iRunID = -1;
            int iRevisionNo = -1;
            int iCurrentRevisionNo = -1;
            int iAssocObjectID = -1;
            int iAssocObjectType = -1;
            int iObjectID = -1;
            int iObjectType = -1;
            int iDocType = -1;
            int iNewDocumentStatus = -1;
            int iOldFilevaultLocation = 0;
            int iDocumentStatus = 0;
            int iCurrentDocumentStatus = 0;
            int iTeamID = -1;
            int iTemp = 0;
            int iWfRunID = 0;
            int iRoutingID = 0;
            int iRoutingSubID = 0;
            int iIntRevNo = 0;
            int iOvernNewIntRevNo = 0;
            int nRevisionAvailable_Count = 0;
            int nLinkDocsAvailable_Count = 0;
            // Set to 1 whenever a user revision number value is applied to a document, which
            // triggers the INT_REV_NO update after UpdateDocument. It is reset to 0 for each
            // document.
            int nIsMappedDocument_count = 0;
            bool bStatus = false;
            // Receives the SERVER_ID of each document's file. It is compared with
            // moBaton.iServerId to decide whether a server mapping must supply the source path.
            int lnMsg = -1;
            List<string> oSubObjectList = null;
            // Set when SendMail fails after the commit. It turns a final Success into Partial
            // rather than failing the approval.
            bool hasEmailNotificationFailed = false;

            try
            {
                // The entry diagnostic pairs with the exit call in the finally block, which runs
                // on every return path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                oDB = new CDBManager(ref moBaton);
                // Ensures the input holds a PROCESS_DETAILS table from
                // CTools.CreateTableProcessDetails before validation runs. A table the caller
                // already supplied is kept as it is.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDataTableProcessDetails = new DataTable();
                    oDataTableProcessDetails.TableName = "PROCESS_DETAILS";
                    oDataTableProcessDetails = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDataTableProcessDetails);
                }

                // Any result other than RequiredInputsAvailable returns Failed before a
                // transaction is started or any data is read.
                if (ValidateApproveCR(oDsInput) != CEnumerator.ReturnCode.RequiredInputsAvailable)
                {
                    return eFunctionReturnValue;
                }

                // int.TryParse writes 0 on failure, so a non-numeric CR_ID becomes 0 rather than
                // staying at -1. The same holds for the fast-track flag.
                int.TryParse(oDsInput.Tables[0].Rows[0]["CR_ID"].ToString(), out iCRID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FASTTRACK"].ToString(), out iIsFastTrackCR);

                oDsCR = new DataSet();
                CSQLManager.MakeParm(ref oDsCR, "CR_ID", CEnumerator.DBManager.DataTypes.INTEGER, iCRID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The reference number feeds the revision comment of each document and later the
                // description of attached drawings.
                oDB.GetFieldValue<string>("CR_MST", "CR_REF_NO", ref sReferenceNo, oDsCR);
                // The config value is read without a filter. Only when it equals
                // OBJECT_REVISING_REQUIRED does the caller's OBJECT_REVISE_REQUIRED replace the
                // default of 1.
                oDB.GetFieldValue<int>("CONFIG_CR", "IS_OBJ_REV_CR_APP", ref iRequiredRevisingFromCR, null);

                if (iRequiredRevisingFromCR == (int)CEnumerator.CRConfigList.OBJECT_REVISING_REQUIRED)
                {
                    int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_REVISE_REQUIRED"].ToString(), out iObjectReviseRequired);
                }

                // All database work from here to the commit runs in one transaction. A Failed
                // start returns at once, with nothing to roll back.
                eTransactionRequest = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);

                if (eTransactionRequest == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                // Object and task revising run only in this mode. Otherwise the method goes
                // straight to completing the CR workflow, setting the status and handling
                // artifacts.
                if (iObjectReviseRequired == (int)CEnumerator.CRChangeAction.AutiomatedRevising)
                {
                    //###################Start Of Revising Objects###################

                    oSQL = new List<string>();
                    oParameter = new List<string>();
                    // sComments here holds the column list for FilterFields, not comment text. The
                    // rows come back ordered by OBJECT_TYPE ascending.
                    sComments = "CR_OBJ_ID,OBJECT_ID,OBJECT_TYPE,DOC_SERIES_ID,REQUEST_STATUS,"
                        + "NEXT_REVISION_NO,NEXT_REV_NO_INDEX,DOC_SERIES_ID,NEXT_LCS_CODE,NEXT_LCS_REV_SERIES_ID,"
                        + "NEXT_USER_REV_NO_INDEX,NEXT_USER_REV_NO_VALUE,OVERRIDEN_BY,IS_LCS_USER_REV_NO_OVERRIDEN,OBJECT_STATUS,USER_REV_NO_VALUE,INT_REV_NO";

                    oParameter.Add(iCRID.ToString());

                    oSQL.Add(CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHGMGT, Convert.ToInt32(CEnumerator.ChangeManagement.CHANGE_MANAGEMENT_STORED_PROC.CR_GET_CR_REQ_OBJ), oParameter), sComments), "OBJECT_TYPE", CEnumerator.DBManager.OrderBy.ASC));

                    oDsCR = oDB.GetData(oSQL);
                    if (oDsCR != null && oDsCR.Tables.Count > 0 && oDsCR.Tables[0].Rows.Count > 0)
                    {
                        //'########### Remove the cancelled items
                        oDsCR.Tables[0].DefaultView.RowFilter = "REQUEST_STATUS <> " + ((int)CEnumerator.Cr_Obj_Req_Status.CANCELLED).ToString();
                        // The RowFilter on the default view drops CANCELLED rows, and ToTable
                        // copies the remaining rows into oDtDoc. The loop below therefore never
                        // sees a cancelled request object.
                        oDtDoc = oDsCR.Tables[0].DefaultView.ToTable();

                        oDocument = new CDocument(ref moBaton);
                        // Both schema datasets are built once and reused for every document. Their
                        // INPUT_MAIN rows are cleared before each use.
                        oDsGetSchemaRevise = oDocument.GetSchemaRevise();
                        oDsGetSchemaUpdateDoc = oDocument.GetSchemaUpdateDocument();

                        // The optional flag columns are added only if the schema lacks them,
                        // because assigning to a missing column through the DataRow indexer
                        // throws. The rows built later set these columns to 1 or 0.
                        if (!oDsGetSchemaRevise.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oDsGetSchemaRevise.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        if (!oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("CAN_REVISE_FROM_CR"))
                        {
                            oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("CAN_REVISE_FROM_CR", typeof(int));
                        }

                        if (!oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_UPDATE_ASC_SECURITY"))
                        {
                            oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_UPDATE_ASC_SECURITY", typeof(int));
                        }

                        if (!oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        if (!oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUBMISSION_VALIDATION"))
                        {
                            oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_SUBMISSION_VALIDATION", typeof(int));
                        }

                        if (!oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                        {
                            oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                        }

                        if (oDtDoc != null && oDtDoc.Rows.Count > 0)
                        {
                            // Each non-cancelled CR object is processed in turn. Document objects
                            // take the full revise path, and every row that reaches the end of the
                            // iteration, whatever its type, is then marked COMPLETED.
                            for (var x = 0; x <= oDtDoc.Rows.Count - 1; x++)
                            {
                                int.TryParse(oDtDoc.Rows[x]["OBJECT_TYPE"].ToString(), out iObjectType);
                                int.TryParse(oDtDoc.Rows[x]["OBJECT_ID"].ToString(), out iObjectID);
                                // iCRObjRowCount holds the CR_OBJ_ID of this row. It is the key
                                // for the COMPLETED status update at the end of the iteration.
                                int.TryParse(oDtDoc.Rows[x]["CR_OBJ_ID"].ToString(), out iCRObjRowCount);

                                if (iObjectType == (int)CEnumerator.Objects.Document)
                                {
                                    // Per-document state is reset so that a vault type, file id or
                                    // source path from the previous document cannot leak into this
                                    // one.
                                    iVaultType = 0;
                                    iReferenceFileID = -1;
                                    sCopyFromPath = string.Empty;

                                    oDsDocuments = new DataSet();
                                    CSQLManager.MakeParm(ref oDsDocuments, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    // Looks up the FILE_ID of the document's current file in
                                    // DOC_INFO by IDOC_ID.
                                    oDB.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref iReferenceFileID, oDsDocuments);

                                    oDtFileProperties = new DataTable();
                                    oDtFileProperties = oDocument.GetFileProperties(iReferenceFileID);
                                    // A document whose file has no properties row stops the
                                    // approval with Failed. That rolls back the work already done
                                    // for earlier objects.
                                    if (oDtFileProperties == null || oDtFileProperties.Rows.Count < 1)
                                    {
                                        oSubObjectList = new List<string>();
                                        oSubObjectList.Add("file");
                                        return eFunctionReturnValue;
                                    }

                                    int.TryParse(oDtFileProperties.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);
                                    int.TryParse(oDtFileProperties.Rows[0]["SERVER_ID"].ToString(), out lnMsg);
                                    // Manual files are moved into the current server's vault
                                    // before revising. Other vault types go straight to building
                                    // the revise input.
                                    if (iVaultType == (int)CEnumerator.AddNewFileType.ManualFile)
                                    {

                                        oDsDocuments = new DataSet();
                                        CSQLManager.MakeParm(ref oDsDocuments, "SERVER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                        // Only an explicit Failed from the vault root lookup
                                        // aborts, with a message.
                                        if (oDB.GetFieldValue<string>("SERVER_MST", "SERVER_VAULT_PATH", ref sVaultRootPath, oDsDocuments) == CEnumerator.ReturnCode.Failed)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 258, null, 1));
                                            return eFunctionReturnValue;
                                        }


                                        sDestWrenchFileName = oDtFileProperties.Rows[0]["ORIGINAL_F_NAME"].ToString();
                                        // When the file lives on another server, the source path
                                        // must come from a server mapping row for this file and
                                        // the current server. A missing row, or a status other
                                        // than Mapped, aborts with the same message.
                                        if (lnMsg != moBaton.iServerId)
                                        {
                                            oParameter = new List<string>();
                                            oParameter.Add(iReferenceFileID.ToString());
                                            oParameter.Add(moBaton.iServerId.ToString());
                                            // DOC_VERSION_GET_SERVER_MAPPING is called with the
                                            // file id first and the current server id second.
                                            oDsDocuments = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, Convert.ToInt32(CEnumerator.Document.DOC_STORED_PROC.DOC_VERSION_GET_SERVER_MAPPING), oParameter));
                                            // If no mapping row comes back, the approval is
                                            // aborted as for an unmapped file.
                                            if (oDsDocuments != null && oDsDocuments.Tables.Count > 0 && oDsDocuments.Tables[0].Rows.Count > 0)
                                            {
                                                int.TryParse(oDsDocuments.Tables[0].Rows[0]["STATUS"].ToString(), out iNewDocumentStatus);
                                                if (iNewDocumentStatus == (int)CEnumerator.MappingStatus.Mapped)
                                                {
                                                    sCopyFromPath = oDsDocuments.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                                                }
                                                else
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 159, null, 1));
                                                    return eFunctionReturnValue;
                                                }
                                            }
                                            else
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 159, null, 1));
                                                return eFunctionReturnValue;
                                            }
                                        }
                                        else
                                        {
                                            // The file is on this server, so its own VAULT_PATH is
                                            // the source path.
                                            sCopyFromPath = sCopyFromPath = oDtFileProperties.Rows[0]["VAULT_PATH"].ToString();
                                        }
                                        // The destination is the vault root, a backslash, the file
                                        // id, an underscore and the original name. Example: root
                                        // V, file 42 and name a.dwg give V\42_a.dwg.
                                        sDocFileDriverPath = sVaultRootPath + @"\" + iReferenceFileID + "_" + sDestWrenchFileName;
                                        oDsDocuments = new DataSet();
                                        CSQLManager.MakeParm(ref oDsDocuments, "VAULT_PATH", CEnumerator.DBManager.DataTypes.STRING, sDocFileDriverPath, CEnumerator.DBManager.DBOperators.EQUALS);
                                        CSQLManager.MakeParm(ref oDsDocuments, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.STRING, ((int)CEnumerator.FileVault.SYSTEM).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                        CSQLManager.MakeParm(ref oDsDocuments, "SERVER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                                        // The SET clause points the file record at the destination
                                        // path, the SYSTEM vault type and the current server.
                                        // UTILS_FILE_UPDATE_VAULT_DETAILS applies it to
                                        // iReferenceFileID, and any non-Success result aborts.
                                        sCopyToPath = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsDocuments);
                                        oParameter = new List<string>();
                                        oParameter.Add(sCopyToPath);
                                        oParameter.Add(iReferenceFileID.ToString());
                                        if (oDB.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, Convert.ToInt32(CEnumerator.Utilities.UTILITIES_STORED_PROC.UTILS_FILE_UPDATE_VAULT_DETAILS), oParameter)) != CEnumerator.ReturnCode.Success)
                                        {
                                            return eFunctionReturnValue;
                                        }
                                    }

                                    nIsMappedDocument_count = 0;
                                    // The revise schema is reused, so its single INPUT_MAIN row is
                                    // rebuilt for this document with edit security skipped and the
                                    // percentage set to 0.
                                    oDsGetSchemaRevise.Tables["INPUT_MAIN"].Rows.Clear();
                                    oDrInputNewRow = oDsGetSchemaRevise.Tables["INPUT_MAIN"].NewRow();
                                    oDrInputNewRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                    oDrInputNewRow["IDOC_ID"] = iObjectID;
                                    // Example: reference number CR-7 gives the revision comment
                                    // "Change Proposal CR-7 Approved".
                                    oDrInputNewRow["REVISION_COMMENTS"] = "Change Proposal " + sReferenceNo + " Approved";
                                    oDrInputNewRow["DOC_PERCENTAGE"] = 0;
                                    oDrInputNewRow["SKIP_EDIT_SECURITY"] = 1;

                                    // The revision index and series are passed only when the CR
                                    // row names a next index. Otherwise both columns stay unset in
                                    // the revise input.
                                    if (oDtDoc.Rows[x]["NEXT_REV_NO_INDEX"].ToString().Length > 0)
                                    {
                                        oDrInputNewRow["REV_NO_INDEX"] = oDtDoc.Rows[x]["NEXT_REV_NO_INDEX"];
                                        oDrInputNewRow["REV_SERIES_ID"] = oDtDoc.Rows[x]["DOC_SERIES_ID"];
                                    }

                                    // For manual files the revise input carries the source path
                                    // resolved above.
                                    if (iVaultType == (int)CEnumerator.AddNewFileType.ManualFile)
                                    {
                                        oDrInputNewRow["WRENCH_DRIVE_PATH"] = sCopyFromPath;
                                    }

                                    oDsGetSchemaRevise.Tables["INPUT_MAIN"].Rows.Add(oDrInputNewRow);

                                    // Revise runs with percentage and status updates enabled. Any
                                    // non-Success result aborts the approval.
                                    if ((int)oDocument.Revise(oDsGetSchemaRevise, bUpdatePercentage: true, bUpdateStatus: true) != (int)CEnumerator.ReturnCode.Success)
                                    {
                                        return eFunctionReturnValue;
                                    }

                                    //#################Create revision workflow################# 
                                    DataSet ds;
                                    // Looks up the running workflow on the revised document.
                                    // iWfRunID is reset to -1 first, so a run id from the previous
                                    // object is never reused.
                                    int teamID = -1;
                                    List<SQL> sqls = null;
                                    iWfRunID = -1;
                                    List<string> lstParameters = new List<string>();
                                    lstParameters.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Document, CEnumerator.Modules.WORKFLOW));
                                    lstParameters.Add(iObjectID.ToString());

                                    sqls = new List<SQL>();
                                    sqls.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WorkFlow.WORKFLOW_SQL.WF_SQL_VALIDATE_OBJECT_WORKFLOW), Parameter = lstParameters });
                                    oDB = new CDBManager(ref moBaton);
                                    ds = oDB.GetData(sqls, false);
                                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                                    {
                                        // RUN_ID is taken only when WF_TEAM_ID parses to a
                                        // positive number. Otherwise iWfRunID stays -1 and no
                                        // workflow is completed for this document.
                                        if (int.TryParse(ds.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out teamID) && teamID > 0)
                                        {
                                            int.TryParse(ds.Tables[0].Rows[0]["RUN_ID"].ToString(), out iWfRunID);
                                        }
                                    }
                                    // Only a positive run id triggers completion. A failure in
                                    // GetInputSchema or in WFOperations aborts the approval.
                                    if (iWfRunID > 0)
                                    {
                                        oWF = new CWorkflow(ref moBaton);
                                        if (oWF.GetInputSchema(CEnumerator.Workflow.Operations.Complete, ref oDsWFComplete) != CEnumerator.ReturnCode.Success)
                                        {
                                            return eFunctionReturnValue;
                                        }
                                        oDrInputRow = oDsWFComplete.Tables["INPUT_MAIN"].NewRow();
                                        oDrInputRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                        oDrInputRow["RUN_ID"] = iWfRunID;
                                        oDsWFComplete.Tables["INPUT_MAIN"].Rows.Add(oDrInputRow);
                                        oDsWFComplete.AcceptChanges();
                                        // The column is added after the row exists, so that row
                                        // holds DBNull first and is then set to 1. AcceptChanges
                                        // marks the finished input as unchanged before
                                        // WFOperations receives it.
                                        if (!oDsWFComplete.Tables["INPUT_MAIN"].Columns.Contains("SKIP_FLUSH_SECURITY"))
                                        {
                                            oDsWFComplete.Tables["INPUT_MAIN"].Columns.Add("SKIP_FLUSH_SECURITY", typeof(int));
                                        }
                                        oDsWFComplete.Tables["INPUT_MAIN"].Rows[0]["SKIP_FLUSH_SECURITY"] = 1;
                                        oDsWFComplete.AcceptChanges();
                                        if (oWF.WFOperations(CEnumerator.Workflow.Operations.Complete, ref oDsWFComplete) != CEnumerator.ReturnCode.Success)
                                        {
                                            return eFunctionReturnValue;
                                        }
                                    }

                                    //#################END of Revision #################

                                    //'*************Start - Replace previous revision file with latest Revision file***********
                                    if (iVaultType == (int)CEnumerator.AddNewFileType.ManualFile)
                                    {
                                        //'Moving Old file to Ransom Vault
                                        oDsDocuments = new DataSet();
                                        // After the revision, the document's FILE_ID is read again
                                        // into iDocType, and that file record is pointed at the
                                        // source path with the RANSOM vault type. The file is then
                                        // copied from the source path to the destination built
                                        // earlier.
                                        CSQLManager.MakeParm(ref oDsDocuments, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                        oDB.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref iDocType, oDsDocuments);
                                        oDsDocuments = new DataSet();
                                        CSQLManager.MakeParm(ref oDsDocuments, "VAULT_PATH", CEnumerator.DBManager.DataTypes.STRING, sCopyFromPath, CEnumerator.DBManager.DBOperators.EQUALS);
                                        CSQLManager.MakeParm(ref oDsDocuments, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.STRING, ((int)CEnumerator.FileVault.RANSOM).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                        CSQLManager.MakeParm(ref oDsDocuments, "SERVER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                        sCopyToPath = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsDocuments);
                                        oParameter = new List<string>();
                                        oParameter.Add(sCopyToPath);
                                        oParameter.Add(iDocType.ToString());
                                        if (oDB.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, ((int)CEnumerator.Utilities.UTILITIES_STORED_PROC.UTILS_FILE_UPDATE_VAULT_DETAILS), oParameter)) != CEnumerator.ReturnCode.Success)
                                        {
                                            return eFunctionReturnValue;
                                        }
                                        oFileManager = new Wrench_FileManager.CFileManager(ref moBaton);
                                        oSubObjectList = new List<string>();
                                        // A missing source file skips the copy without error. A
                                        // CopyFile result of -1 moves its messages into
                                        // moBaton.Messages and aborts.
                                        if (System.IO.File.Exists(sCopyFromPath))
                                        {
                                            if (oFileManager.CopyFile(sCopyFromPath, sDocFileDriverPath, ref oSubObjectList) == -1)
                                            {
                                                moBaton.Messages.AddRange(oSubObjectList);
                                                return eFunctionReturnValue;
                                            }
                                        }
                                    }
                                    //'*************end - Replace previous revision file with latest Revision file***********
                                    oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Rows.Clear();
                                    // The update schema is reused, so its single row is rebuilt
                                    // for this document. Approval code, client reference and
                                    // receive-back fields are blanked, and all skip flags are set
                                    // to 1.
                                    oDrInputNewRow = oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].NewRow();

                                    oDrInputNewRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                    oDrInputNewRow["IDOC_ID"] = iObjectID;
                                    oDrInputNewRow["APP_STAT_CODE"] = string.Empty;
                                    oDrInputNewRow["CLIENT_REF"] = string.Empty;
                                    oDrInputNewRow["RECIVE_BACK_ON"] = string.Empty;
                                    oDrInputNewRow["REV_REQ"] = 0;
                                    oDrInputNewRow["CAN_REVISE_FROM_CR"] = 0;
                                    oDrInputNewRow["SKIP_UPDATE_ASC_SECURITY"] = 1;
                                    oDrInputNewRow["SKIP_EDIT_SECURITY"] = 1;
                                    oDrInputNewRow["SKIP_SUBMISSION_VALIDATION"] = 1;
                                    oDrInputNewRow["SKIP_CUSTOM_PROPERTY"] = 1;

                                    // LCS code and user revision number are applied only when the
                                    // CR row carries at least one of them. An LCS code alone does
                                    // not set nIsMappedDocument_count, so the INT_REV_NO update
                                    // below is then skipped.
                                    if (oDtDoc.Rows[x]["NEXT_LCS_CODE"].ToString().Length > 0 || oDtDoc.Rows[x]["NEXT_USER_REV_NO_VALUE"].ToString().Length > 0)
                                    {
                                        if (oDtDoc.Rows[x]["NEXT_LCS_CODE"].ToString().Length > 0)
                                        {
                                            oDrInputNewRow["LCS_CODE"] = oDtDoc.Rows[x]["NEXT_LCS_CODE"];
                                        }

                                        if (oDtDoc.Rows[x]["NEXT_USER_REV_NO_VALUE"].ToString().Length > 0)
                                        {
                                            oDrInputNewRow["USER_REV_NO_VALUE"] = oDtDoc.Rows[x]["NEXT_USER_REV_NO_VALUE"];

                                            // An overridden user revision number, with flag text
                                            // equal to "1", is stored as a free value: index -1,
                                            // series 0, status 1 and the overriding user from the
                                            // CR row. Otherwise the next index and LCS revision
                                            // series from the CR row are used.
                                            if (oDtDoc.Rows[x]["IS_LCS_USER_REV_NO_OVERRIDEN"].ToString().Length > 0 && oDtDoc.Rows[x]["IS_LCS_USER_REV_NO_OVERRIDEN"].ToString().Equals(iIsUserRevNoOverriden.ToString()))
                                            {
                                                oDrInputNewRow["USER_REV_NO_INDEX"] = -1;
                                                oDrInputNewRow["USER_REV_SERIES_ID"] = 0;
                                                oDrInputNewRow["OVERRIDEN_BY"] = oDtDoc.Rows[x]["OVERRIDEN_BY"];
                                                oDrInputNewRow["USER_REV_NO_STATUS"] = 1;
                                                nIsMappedDocument_count = 1;

                                            }
                                            else
                                            {
                                                oDrInputNewRow["USER_REV_NO_INDEX"] = oDtDoc.Rows[x]["NEXT_USER_REV_NO_INDEX"];
                                                oDrInputNewRow["USER_REV_SERIES_ID"] = oDtDoc.Rows[x]["NEXT_LCS_REV_SERIES_ID"];
                                                nIsMappedDocument_count = 1;
                                            }
                                        }
                                    }

                                    oDsGetSchemaUpdateDoc.Tables["INPUT_MAIN"].Rows.Add(oDrInputNewRow);

                                    // UpdateDocument runs with the skip flags set above and
                                    // without modifying old revisions. Any non-Success result
                                    // aborts.
                                    if (oDocument.UpdateDocument(oDsGetSchemaUpdateDoc, bUpdateDocPropertyOnly: false, CanModifyOldRevision: false) != CEnumerator.ReturnCode.Success)
                                    {
                                        return eFunctionReturnValue;
                                    }

                                    if (nIsMappedDocument_count == 1)
                                    {
                                        // These values come from the CR object row read before
                                        // revising, not from the updated document. sComments is
                                        // reused here to carry USER_REV_NO_VALUE.
                                        int.TryParse(oDtDoc.Rows[x]["INT_REV_NO"].ToString(), out iIntRevNo);
                                        int.TryParse(oDtDoc.Rows[x]["OBJECT_STATUS"].ToString(), out iTemp);
                                        sComments = oDtDoc.Rows[x]["USER_REV_NO_VALUE"].ToString();

                                        // Example: INT_REV_NO 3 and OBJECT_STATUS 2 give a SET
                                        // clause with INT_REV_NO 3 and DOC_STATUS 2. The value 4
                                        // is passed as the third parameter, after the SET clause
                                        // and the document id and before the row's
                                        // USER_REV_NO_VALUE.
                                        iOvernNewIntRevNo = iIntRevNo + 1;
                                        sDestWrenchFileName = string.Empty;

                                        oDsChangeRequest = new DataSet();
                                        CSQLManager.MakeParm(ref oDsChangeRequest, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INTEGER, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                        CSQLManager.MakeParm(ref oDsChangeRequest, "DOC_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, iTemp.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                                        oSQL = new List<string>();
                                        oParameter = new List<string>();

                                        // sDestWrenchFileName is reused to hold the SET clause.
                                        // The file name it held earlier has already gone into the
                                        // destination path.
                                        sDestWrenchFileName = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsChangeRequest);
                                        oParameter.Add(sDestWrenchFileName.ToString());
                                        oParameter.Add(iObjectID.ToString());
                                        oParameter.Add(iOvernNewIntRevNo.ToString());
                                        oParameter.Add(sComments.ToString());
                                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, Convert.ToInt32(CEnumerator.Utilities.UTILITIES_STORED_PROC.UTILS_DOC_UPDATE_INT_REV_NO), oParameter));

                                        if (oDB.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null, 1));
                                            return eFunctionReturnValue;
                                        }
                                    }
                                }

                                oSQL = new List<string>();
                                oParameter = new List<string>();
                                oDsChangeRequest = new DataSet();
                                // Marks the CR object COMPLETED by its CR_OBJ_ID, for document and
                                // non-document rows alike. A failed update adds a database message
                                // and aborts.
                                CSQLManager.MakeParm(ref oDsChangeRequest, "OBJECT_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Cr_Obj_Req_Status.COMPLETED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                sDestWrenchFileName = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsChangeRequest);
                                oParameter.Add(sDestWrenchFileName.ToString());
                                oParameter.Add(iCRObjRowCount.ToString());
                                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHGMGT, Convert.ToInt32(CEnumerator.ChangeManagement.CHANGE_MANAGEMENT_STORED_PROC.CR_UPDATE_CR_REQ_OBJ_STATUS), oParameter));
                                if (oDB.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null, 1));
                                    return eFunctionReturnValue;
                                }
                            }
                        }
                    }
                    //###################END of Revising Objects###################

                    //###################Start of Revising Tasks###################
                    oSQL = new List<string>();
                    oParameter = new List<string>();
                    oParameter.Add(iCRID.ToString());
                    // The task query reuses oDsCR and runs even when no request objects were
                    // found. It is filtered to TASK_ID, OBJECT_TYPE and STATUS.
                    oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHGMGT, Convert.ToInt32(CEnumerator.ChangeManagement.CHANGE_MANAGEMENT_STORED_PROC.CR_GET_CR_REQ_TASKS), oParameter), "TASK_ID,OBJECT_TYPE,STATUS"));

                    oDsCR = oDB.GetData(oSQL);
                    if (oDsCR != null && oDsCR.Tables.Count > 0 && oDsCR.Tables[0].Rows.Count > 0)
                    {
                        // One CWorkBreakdownStructure and one Modify schema serve both the revise
                        // loop and the scheduling loop. SKIP_EDIT_SECURITY is added when missing
                        // so that the scheduling rows can set it.
                        oWbs = new PelvaNix.CWorkBreakdownStructure(ref moBaton);
                        oWbs.GetInputSchemaManageTask(Wrench_Shared.CEnumerator.Task.Operations.Modify, ref oDsTask);

                        if (oDsTask != null && oDsTask.Tables.Count > 0 && oDsTask.Tables.Contains("INPUT_MAIN"))
                        {
                            if (!oDsTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                            {
                                oDsTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                            }
                        }

                        for (int row = 0; row < oDsCR.Tables[0].Rows.Count; row++)
                        {
                            int.TryParse(oDsCR.Tables[0].Rows[row]["TASK_ID"].ToString(), out iTaskID);
                            // iTaskRowCount remembers the previous TASK_ID, so a run of equal
                            // consecutive ids is handled once. Example: ids 5, 5, 7 handle task 5
                            // and task 7 once each, while ids 5, 7, 5 handle task 5 twice.
                            if (iTaskID != iTaskRowCount)
                            {
                                iTaskRowCount = iTaskID;
                                int.TryParse(oDsCR.Tables[0].Rows[row]["OBJECT_TYPE"].ToString(), out iAffectedObjectTypeID);
                                // Only tasks whose object type is not Document can be revised. The
                                // workflow completion below runs for every distinct task either
                                // way.
                                if (iAffectedObjectTypeID != (int)CEnumerator.Objects.Document)
                                {
                                    //#################Revising the task here#################

                                    if (oDsInput.Tables[0].Columns.Contains("TASK_REVISE_REQUIRED") && oDsInput.Tables[0].Rows[0]["TASK_REVISE_REQUIRED"].ToString() == "1")
                                    {
                                        // Revising needs TASK_REVISE_REQUIRED equal to "1" and the
                                        // row STATUS equal to APPROVED. Convert.ToInt32 throws on
                                        // a non-numeric status, which lands in the catch block and
                                        // fails the approval.
                                        if (Convert.ToInt32(oDsCR.Tables[0].Rows[row]["STATUS"].ToString()) == (int)Cr_Obj_Req_Status.APPROVED)
                                        {
                                            // ReviseTask fills oDtRevisedDocs by reference. Any
                                            // non-Success result aborts the approval.
                                            if (oWbs.ReviseTask(iTaskID, ref oDtRevisedDocs, false, true, false) != ReturnCode.Success)
                                            {
                                                return eFunctionReturnValue;
                                            }
                                        }
                                    }
                                }

                                //######################################################
                                DataSet ds;
                                int teamID = -1;
                                List<SQL> sqls = null;
                                // Same lookup as for documents, but keyed by the task object type
                                // code and TASK_ID. The reset keeps the previous task's run from
                                // being completed again.
                                iWfRunID = -1;
                                List<string> lstParameters = new List<string>();
                                lstParameters.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.WORKFLOW));
                                lstParameters.Add(iTaskID.ToString());

                                sqls = new List<SQL>();
                                sqls.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WorkFlow.WORKFLOW_SQL.WF_SQL_VALIDATE_OBJECT_WORKFLOW), Parameter = lstParameters });
                                oDB = new CDBManager(ref moBaton);
                                ds = oDB.GetData(sqls, false);
                                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                                {
                                    if (int.TryParse(ds.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out teamID) && teamID > 0)
                                    {
                                        int.TryParse(ds.Tables[0].Rows[0]["RUN_ID"].ToString(), out iWfRunID);
                                    }
                                }
                                if (iWfRunID > 0)
                                {
                                    oWF = new CWorkflow(ref moBaton);
                                    // The Complete input is built the same way as for documents,
                                    // with SKIP_FLUSH_SECURITY set to 1 on the single row.
                                    if (oWF.GetInputSchema(CEnumerator.Workflow.Operations.Complete, ref oDsWFComplete) != CEnumerator.ReturnCode.Success)
                                    {
                                        return eFunctionReturnValue;
                                    }
                                    oDrInputRow = oDsWFComplete.Tables["INPUT_MAIN"].NewRow();
                                    oDrInputRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                    oDrInputRow["RUN_ID"] = iWfRunID;
                                    oDsWFComplete.Tables["INPUT_MAIN"].Rows.Add(oDrInputRow);
                                    oDsWFComplete.AcceptChanges();
                                    if (!oDsWFComplete.Tables["INPUT_MAIN"].Columns.Contains("SKIP_FLUSH_SECURITY"))
                                    {
                                        oDsWFComplete.Tables["INPUT_MAIN"].Columns.Add("SKIP_FLUSH_SECURITY", typeof(int));
                                    }
                                    oDsWFComplete.Tables["INPUT_MAIN"].Rows[0]["SKIP_FLUSH_SECURITY"] = 1;
                                    oDsWFComplete.AcceptChanges();
                                    if (oWF.WFOperations(CEnumerator.Workflow.Operations.Complete, ref oDsWFComplete) != CEnumerator.ReturnCode.Success)
                                    {
                                        return eFunctionReturnValue;
                                    }
                                }
                                //#################END of Revision #################
                            }
                        }
                        //###################END of of Revising Task###################

                        //###################Start of Scheduling Task###################
                        if (oDsInput.Tables[0].Rows[0]["TASK_AUTO_SCHEDULE_REQUIRED"].ToString() == "1")
                        {
                            // Scheduling runs only when TASK_AUTO_SCHEDULE_REQUIRED is "1". That
                            // column is read without a Contains check, so the input must carry it.
                            // Resetting iTaskRowCount restarts duplicate detection for this second
                            // pass over the same rows.
                            iTaskRowCount = -1;
                            for (int row = 0; row < oDsCR.Tables[0].Rows.Count; row++)
                            {
                                int.TryParse(oDsCR.Tables[0].Rows[row]["TASK_ID"].ToString(), out iTaskID);
                                if (iTaskID != iTaskRowCount)
                                {
                                    iTaskRowCount = iTaskID;
                                    // ############################ SCHEDULING TASK #####################################                        
                                    oDsTask.Tables["INPUT_MAIN"].Rows.Clear();
                                    // Both input tables are cleared so ManageTask sees exactly one
                                    // main row and one details row for this task.
                                    oDsTask.Tables["INPUT_TASK_DETAILS"].Rows.Clear();
                                    oDrInputNewRow = oDsTask.Tables["INPUT_MAIN"].NewRow();
                                    oDrInputNewRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                    oDrInputNewRow["TASK_ID"] = iTaskID;
                                    oDrInputNewRow["SKIP_EDIT_SECURITY"] = 1;
                                    oDsTask.Tables["INPUT_MAIN"].Rows.Add(oDrInputNewRow);
                                    oDrInputNewRow = oDsTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                                    // AUTO_SCH_OPTION is passed as 0, and the current login name
                                    // is recorded as the scheduler.
                                    oDrInputNewRow["AUTO_SCH_OPTION"] = 0;
                                    oDrInputNewRow["AUTO_SCHEDULED_BY"] = moBaton.msLoginName;
                                    oDsTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDrInputNewRow);

                                    // A non-Success result from ManageTask aborts the whole
                                    // approval and rolls back.
                                    if (oWbs.ManageTask(ref oDsTask, CEnumerator.Task.Operations.Modify) != ReturnCode.Success)
                                    {
                                        return eFunctionReturnValue;
                                    }
                                }
                            }
                        }
                        //###################END of Scheduling Task###################
                    }
                }

                // Complete the Change Proposal Workflow 
                oWF = new CWorkflow(ref moBaton);
                // The CR's own workflow is finished only when GetObjectWF returns a positive value
                // for the request.
                if (oWF.GetObjectWF(CEnumerator.Objects.ChangeRequest, iCRID, true) > 0)
                {
                    oParameter = new List<string>();
                    oParameter.Add(iCRID.ToString());
                    oParameter.Add("DCR");
                    oParameter.Add(moBaton.msLoginName);
                    oDsCR = null;
                    // The supervisor task is looked up with the CR id, the code "DCR" and the
                    // login name. The first returned row supplies the run, routing and sub-routing
                    // ids.
                    oDsCR = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, Convert.ToInt32(CEnumerator.WorkFlow.WORKFLOW_SQL.WF_SQL_GET_MY_SUPERVISOR_TASK_COMMON), oParameter), "STAGE_TYPE,ROUTING_SUB_ID,ROUTING_ID,RUN_ID"), false);
                    if (oDsCR != null && oDsCR.Tables.Count != 0 && oDsCR.Tables[0].Rows.Count != 0)
                    {
                        int.TryParse(oDsCR.Tables[0].Rows[0]["RUN_ID"].ToString(), out iWfRunID);
                        int.TryParse(oDsCR.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingID);
                        int.TryParse(oDsCR.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubID);
                    }

                    oDSWFD = new System.Data.DataSet();
                    oWF.GetInputSchema(Wrench_Shared.CEnumerator.Workflow.Operations.Update, ref oDSWFD);
                    // ROUTING_COMMENTS_ID is added when the Update schema lacks it, because the
                    // row below assigns it.
                    if (!oDSWFD.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                    {
                        oDSWFD.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                    }
                    oDrInputRow = oDSWFD.Tables["INPUT_MAIN"].NewRow();
                    oDrInputRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                    oDrInputRow["RUN_ID"] = iWfRunID;
                    oDrInputRow["ROUTING_ID"] = iRoutingID;
                    oDrInputRow["ROUTING_SUB_ID"] = iRoutingSubID;
                    oDrInputRow["ROUTING_COMMENTS"] = "Workflow completed. Change Proposal Approved.";
                    oDrInputRow["ROUTING_COMMENTS_ID"] = 13;
                    oDSWFD.Tables["INPUT_MAIN"].Rows.Add(oDrInputRow);

                    // WFProcess runs the Update with the fixed approval comment. Any non-Success
                    // result aborts.
                    if (oWF.WFProcess(Wrench_Shared.CEnumerator.Workflow.Operations.Update, ref oDSWFD, true) != CEnumerator.ReturnCode.Success)
                    {
                        return eFunctionReturnValue;
                    }
                }

                //#################Updating the approval status of Change Proposal #################
                sComments = string.Empty;


                // STATUS, APPROVED_BY and APPROVED_ON form the SET clause. APPROVED_BY takes the
                // numeric user id as a string, and APPROVED_ON takes the current date from
                // CTools.GetDate with DAY_PRECISION_SECOND.
                oDsLog = new DataSet();

                CSQLManager.MakeParm(ref oDsLog, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Cr_Status.APPROVED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDsLog, "APPROVED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDsLog, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.DAY_PRECISION_SECOND, true, CEnumerator.Utilities.CustomDateFormat.DDMMMYYYY_NN_ONLY), CEnumerator.DBManager.DBOperators.EQUALS);

                oSQL = new List<string>();
                oParameter = new List<string>();

                sComments = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsLog);
                oParameter.Add(sComments.ToString());
                oParameter.Add(iCRID.ToString());
                // CR_UPDATE_CR_REQUISITION_STATUS applies the SET clause to the CR id. A failure
                // adds a database message and aborts.
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHGMGT, (int)CEnumerator.ChangeManagement.CHANGE_MANAGEMENT_STORED_PROC.CR_UPDATE_CR_REQUISITION_STATUS, oParameter));
                if (oSQL.Count > 0 && oDB.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null, 1));
                    return eFunctionReturnValue;
                }
                //#################END of Updating the Status #################

                //Adding the Artifacts to Documents
                oParameter = new List<string>();
                oParameter.Add(iCRID.ToString());
                oDsCR = null;
                // Referenced items are read with the attachment's id and type and the target
                // object's id and type.
                oDsCR = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHGMGT, Convert.ToInt32(CEnumerator.ChangeManagement.CHANGE_MANAGEMENT_STORED_PROC.CR_GET_CR_REF_DOCS_TEMPLATES), oParameter), "ATTACHEMENT_OBJECT_ID,ATTACHEMENT_OBJECT_TYPE,ATTACHEMENT_REVISION_NO,OBJECT_ID,OBJECT_TYPE"), false);
                if (oDsCR != null && oDsCR.Tables.Count > 0 && oDsCR.Tables[0].Rows.Count > 0)
                {
                    oDocument = new CDocument(ref moBaton);
                    // A single link schema is created for all rows and cleared for each row.
                    oDsLinkDoc = oDocument.GetSchemaLinkDocument();
                    for (var x = 0; x <= oDsCR.Tables[0].Rows.Count - 1; x++)
                    {
                        int.TryParse(oDsCR.Tables[0].Rows[x]["ATTACHEMENT_OBJECT_ID"].ToString(), out iAssocObjectID);
                        int.TryParse(oDsCR.Tables[0].Rows[x]["ATTACHEMENT_OBJECT_TYPE"].ToString(), out iAssocObjectType);
                        int.TryParse(oDsCR.Tables[0].Rows[x]["OBJECT_ID"].ToString(), out iObjectID);
                        int.TryParse(oDsCR.Tables[0].Rows[x]["OBJECT_TYPE"].ToString(), out iObjectType);
                        // Only attachments that are documents are handled. A Document target is
                        // linked with bReverseLinkRequired set to true, a Part or BOM target gets
                        // the attachment added as a template, and other target types are skipped.
                        // Any failure aborts.
                        if (iAssocObjectType == (int)CEnumerator.Objects.Document)
                        {
                            if (iObjectType == (int)CEnumerator.Objects.Document)
                            {
                                // Tables[0] is cleared while rows go into INPUT_MAIN and
                                // INPUT_LINK_DOC_DETAILS. Both the first table and the link
                                // details are emptied between iterations.
                                oDsLinkDoc.Tables[0].Rows.Clear();
                                oDsLinkDoc.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Clear();
                                oDrInputNewRow = oDsLinkDoc.Tables["INPUT_MAIN"].NewRow();
                                oDrInputNewRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                oDrInputNewRow["IDOC_ID"] = iObjectID;
                                oDsLinkDoc.Tables["INPUT_MAIN"].Rows.Add(oDrInputNewRow);
                                oDrInputNewRow = null;
                                oDrInputNewRow = oDsLinkDoc.Tables["INPUT_LINK_DOC_DETAILS"].NewRow();
                                oDrInputNewRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                                oDrInputNewRow["IDOC_ID"] = iAssocObjectID;
                                oDsLinkDoc.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Add(oDrInputNewRow);
                                if (oDocument.LinkDocument(oDsLinkDoc, bReverseLinkRequired: true) != CEnumerator.ReturnCode.Success)
                                {
                                    return eFunctionReturnValue;
                                }
                            }
                            else if (iObjectType == (int)CEnumerator.Objects.Part)
                            {
                                if (AddTemplateToPart(iAssocObjectID, iObjectID) != CEnumerator.ReturnCode.Success)
                                {
                                    return eFunctionReturnValue;
                                }
                            }
                            else if (iObjectType == (int)CEnumerator.Objects.BOM)
                            {
                                if (AddTemplateToBOM(iAssocObjectID, iObjectID) != CEnumerator.ReturnCode.Success)
                                {
                                    return eFunctionReturnValue;
                                }
                            }
                        }
                    }
                }

                //#################Add All the Affected Enitities to Artifact#################
                oParameter = new List<string>();
                oParameter.Add(iCRID.ToString());
                oDsCR = null;
                // Affected request objects are read with DOC_TYPE, FILE_ID, OBJECT_ID and
                // INT_REV_NO. Each one is a candidate for a drawing attachment.
                oDsCR = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHGMGT, Convert.ToInt32(CEnumerator.ChangeManagement.CHANGE_MANAGEMENT_STORED_PROC.CR_GET_CR_REQUEST_OBJECTS), oParameter), "DOC_TYPE,FILE_ID,OBJECT_ID,INT_REV_NO"), false);
                if (oDsCR != null && oDsCR.Tables.Count > 0 && oDsCR.Tables[0].Rows.Count > 0)
                {
                    // The reference number is wrapped once as the attachment description. Example:
                    // CR-7 becomes "Imported from CR[Ref.No.:CR-7]".
                    sReferenceNo = "Imported from CR[Ref.No.:" + sReferenceNo + "]";
                    oSQL = new List<string>();

                    // oDocument is still null here when neither the revise section nor the
                    // artifact section created one.
                    if (oDocument == null)
                    {
                        oDocument = new CDocument(ref moBaton);
                    }

                    for (var x = 0; x <= oDsCR.Tables[0].Rows.Count - 1; x++)
                    {
                        int.TryParse(oDsCR.Tables[0].Rows[x]["OBJECT_ID"].ToString(), out iAffectedObjectID);
                        int.TryParse(oDsCR.Tables[0].Rows[x]["DOC_TYPE"].ToString(), out iDocType);
                        int.TryParse(oDsCR.Tables[0].Rows[x]["FILE_ID"].ToString(), out iFileID);

                        // INVALID marks document types that get no attachment. The switch below is
                        // the only place that sets a valid type.
                        oAssociationType = Wrench_Shared.CEnumerator.Document.AssociationType.INVALID;

                        // Schematic and principle layout drawings both attach as SCHEMATICS and
                        // are cloned as SCHEMATIC_DRAWING, while production drawings attach as
                        // SIP. Any other DOC_TYPE leaves INVALID, and the row is skipped.
                        switch (iDocType)
                        {
                            case (int)Wrench_Shared.CEnumerator.Documenttype.SCHEMATIC_DRAWING:
                            case (int)Wrench_Shared.CEnumerator.Documenttype.MIG_PRINCIPLE_LAYOUT_DRAWING:
                                oAssociationType = Wrench_Shared.CEnumerator.Document.AssociationType.SCHEMATICS;
                                iDocType = (int)Wrench_Shared.CEnumerator.Documenttype.SCHEMATIC_DRAWING;
                                break;
                            case (int)Wrench_Shared.CEnumerator.Documenttype.PRODUCTIONDRAWING:
                                oAssociationType = Wrench_Shared.CEnumerator.Document.AssociationType.SIP;
                                iDocType = (int)Wrench_Shared.CEnumerator.Documenttype.PRODUCTIONDRAWING;
                                break;
                        }
                        if (oAssociationType != CEnumerator.Document.AssociationType.INVALID)
                        {
                            // FileClone receives iFileID both as the source and, by reference, as
                            // the result. Afterwards iFileID names the clone, which is the file
                            // that gets attached.
                            if (oDocument.FileClone(iFileID, ref iFileID, "", (Wrench_Shared.CEnumerator.Document.DocumentType)iDocType) != CEnumerator.ReturnCode.Success)
                            {
                                return eFunctionReturnValue;
                            }
                            // A fresh CDocument and AddAssoDocument schema are built for each
                            // attached drawing.
                            oDocument = new CDocument(ref moBaton);
                            oDsTaskDetails = new DataSet();
                            oDsTaskDetails = oDocument.GetSchemaAddAssoDocument();

                            oDrInputRow = null;
                            oDrInputRow = oDsTaskDetails.Tables["INPUT_MAIN"].NewRow();

                            oDrInputRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                            // The clone is attached to the affected document at the INT_REV_NO
                            // from the CR row, with the association type and the wrapped reference
                            // number as its description.
                            oDrInputRow["MAIN_DOC_ID"] = oDsCR.Tables[0].Rows[x]["OBJECT_ID"].ToString();
                            oDrInputRow["MAIN_DOC_REV_NO"] = oDsCR.Tables[0].Rows[x]["INT_REV_NO"].ToString();
                            oDsTaskDetails.Tables["INPUT_MAIN"].Rows.Add(oDrInputRow);

                            oDrInputRow = null;
                            oDrInputRow = oDsTaskDetails.Tables["INPUT_DOC_ATTACHMENTS"].NewRow();

                            oDrInputRow["PROCESS_ID"] = (int)CEnumerator.Generic.ProcessId.UI;
                            oDrInputRow["ASSO_TYPE"] = oAssociationType;
                            oDrInputRow["FILE_ID"] = iFileID;
                            oDrInputRow["DESCRIPTION"] = sReferenceNo;
                            oDsTaskDetails.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Add(oDrInputRow);
                            oDsTaskDetails.AcceptChanges();

                            iResult = (int)oDocument.AddAssoDocument(oDsTaskDetails);
                            // Only an explicit Failed aborts. Any other code from AddAssoDocument
                            // lets the loop continue.
                            if (iResult == (int)CEnumerator.ReturnCode.Failed)
                            {
                                CEnumerator.ReturnCode returnCodeResult = (CEnumerator.ReturnCode)iResult;
                                eFunctionReturnValue = returnCodeResult;
                                return eFunctionReturnValue;
                            }
                        }
                    }
                    //############## Updating Associated Documents in CRMST
                    if (oSQL.Count > 0 && oDB.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null, 1));
                        return eFunctionReturnValue;
                    }
                }

                // The commit happens here, before the e-mail. The flag is reset first, and the
                // finally block acts on the transaction only while it still equals Success.
                if (eTransactionRequest == CEnumerator.ReturnCode.Success)
                {
                    eTransactionRequest = default(CEnumerator.ReturnCode);
                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : Approve CR" + "\t" + " Transaction Commit Failed");
                        // A failed commit is logged and the method returns Failed.
                        eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
                        return eFunctionReturnValue;
                    }
                }

                CEnumerator.ReturnCode returnCode;
                //Email Notifications
                oDsEmailNotification = null;
                // SendMail runs after the commit, so its outcome cannot undo the approval. Its
                // result only adds a message and marks the e-mail as failed.
                returnCode = SendMail(iCRID, Wrench_Shared.CEnumerator.Mail.MailOperationList.ChangeRequestApproval, ref oDsEmailNotification, true);
                //'DO not send the return code Sucess / Failed (1 or 0) We want State Transition mail to be completed. So we need to ignore in case of Email failed.
                if (returnCode != CEnumerator.ReturnCode.Success)
                {
                    // The message number depends on the fast-track flag: 86 when iIsFastTrackCR
                    // equals FAST_TRACK, 96 otherwise.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CHGMGT, iIsFastTrackCR == (int)CEnumerator.FastTrackCR.FAST_TRACK ? 86 : 96, null, 1));
                    hasEmailNotificationFailed = true;
                }


                // Reached only when every checked step has passed. An e-mail failure is folded in
                // after the finally block.
                eFunctionReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception fails the approval with a CHGMGT message that carries the
                // exception text. The finally block then rolls back an open transaction.
                eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
                oSubObjectList = new List<string>();
                oSubObjectList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHGMGT, 1, oSubObjectList, 1));
            }
            finally
            {
                // On Success, a commit is attempted here only if eTransactionRequest still equals
                // Success. A failed commit is logged and turns the result into Failed.
                if (eFunctionReturnValue == CEnumerator.ReturnCode.Success)
                {
                    if (eTransactionRequest == CEnumerator.ReturnCode.Success)
                    {
                        eTransactionRequest = default(CEnumerator.ReturnCode);
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Approve CR" + "\t" + " Transaction Commit Failed");
                            eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Any non-Success result is reported as Failed, and an open transaction is
                    // rolled back. A failed rollback is logged and the result stays Failed.
                    eFunctionReturnValue = CEnumerator.ReturnCode.Failed;

                    if (eTransactionRequest == CEnumerator.ReturnCode.Success)
                    {
                        eTransactionRequest = default(CEnumerator.ReturnCode);
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) !=
                            CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Approve CR" + "\t" + " Transaction Rollback Failed");
                            eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                // Exit diagnostics run on every path, including early returns and caught
                // exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);

                // Setting oDsInput to null affects only the parameter, not the DataSet the caller
                // holds.
                oDiagnostics = null;
                oTools = null;
                oDB = null;
                oSQL = null;
                oParameter = null;
                oSubObjectList = null;
                sReferenceNo = string.Empty;
                sEmailNotificationMessageString = string.Empty;
                sDocFileDriverPath = string.Empty;
                sDestWrenchFileName = string.Empty;
                sComments = string.Empty;
                sCopyFromPath = string.Empty;
                oDsInput = null;
                oDsChangeRequest = null;
                oDsGetSchemaRevise = null;
                oDsGetSchemaUpdateDoc = null;
                oRevisedDocs = null;
                oDsCR = null;
                oDsDocuments = null;
                oDsAssociatedDrawings = null;
                oDsAssociatedDocuments = null;
                oDsLinkDoc = null;
                oDSWFD = null;
                oDsWFComplete = null;
                oDsEmailNotification = null;
                oDtDoc = null;
                oDtFileProperties = null;
                oDtRevisedDocs = null;
                oDtAssoc = null;
                oDsTask = null;
                oDsTaskDetails = null;
                oDsGetSchemaManageTask = null;
                oDrInputRow = null;
                oDrInputNewRow = null;
                oDataTableProcessDetails = null;
                oDocument = null;
                oDtDoc = null;
                oWbs = null;
                oWF = null;
                oFileManager = null;
            }
            // Partial is applied after the finally block, so it only replaces a Success that
            // survived the commit. A result that is already Failed stays Failed.
            if (eFunctionReturnValue == CEnumerator.ReturnCode.Success)
            {
                if (hasEmailNotificationFailed)
                {
                    eFunctionReturnValue = CEnumerator.ReturnCode.Partial;
                }
            }
            return eFunctionReturnValue;
        }

        #endregion ---

        #endregion ---
    }
}
