/*
 * Decides whether a document, and optionally its dependent child documents, may be released. It
 * collects every business-rule failure it finds instead of stopping at the first one. The input
 * DataSet is checked, the document's details row is loaded, rows for dependent references are
 * appended, and then each row runs through checks on upload state, external transmittal, checkout,
 * permissions, workflow, status, transmittals and correspondence. Each failure clears a shared
 * flag, adds a baton message and usually writes an error row through FillProcessDetails, which
 * takes its text from the most recently added baton message. Invalid input, missing records,
 * failed queries and a pending correspondence cancellation end the method early.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using FileIO = System.IO.File;
using System.Data.SqlClient;
using Wrench_FileManager;
using Microsoft.Win32;
using System.Threading.Tasks;

namespace PelvaNix
{
   public partial class CDocument
    {


        /// <summary>
        /// The result starts as GeneralError and is raised to Success only at the end of the try
        /// block, so every early return and the catch path report GeneralError. oDtErrors is filled
        /// with one row for most failed checks, each labelled with the document id and number.
        /// bSkipTransNeededForApproval turns off both the transmittal check and the
        /// correlated-document check.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateRelease(DataSet oDsInput, ref DataTable oDtErrors, bool bSkipTransNeededForApproval = false)
        {
            // The diagnostics object shares the baton and is bracketed by Begin here and End in
            // the finally block, so End is also logged on every early return.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            CSecurity oSecurity = null;
            CWorkflow oWorkflow = null;
            Wrench_Utilities.CTools oTools = null;


            // nDocId comes from the input; the per-row variables below are overwritten for each
            // details row, so nothing from one row should be relied on in the next unless it is
            // reassigned.
            int nDocId = -1;
            int nFileId = -1;
            int nProcessId = 0;
            int nWFRunId = -1;
            int nTaskId = -1;
            int nChildDocId = -1;


            string sProcessCode = string.Empty;
            string sQuery = string.Empty;
            string sChildDocNo = string.Empty;

            DataTable tbDependentChildsReferences = null;
            DataSet oChildWFData = null;
            DataSet oDsExternalRefData = null;
            DataSet oDsDocDetails = null;
            DataSet oDsChildDocDetails = null;
            DataSet oDsRunIds = null;
            DataSet oDsCheckOutDetails = null;
            DataSet oDsCorrelatedDocs = null;
            DataSet oDsResult = null;
            DataSet oDsCondition = null;
            DataSet oDsDbParams = null;
            DataRow drInputRow = null;

            string sDocNo = string.Empty;

            decimal nCorrId = -1;

            int nCorrSrc = -1;
            int nVersion = -1;

            int nStatusID = -1;

            int nUploadStatus;
            int nWFMandatoryForLinkedDoc = 0;

            // This default stays in place unless the final check finds that no failure cleared
            // bRet.
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;

            // Any failed check sets this to false, and nothing sets it back to true, so one
            // failure on any row blocks Success.
            bool bRet = true;
            bool bTaskIdExists = false;
            int nTypeId = -1;

            // When true, the checkout check in the loop is skipped entirely for every row.
            bool bCheckedOutDocReleasable = false;

            List<string> oParams = null;
            List<string> oErrorParams = new List<string>();
            List<SQL> oSqlCollection = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // The input must hold an INPUT_MAIN table with at least one row whose IDOC_ID
                // parses to a positive int. For example, "0", "abc" or a missing table all return
                // here with message 2.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nDocId) || nDocId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 2));
                    return returnCode;
                }

                // A second validation of the input; a non-Success result returns GeneralError
                // without adding a message here.
                if (ValidateDataRelease(oDsInput) != CEnumerator.ReturnCode.Success)
                    return returnCode;

                // The flag is set only when the column exists and its text is exactly "1"; "true"
                // or "01" leave it false.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_RELEASE_CHECKEDOUT_DOC") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_RELEASE_CHECKEDOUT_DOC"].ToString().Equals("1"))
                {
                    bCheckedOutDocReleasable = true;
                }

                //Check whether given document already exists or not

                if (!IsDocumentExists(nDocId))
                {
                    // Running the existence check before creating the helper objects keeps a
                    // missing document from doing any further work.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 19));
                    return returnCode;
                }

                // All helpers are built on the same baton, so messages they add land in the same
                // list that the error rows read from.
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oWorkflow = new CWorkflow(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // A PROCESS_ID that does not parse leaves 0; the value is used only to label error
                // rows.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out nProcessId);
                sProcessCode = "Release";

                // Build  Param
                oParams = new List<string>();

                // FilterFields narrows the details query to exactly the columns read by the loop
                // below, and the single parameter is the document id.
                sQuery = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizDocument, 1), "DOC_STATUS,DOC_NO,TRANSMITTAL_NEEDED,ALLOW_LINKING,INT_REV_NO,FILE_ID,IDOC_ID,IS_DUMMY_DOC_NO,FILE_UPLOAD_MANDATORY_FOR_APPROVE,UPLOAD_STATUS,CORR_SOURCE");
                oParams = new List<string>();

                oParams.Add(nDocId.ToString());

                oSqlCollection = new List<SQL>();
                oSqlCollection.Add(new SQL() { Query = sQuery, Parameter = oParams });

                oDsDocDetails = oDBManager.GetData(oSqlCollection, false);

                // An empty result means the details row could not be loaded, and validation cannot
                // proceed.
                if (oDsDocDetails == null || oDsDocDetails.Tables.Count < 1 || oDsDocDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 258));
                   
                    return returnCode;
                }

                // IS_DUMMY_DOC_NO is parsed into nVersion, which the loop later overwrites with
                // INT_REV_NO. A value of 1 records a failure but does not return, so the remaining
                // checks still add their own errors.
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["IS_DUMMY_DOC_NO"].ToString(), out nVersion);
                if (nVersion == 1)
                {
                    int.TryParse(oDsDocDetails.Tables[0].Rows[0]["IDOC_ID"].ToString(), out nWFRunId);
                    sDocNo = oDsDocDetails.Tables[0].Rows[0]["DOC_NO"].ToString();
                    bRet = false;
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 178));
                    // Unlike most later calls, this one passes the message's own code instead of
                    // -1 as the error code.
                    oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                          sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                          Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 178).Code, CEnumerator.ErrorType.BusinessRuleBreak);
                }
                //Calculate dependent child references
                if (NeedConsiderDependedChilds(nDocId))
                {
                    // Dependent references are added only when NeedConsiderDependedChilds allows
                    // it; a failed lookup aborts with message 78, while an empty lookup simply
                    // adds nothing.
                    if (GetExternalRefDetails(nDocId, ref oDsExternalRefData) == CEnumerator.ReturnCode.Success)
                    {
                        if (oDsExternalRefData != null && oDsExternalRefData.Tables.Count > 0 && oDsExternalRefData.Tables[0].Rows.Count > 0)
                        {

                            // Clone copies only the schema, so the filtered rows can be loaded
                            // into a table of the same shape.
                            tbDependentChildsReferences = new DataTable();
                            tbDependentChildsReferences = oDsExternalRefData.Tables[0].Clone();
                            // Only rows whose IS_DEPENDENT equals 1 are copied; independent
                            // references are not validated.
                            oDsExternalRefData.Tables[0].Select("IS_DEPENDENT = 1").CopyToDataTable(tbDependentChildsReferences, LoadOption.OverwriteChanges);
                            if (tbDependentChildsReferences != null && tbDependentChildsReferences.Rows.Count > 0)
                            {
                                // Merge appends the dependent rows to the details table, so the
                                // loop validates each dependent child like the parent. Columns the
                                // reference data lacks come through as DBNull on those rows.
                                oDsDocDetails.Tables[0].Merge(tbDependentChildsReferences);
                            }
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 78));
                        return returnCode;
                    }
                   
                }

                //End - calculate dependent child references
                foreach (DataRow Dr in oDsDocDetails.Tables[0].Rows)
                {
                    // nWFRunId holds the current row's IDOC_ID; every check and error row below
                    // uses it as the object id.
                    int.TryParse(Dr["IDOC_ID"].ToString(), out nWFRunId);
                    sDocNo = Dr["DOC_NO"].ToString();
                    int.TryParse(Dr["INT_REV_NO"].ToString(), out nVersion);
                    int.TryParse(Dr["FILE_ID"].ToString(), out nFileId);
                    int.TryParse(Dr["DOC_STATUS"].ToString(), out nStatusID);

                    // This starts at 0, so a value that does not parse never counts as mandatory.
                    byte nMandatory = Convert.ToByte(0);

                    // The upload check applies only when FILE_UPLOAD_MANDATORY_FOR_APPROVE parses
                    // to 1; DBNull becomes "" and fails the parse, so the check is skipped.
                    if (byte.TryParse(Dr["FILE_UPLOAD_MANDATORY_FOR_APPROVE"].ToString(), out nMandatory) && nMandatory.Equals(1))
                    {
                        nUploadStatus = -1;
                        // UPLOAD STATUS = 1, if the document is printed from web
                        // UPLOAD STATUS = 2, if the document has uploaded and not printed
                        if (int.TryParse(Dr["UPLOAD_STATUS"].ToString(), out nUploadStatus) && nUploadStatus != 2 && nUploadStatus!=1)
                        {

                            nCorrSrc = -1;
                            // Because && binds tighter than ||, this reads as DBNull, or as a
                            // value that parses and is not 1. CORR_SOURCE 1 therefore exempts the
                            // row, and so does non-numeric text that is not null.
                            if (Dr["CORR_SOURCE"] == DBNull.Value || int.TryParse(Dr["CORR_SOURCE"].ToString(), out nCorrSrc) && !nCorrSrc.Equals(1))
                            {
                                bRet = false;

                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 231));
                                oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                                      sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                      -1, CEnumerator.ErrorType.BusinessRuleBreak);
                            }
                        }
                    }

                    // IsExternalAgencyTransmittalAvailable is called only when a transmittal is
                    // required; the check fails when one is required but not available.
                    if (oWorkflow.ExternalAgencyTransmittalRequired(nWFRunId, CEnumerator.Objects.Document) && !oWorkflow.IsExternalAgencyTransmittalAvailable(nWFRunId, CEnumerator.Objects.Document))
                    {
                        bRet = false;

                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 18));
                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                              sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                              -1, CEnumerator.ErrorType.BusinessRuleBreak);
                    }

                    // With the flag set, the short-circuit means IsFileCheckedOut is never called
                    // and oDsCheckOutDetails stays as it was.
                    if (!bCheckedOutDocReleasable && IsFileCheckedOut(nFileId, ref oDsCheckOutDetails))
                    {
                        bRet = false;

                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 24));
                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                              sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                              -1, CEnumerator.ErrorType.BusinessRuleBreak);
                    }

                    // No message is added here; the error row is filled with the text of whatever
                    // message is last in the baton at this point.
                    if (!CanUserDoThisOperation(nWFRunId, moBaton.msLoginName, CEnumerator.Document.Operations.Approve))
                    {
                        bRet = false;
                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                              sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                              -1, CEnumerator.ErrorType.BusinessRuleBreak);
                    }


                    // Approve security must return exactly Yes; any other access value fails, and,
                    // as above, the error row reuses the latest baton message.
                    if (oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, nWFRunId, CEnumerator.Document.Security.Approve, moBaton.msLoginName) != CEnumerator.SecurityAccess.Yes)
                    {
                        bRet = false;
                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                              sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                              -1, CEnumerator.ErrorType.BusinessRuleBreak);
                    }
                    // The workflow-mandatory check is skipped for status 3, which the status
                    // checks further down record and then skip.
                    if (nStatusID != 3)
                    {
                        oDsRunIds = new DataSet();
                        oParams = new List<string>();
                        oParams.Add(nWFRunId.ToString());
                        oSqlCollection = new List<SQL>();
                        // Workflow query 355 returns the WF_MANDATORY_FOR_LINKED_DOC setting for
                        // this document.
                        oSqlCollection.Add(new SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 355), Parameter = oParams });

                        oDsRunIds = oDBManager.GetData(oSqlCollection, false);

                        nWFMandatoryForLinkedDoc = 0;
                        if (oDsRunIds != null && oDsRunIds.Tables.Count > 0 && oDsRunIds.Tables[0].Rows.Count > 0)
                        {
                            // nWFMandatoryForLinkedDoc is reset per row. If this query returns
                            // no row, the workflow is treated as not mandatory.
                            int.TryParse(oDsRunIds.Tables[0].Rows[0]["WF_MANDATORY_FOR_LINKED_DOC"].ToString(), out nWFMandatoryForLinkedDoc);
                        }

                        // When a workflow is mandatory, at least one WF_RUN row must match this
                        // document's id and the document object-type code; a count of zero fails
                        // with message 426.
                        if (nWFMandatoryForLinkedDoc == 1)
                        {
                            DataSet oDsHasWF = new DataSet();

                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsHasWF, "OBJECT_ID", CEnumerator.DBManager.DataTypes.AsInt, nWFRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsHasWF, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.AsString, Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Document, CEnumerator.Modules.WorkflowEngine), CEnumerator.DBManager.DBOperators.Equal);

                            if (oDBManager.GetRowCount("WF_RUN", "RUN_ID", oDsHasWF) <= 0)
                            {
                                bRet = false;
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 426));
                                oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                                      sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                      -1, CEnumerator.ErrorType.BusinessRuleBreak);
                            }
                        }

                    }

                    //Check user can do the current task
                    bTaskIdExists = false;
                    // Resetting these per row keeps a task or workflow found on a previous row
                    // from being used for this one.
                    nTypeId = 0;

                    oDsChildDocDetails = new DataSet();

                    oParams = new List<string>();
                    oParams.Add(nWFRunId.ToString());
                    // The second parameter of Workflow query 109 is the literal 0, and the query
                    // is narrowed to TASK_ID.
                    oParams.Add(0.ToString());

                    sQuery = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 109), "TASK_ID");
                    oSqlCollection = new List<SQL>();
                    oSqlCollection.Add(new SQL() { Query = sQuery, Parameter = oParams });
                    oDsChildDocDetails = oDBManager.GetData(oSqlCollection, false);

                    // A missing result table is treated as a query failure and aborts the whole
                    // validation. Error rows already written stay in oDtErrors.
                    if (oDsChildDocDetails == null || oDsChildDocDetails.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchGlobal, 26));
                       
                        return returnCode;
                    }
                    if (oDsChildDocDetails.Tables[0].Rows.Count > 0)
                    {
                        bTaskIdExists = true;
                    }

                    // If a task row exists, the workflow is looked up for the first task;
                    // otherwise it is looked up for the document itself.
                    if (!bTaskIdExists)
                    {
                        nTypeId = oWorkflow.GetObjectWF(CEnumerator.Objects.Document, nWFRunId, true);
                    }
                    else
                    {
                        int.TryParse(oDsChildDocDetails.Tables[0].Rows[0]["TASK_ID"].ToString(), out nTaskId);
                        nTypeId = oWorkflow.GetObjectWF(CEnumerator.Objects.Task, nTaskId, true);
                    }
                    // The stage check below runs only when a workflow id greater than 0 was found;
                    // otherwise it is skipped with no failure.
                    if (nTypeId > 0)
                    {
                        oParams = new List<string>();

                        // The parameters are the object id, the object-type code and the login
                        // name, matching whichever object the workflow was found on.
                        if (bTaskIdExists)
                        {
                            oParams.Add(nTaskId.ToString());
                            oParams.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.Task, CEnumerator.Modules.WorkflowEngine));
                            oParams.Add(moBaton.msLoginName);
                        }
                        else
                        {
                            oParams.Add(nWFRunId.ToString());
                            oParams.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.Document, CEnumerator.Modules.WorkflowEngine));
                            oParams.Add(moBaton.msLoginName);
                        }

                        // WorkflowEngine query 54 is narrowed to STAGE_TYPE; no returned row means
                        // no stage matched this user for the object.
                        sQuery = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WorkflowEngine, 54), "STAGE_TYPE");
                        oSqlCollection = new List<SQL>();
                        oSqlCollection.Add(new SQL() { Query = sQuery, Parameter = oParams });
                        oChildWFData = oDBManager.GetData(oSqlCollection, false);

                        if (oChildWFData == null || oChildWFData.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchGlobal, 26));
                            
                            return returnCode;
                        }
                        // The message is built with the user's display name, while the query above
                        // used the login name.
                        if (oChildWFData.Tables[0].Rows.Count < 1)
                        {
                            bRet = false;
                            List<string> oTempParam = new List<string>();
                            oTempParam.Add(this.moBaton.sUserName);

                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WorkflowEngine, 19, oTempParam));
                            oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                                  sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                  -1, CEnumerator.ErrorType.BusinessRuleBreak);
                        }
                    }


                    // Check Approved Document

                    if (nStatusID == 4)
                    {
                        // Status 4 fails with message 20, but unlike status 3 the remaining checks
                        // still run for this row.
                        bRet = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 20));
                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                              sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                              -1, CEnumerator.ErrorType.BusinessRuleBreak);
                    }
                    // Check Deleted Document

                    else if (nStatusID == 3)
                    {
                        bRet = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 21));
                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                              sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                              -1, CEnumerator.ErrorType.BusinessRuleBreak);
                        // For status 3, the continue skips the transmittal, correlated-document
                        // and correspondence checks for this row only; the loop goes on with the
                        // next row.
                        continue;
                    }

                    //Return for the Transmittals ;
                    //If there is a transmittals which is not printed, ; return false
                    if (!bSkipTransNeededForApproval)
                    {
                        // TRANSMITTAL_NEEDED is read from the current row, so each document's
                        // own setting decides; a dependent child row that carries none (the
                        // reference details hold no such column) takes the parent's (row 0).
                        if ((Dr["TRANSMITTAL_NEEDED"] != DBNull.Value ? Dr : oDsDocDetails.Tables[0].Rows[0])["TRANSMITTAL_NEEDED"].ToString().Equals("1"))
                        {
                            // Transmittals query 11 is keyed by the document id and this row's
                            // INT_REV_NO. It fails only when it returns a row whose CNT is 0; no
                            // row at all passes.
                            oParams = new List<string>();

                            oParams.Add(nWFRunId.ToString());
                            oParams.Add(nVersion.ToString());
                            sQuery = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Transmittals, 11);
                            oSqlCollection = new List<SQL>();
                            oSqlCollection.Add(new SQL() { Query = sQuery, Parameter = oParams });

                            oDsRunIds = oDBManager.GetData(oSqlCollection, false);

                            if (oDsRunIds == null || oDsRunIds.Tables.Count < 1)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchGlobal, 26));
                                
                                return returnCode;
                            }
                            if (oDsRunIds.Tables[0].Rows.Count > 0)
                            {
                                // nTypeId is reused to hold the transmittal count; the workflow id
                                // it held is no longer needed at this point.
                                int.TryParse(oDsRunIds.Tables[0].Rows[0]["CNT"].ToString(), out nTypeId);
                                if (nTypeId == 0)
                                {
                                    bRet = false;

                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 22));
                                    oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                                          sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                          -1, CEnumerator.ErrorType.BusinessRuleBreak);
                                }
                            }
                        }
                        // This runs whenever transmittal checks are not skipped, whatever
                        // TRANSMITTAL_NEEDED says: any row from Transmittals query 83 for the
                        // document fails with message 253.
                        oParams = new List<string>();

                        oParams.Add(nWFRunId.ToString());

                        sQuery = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Transmittals, 83);
                        oSqlCollection = new List<SQL>();
                        oSqlCollection.Add(new SQL() { Query = sQuery, Parameter = oParams });

                        oDsCorrelatedDocs = oDBManager.GetData(oSqlCollection, false);

                        if (oDsCorrelatedDocs != null && oDsCorrelatedDocs.Tables.Count > 0 && oDsCorrelatedDocs.Tables[0].Rows.Count > 0)
                        {
                            bRet = false;
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 253));
                            oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                                  sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                  -1, CEnumerator.ErrorType.BusinessRuleBreak);

                        }

                    }

                    //End-Return for the Transmittals

                    // Checking whether there is a file correpondence without a Letter Recipients
                    //  this should be performed before this document is approved;

                    nCorrId = -1;
                    // The correspondence block below runs only if DOC_CORRESPONDENCE has at least
                    // one row for this document with CORR_SOURCE 1.
                    oDsCondition = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsCondition, "IDOC_ID", CEnumerator.DBManager.DataTypes.AsInt, nWFRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsCondition, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.AsInt, 1.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDBManager.GetRowCount("DOC_CORRESPONDENCE", "CORR_ID", oDsCondition) > 0)
                    {
                        if (nStatusID != 3)
                        {
                            //Correspondence cancellation

                            oParams = new List<string>();
                            oParams.Add(nWFRunId.ToString());
                            oSqlCollection = new List<SQL>();

                            // Both queries go in one collection, so their results come back as
                            // Tables[0] and Tables[1]. The second query gets its parameters
                            // through the GetSQL call rather than through Parameter.
                            oSqlCollection.Add(new SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizDocument, 330), Parameter = oParams });
                            oSqlCollection.Add(new SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizDocument, 334, oParams) });

                            oDsResult = new DataSet();
                            // Both checks that follow require two result tables, so a result
                            // holding only one table skips both.
                            oDsResult = oDBManager.GetData(oSqlCollection, false);

                            //Is IsCancellation exist
                            if (oDsResult != null && oDsResult.Tables.Count > 1 && oDsResult.Tables[0].Rows.Count > 0)
                            {
                                bRet = false;

                                // The message is added with its code as an extra argument, and the
                                // same code is passed into the error row.
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 441), "", -1, -1, "", 1, Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 441).Code);
                                oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nWFRunId,
                                      sDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                      Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 441).Code, CEnumerator.ErrorType.BusinessRuleBreak);


                                // This is the only business-rule failure that returns immediately;
                                // rows after this one are not validated.
                                returnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                                return returnCode;
                            }

                            //Recancel Correspondence

                            if (oDsResult != null && oDsResult.Tables.Count > 1 && oDsResult.Tables[1].Rows.Count > 0)
                            {
                                oDsDbParams = null;
                                drInputRow = null;

                                oDsDbParams = new DataSet();
                                // GetSchemaCopyDocument supplies the INPUT_MAIN schema expected by
                                // ValidateCopyDocument. One row object is created and reused for
                                // every file.
                                oDsDbParams = GetSchemaCopyDocument();
                                drInputRow = oDsDbParams.Tables["INPUT_MAIN"].NewRow();

                                // Each file from the second result table is checked in turn
                                // through ValidateCopyDocument with the process id and file id.
                                for (int i = 0; i < oDsResult.Tables[1].Rows.Count; i++)
                                {
                                    // Clearing the table detaches the reused row, so it can be
                                    // added back for the next file.
                                    if (oDsDbParams.Tables["INPUT_MAIN"].Rows.Count > 0)
                                        oDsDbParams.Tables["INPUT_MAIN"].Rows.Clear();

                                    int.TryParse(oDsResult.Tables[1].Rows[i]["FILE_ID"].ToString(), out nFileId);

                                    drInputRow["PROCESS_ID"] = nProcessId;
                                    drInputRow["FILE_ID"] = nFileId;

                                    oDsDbParams.Tables["INPUT_MAIN"].Rows.Add(drInputRow);

                                    // A file fails only when ValidateCopyDocument succeeds, the
                                    // CAN_COPY column exists and its value is not "1"; a
                                    // non-Success result does not fail the row.
                                    if (ValidateCopyDocument(oDsDbParams) == CEnumerator.ReturnCode.Success && oDsDbParams.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY") &&
                                        !oDsDbParams.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString().Equals("1"))
                                    {
                                        // The loop stops at the first file that cannot be copied.
                                        // No message and no error row are added for it.
                                        bRet = false;
                                        break;
                                    }
                                }

                            }

                            //End - Correspondence cancellation
                        }

                        //Correspondence linking if security fails
                        if (nStatusID == 0) // check only if documement is draft
                        {
                            // BizDocument query 303 lists the linked documents as REF_IDOC_ID and
                            // DOC_NO pairs.
                            oParams = new List<string>();
                            oParams.Add(nWFRunId.ToString());
                            oSqlCollection = new List<SQL>();

                            oSqlCollection.Add(new SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizDocument, 303), Parameter = oParams });
                            oDsResult = new DataSet();
                            oDsResult = oDBManager.GetData(oSqlCollection, false);

                            if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsResult.Tables[0].Rows.Count; i++)
                                {
                                    int.TryParse(oDsResult.Tables[0].Rows[i]["REF_IDOC_ID"].ToString(), out nChildDocId);
                                    sChildDocNo = oDsResult.Tables[0].Rows[i]["DOC_NO"].ToString();
                                    // Every linked document must grant the current login
                                    // LinkOtherDocument access as exactly Yes; each one that does
                                    // not adds its own error row.
                                    if (oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, nChildDocId, CEnumerator.Document.Security.LinkOtherDocument, moBaton.msLoginName) != CEnumerator.SecurityAccess.Yes)
                                    {
                                        bRet = false;
                                        // This error row is labelled with the linked document's id
                                        // and number rather than the one being released, and its
                                        // text is the latest baton message.
                                        oTools.FillProcessDetails(oDtErrors, nProcessId, sProcessCode, CEnumerator.Objects.Document, nChildDocId,
                                              sChildDocNo, CEnumerator.ReturnCode.GeneralError, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString(),
                                              -1, CEnumerator.ErrorType.BusinessRuleBreak);

                                    }
                                }
                            }
                        }

                        //End - Correspondence linking if security fails

                        nCorrId = -1;
                        // The condition filters on the document id only, with no CORR_SOURCE
                        // filter, unlike the count check above.
                        oDsCondition = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsCondition, "IDOC_ID", CEnumerator.DBManager.DataTypes.AsInt, nWFRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // nCorrId was reset to -1 just before this, so the > 0 test below depends
                        // only on what this lookup writes.
                        oDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "CORR_ID", ref nCorrId, oDsCondition);

                        if (nCorrId > 0)
                        {

                            oDsCondition = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsCondition, "CORR_ID", CEnumerator.DBManager.DataTypes.AsInt, nCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A failure needs both internal and external recipient counts to be
                            // zero; one recipient in either table passes.
                            if (oDBManager.GetRowCount("CORRESPONDENCE_RECIPIENTS", "RECIPIENTS", oDsCondition) <= 0 &&
                                oDBManager.GetRowCount("CORRESPONDENCE_EXT_RECIPIENTS", "RECIPIENTS", oDsCondition) <= 0)
                            {
                                bRet = false;
                                // This failure adds message 164 but writes no error row.
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 164));
                            }

                        }

                    }
                    // End  if file has attached

                }

                // Success is set only here, after every row has been processed with bRet still
                // true.
                if (bRet && returnCode != CEnumerator.ReturnCode.AlreadyExists)
                {
                    returnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. The result stays GeneralError
                // because Success is only assigned as the last step of the try block.
                oErrorParams = new List<string>();
                oErrorParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizDocument, 1, oErrorParams));
            }
            finally
            {
                // This runs on every exit path, including the early returns inside the loop.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                // Dropping every reference here means no helper or DataSet from this call is held
                // after it ends.
                oDBManager = null;
                oTools = null;
                oSecurity = null;
                oWorkflow = null;
                oDsDocDetails = null;
                oDsExternalRefData = null;
                oDsCheckOutDetails = null;
                oDsResult = null;
                oDsRunIds = null;
                oDsCorrelatedDocs = null;
                oChildWFData = null;
                oDsCondition = null;
                oParams = null;
                oErrorParams = null;
                tbDependentChildsReferences = null;
                oDsChildDocDetails = null;
                oDsDbParams = null;
                drInputRow = null;
            }

            // Reached only when the try block finishes without returning; the early returns exit
            // from inside it.
            return returnCode;
        }
    }
}
