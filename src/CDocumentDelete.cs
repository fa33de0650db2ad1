/*
 * Deletes one document association, and its stored files where the type allows, then logs the
 * change on the document; it also validates requests to mark a document obsolete.
 * DeleteAssoDocument reads the association's file lines, runs one batch of delete statements, may
 * move the default flag to the one remaining association, and deletes files one at a time through
 * DeleteFile. It then refreshes the document's association status through
 * UpdateAssoStatusInDocument and writes a log entry. On the obsolete side, GetSchemaObsolete
 * builds the expected input layout, ValidateDataObsolete checks input against that layout, and
 * ValidateObsolete adds the database, permission and status checks. Every method reports problems
 * by adding messages to moBaton and returning ReturnCode.Fail rather than throwing.
 */
#region ALLOCATIONS
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
#endregion

namespace PelvaNix
{
    /// <summary>
    /// Class CDocument
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// Method DeleteAssoDocument
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode DeleteAssoDocument(DataSet oDsInput)
        {
            // The diagnostics object is created before the try so the finally block can always
            // record the Out trigger, including on the early returns below.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            ReturnCode nRC = ReturnCode.Fail;

            Document.AssociationType nAssociationType = Document.AssociationType.None;
            List<string> oSQLCommands = null;
            List<string> oParams = null;
            List<string> oSQLs = null;
            List<string> oParms = null;

            DataSet oDs = null;
            DataSet oDsAssociation = null;
            DataSet oDsDeleteFile = null;

            DataRow oDataRow = null;

            int nAssoID = -1;
            int nDefaultAssoID = -1;
            int nDocID = -1;
            int nLogOperationId = -1;
            int nDocRevNo = -1;
            int nDocVerNo = -1;
            int nAssocType = -1;

            string sDocumentName = string.Empty;
            string sAssociationOperations = string.Empty;
            string sDocumentOriginalFileName = string.Empty;
            string sAssociationType = string.Empty;

            int nIsDefault = 0;
            int nLinkObjectID = -1;
            int nLinkRevNo = -1;
            int nLinkVerNo = -1;

            DataSet oDsAssoLines = null;
            DataRow[] oRows = null;

            Document.Operations enmOperation = Document.Operations.Delete;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.In);

