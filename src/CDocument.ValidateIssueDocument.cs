/*
 * Checks whether a document can be issued, together with the dependent documents linked to it, and
 * whether links between documents or between correspondences can be removed. Each method reports
 * problems by adding messages to the shared moBaton.Messages list and returns Success or Failure.
 * Issue validation also writes a process-detail entry through CTools.FillProcessDetails for each
 * document that fails. Each delink operation has two checks: a Data method checks the shape of the
 * INPUT_MAIN table, and a second method checks each row against stored data. Every method is
 * wrapped in CDiagnostics start and exit calls, and any unexpected exception becomes a single
 * error message with a Failure result.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_DataContract;
namespace PelvaNix
{
    public partial class CDocument
    {
        #region Document - Issue

        /// <summary>
        /// Validate the Issue of a Document
        /// </summary>
        /// <param name="iDocID">Document ID</param>
        /// <returns>1/-1</returns>
        private CEnumerator.ReturnCode ValidateIssueDocument(int iDocID)
        {
            // Diagnostics wrap the whole method; the Exit call in finally runs on every path,
            // including the early returns below.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBMgr = null;
            CTools moTools = null;
            CSecurity moSecurity = null;
            // The result stays Failure unless the end of the try block is reached with bReturn
            // still true, so every early return and every exception yields Failure.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Only negative IDs are rejected here; zero passes and is left to the document
                // lookup below.
                if (iDocID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }
                moDBMgr = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);
                moSecurity = new CSecurity(ref moBaton);
                CWorkflow oWorkFlow = new CWorkflow(ref moBaton);
                string sDocNo = string.Empty;
                string sFileNo = string.Empty;
                string sError = string.Empty;
                int iFileID = 0;
                int iCurrentDocID = 0;
                int iTaskID = 0;
                int iWFStatus = -1;
                int iDocStatus = -1;
                bool bTrxParent = false;
                // bReturn collects failures instead of returning early, so the per-document loop
                // reports every checked-out, wrong-stage or void document in a single pass.
                bool bReturn = true;
                DataSet dsSingleStep = null;

                #region Validate the Document Status

                List<string> lsParam = new List<string>();
                lsParam.Add(iDocID.ToString());
                List<Wrench_DataContract.Utilities.SQL> oParams = new List<Wrench_DataContract.Utilities.SQL>();
                // Reads only the ID, status, number and file of the requested document; this row
                // is later merged into dtDocList after any dependents.
                oParams.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1), "IDOC_ID,DOC_STATUS,DOC_NO,FILE_ID"), Parameter = lsParam });

                DataSet oDS = new DataSet();
                oDS = moDBMgr.GetData(oParams, false);
                // A missing document is reported but the method does not return; bReturn is now
                // false, so the final result is Failure whatever the later checks find.
                if (oDS is null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);

                    #region Process Details

                    DataTable dtTable = null;
                    // A null table is passed, and sDocNo is still empty at this point, so the
                    // entry carries only the requested ID and the fixed failure text.
                    moTools.FillProcessDetails(dtTable, iDocID, "Issue Document", CEnumerator.Objects.Document, iDocID, sDocNo, CEnumerator.ReturnCode.Failure, "Failed to release", -1, CEnumerator.ErrorType.Error);

                    #endregion 

                    bReturn = false;
                }


                // dtDocList gathers every document that must pass the checks, with dependents
                // first and the requested document last. Only three columns are built by hand;
                // DOC_STATUS arrives with the merge of the main query result.
                DataTable dtDocList = new DataTable();
                dtDocList.Columns.Add("IDOC_ID", typeof(int));
                dtDocList.Columns.Add("DOC_NO", typeof(string));
                dtDocList.Columns.Add("FILE_ID", typeof(int));

                // Dependent documents are added only when NeedConsiderDependedChilds returns true;
                // otherwise the list holds just the requested document.
                if (NeedConsiderDependedChilds(iDocID))
                {
                    DataSet dsResult = null;
                    // If the reference lookup returns Failure, validation stops at once with
                    // message 78, before any document is checked.
                    CEnumerator.ReturnCode oRC = GetExternalRefDetails(iDocID, ref dsResult, -1, -1);
                    if (oRC == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 78), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                        return oReturnCode;
                    }
                    // Sorting the default view and copying it with ToTable gives a new table
                    // ordered by IDOC_ID, so dependents are checked in ascending ID order; for
                    // example, 205, 117, 150 become 117, 150, 205.
                    dsResult.Tables[0].DefaultView.Sort = "IDOC_ID ASC";
                    DataTable dtMain = new DataTable();
                    dtMain = dsResult.Tables[0].DefaultView.ToTable();
                    for (int i = 0; i < dtMain.Rows.Count; i++)
                    {

                        DataSet ds = new DataSet();

                        // Only rows whose IS_DEPENDENT text is exactly "1" reach dtDocList; rows
                        // with any other value are skipped.
                        if (dtMain.Rows[i]["IS_DEPENDENT"].ToString().Equals("1"))
                        {
                            // Selects the rows for the requested document within the same result.
                            // If none of those rows has IS_DEPENDENT 1, the current row's flag is
                            // set to 0 in the copied table. The row is still added to dtDocList
                            // below in either case.
                            DataRow[] temp = dtMain.Select("IDOC_ID = " + iDocID.ToString());
                            if (temp != null && temp.Length != 0)
                            {
                                // Merging a row array into an empty DataSet creates a table from
                                // the rows' schema, so ds.Tables[0] exists whenever temp is not
                                // empty.
                                ds.Merge(temp);
                                if (ds.Tables[0].Select("IS_DEPENDENT = 1").Length == 0)
                                {
                                    dtMain.Rows[i]["IS_DEPENDENT"] = 0;
                                }
                            }
                            // Only the ID, number and file are copied, so a dependent row's
                            // DOC_STATUS cell stays empty after the merge below.
                            DataRow drDoc = dtDocList.NewRow();
                            drDoc["IDOC_ID"] = dtMain.Rows[i]["IDOC_ID"];
                            drDoc["DOC_NO"] = dtMain.Rows[i]["DOC_NO"];
                            drDoc["FILE_ID"] = dtMain.Rows[i]["FILE_ID"];
                            dtDocList.Rows.Add(drDoc);
                        }
                        ds = null;
                    }
                    // Marks the dependent rows as Unchanged before the main row is merged in.
                    dtDocList.AcceptChanges();
                }


                // dtDocList has no primary key, so Merge appends the requested document's row
                // after the dependents and adds the DOC_STATUS column the table lacked. Example:
                // dependents 117 and 150 plus requested 100 give rows 117, 150, 100, and only row
                // 100 has a status.
                dtDocList.Merge(oDS.Tables[0]);
                //Check Document File is Checked Out
                for (int j = 0; j < dtDocList.Rows.Count; j++)
                {
                    // TryParse writes 0 when a cell is empty or not numeric, so the missing
                    // DOC_STATUS of a dependent row is read as status 0.
                    int.TryParse(dtDocList.Rows[j]["IDOC_ID"].ToString(), out iCurrentDocID);
                    int.TryParse(dtDocList.Rows[j]["FILE_ID"].ToString(), out iFileID);
                    int.TryParse(dtDocList.Rows[j]["DOC_STATUS"].ToString(), out iDocStatus);
                    sDocNo = dtDocList.Rows[j]["DOC_NO"].ToString();
                    DataSet dsFileCheckOut = null;
                    // A checked-out file blocks the issue. The message is added first so that the
                    // process entry can quote it as the last item in moBaton.Messages.
                    if (IsFileCheckedOut(iFileID, ref dsFileCheckOut))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 24), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);

                        #region Process Details

                        DataTable dtTable = null;
                        // The process text is taken from the last message, so it depends on the
                        // Add just above; the same pattern is repeated for each failure in this
                        // loop.
                        moTools.FillProcessDetails(dtTable, iCurrentDocID, "Issue Document", CEnumerator.Objects.Document, iCurrentDocID, sDocNo, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error);

                        #endregion 

                        bReturn = false;
                    }
                    // These values are reset for each row so that a previous document's task flag
                    // or workflow status never carries over.
                    bTrxParent = false;
                    iWFStatus = 0;
                    lsParam = new List<string>();
                    lsParam.Add(iCurrentDocID.ToString());
                    // The query asks only for TASK_ID; any returned row means the document belongs
                    // to a task, and only the first row's TASK_ID is used.
                    lsParam.Add(0.ToString());

                    oParams = new List<Wrench_DataContract.Utilities.SQL>();
                    oParams.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 109), "TASK_ID"), Parameter = lsParam });

                    oDS = new DataSet();
                    oDS = moDBMgr.GetData(oParams, false);
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                    {
                        bTrxParent = true;
                        int.TryParse(oDS.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                    }

                    //check whether the document is already in a workflow task
                    if (bTrxParent == false)
                    {
                        // Workflow status is read from the document itself, or from its task when
                        // it belongs to one. Only a positive value leads to the stage check below.
                        iWFStatus = oWorkFlow.GetObjectWF(CEnumerator.Objects.Document, iCurrentDocID, true);
                    }
                    else
                    {
                        iWFStatus = oWorkFlow.GetObjectWF(CEnumerator.Objects.Task, iTaskID, true);
                    }
                    if (iWFStatus > 0)
                    {
                        if (bTrxParent)
                        {
                            // The stage query takes the object ID, the flag 1 for a task or 0 for
                            // a document, and the current login name.
                            lsParam = new List<string>();
                            lsParam.Add(iTaskID.ToString());
                            lsParam.Add(1.ToString());
                            lsParam.Add(moBaton.msLoginName);
                        }
                        else
                        {
                            lsParam = new List<string>();
                            lsParam.Add(iCurrentDocID.ToString());
                            lsParam.Add(0.ToString());
                            lsParam.Add(moBaton.msLoginName);
                        }

                        dsSingleStep = new DataSet();

                        oParams = new List<Wrench_DataContract.Utilities.SQL>();
                        oParams.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WFManager, 54), "STAGE_TYPE"), Parameter = lsParam });
                        dsSingleStep = moDBMgr.GetData(oParams, false);
                        // The issue is refused only when a stage row exists and its STAGE_TYPE
                        // text is not "2". If no row is returned, or the stage type is 2, the
                        // document passes this check.
                        if (dsSingleStep != null && dsSingleStep.Tables.Count > 0 && dsSingleStep.Tables[0].Rows.Count > 0 && !dsSingleStep.Tables[0].Rows[0]["STAGE_TYPE"].ToString().Equals("2"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFManager, 97), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);

                            #region Process Details

                            DataTable dtTable = null;
                            moTools.FillProcessDetails(dtTable, iCurrentDocID, "Issue Document", CEnumerator.Objects.Document, iCurrentDocID, sDocNo, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error);

                            #endregion 

                            bReturn = false;
                        }
                    }

                    //Check the active Status
                    if (iDocStatus == (int)CEnumerator.Document.Status.Void)
                    {
                        // Dependent rows carry status 0 from the failed parse above, so this
                        // comparison sees 0 for them rather than a stored status.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 20), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);

                        #region Process Details

                        DataTable dtTable = null;
                        moTools.FillProcessDetails(dtTable, iCurrentDocID, "Issue Document", CEnumerator.Objects.Document, iCurrentDocID, sDocNo, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error);

                        #endregion 

                        bReturn = false;
                    }

                    //Release objects
                    oDS = null;
                    // The per-row reset of iTaskID returns it to 0, so the next row starts without
                    // the previous task ID.
                    dsSingleStep = null;
                    iTaskID = 0;
                }

                //Understand Overall Status
                if (bReturn)
                {
                    // Success requires every listed document to pass every check; a single failure
                    // anywhere leaves the Failure set at the start.
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion

            }
            catch (Exception Ex)
            {
                // The exception text is passed as a message argument, and the result stays
                // Failure.
                List<string> lsMessage = new List<string>();
                lsMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lsMessage), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Exit is logged on every path, including early returns and caught exceptions.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                moDiag = null;
                moDBMgr = null;
                moTools = null;
                moSecurity = null;
            }
            return oReturnCode;
        }
        #endregion

        #region Document - Data Deliniking

        /// <summary>
        /// Validate the De-Linkage of a Document
        /// </summary>
        /// <param name="oDsInput">DataSet</param>
        /// <returns>1/-1</returns>
        private CEnumerator.ReturnCode ValidateDataDeLinkDocument(DataSet oDsInput)
        {
            // Checks only the shape of the delink input. INPUT_MAIN must hold the process,
            // document and reference document columns, and none of them may be empty.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            string sTableName = string.Empty;
            string sListColumns = string.Empty;
            string sLisTColumnsNotEmpty = string.Empty;
            List<CMessage> lCustomMessages = null;
            List<string> lsMessage = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Validate Input Data

                // A null DataSet gets message 2 and a Failure result without calling the
                // validator.
                if (oDsInput != null)
                {
                    // The validator writes its problems into this list; finally appends them after
                    // any message already added, including one from an exception.
                    lCustomMessages = new List<CMessage>();
                    // An empty DataSet is reported with the common message but does not stop the
                    // method; the validator below still runs and decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    }
                    CTools moTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sListColumns = "PROCESS_ID,IDOC_ID,REF_IDOC_ID";
                    // All three columns must exist and be non-empty in INPUT_MAIN. Success depends
                    // only on the validator's return value.
                    sLisTColumnsNotEmpty = "PROCESS_ID,IDOC_ID,REF_IDOC_ID";
                    if (moTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref lCustomMessages, ref oDsInput, sTableName, sListColumns, sLisTColumnsNotEmpty, null))
                    {
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                }
                #endregion

            }
            catch (Exception Ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lsMessage), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Custom messages are appended here on every path, so they always follow messages
                // added inside try or catch.
                if (lCustomMessages != null && lCustomMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lCustomMessages);
                }
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                moDiag = null;
                lCustomMessages = null;
                lsMessage = null;
            }
            return oReturnCode;
        }


        /// <summary>
        /// Validate the De-Linkage of a Document
        /// </summary>
        /// <param name="oDsInput">DataSet</param>
        /// <returns>1/-1</returns>
        private CEnumerator.ReturnCode ValidateDeLinkDocument(DataSet oDsInput)
        {
            // Checks each delink row against stored data: the source document must exist, the user
            // must hold the Link permission on it, and the reference document must exist.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> lsMessage;
            // Both IDs start at -1 and are overwritten per row by TryParse, which writes 0 for
            // empty or non-numeric cells.
            int iReferanceDocID = -1;
            int iDocID = -1;
            bool bReturn = true;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Rejects a null set, a set without INPUT_MAIN, or an INPUT_MAIN with no rows,
                // before any database call.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }
                CDBManager moDBManager = new CDBManager(ref moBaton);

                for (int i = 0; i < oDsInput.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    // Rows are checked in order. The first missing source document or refused
                    // permission ends the loop with Failure, so later rows are never checked.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["IDOC_ID"].ToString(), out iDocID);

                    if (IsDocumentExists(iDocID))
                    {
                        // Permission is checked with the Link operation for the login stored in
                        // moBaton. A refusal returns Failure without adding a message here.
                        if (!CanUserDoThisOperation(iDocID, moBaton.msLoginName, CEnumerator.Document.Operations.Link))
                        {
                            return oReturnCode;
                        }
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["REF_IDOC_ID"].ToString(), out iReferanceDocID);
                        // A missing reference document does not stop the loop: it adds message 19
                        // and clears bReturn, so later rows are still checked. Example: for rows
                        // 10 to 20 and 11 to 99 with 99 absent, one message is added and the
                        // result is Failure, but row 11's permission has still been checked.
                        if (!IsDocumentExists(iReferanceDocID))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                            bReturn = false;
                        }
                    }
                    else
                    {
                        // Message 19 is used for both a missing source and a missing reference
                        // document, but only a missing source returns at once.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                        return oReturnCode;
                    }
                }
                #region REV No : 1

                // Success requires that no row cleared bReturn and that no early return happened.
                if (bReturn == true)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception Ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lsMessage), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                moDiag = null;
                lsMessage = null;
            }
            return oReturnCode;
        }
        #endregion

        #region Correspondence - Data Deliniking

        /// <summary>
        /// Validate the De-Linkage of a Correspondence
        /// </summary>
        /// <param name="oDsInput">DataSet</param>
        /// <returns>1/-1</returns>
        private CEnumerator.ReturnCode ValidateDataDeLinkCorrespondence(DataSet oDsInput)
        {
            // Checks only the shape of the correspondence delink input in INPUT_MAIN, with the
            // same message handling as the document version above.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            string sTableName = string.Empty;
            string sListColumns = string.Empty;
            string sLisTColumnsNotEmpty = string.Empty;
            List<CMessage> lCustomMessages = null;
            List<string> lsMessage = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Validate Input Data

                // A null DataSet gets message 2 and a Failure result without calling the
                // validator.
                if (oDsInput != null)
                {
                    lCustomMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    }
                    CTools moTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // GROUP_CORR_ID must exist as a column but may be empty; the other three
                    // columns must be filled.
                    sListColumns = "PROCESS_ID,PARENT_CORR_ID,CORR_ID,GROUP_CORR_ID";
                    sLisTColumnsNotEmpty = "PROCESS_ID,PARENT_CORR_ID,CORR_ID";
                    // The validator is called with the Document module, so its messages come from
                    // the document message set.
                    if (moTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref lCustomMessages, ref oDsInput, sTableName, sListColumns, sLisTColumnsNotEmpty, null))
                    {
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                }
                #endregion

            }
            catch (Exception Ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lsMessage), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Validator messages are appended on every path, after any message added in try or
                // catch.
                if (lCustomMessages != null && lCustomMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lCustomMessages);
                }
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                moDiag = null;
                lCustomMessages = null;
                lsMessage = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Validate the De-Linkage of a Correspondence
        /// </summary>
        /// <param name="oDsInput">DataSet</param>
        /// <returns>1/-1</returns>
        private CEnumerator.ReturnCode ValidateDeLinkCorrespondence(DataSet oDsInput)
        {
            // Checks each correspondence delink row. The parent ID must be positive, and for
            // correspondences whose source type is 0 a matching detail row must exist. All rows
            // are checked before the result is decided.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> lsMessage = null;
            int iParentCorrID = -1;
            int iCorrID = -1;
            // An empty GROUP_CORR_ID cell also parses to 0, and that 0 is used as a filter value
            // in the detail lookup below.
            int iGrpCorrID = 0;
            DataSet dsPrmCheck = null;
            bool bReturn = true;
            // iSourceType is declared once for the whole method and filled for each row by
            // GetFieldValue.
            int iSourceType = -1;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Rejects a null set, a set without INPUT_MAIN, or an INPUT_MAIN with no rows,
                // before any database call.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }
                moDBManager = new CDBManager(ref moBaton);
                for (int i = 0; i < oDsInput.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    // TryParse writes 0 for empty or non-numeric text, so a blank PARENT_CORR_ID
                    // becomes 0 and is caught by the check below.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["PARENT_CORR_ID"].ToString(), out iParentCorrID);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["CORR_ID"].ToString(), out iCorrID);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["GROUP_CORR_ID"].ToString(), out iGrpCorrID);
                    dsPrmCheck = new DataSet();
                    // The first filter, CORR_ID equal to the row's ID, is used only to read
                    // CORR_SOURCE from DOC_CORRESPONDENCE into iSourceType.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPrmCheck, "CORR_ID", CEnumerator.DBManager.DataTypes.Int, iCorrID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    moDBManager.GetFieldValue(@"DOC_CORRESPONDENCE", @"CORR_SOURCE", ref iSourceType, dsPrmCheck);
                    // A fresh DataSet makes the second lookup filter on all three IDs instead of
                    // reusing the CORR_ID-only filter. Example: parent 7, correspondence 12 and a
                    // blank group give the filters 7, 12 and 0.
                    dsPrmCheck = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPrmCheck, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.Int, iParentCorrID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPrmCheck, "CORR_ID", CEnumerator.DBManager.DataTypes.Int, iCorrID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPrmCheck, "GROUP_CORR_ID", CEnumerator.DBManager.DataTypes.Int, iGrpCorrID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A non-positive parent is reported, but the row's detail check below still
                    // runs.
                    if (iParentCorrID <= 0)
                    {
                        bReturn = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 440), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    }
                    // The detail row is required only when the source type is 0; other source
                    // types skip this check. If DOC_CORRESPONDENCE_DET has no match, the row fails
                    // with message 1, given here without message arguments.
                    if (iSourceType == 0 && moDBManager.GetRowCount("DOC_CORRESPONDENCE_DET", "PARENT_CORR_ID", dsPrmCheck) <= 0)
                    {
                        bReturn = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
                    }
                }
                // Every row is checked before the result is decided; any failed row leaves
                // Failure.
                if (bReturn)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception Ex)
            {
                // The exception text is passed as a message argument, and the result stays
                // Failure.
                lsMessage = new List<string>();
                lsMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lsMessage), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                moDiag = null;
                moDBManager = null;
                lsMessage = null;
            }
            return oReturnCode;
        }
        #endregion

    }
}
