/*
 * Validates and carries out correspondence follow-up changes and bulk document adds for CDocument,
 * sharing moBaton for messages, the login name and database access.
 * ValidateManageCorrespondenceFollowUp first runs ValidateDataManageCorrespondenceFollowUp on
 * INPUT_MAIN. It then loads the correspondence ID and the current document status, and checks the
 * requested follow-up transition against the login user and that status.
 * GetCorrespondenceFollowUpDetails and GetLatestReleasedDocInfo each run one SQL bank query and
 * return the resulting DataSet. AddDocumentBulk splits INPUT_MAIN into one input per process ID,
 * calls AddDocument for each, and writes every outcome back into the caller's DataSet. Each method
 * opens with WrenchDiagnosis and closes with a ReleaseMemory call in finally, and reports problems
 * as moBaton messages instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// wrench-7355 Validate managecorrespondence follow up
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateManageCorrespondenceFollowUp(ref DataSet oDsInput, bool bIsFromRelease)
        {
            // Both helpers take moBaton by reference, so their messages and database context are
            // the same ones the caller sees.
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            // Starts as Failed so that every early return below reports failure; only the two
            // success assignments near the end change it.
            Wrench_Shared.CEnumerator.ReturnCode enRet = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            List<string> loParameters = null;
            int iIDocID = -1;
            // Kept as decimal because GetFieldValue is called with decimal for the correspondence
            // ID column; -1 means it has not been read yet.
            decimal iCorrID = -1;
            DataSet loDataSet = new DataSet();
            DateTime dtFollowUpDueDate;
            // Defaults to Open, so an empty follow-up status matches neither transition branch and
            // the method ends in success.
            CEnumerator.Document.CorrespondenceFollowUp enFollowUpStatus = CEnumerator.Document.CorrespondenceFollowUp.Open;
            int iStatus = -1;
            try
            {
                // Starts the diagnostics scope that the ReleaseMemory call in finally closes;
                // finally also runs on every early return.
                moDiagnostics.WrenchDiagnosis();
                // Inside this function, most of the input data validations are performed, so there is no need for platform validations
                if (ValidateDataManageCorrespondenceFollowUp(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.SuccessResult)
                {
                    // The helper has already added its own messages to moBaton, so no further
                    // message is added here.
                    return enRet;
                }
                // Parse out the IDocID
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CConstant.ID_COL_DOC].ToString(), out iIDocID);
                // A failed parse leaves iIDocID at 0, so a non-numeric ID and a zero or negative
                // ID all get message 2.
                if (iIDocID <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 2), sProcessClick: "",
                        iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                    return enRet;
                }
                // Get the Correspondence Id
                loDataSet = new DataSet();
                // The same equality operator is reused for every filter built in this method.
                CEnumerator.DBManager.DBOperators enDBOperator = CEnumerator.DBManager.DBOperators.Equals;
                // Builds a one-row filter of document ID equals iIDocID and reads the
                // correspondence ID for that document; a failed read stops with message 288.
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, CConstant.ID_COL_DOC, CEnumerator.DBManager.DataTypes.NumberType, iIDocID.ToString(), enDBOperator);
                if (moDBManager.GetFieldValue<decimal>(CConstant.DOCUMENT.TABLE_NAME_DOC_CORRESPONDENCE, CConstant.DOCUMENT.COLUMN_CORR_ID, ref iCorrID, loDataSet) != CEnumerator.ReturnCode.SuccessResult)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 288), sProcessClick: "",
                        iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                    return enRet;
                }
                // Get the current document status
                loDataSet = new DataSet();
                // The filter is rebuilt from the raw input text rather than from iIDocID, which
                // gives the same value once the parse above has succeeded.
                Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, CConstant.ID_COL_DOC, CEnumerator.DBManager.DataTypes.NumberType, oDsInput.Tables["INPUT_MAIN"].Rows[0][CConstant.ID_COL_DOC].ToString(), enDBOperator);
                // iStatus holds the document's current status, which the transition checks below
                // compare against Document.Status values.
                if (moDBManager.GetFieldValue<int>(CConstant.DOCUMENT.TABLE_NAME_DOC_INFO, CConstant.DOCUMENT.COLUMN_DOC_STATUS, ref iStatus, loDataSet) != CEnumerator.ReturnCode.SuccessResult)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 258), sProcessClick: "",
                        iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                    return enRet;
                }
                // The looked-up correspondence ID is written into the caller's input row, adding
                // the column first when it is missing, so later processing can read it without
                // another query.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains(CConstant.DOCUMENT.COLUMN_CORR_ID))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("CORR_ID", typeof(int));
                }
                // The input DataSet is passed by ref, so this value stays in the caller's
                // INPUT_MAIN row after the method returns.
                oDsInput.Tables["INPUT_MAIN"].Rows[0][CConstant.DOCUMENT.COLUMN_CORR_ID] = iCorrID;
                // AcceptChanges marks the new value as unchanged, so the row does not show as
                // modified afterwards.
                oDsInput.AcceptChanges();
                // The status is parsed only when it holds non-blank text; a null or blank value
                // keeps the Open default.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0][CConstant.DOCUMENT.COLUMN_FOLLOWUP_STATUS] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0][CConstant.DOCUMENT.COLUMN_FOLLOWUP_STATUS].ToString().Trim().Length > 0)
                {
                    // Enum.TryParse accepts a member name or a numeric string; text that is
                    // neither gets message 325.
                    if (!Enum.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CConstant.DOCUMENT.COLUMN_FOLLOWUP_STATUS].ToString(), out enFollowUpStatus))
                    {
                        // Invalid Followup Status
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 325), sProcessClick: "",
                            iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                        return enRet;
                    }
                    // Moving to NoResponse is checked only when the call does not come from a
                    // release; from a release, both the sender and the status checks are skipped.
                    if (enFollowUpStatus == CEnumerator.Document.CorrespondenceFollowUp.NoResponse && !bIsFromRelease)
                    {
                        loDataSet = new DataSet();
                        // Two equality filters: this correspondence ID and the current login name
                        // as the mail sender.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, CConstant.DOCUMENT.COLUMN_CORR_ID, CEnumerator.DBManager.DataTypes.NumberType, iCorrID.ToString(), enDBOperator);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, CConstant.DOCUMENT.COLUMN_MAIL_FROM, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, enDBOperator);
                        // A count of zero means the current user did not send this correspondence,
                        // and the change is refused with message 289.
                        if (moDBManager.GetRowCount(CConstant.DOCUMENT.TABLE_NAME_DOC_CORRESPONDENCE, CConstant.DOCUMENT.COLUMN_CORR_ID, loDataSet) <= 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 289), sProcessClick: "",
                                iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                            return enRet;
                        }
                        // Example: a document already in NoResponse cannot be set to NoResponse
                        // again, because only Open passes this check.
                        if (iStatus != (int)Wrench_Shared.CEnumerator.Document.Status.Open)
                        {
                            //Doc must be Open to move to NoResponse
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 237), sProcessClick: "",
                                iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                            return enRet;
                        }
                    }
                    else if (enFollowUpStatus == CEnumerator.Document.CorrespondenceFollowUp.Responded)
                    {
                        loDataSet = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, CConstant.DOCUMENT.COLUMN_CORR_ID, CEnumerator.DBManager.DataTypes.NumberType, iCorrID.ToString(), enDBOperator);
                        // The current login name must match the RECIPIENTS column for this
                        // correspondence ID, so only a recipient can record a response.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "RECIPIENTS", CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, enDBOperator);
                        if (moDBManager.GetRowCount(CConstant.DOCUMENT.TABLE_NAME_CORRESPONDENCE_RECIPIENTS, CConstant.DOCUMENT.COLUMN_CORR_ID, loDataSet) <= 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 290), sProcessClick: "",
                                iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                            return enRet;
                        }
                        // Together with the Open check above, this enforces the order Open to
                        // NoResponse to Responded.
                        if (iStatus != (int)Wrench_Shared.CEnumerator.Document.Status.NoResponse)
                        {
                            //Doc must be in "NoResponse Status" to move to Responded
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 236), sProcessClick: "",
                                iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                            return enRet;
                        }
                    }
                }
                // The due date is checked for both transition statuses, including calls from a
                // release, whose transition checks above were skipped.
                if (enFollowUpStatus==CEnumerator.Document.CorrespondenceFollowUp.NoResponse || enFollowUpStatus == CEnumerator.Document.CorrespondenceFollowUp.Responded)
                {
                    // The check runs only when the column exists and holds non-blank text; a
                    // missing or blank due date is accepted.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FOLLOWUP_DUE_DATE") &&
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"] != DBNull.Value &&
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString().Trim().Length > 0)
                    {
                        // The TryParse result is ignored, so unparseable text leaves
                        // DateTime.MinValue, which is earlier than now and gets message 230.
                        DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), out dtFollowUpDueDate);
                        // The comparison includes the time of day, so a date-only value parses as
                        // midnight and a due date of today is already in the past.
                        if (DateTime.Compare(dtFollowUpDueDate, DateTime.Now) < 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 230), sProcessClick: "",
                                iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                            return enRet;
                        }
                    }
                    enRet = Wrench_Shared.CEnumerator.ReturnCode.SuccessResult;
                }
                else
                {
                    // Any other follow-up status, including the Open default, needs no further
                    // checks.
                    enRet = Wrench_Shared.CEnumerator.ReturnCode.SuccessResult;
                }
            }
            catch (Exception oEx)
            {
                // Any exception becomes Failed with message 1 carrying the exception text as its
                // one parameter.
                enRet = Wrench_Shared.CEnumerator.ReturnCode.Failed;
                loParameters = new List<string>();
                loParameters.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 1, loParameters), sProcessClick: "",
                    iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // Runs on every return path, including the early returns inside the try block.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMemory);
                moDiagnostics = null;
                loParameters = null;
                moDBManager = null;
                loDataSet = null;
            }
            return enRet;
        }
        /// <summary>
        /// wrench-7355 validate the data iput
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageCorrespondenceFollowUp(DataSet oDsInput)
        {
            // Used by ValidateManageCorrespondenceFollowUp before any database lookup; checks that
            // INPUT_MAIN has only the allowed columns and fills the required ones.
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            string sTableName = string.Empty;
            string sColumnList = string.Empty;
            string sRequiredColumns = string.Empty;
            List<CMessage> loValidationMessages = null;
            List<string> loParameters = null;
            // Starts as SuccessResult; only a validation failure or an exception sets it to
            // Failed.
            CEnumerator.ReturnCode enRevertCode = CEnumerator.ReturnCode.SuccessResult;
            try
            {
                moDiagnostics.WrenchDiagnosis();

                // These throws are caught by this method's own catch, so the caller gets Failed
                // plus message 1 wrapping the text of message 2 or Platform message 36.
                if (oDsInput == null)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 2));
                }
                if (oDsInput.Tables.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Platform, 36));
                }
                loValidationMessages = new List<CMessage>();
                Wrench_Utilities.CTools moCTools = new Wrench_Utilities.CTools(ref moBaton);

                // Names the table that ValidateInputDataTable checks within the DataSet.
                sTableName = CConstant.INPUT_MAIN;
                // Comma-separated list of the columns the table may contain: process ID, document
                // ID, follow-up status, follow-up due date and comments.
                sColumnList = CConstant.ID_COL_PROCESS + "," + CConstant.ID_COL_DOC + "," + CConstant.DOCUMENT.COLUMN_FOLLOWUP_STATUS + "," + CConstant.DOCUMENT.COLUMN_FOLLOWUP_DUE_DATE + "," + CConstant.DOCUMENT.COLUMN_COMMENTS;
                // Due date and comments may be left out; process ID, document ID and follow-up
                // status must be present.
                sRequiredColumns = CConstant.ID_COL_PROCESS + "," + CConstant.ID_COL_DOC + "," + CConstant.DOCUMENT.COLUMN_FOLLOWUP_STATUS;
  
                // Validation messages go into loValidationMessages instead of directly into
                // moBaton; a false result marks the input as failed.
                if (!moCTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref loValidationMessages, ref oDsInput,
                                                    sTableName, sColumnList, sRequiredColumns))
                {
                    enRevertCode = CEnumerator.ReturnCode.Failed;
                }
            }
            catch (Exception oEx)
            {
                enRevertCode = CEnumerator.ReturnCode.Failed;
                loParameters = new List<string>();
                loParameters.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 1, loParameters), sProcessClick: "",
                    iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // Copies the collected messages to moBaton in finally, so they are reported
                // whether validation passed, failed or threw.
                if (loValidationMessages != null && loValidationMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loValidationMessages);
                }
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMemory);
                moDiagnostics = null;
                sTableName = null;
                sColumnList = null;
                sRequiredColumns = null;
                loValidationMessages = null;
                loParameters = null;
            }
            return enRevertCode;
        }
        /// <summary>
        /// wrench-7355  Get the Follow up Details of the Correspondence
        /// </summary>
        /// <param name="iCorrId"></param>
        /// <param name="oDsCorrespondenceFollowUpDetails"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetCorrespondenceFollowUpDetails(int iCorrId, ref DataSet oDsCorrespondenceFollowUpDetails)
        {
            // Loads the follow-up details for one correspondence ID through SQL bank query 265 and
            // hands the DataSet back through the ref parameter.
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CEnumerator.ReturnCode enRevertCode = CEnumerator.ReturnCode.Failed;
            List<string> loParameters = null;
            List<string> loMessageReplace = null;
            try
            {
                moDiagnostics.WrenchDiagnosis();
                // Negative IDs are rejected through the catch below, which returns Failed with
                // message 1; zero is allowed through to the query.
                if (iCorrId < 0)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 2));
                }
                loParameters = new List<string>();
                // The ID is the query's only parameter, given in its decimal text form.
                loParameters.Add(iCorrId.ToString());
                oDsCorrespondenceFollowUpDetails = loDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Modules.Document, 265, loParameters));
                // A null result or one with no tables returns Failed without adding a message; the
                // ref parameter then holds whatever GetData returned.
                if (oDsCorrespondenceFollowUpDetails == null || oDsCorrespondenceFollowUpDetails.Tables.Count < 1)
                {
                    return enRevertCode;
                }
                enRevertCode = CEnumerator.ReturnCode.SuccessResult;
            }
            catch (Exception oEx)
            {
                // On an exception the ref parameter keeps its last assigned value, and the return
                // stays Failed.
                loMessageReplace = new List<string>();
                loMessageReplace.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 1, loMessageReplace), sProcessClick: "",
                    iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMemory);
                loDBManager = null;
                moDiagnostics = null;
                loParameters = null;
                loMessageReplace = null;
            }
            return enRevertCode;
        }
        /// <summary>
        /// wrench-7350 to get the latest document version
        /// </summary>
        /// <param name="iDocIDs"></param>
        /// <param name="oDsDocumentDetails"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetLatestReleasedDocInfo(List<int> iDocIDs, ref DataSet oDsDocumentDetails)
        {
            // Looks up document details for a list of document IDs through SQL bank query 264 in
            // one call.
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode enRet = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            List<string> loParameters = null;
            List<string> loMessageReplace = null;
            List<string> lsSql = null;
            string IDocIDs = string.Empty;
            try
            {
                moDiagnostics.WrenchDiagnosis();
                // A null or empty list adds message 2 and returns Failed; the output DataSet is
                // then left unchanged.
                if (iDocIDs == null || iDocIDs.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document,2), sProcessClick: "",
                        iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                    return enRet;
                }
                // Example: IDs 12 and 34 become the single parameter text 12,34 for the query.
                IDocIDs = string.Join(",", iDocIDs);
                loParameters = new List<string>();
                loParameters.Add(IDocIDs);
                lsSql = new List<string>();
                lsSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Modules.Document, 264, loParameters));
                // The output is replaced here, so an exception after this point leaves the caller
                // with a new DataSet rather than its old one.
                oDsDocumentDetails = new DataSet();
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // GetData takes a list of SQL statements; this list holds just the one query.
                oDsDocumentDetails = loDBManager.GetData(lsSql);
                // Success is set once the query returns, whether or not it found any rows.
                enRet = Wrench_Shared.CEnumerator.ReturnCode.SuccessResult;
            }
            catch (Exception oEx)
            {
                loMessageReplace = new List<string>(); loMessageReplace.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 1, loMessageReplace), sProcessClick: "",
                    iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMemory);
                moDiagnostics = null;
                loMessageReplace = null;
                lsSql = null;
                loParameters = null;
            }
            return enRet;
        }
        /// <summary>
        /// wrench- 6153
        /// Add bulk document 
        /// This function is used to add document in bulk using the operation "add" for DocumentSubData.BO
        /// </summary>
        /// <param name="roDsInput"></param>
        /// <param name="CanAddOldRevision"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode AddDocumentBulk(ref DataSet roDsInput, bool CanAddOldRevision, bool bSendDefaultMail)
        {
            // Adds each process row of INPUT_MAIN as a separate document through AddDocument and
            // merges the per-row results back into roDsInput.
            string sSingleProcessMessage = string.Empty;
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools loCTools;
            // After the loop this holds the code from the last AddDocument call only; each row's
            // own code is stored in its PROCESS_STATUS_ column.
            Wrench_Shared.CEnumerator.ReturnCode enRevertCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            int iInputRowCount = 0;
            int iInputSingleProcessId = 0;
            DataSet loDsInputSingle;
            DataTable dtFinalMessages;
            DataTable loSingleProcessMessageTable = new DataTable();
            DataTable loAllMessageTable = new DataTable();
            int iDocID = 0;
            // Document IDs already added with success or warning earlier in this batch; later rows
            // for the same document get the skip flag.
            List<int> aiDocIDs = new List<int>();
            CUtility moCUtility = new CUtility(ref moBaton);
            DataSet loDsBulkUpdate = null;
            DataSet ldsSchemaBulkOperation = null;
            DataRow ldrBulkUpdate = null;
            DataRow[] ldrResults;
            // Final status of the bulk operation; it stays SuccessResult unless the check after
            // the loop finds non-success rows.
            int iProceStatus = (int)CEnumerator.BulkOperation.ProcessStatus.SuccessResult;
            // Stays -1 when there is no bulk-operation column, and then no progress or status
            // updates are sent.
            int iBulkOperationId = -1;
            try
            {
                moDiagnostics.WrenchDiagnosis();
                // An input that is null or lacks INPUT_MAIN, its rows or the process ID column
                // gets message 2 and returns NotSpecified rather than Failed.
                if (roDsInput == null || !roDsInput.Tables.Contains(CConstant.INPUT_MAIN) || roDsInput.Tables[CConstant.INPUT_MAIN].Rows.Count <= 0 || !roDsInput.Tables[CConstant.INPUT_MAIN].Columns.Contains(CConstant.ID_COL_PROCESS))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Document, 2), sProcessClick: "",
                        iSubProcessID: -1, iAddToContainerID: -1, sAddToContainerType: "", iDBErrCode: 1, iReturnCode: Wrench_Shared.CEnumerator.ReturnCode.Failed);
                    return (CEnumerator.ReturnCode.NotSpecified);
                }
                // The skip column is added for the duration of the call and removed again in
                // finally, so the caller never sees it.
                if (!roDsInput.Tables[CConstant.INPUT_MAIN].Columns.Contains(CConstant.DOCUMENT.COLUMN_SKIP_EDIT_SECURITY))
                {
                    roDsInput.Tables[CConstant.INPUT_MAIN].Columns.Add(CConstant.DOCUMENT.COLUMN_SKIP_EDIT_SECURITY, typeof(int));
                }

                loCTools = new Wrench_Utilities.CTools(ref moBaton);
                // dtFinalMessages - This will Contain all the detailed and aggregated messages of all the  processes 
                dtFinalMessages = loCTools.CreateTableProcessDetails();
                // Message tables will contain messages for each process
                loAllMessageTable = loCTools.CreateTableProcessDetails();
                // The count is taken before the loop; rows merged into INPUT_MAIN during the loop
                // do not add iterations.
                iInputRowCount = roDsInput.Tables[CConstant.INPUT_MAIN].Rows.Count;
                // The schema is loaded once and cloned for each progress update, so each update
                // sends a fresh one-row table.
                ldsSchemaBulkOperation = moCUtility.GetSchemaBulkOperation();
                
                for (int i = 0; i < iInputRowCount; i = i + 1)
                {
                    loDsInputSingle = new DataSet();
                    // A non-numeric process ID parses as 0, and that 0 is passed to
                    // GetSingleProcessInputData.
                    int.TryParse(roDsInput.Tables[CConstant.INPUT_MAIN].Rows[i][CConstant.ID_COL_PROCESS].ToString(), out iInputSingleProcessId);
                    if (roDsInput.Tables[CConstant.INPUT_MAIN].Columns.Contains(CConstant.BULK_OPERATION.ID_COL_BULK_OPERATION))
                    {
                        // The bulk operation ID is always read from the first row, so each row is
                        // reported under the same operation.
                        int.TryParse(roDsInput.Tables[CConstant.INPUT_MAIN].Rows[0][CConstant.BULK_OPERATION.ID_COL_BULK_OPERATION].ToString(), out iBulkOperationId);
                        if (iBulkOperationId > 0)
                        {
                            loDsBulkUpdate = new DataSet();
                            loDsBulkUpdate = ldsSchemaBulkOperation.Clone();
                            ldrBulkUpdate = loDsBulkUpdate.Tables[CConstant.INPUT_MAIN].NewRow();
                            ldrBulkUpdate[CConstant.ID_COL_PROCESS] = 1;
                            ldrBulkUpdate[CConstant.BULK_OPERATION.ID_COL_BULK_OPERATION] = iBulkOperationId;
                            ldrBulkUpdate[CConstant.BULK_OPERATION.COLUMN_TOTAL_COUNT] = iInputRowCount;
                            loDsBulkUpdate.Tables[CConstant.INPUT_MAIN].Rows.Add(ldrBulkUpdate);
                            // Sends the total row count to the bulk-operation record; this runs
                            // once per row, each time with the same total.
                            moCUtility.UpdateBulkOperation(loDsBulkUpdate);
                        }
                    }
                    // Extracts the data for this process ID into its own DataSet, so AddDocument
                    // sees only one row's input.
                    loDsInputSingle = loCTools.GetSingleProcessInputData<DataSet>(iInputSingleProcessId, roDsInput, true);
                    // The GENO_KEY value is taken as the document ID; a failed parse gives 0.
                    int.TryParse(loDsInputSingle.Tables[CConstant.INPUT_MAIN].Rows[0][CConstant.ColumnName.GENO_KEY].ToString(), out iDocID);
                    // If an earlier row already added this document, the skip flag tells
                    // AddDocument to pass over the edit and process-complete security checks and
                    // their rules.
                    if (aiDocIDs.Contains(iDocID))
                    {
                        loDsInputSingle.Tables[CConstant.INPUT_MAIN].Rows[0][CConstant.DOCUMENT.COLUMN_SKIP_EDIT_SECURITY] = 1;
                    }
                    // Adds one document; the DataSet is passed by ref, so it can carry data back
                    // for the merges below.
                    enRevertCode = AddDocument(ref loDsInputSingle, CanAddOldRevision, bSendDefaultMail);

                    if (iBulkOperationId > 0)
                    {
                        loDsBulkUpdate = new DataSet();
                        loDsBulkUpdate = ldsSchemaBulkOperation.Clone();
                        ldrBulkUpdate = loDsBulkUpdate.Tables[CConstant.INPUT_MAIN].NewRow();
                        ldrBulkUpdate[CConstant.ID_COL_PROCESS] = 1;
                        ldrBulkUpdate[CConstant.BULK_OPERATION.ID_COL_BULK_OPERATION] = iBulkOperationId;
                        // Progress counts rows processed so far, so after the third row the
                        // process count is 3, whatever that row's outcome.
                        ldrBulkUpdate[CConstant.BULK_OPERATION.COLUMN_PROCESS_COUNT] = i + 1;
                        loDsBulkUpdate.Tables[CConstant.INPUT_MAIN].Rows.Add(ldrBulkUpdate);
                        moCUtility.UpdateBulkOperation(loDsBulkUpdate);
                    }

                    // DocIds will store the doc which got modified so while processing the following doc's we can skip the Edit,ProcessComplete Security and theirs rules
                    if (enRevertCode == CEnumerator.ReturnCode.SuccessResult) {
                        // Success and Warning both count as a change to the document, so later
                        // rows for it take the skip path.
                        if (!aiDocIDs.Contains(iDocID))
                        {
                            aiDocIDs.Add(iDocID);
                        }
                    }
                    else if (enRevertCode == CEnumerator.ReturnCode.Warning)
                    {
                        if (!aiDocIDs.Contains(iDocID))
                        {
                            aiDocIDs.Add(iDocID);
                        }
                    }

                    sSingleProcessMessage = string.Empty;
                    // Collects the messages recorded for this process ID into
                    // sSingleProcessMessage, which is stored on the row below.
                    loCTools.ManageMessage(iInputSingleProcessId, ref sSingleProcessMessage);
                    #region clubbing all the detailed and aggregated messages of each individual process
                    // Merge aggregated message at "final message table 
                    if (loSingleProcessMessageTable != null && loSingleProcessMessageTable.Rows.Count > 0)
                    {
                        dtFinalMessages.Merge(loSingleProcessMessageTable);
                    }

                    // adding the 2 extra column(process status and message) so while clubbing aggregated data we can have these message for checking in UI
                    if (!loDsInputSingle.Tables[CConstant.INPUT_MAIN].Columns.Contains(CConstant.ColumnName.PROCESS_STATUS_))
                    {
                        // The status column is typed as string and holds the integer value of the
                        // return code.
                        loDsInputSingle.Tables[CConstant.INPUT_MAIN].Columns.Add(CConstant.ColumnName.PROCESS_STATUS_ ,typeof(string));
                    }
                    loDsInputSingle.Tables[CConstant.INPUT_MAIN].Rows[0][CConstant.ColumnName.PROCESS_STATUS_] = (int)enRevertCode;
                    if (!loDsInputSingle.Tables[CConstant.INPUT_MAIN].Columns.Contains(CConstant.ColumnName.ERROR_MESSAGE_))
                    {
                        loDsInputSingle.Tables[CConstant.INPUT_MAIN].Columns.Add(CConstant.ColumnName.ERROR_MESSAGE_, typeof(string));
                    }
                    // Each row carries its own message text, so the caller can show per-row
                    // results.
                    loDsInputSingle.Tables[CConstant.INPUT_MAIN].Rows[0][CConstant.ColumnName.ERROR_MESSAGE_] = sSingleProcessMessage;
                    // adding in input main table
                    roDsInput.Tables[CConstant.INPUT_MAIN].Merge(loDsInputSingle.Tables[CConstant.INPUT_MAIN]);

                    // Checklist thread data produced by AddDocument is copied to the output,
                    // creating that table's schema first if the caller's DataSet lacks it.
                    if(loDsInputSingle.Tables.Contains(CConstant.CheckList.TABLE_NAME_CHECKLIST_THREAD_DATA) && loDsInputSingle.Tables[CConstant.CheckList.TABLE_NAME_CHECKLIST_THREAD_DATA].Rows.Count > 0)
                    {
                        if(!roDsInput.Tables.Contains(CConstant.CheckList.TABLE_NAME_CHECKLIST_THREAD_DATA))
                        {
                            CChecklist loChecklist = new CChecklist(ref moBaton);
                            loChecklist.GetSchemaChecklistThreadData(ref roDsInput);
                        }
                        roDsInput.Tables[CConstant.CheckList.TABLE_NAME_CHECKLIST_THREAD_DATA].Merge(loDsInputSingle.Tables[CConstant.CheckList.TABLE_NAME_CHECKLIST_THREAD_DATA]);
                    }
                    
                    #endregion
                }
                #region: add final message table (Contains each process detailed and aggregated messages) to output

                // The message table is added to the output only when it holds rows.
                if (dtFinalMessages != null && dtFinalMessages.Rows.Count > 0)
                {
                    roDsInput.Tables.Add(dtFinalMessages);
                }
                #endregion
                // if there is any failed process then whole process should be a failed 
                if (iBulkOperationId > 0)
                {
                    
                    ldrResults = null;

                    // Selects every row whose stored status differs from SuccessResult.
                    ldrResults = roDsInput.Tables[CConstant.INPUT_MAIN].Select(CConstant.ColumnName.PROCESS_STATUS_ + " <> " + 
                                                                                (int)CEnumerator.BulkOperation.ProcessStatus.SuccessResult);
                    // Example: 2 of 5 rows not successful gives PartiallySucceeded, 5 of 5 gives
                    // Failed, and none keeps SuccessResult.
                    if (ldrResults.Length > 0)
                    {
                        if(ldrResults.Length == roDsInput.Tables[CConstant.INPUT_MAIN].Rows.Count)
                        {
                            iProceStatus = (int)CEnumerator.BulkOperation.ProcessStatus.Failed;
                        }
                        else
                        {
                            iProceStatus = (int)CEnumerator.BulkOperation.ProcessStatus.PartiallySucceeded;
                        }
                    }

                    loDsBulkUpdate = new DataSet();
                    // Here a fresh schema is fetched instead of cloning the one loaded before the
                    // loop.
                    loDsBulkUpdate = moCUtility.GetSchemaBulkOperation();
                    ldrBulkUpdate = loDsBulkUpdate.Tables[CConstant.INPUT_MAIN].NewRow();
                    ldrBulkUpdate[CConstant.ID_COL_PROCESS] = 1;
                    ldrBulkUpdate[CConstant.BULK_OPERATION.ID_COL_BULK_OPERATION] = iBulkOperationId;
                    ldrBulkUpdate[CConstant.BULK_OPERATION.COLUMN_PROCESS_STATUS] = iProceStatus;
                    loDsBulkUpdate.Tables[CConstant.INPUT_MAIN].Rows.Add(ldrBulkUpdate);
                    // Records the final status of the whole operation on the bulk-operation
                    // record.
                    moCUtility.UpdateBulkOperation(loDsBulkUpdate);
                }
            }
            catch (Exception nx)
            {
                // Only the exception text is recorded. The method then returns Failed.
                enRevertCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
                // Unlike the other methods, this adds the raw exception text instead of wrapping
                // it in message 1.
                moBaton.Messages.Add(nx.Message);
            }
            finally
            {
                // Remove the additional column we have added .
                if (roDsInput != null && roDsInput.Tables.Count > 0 && roDsInput.Tables.Contains(CConstant.INPUT_MAIN) 
                    && roDsInput.Tables[CConstant.INPUT_MAIN].Rows.Count > 0 && roDsInput.Tables[CConstant.INPUT_MAIN].Columns.Contains(CConstant.DOCUMENT.COLUMN_SKIP_EDIT_SECURITY))
                {
                    // The skip column is dropped even after an exception, so later calls on the
                    // same DataSet start without it.
                    roDsInput.Tables[CConstant.INPUT_MAIN].Columns.Remove(CConstant.DOCUMENT.COLUMN_SKIP_EDIT_SECURITY);
                }
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseMemory);
                moDiagnostics = null;
                loCTools = null;
                loAllMessageTable = null;
                loDsInputSingle = null;
                aiDocIDs = null;
                moCUtility = null;
                loDsBulkUpdate = null;
                ldrBulkUpdate = null;
                ldrResults = null;
                ldsSchemaBulkOperation = null;
            }
            return (enRevertCode);
        }

    }
}