                // The association id comes only from the first row of the first table; a missing
                // table or row, or an ASSO_ID that does not parse as an integer, fails with
                // message 2 before any database work.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1 ||
                    int.TryParse(oDsInput.Tables[0].Rows[0]["ASSO_ID"].ToString(), out nAssoID) == false)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 2, null, 1));
                    return nRC;
                }

                // Any non-success from the extra validation stops the delete with Fail; that
                // method is expected to report its own messages.
                if (ValidateDeleteAssoDocument(oDsInput) != ReturnCode.Success)
                {
                    return nRC;
                }

                oSQLCommands = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                oParams = new List<string>();

                oParams.Add(nAssoID.ToString());

                // Statement 77 is narrowed to just the columns read later: file ids for the
                // file-based statements and file deletion, and the IS_DEFAULT and link keys for
                // default reassignment and logging.
                oSQLCommands.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, 77, oParams),
                    "LINK_OBJECT_ID,FILE_ID,ORIGINAL_F_NAME,DOC_TYPE,ASSOCIATION_TYPE, LINK_OBJECT_TYPE," +
                    " LINK_OBJECT_INT_REV_NO, LINK_OBJECT_VER_NO, DESCRIPTION,IS_LATEST,IS_DEFAULT"));

                oDsAssoLines = oDBManager.GetData(oSQLCommands, false);

                oSQLCommands = new List<string>();
                oParams = new List<string>();

                if (oDsAssoLines != null && oDsAssoLines.Tables.Count > 0 &&
                oDsAssoLines.Tables[0].Rows.Count > 0)
                {
                    // Turns every FILE_ID into one comma-separated parameter, e.g. files 5 and 9
                    // become "5,9". Field<int> needs FILE_ID to be a non-null integer; otherwise
                    // the exception goes to the catch block.
                    oParams.Add(String.Join(",", oDsAssoLines.Tables[0].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).ToList<int>()));

                    // Both file-keyed statements are queued only when the association has lines,
                    // because an empty id list would give them nothing to match.
                    oSQLCommands.Add(CSQLManager.GetSQL(Modules.Document, 2081, oParams));
                    oSQLCommands.Add(CSQLManager.GetSQL(Modules.Document, 2077, oParams));
                }

                oParams = new List<string>();
                oParams.Add(nAssoID.ToString());

                // These three statements are keyed on the association id and are always queued
                // after any file-keyed ones. The whole list runs as one ExecuteSQL call further
                // down.
                oSQLCommands.Add(CSQLManager.GetSQL(Modules.RIM, 2023, oParams));

                oSQLCommands.Add(CSQLManager.GetSQL(Modules.Document, 2001, oParams));
                oSQLCommands.Add(CSQLManager.GetSQL(Modules.Document, 2002, oParams));

                if (oDsAssoLines != null && oDsAssoLines.Tables.Count > 0 &&
                   oDsAssoLines.Tables[0].Rows.Count > 0)
                {
                    // The default flag and link keys come from the first line only. int.TryParse
                    // writes 0 when parsing fails, so a bad value becomes 0 rather than keeping
                    // its -1 start value.
                    int.TryParse(oDsAssoLines.Tables[0].Rows[0]["IS_DEFAULT"].ToString(), out nIsDefault);
                    int.TryParse(oDsAssoLines.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out nLinkObjectID);
                    int.TryParse(oDsAssoLines.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out nLinkRevNo);
                    int.TryParse(oDsAssoLines.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(), out nLinkVerNo);
                }

                // When the association being deleted is the default, the other associations of the
                // same linked object, revision and version are looked up now, before the deletes
                // run.
                if (nIsDefault == 1)
                {
                    oDsAssociation = new DataSet();
                    oSQLs = new List<string>();
                    oDBManager = new CDBManager(ref moBaton);

                    oParams = new List<string>();
                    oParams.Add(nLinkObjectID.ToString());
                    oParams.Add(nLinkRevNo.ToString());
                    oParams.Add(nLinkVerNo.ToString());

                    oSQLs.Add(CSQLManager.GetSQL(Modules.Document, 394, oParams));
                    oDsAssociation = oDBManager.GetData(oSQLs, false);

                    if (oDsAssociation != null && oDsAssociation.Tables.Count > 0 &&
                        oDsAssociation.Tables[0].Rows.Count > 0)
                    {
                        oRows = null;
                        // The lookup still contains the association being deleted, so it is
                        // filtered out. A new default is picked only when exactly one association
                        // remains. For example, rows 10 and 14 with 10 being deleted leave 14, so
                        // nDefaultAssoID becomes 14; zero or two or more leftovers keep -1 and no
                        // default is set.
                        oRows = oDsAssociation.Tables[0].Select("ASSO_ID <> " + nAssoID.ToString());
                        if (oRows != null && oRows.Length == 1)
                        {
                            int.TryParse(oRows[0]["ASSO_ID"].ToString(), out nDefaultAssoID);
                        }
                    }
                }

                if (oSQLCommands.Count > 0)
                {
                    // A failed batch returns Fail before default reassignment, file deletion or
                    // logging take place.
                    if (oDBManager.ExecuteSQL(oSQLCommands) != ReturnCode.Success)
                        return nRC;
                }

                // Statement 1065 gets the new default id plus the link object id, revision and
                // version read earlier.
                if (nDefaultAssoID > 0)
                {
                    oSQLs = new List<string>();
                    oParams = new List<string>();

                    oParams.Add(nDefaultAssoID.ToString());
                    oParams.Add(nLinkObjectID.ToString());
                    oParams.Add(nLinkRevNo.ToString());
                    oParams.Add(nLinkVerNo.ToString());

                    oDBManager = new CDBManager(ref moBaton);

                    oSQLs.Add(CSQLManager.GetSQL(Modules.Document, 1065, oParams));
                    if (oSQLs.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(oSQLs) != ReturnCode.Success)
                            return nRC;
                    }
                }

                // The delete-file request dataset supplies the INPUT_MAIN and INPUT_FILE_INFO
                // tables filled below, one file per call.
                oDsDeleteFile = GetSchemaDeleteFile();

                // This reads oDsAssoLines.Tables[0] with no null check. A null dataset or missing
                // table throws into the catch block, after the SQL batch above has already
                // executed.
                for (int i = 0; i < oDsAssoLines.Tables[0].Rows.Count; i++)
                {
                    // The stored number is parsed and then mapped onto the enum by its numeric
                    // text. After the loop, nAssociationType holds the type of the last line,
                    // which drives the log wording.
                    int.TryParse(oDsAssoLines.Tables[0].Rows[i]["ASSOCIATION_TYPE"].ToString(), out nAssocType);
                    Enum.TryParse<Document.AssociationType>(nAssocType.ToString(), out nAssociationType);

                    // Allocated, Assign and Voucher lines keep their files. Only the association
                    // rows removed by the batch go away for them, while every other type also has
                    // its file deleted.
                    if (nAssociationType != Document.AssociationType.Allocated &&
                        nAssociationType != Document.AssociationType.Assign &&
                        nAssociationType != Document.AssociationType.Voucher)
                    {

                        oDataRow = oDsDeleteFile.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID ties the INPUT_MAIN row to its INPUT_FILE_INFO row. It is the
                        // loop index plus one, e.g. the third line gets 3.
                        oDataRow["PROCESS_ID"] = i + 1;
                        oDataRow["FILE_ID"] = oDsAssoLines.Tables[0].Rows[i]["FILE_ID"];
                        oDsDeleteFile.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                        oDataRow = oDsDeleteFile.Tables["INPUT_FILE_INFO"].NewRow();
                        oDataRow["PROCESS_ID"] = i + 1;
                        oDataRow["OBJECT_ID"] = oDsAssoLines.Tables[0].Rows[i]["LINK_OBJECT_ID"];
                        oDataRow["OBJECT_TYPE"] = oDsAssoLines.Tables[0].Rows[i]["LINK_OBJECT_TYPE"];
                        oDataRow["INT_REV_NO"] = oDsAssoLines.Tables[0].Rows[i]["LINK_OBJECT_INT_REV_NO"];
                        oDataRow["VERSION_NO"] = oDsAssoLines.Tables[0].Rows[i]["LINK_OBJECT_VER_NO"];
                        oDataRow["REMARKS"] = oDsAssoLines.Tables[0].Rows[i]["DESCRIPTION"];
                        oDsDeleteFile.Tables["INPUT_FILE_INFO"].Rows.Add(oDataRow);

                        // A file that is not the latest copy is flagged for permanent deletion.
                        // The column is added the first time it is needed and then stays, so later
                        // rows that are not flagged leave it empty. Rows[0] is the current file
                        // because the tables are cleared after every file.
                        if (oDsAssoLines.Tables[0].Rows[i]["IS_LATEST"].ToString() != "1")
                        {
                            if (oDsDeleteFile.Tables["INPUT_MAIN"].Columns.Contains("PERMENANT_DELETE_FILE") == false)
                                oDsDeleteFile.Tables["INPUT_MAIN"].Columns.Add("PERMENANT_DELETE_FILE", typeof(int));

                            oDsDeleteFile.Tables["INPUT_MAIN"].Rows[0]["PERMENANT_DELETE_FILE"] = 1;
                        }

                        DeleteFile(oDsDeleteFile, false);

                        // Clearing both tables makes each DeleteFile call see only the current
                        // file and keeps Rows[0] pointing at it.
                        oDsDeleteFile.Tables["INPUT_MAIN"].Rows.Clear();
                        oDsDeleteFile.Tables["INPUT_FILE_INFO"].Rows.Clear();
                    }

                    // The document id is taken from the first line whose LINK_OBJECT_ID parses to
                    // a positive value, and later lines do not change it.
                    if (nDocID <= 0)
                        int.TryParse(oDsAssoLines.Tables[0].Rows[i]["LINK_OBJECT_ID"].ToString(), out nDocID);

                    // Unlike the document id, the original file name is overwritten for each line
                    // with a positive link id, so the log names the last such file.
                    if (Convert.ToInt32(oDsAssoLines.Tables[0].Rows[i]["LINK_OBJECT_ID"]) > 0)
                        sDocumentOriginalFileName = oDsAssoLines.Tables[0].Rows[i]["ORIGINAL_F_NAME"].ToString();
                }

                //log operation on document
                if (nAssociationType == Document.AssociationType.Allocated ||
                    nAssociationType == Document.AssociationType.Assign ||
                    nAssociationType == Document.AssociationType.Voucher ||
                    nAssociationType == Document.AssociationType.Supersede)
                {
                    // These four types, judged on the last line's type, log the change as a
                    // removal of association; any other type keeps the Delete operation. With no
                    // lines at all, the type stays None and the operation stays Delete.
                    enmOperation = Document.Operations.RemovalOfAssociation;
                }

                // The result is not checked, so a document id below 1 only adds that method's
                // message and the delete still goes on to the log step.
                this.UpdateAssoStatusInDocument(nDocID);

                oParams = new List<string>();
                oParams.Add(nDocID.ToString());

                // Statement 13 loads the document's revision, version and document number for the
                // log entry; its first row is read without a row-count check.
                oDsAssociation = oDBManager.GetData(CSQLManager.GetSQL(Modules.Document, 13, oParams), false);

                int.TryParse(oDsAssociation.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nDocRevNo);
                int.TryParse(oDsAssociation.Tables[0].Rows[0]["VERSION_NO"].ToString(), out nDocVerNo);

                // Association types with no case here leave sAssociationType empty, so the log
                // text shows empty parentheses.
                switch (nAssociationType)
                {
                    case Document.AssociationType.Allocated:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 328).ToString();
                        break;
                    case Document.AssociationType.Attachment:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 329).ToString();
                        break;
                    case Document.AssociationType.Clone:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 330).ToString();
                        break;
                    case Document.AssociationType.Duplicate:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 331).ToString();
                        break;
                    case Document.AssociationType.Repair:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 332).ToString();
                        break;
                    case Document.AssociationType.Assign:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 333).ToString();
                        break;
                    case Document.AssociationType.Supersede:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 334).ToString();
                        break;
                    case Document.AssociationType.ECN:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 1416).ToString();
                        break;
                    case Document.AssociationType.Voucher:
                        sAssociationType = CMsgManager.GetMessage(Modules.Attachment, 1417).ToString();
                        break;
                }

                sDocumentName = oDsAssociation.Tables[0].Rows[0]["DOC_NO"].ToString();

                // For example, file a.pdf as an attachment on document D-1 with the Delete
                // operation gives "The file <a.pdf> (…) which is attached to the document <D-1>
                // has been removed."
                if (enmOperation == Document.Operations.RemovalOfAssociation)
                {
                    sAssociationOperations = "The file <" + sDocumentOriginalFileName + "> (" + sAssociationType +
                        ") which is attached to the document <" + sDocumentName + "> has been detached.";
                }
                else
                {
                    sAssociationOperations = "The file <" + sDocumentOriginalFileName + "> (" + sAssociationType +
                        ") which is attached to the document <" + sDocumentName + "> has been removed.";
                }
                // nLogOperationId is never assigned in this method, so -1 is passed to
                // LogOperation.
                LogOperation(enmOperation, nDocID, nLogOperationId, nDocRevNo, nDocVerNo, sAssociationOperations);

                nRC = ReturnCode.Success;
            }
            catch (Exception err)
            {
                // The exception text is passed as the only parameter of message 1, reusing the
                // command list as the parameter list.
                oSQLCommands = new List<string>();
                oSQLCommands.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 1, oSQLCommands));
            }
            finally
            {
                // Runs on every exit path, so each In trigger is matched by an Out trigger even
                // after an early return or an exception.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oDsInput = null;
                oDsAssoLines = null;
                oDs = null;
                oDsDeleteFile = null;
                oDataRow = null;
                oSQLCommands = null;
                oSQLs = null;
                oParams = null;
                oParams = null;
                oParms = null;
                sDocumentName = null;
                sAssociationOperations = null;
                sDocumentOriginalFileName = null;
            }
            return nRC;
        }

        /// <summary>
        /// Method UpdateAssoStatusInDocument
        /// </summary>
        /// <param name="iDocID"></param>
        /// <returns></returns>
        public ReturnCode UpdateAssoStatusInDocument(int iDocID)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            ReturnCode nRC = ReturnCode.Fail;
            List<string> oSQLCommands = null;
            List<string> oParams = null;
            List<string> oSQLs = null;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.In);

                // Document ids below 1 are rejected with the same input message used for a bad
                // association id.
                if (iDocID < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 2, null, 1));
                    return nRC;
                }

                oSQLCommands = new List<string>();
                oParams = new List<string>();
                oParams.Add(iDocID.ToString());
                oDBManager = new CDBManager(ref moBaton);

                // Statement 1003 gets only the document id; the status change itself is defined by
                // that statement.
                oSQLCommands.Add(CSQLManager.GetSQL(Modules.Document, 1003, oParams));
                if (oSQLCommands.Count > 0)
                {
                    // A failed execution returns Fail and leaves any messages that the database
                    // manager recorded on moBaton.
                    if (oDBManager.ExecuteSQL(oSQLCommands) != ReturnCode.Success)
                        return nRC;
                }
                nRC = ReturnCode.Success;
            }
            catch (Exception err)
            {
                // The exception text is wrapped in message 1, the same way as in the other methods
                // of this class.
                oSQLs = new List<string>();
                oSQLs.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 1, oSQLs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oSQLCommands = null;
                oSQLs = null;
                oParams = null;
                oParams = null;
            }
            return nRC;
        }
        /// <summary> 
        ///  Description : Method to Get Schema for Obsolete
        ///  Processing  : Method to create DataTable for schema
        ///  OutPuts     : DataSet
        ///  Return      : DataSet
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaObsolete()
        {
            CDiagnostics oDiagostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTable = null;

            try
            {
                oDiagostics.WrenchDiagnosis(DiagnosisTrigger.In);

                CTools oTools = new CTools(ref moBaton);

                // The schema has a single INPUT_MAIN table: a process id, the document id, and the
                // obsolete comments.
                oDataTable = new DataTable();
                oDataSet = new DataSet();

                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.Integer, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDataTable, "OBSOLETE_COMMENTS", DBManager.DataTypes.String, true);
                oDataSet.Tables.Add(oDataTable);

                // Making PROCESS_ID the primary key makes DataTable reject a second row with the
                // same process id, so each request row is unique.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                // There is no catch block here, so exceptions reach the caller; the finally still
                // records the Out trigger.
                oDiagostics.WrenchDiagnosis(DiagnosisTrigger.Out);
                oDiagostics = null;
                oDataTable = null;
            }
            return oDataSet;
        }

        /// <summary>
        /// Method ValidateDataObsolete
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private ReturnCode ValidateDataObsolete(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            ReturnCode nRC = ReturnCode.Fail;

            string sTableName = string.Empty;
            string sFieldsToCheck = string.Empty;
            string sPrimaryFields = string.Empty;

            List<CMessage> oMessages = null;

            List<string> oSQLCommands = null; 

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.In);

                if (oDsInput != null)
                {
                    // An empty table collection adds message 36 but does not return, so the table
                    // validation below still runs and decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Attachment, 36));
                    }
                    CTools oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                        sFieldsToCheck = " PROCESS_ID,IDOC_ID,OBSOLETE_COMMENTS";
                        sPrimaryFields = "PROCESS_ID,IDOC_ID";

                        // The table name, the columns to check and the key columns match the
                        // layout built by GetSchemaObsolete. Only a true result turns the return
                        // code into Success.
                        if (oTools.ValidateInputDataTable(Modules.Document, ref oMessages, ref oDsInput,
                            sTableName, sFieldsToCheck, sPrimaryFields) == true)
                        {
                            nRC = ReturnCode.Success;
                        }
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 2));
                }
            }
            catch (Exception err)
            {
                oSQLCommands = new List<string>();
                oSQLCommands.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 1, oSQLCommands));
            }
            finally
            {
                // Validation messages gathered by reference are copied to moBaton here, so they
                // are reported even when an exception interrupted validation.
                if (oMessages != null && oMessages.Count > 0)
                {
                    this.moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(DiagnosisTrigger.Out);
                oDiag = null;
                oMessages = null;
                oSQLCommands = null;
            }
            return nRC;
        }

        /// <summary>
        /// Method ValidateObsolete
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode ValidateObsolete(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;

            ReturnCode nRC = ReturnCode.Fail;
            List<string> oSQLCommands = null;
            string sFileIds = string.Empty;

            DataSet oDs = null;
            int nDocID = -1;
            int nDocStatus = -1;
            int nCorrSource = 0;
            bool bStatus = true;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.In);

                // The obsolete check needs at least one input row; a null or empty dataset fails
                // with message 2.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 2));
                    return nRC;
                }

                // Structural validation runs before any database lookup, so a badly shaped request
                // never reaches the queries below.
                if (ValidateDataObsolete(oDsInput) != ReturnCode.Success)
                    return nRC;

                oDBManager = new CDBManager(ref moBaton);
                // Only the first INPUT_MAIN row is checked, so for multi-row input only its
                // document id is validated.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nDocID);
                if (IsDocumentExists(nDocID))
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "IDOC_ID", DBManager.DataTypes.Integer, nDocID.ToString(), DBManager.DBOperators.Equal);
                    // Only a correspondence source of exactly 1 blocks the request, and it returns
                    // right away with message 214.
                    oDBManager.GetFieldValue<int>("DOC_CORRESPONDENCE", "CORR_SOURCE", ref nCorrSource, oDs);

                    if (nCorrSource == 1)
                    {
                        bStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 214));
                        return nRC;
                    }

                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "IDOC_ID", DBManager.DataTypes.Integer, nDocID.ToString(), DBManager.DBOperators.Equal);

                    // A failed status lookup returns right away, since the obsolete-status test
                    // further down depends on it.
                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref nDocStatus, oDs) == ReturnCode.Fail)
                    {
                        bStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 19));
                        return nRC;
                    }

                    // The operation check and the security check clear bStatus without adding a
                    // message of their own here.
                    if (CanUserDoThisOperation(nDocID, moBaton.msLoginName, Document.Operations.Obsolete) == false)
                    {
                        bStatus = false;
                    }

                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity<Document.Security>(Objects.Document, nDocID,
                        Document.Security.Obsolete, moBaton.msLoginName) != SecurityAccess.Allow)
                    {
                        bStatus = false;
                    }

                    // The remaining checks only clear bStatus and add a message, so one call can
                    // report both a checked-out document and an already obsolete one.
                    if (IsDocCheckedOut(nDocID, ref sFileIds))
                    {
                        bStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 24));
                    }

                    if (nDocStatus == (int)Document.Status.Obsolete)
                    {
                        bStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 98));
                    }
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 19));
                    return nRC;
                }

                // Success needs every check to pass; any single failed check leaves the return
                // code at Fail.
                if (bStatus)
                {
                    nRC = ReturnCode.Success;
                }
            }
            catch (Exception err)
            {
                oSQLCommands = new List<string>();
                oSQLCommands.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 1, oSQLCommands));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oDsInput = null;
                oSQLCommands = null;
            }
            return nRC;
        }
    }
}
