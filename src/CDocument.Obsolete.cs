/*
 * Marks a document obsolete and supplies the input schema and checks for obsoleting a revision.
 * Obsolete reads the document's current status, revision and version, then flushes any workflow
 * run tied to the document before it writes anything. It then stamps the obsolete fields, clears
 * the revoke fields and logs the operation. GetSchemaObsoleteRevision builds the INPUT_MAIN table
 * that callers fill and pass to ValidateObsoleteRevision. That validator first checks the table's
 * shape through ValidateDataObsoleteRevision, then checks the document against several queries and
 * finally checks Revise security. Each method records its problems in moBaton.Messages and returns
 * Failure rather than throwing.
 */
using System.Runtime.CompilerServices;
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;

    public partial class CDocument
    {
        /// <summary>
        ///  Obsolete Document 
        /// </summary>
        /// <param name="oDsInput">
        /// <element name="IDoc_ID" type="Integer">
        /// Document id
        /// </element>
        /// <element name="OBSOLETE_COMMENTS" type="String">
        /// Reason for revision
        /// </element>
        /// </param>
        /// <Response> A return code indicating success or failure of processing. 
        /// </Response>
        public CEnumerator.ReturnCode Obsolete(DataSet oDsInput)
        {
            bool bSuccess = true;
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oWrenchDataMgr = null;
            CWorkflow oWorkFlow = null;
            DataSet oDsInputWorkflow = null;
            CTools oWrenchTools = null;
            // Starts as Failure so that every early return below reports failure. Only the end of
            // the happy path switches it to Success.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oWhereClause = null;
            List<string> oParmList = null;
            List<string> oStackTrace = null;
            List<SQL> oQuery = null;
            // These -1 values are overwritten by the int.TryParse calls further down. A value that
            // will not parse leaves 0 in them, not -1.
            int nIntRevNo = -1;
            int nObjectID;
            int nStatus = -1;
            int nRunID = -1;
            int nVersionNo = -1;
            string sStatement = string.Empty;
            DataSet oDsSQLManagerParamList = null;
            DataSet oDSIDoc = null;
            DataRow oDRWFMAinInputRow = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                // An input that is null, has no tables, or has an empty first table stops here
                // with message 2 and returns Failure. Only the first row of the first table is
                // ever used.
                if (((oDsInput == null) || (oDsInput.Tables.Count < 1)) || (oDsInput.Tables[0].Rows.Count < 1))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                }
                else
                {
                    // When ValidateObsolete does not return Success, nothing is added here and the
                    // method falls through to return Failure.
                    if (this.ValidateObsolete(oDsInput) == CEnumerator.ReturnCode.Success)
                    {
                        // A missing or non-numeric IDOC_ID leaves nObjectID at 0. The queries
                        // below then run against ID 0.
                        int.TryParse(oDsInput.Tables[0].Rows[0]["IDOC_ID"].ToString(), out nObjectID);
                        oWrenchTools = new CTools(ref this.moBaton);
                        oWhereClause = new List<string>();
                        oQuery = new List<SQL>();
                        //for latest doc revision
                        oParmList = new List<string>();
                        oParmList.Add(nObjectID.ToString());

                        oWrenchDataMgr = new CDBManager(ref moBaton);
                        // Statement 1 is narrowed to the three columns needed later, with the
                        // document ID as its single parameter. If no row comes back, Rows[0]
                        // throws and the catch block reports the exception message.
                        oQuery.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1), "DOC_STATUS,INT_REV_NO,VERSION_NO"), Parameter = oParmList });
                        DataSet oDsDocDetails = oWrenchDataMgr.GetData(oQuery, false);
                        // DOC_STATUS is captured before the update so it can be saved in
                        // STATUS_ON_OBSOLETE. INT_REV_NO and VERSION_NO are read only for the log
                        // entry.
                        int.TryParse(oDsDocDetails.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out nStatus);
                        int.TryParse(oDsDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nIntRevNo);
                        int.TryParse(oDsDocDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out nVersionNo);

                        //complete the running workflow before making the update 
                        oDsSQLManagerParamList = new DataSet();
                        // The WF_RUN lookup matches both OBJECT_ID and OBJECT_TYPE. A run for a
                        // different object type with the same ID is therefore not picked up.
                        CSQLManager.MakeParm(ref oDsSQLManagerParamList, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NumberDataType, nObjectID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSQLManagerParamList, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.TextDataType, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Document, CEnumerator.Modules.Document), CEnumerator.DBManager.DBOperators.EqualTo);
                        // Looks up the workflow run for this document by object id and object
                        // type. A failed lookup stops the method before anything is written. A
                        // document with no run (and a run id that is not positive) has none to complete.
                        if (oWrenchDataMgr.GetRowCount("WF_RUN", "RUN_ID", oDsSQLManagerParamList) > 0 && oWrenchDataMgr.GetFieldValue<int>("WF_RUN", "RUN_ID", ref nRunID, oDsSQLManagerParamList) == CEnumerator.ReturnCode.Failure)
                        {
                            // Message 274 is reported only when a run row exists but its RUN_ID
                            // cannot be fetched. The document update is skipped in that case.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 274), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return nReturnCode;
                        }
                        else
                        {
                            if (nRunID > 0)
                            {
                                oWorkFlow = new CWorkflow(ref this.moBaton);
                                // The flush input is built from the workflow's own schema rather
                                // than by hand. If the schema cannot be obtained, the method
                                // returns Failure before touching the document.
                                if (oWorkFlow.GetInputSchema(CEnumerator.Workflow.Operations.FLUSH_WF, ref oDsInputWorkflow) != CEnumerator.ReturnCode.Success)
                                {
                                    return nReturnCode;
                                }

                                oDRWFMAinInputRow = oDsInputWorkflow.Tables["INPUT_MAIN"].NewRow();
                                // PROCESS_ID is set to 1 because exactly one row, for this run, is
                                // sent to the flush.
                                oDRWFMAinInputRow["PROCESS_ID"] = 1;
                                oDRWFMAinInputRow["RUN_ID"] = nRunID;
                                oDsInputWorkflow.Tables["INPUT_MAIN"].Rows.Add(oDRWFMAinInputRow);
                                oDsInputWorkflow.AcceptChanges();
                                // Skip flushing security for this workflow operation
                                if (!oDsInputWorkflow.Tables["INPUT_MAIN"].Columns.Contains("SKIP_FLUSH_SECURITY"))
                                {
                                    // The flag column is added only when the schema lacks it. This
                                    // way the same code works whether or not FLUSH_WF declares
                                    // SKIP_FLUSH_SECURITY.
                                    oDsInputWorkflow.Tables["INPUT_MAIN"].Columns.Add("SKIP_FLUSH_SECURITY", typeof(int));
                                }
                                // The flag is written into row 0, the row added just above, after
                                // the first AcceptChanges. The second AcceptChanges commits this
                                // change as well.
                                oDsInputWorkflow.Tables["INPUT_MAIN"].Rows[0]["SKIP_FLUSH_SECURITY"] = 1;
                                oDsInputWorkflow.AcceptChanges();

                                // The running workflow must be flushed before the status update.
                                // If the flush fails, the method returns Failure and the document
                                // row stays unchanged.
                                if (oWorkFlow.WFOperations(CEnumerator.Workflow.Operations.FLUSH_WF, ref oDsInputWorkflow) != CEnumerator.ReturnCode.Success)
                                {
                                    return nReturnCode;
                                }
                            }
                        }

                        if (bSuccess)
                        {
                            // Collects column, type and value entries in oDSIDoc. These entries
                            // become the SET list of the update, keyed by this document's ID.
                            CSQLManager.MakeParm(ref oDSIDoc, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberDataType, nObjectID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDSIDoc, "OBSOLETE_COMMENTS", CEnumerator.DBManager.DataTypes.TextDataType, oDsInput.Tables[0].Rows[0]["OBSOLETE_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDSIDoc, "OBSOLETE_BY", CEnumerator.DBManager.DataTypes.TextDataType, this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                            // The obsolete timestamp comes from CTools at millisecond accuracy. It
                            // is passed as a date-typed parameter, so the client time zone is
                            // applied when the SET text is built.
                            CSQLManager.MakeParm(ref oDSIDoc, "OBSOLETE_ON", CEnumerator.DBManager.DataTypes.DateDataType, oWrenchTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, true, CEnumerator.Utilities.CustomDateFormat.UnspecifiedFormat), CEnumerator.DBManager.DBOperators.EqualTo);

                            //Clear Revoke fields
                            CSQLManager.MakeParm(ref oDSIDoc, "REVOKE_COMMENTS", CEnumerator.DBManager.DataTypes.TextDataType, string.Empty, CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDSIDoc, "REVOKED_BY", CEnumerator.DBManager.DataTypes.TextDataType, string.Empty, CEnumerator.DBManager.DBOperators.EqualTo);
                            // REVOKED_ON and END_OF_LIFE are passed null rather than an empty
                            // string, because they are date columns.
                            CSQLManager.MakeParm(ref oDSIDoc, "REVOKED_ON", CEnumerator.DBManager.DataTypes.DateDataType, null, CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDSIDoc, "END_OF_LIFE", CEnumerator.DBManager.DataTypes.DateDataType, null, CEnumerator.DBManager.DBOperators.EqualTo);
                            // The old status is kept next to the new one. For example, a document
                            // read with DOC_STATUS 2 is written with STATUS_ON_OBSOLETE 2 and
                            // DOC_STATUS 4.
                            CSQLManager.MakeParm(ref oDSIDoc, "STATUS_ON_OBSOLETE", CEnumerator.DBManager.DataTypes.NumberDataType, nStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDSIDoc, "DOC_STATUS", CEnumerator.DBManager.DataTypes.NumberDataType, "4", CEnumerator.DBManager.DBOperators.EqualTo);

                            // GetSetStatement turns the collected parameters into SET text for the
                            // client's time zone. Statement 1001 then takes that text and the
                            // document ID, in that order, as its two parameters.
                            sStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSIDoc);
                            oWhereClause = new List<string>();
                            oParmList = new List<string>();
                            oParmList.Add(sStatement);
                            oParmList.Add(nObjectID.ToString());
                            oWhereClause.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1001, oParmList));

                            if (oWhereClause.Count > 0)
                            {
                                // If the update fails, a Utility message 26 is added and the
                                // method returns before logging. A failed update therefore leaves
                                // no "Document obsolete." entry.
                                if (oWrenchDataMgr.ExecuteSQL(oWhereClause) != CEnumerator.ReturnCode.Success)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                    return nReturnCode;
                                }

                                // The log records the revision and version read before the update,
                                // so the entry points at the revision that was made obsolete.
                                LogOperation(CEnumerator.Document.Operations.Obsolete, nObjectID, -1, nIntRevNo, nVersionNo, "Document obsolete.");
                            }
                        }

                        if (bSuccess)
                        {
                            nReturnCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
            }
            catch (Exception exception1)
            {
                oStackTrace = new List<string>();
                oStackTrace.Add(exception1.Message);
                // Any exception is turned into message 1 carrying the exception text, and the
                // method returns Failure. Nothing done before the exception is undone here.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oStackTrace), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // This finally block also runs on each early return inside the try, so the
                // EndMethod diagnosis is always paired with BeginMethod.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                oDsInputWorkflow = null;
                oDsSQLManagerParamList = null;
                oWrenchDataMgr = null;
                oDsInput = null;
                oStackTrace = null;
                oWrenchTools = null;
                oWhereClause = null;
                oParmList = null;
                oWorkFlow = null;
            }
            return nReturnCode;
        }
            /// <summary>
            /// Returns DataSet structure with the required columns for input DataTable "INPUT_MAIN" for GetSchemaObsoleteRevision method.
            /// One can call this method to get the structure for the input DataTable "INPUT_MAIN" for GetSchemaObsoleteRevision method.
            /// This method provides all the information regarding the input required for GetSchemaObsoleteRevision method.
            /// Call this method, insert the required values to the returned DataSet and pass it to GetSchemaObsoleteRevision method.
            /// </summary>
            /// <Returns>
            /// <element name="PROCESS_ID" type="Integer">
            /// ID for the current process. Used when this method is called for a group of documents.
            /// </element>
            /// <element name="IDOC_ID" type="Integer">
            /// Document ID.
            /// </element>
            /// <element name="OBSOLETE_COMMENTS" type="String">
            /// Obsolete reason
            /// </element>
            /// </Returns>
        public DataSet GetSchemaObsoleteRevision()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);    //Initialize CDiagnostics, this class is used check the Time Diagonostic 
            DataSet oDSObsoleteRevision = null;
            DataTable oDTObsoleteRevision = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);    // Starts the Time diagnosis.
                CTools oWrenchTools = new CTools(ref moBaton);
                // Builds one INPUT_MAIN table in a new DataSet. Its three columns match the column
                // list that ValidateDataObsoleteRevision checks.
                oDTObsoleteRevision = new DataTable();
                oDSObsoleteRevision = new DataSet();
                oDTObsoleteRevision.TableName = "INPUT_MAIN";
                // PROCESS_ID lets several documents be sent in one table. The validator, however,
                // reads only row 0.
                oWrenchTools.AddInputDataColumn(ref oDTObsoleteRevision, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberDataType, true, true);
                oWrenchTools.AddInputDataColumn(ref oDTObsoleteRevision, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberDataType);
                oWrenchTools.AddInputDataColumn(ref oDTObsoleteRevision, "OBSOLETE_COMMENTS", CEnumerator.DBManager.DataTypes.TextDataType, true, false);

                oDSObsoleteRevision.Tables.Add(oDTObsoleteRevision);
                // PROCESS_ID is the primary key, so a caller adding two rows with the same
                // PROCESS_ID gets a ConstraintException from the DataTable.
                oDSObsoleteRevision.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSObsoleteRevision.Tables[0].Columns["PROCESS_ID"] };
            }
            finally
            {
                // There is no catch block, so any exception reaches the caller, but this finally
                // block still closes the diagnosis first.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);    // End the Time diagnosis.
                oDiagnostics = null;
                oDTObsoleteRevision = null;
            }
            return oDSObsoleteRevision;      // Return the created object, this DataSet holds the structure for InputDataTable. 
        }
        /// <summary>
        /// Validates whether the passed DataTable parameter is valid
        /// </summary>
        /// <param name="oDsInput">
        /// Validates whether the given DataSet is valid
        /// </param>
        /// <returns>
        /// 1 for success
        /// </returns>
        private CEnumerator.ReturnCode ValidateDataObsoleteRevision(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);    //Initialize CDiagnostics, this class is used check the Time Diagonostic 
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failure; // Tell the calling program that this Method is failed.
            string sTableName = string.Empty;
            string sAllColumns = string.Empty;
            string sKeyColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oStackTrace = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);    // Starts the Time diagnosis.
                // A null DataSet goes to the else branch with message 2. Otherwise the table shape
                // check below decides the result.
                if (oDsInput != null)
                {
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    }
                    CTools oWrenchTools = new CTools(ref moBaton);
                    // The table is looked up by name, so the INPUT_MAIN table from
                    // GetSchemaObsoleteRevision must be passed, not a renamed copy.
                    sTableName = "INPUT_MAIN";
                    sAllColumns = " PROCESS_ID,IDOC_ID,OBSOLETE_COMMENTS";
                    // PROCESS_ID and IDOC_ID are passed as key columns to ValidateInputDataTable,
                    // while OBSOLETE_COMMENTS is checked only as a listed column.
                    sKeyColumns = "PROCESS_ID,IDOC_ID";
                    // ValidateInputDataTable returns true for a valid table. The messages it
                    // gathers come back through oMessages, not directly on the baton.
                    if (oWrenchTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sAllColumns, sKeyColumns))
                    {
                        nReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                }
            }
            catch (Exception exception1)
            {
                oStackTrace = new List<string>();
                oStackTrace.Add(exception1.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oStackTrace), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Gathered validation messages are copied to the baton here in finally. They
                // appear even when an exception cut the method short.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);    // End the Time diagnosis.
                oDiagnostics = null;
                oMessages = null;
                oStackTrace = null;
            }
            return nReturnCode; // Tells the calling process whether this Method Successfully completed
        }
        /// <summary>
        /// Validates whether the passed DataTable parameter is valid for Revise method.
        /// </summary>
        ///<param name="oDsInput">
        ///This input DataSet structure must be the same as the DataSet structure output from GetSchemaObsoleteRevision method.
        /// </param>
        /// <returns>
        /// <element name="Return" type="Boolean">
        /// Response is True for success and False for failure.	 	
        /// </element>
        /// </returns>
        public CEnumerator.ReturnCode ValidateObsoleteRevision(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oWrenchDataMgr = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failure; // Tell the calling program that this Method is failed.
            List<string> oWhereClause = null;
            List<string> oParmList = null;
            List<string> oStackTrace = null;
            DataSet oDsDocDetails = null;
            DataSet oDSDocCollection = null;
            int nObjectID = -1;
            int nOrderID = 0;
            string sCurrentOrderStatus = string.Empty;
            string sDesignOrderStatus = string.Empty;
            bool bSuccess = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                // Same empty-input guard as in Obsolete. An empty INPUT_MAIN yields message 2
                // before any structural or database check.
                if ((oDsInput == null || oDsInput.Tables.Count < 1) || oDsInput.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                }
                else
                {
                    // The structural check must pass before any database work. A failure there
                    // returns Failure carrying only the messages that check added.
                    if (this.ValidateDataObsoleteRevision(oDsInput) == CEnumerator.ReturnCode.Success)
                    {
                        oWrenchDataMgr = new CDBManager(ref moBaton);
                        // The ID is read from row 0 of INPUT_MAIN by table name. A value that will
                        // not parse gives 0, which IsDocumentExists then judges.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nObjectID);

                        if (IsDocumentExists(nObjectID))
                        {
                            //Get doc status and related order status.
                            oWhereClause = new List<string>();
                            oParmList = new List<string>();
                            oParmList.Add(nObjectID.ToString());
                            // Four statements run as one batch, and their result tables are read
                            // by position. Table 0 is GroupSubDoc 78, table 1 is Document 279,
                            // table 2 is Document 1 narrowed to ORDER_ID, IDOC_ID and LCS_CODE,
                            // and table 3 is Document 286. Reordering these calls changes which
                            // table each check below reads.
                            oWhereClause.Add(CSQLManager.GetSQL(CEnumerator.Modules.GroupSubDoc, 78, oParmList));
                            oWhereClause.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 279, oParmList));
                            oWhereClause.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1, oParmList), "ORDER_ID,IDOC_ID,LCS_CODE"));
                            oWhereClause.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 286, oParmList));

                            // GetData is called with false, the same flag Obsolete uses for its
                            // single query.
                            oDsDocDetails = oWrenchDataMgr.GetData(oWhereClause, false);
                            if (oDsDocDetails == null || oDsDocDetails.Tables.Count < 1)
                            {
                                bSuccess = false;
                                // Message 19 here means the batch returned nothing at all. The
                                // same message is used further down when the document does not
                                // exist.
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                return nReturnCode;
                            }
                            else if (oDsDocDetails.Tables[1].Rows.Count == 0)
                            {
                                //Get latest revision
                                bSuccess = false;
                                // An empty table 1 fails with message 239. This check runs before
                                // those on tables 3 and 0, so it decides which message is reported
                                // when several conditions hold.
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 239), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                return nReturnCode;
                            }
                            else if (oDsDocDetails.Tables[3].Rows.Count > 0)
                            {
                                bSuccess = false;
                                // Any row in table 3 blocks the operation with message 248. It is
                                // tested before table 0, so message 248 wins over message 238.
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 248), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                return nReturnCode;
                            }
                            else if (oDsDocDetails.Tables[0].Rows.Count > 0)
                            {
                                bSuccess = false;
                                //Multiple obsolete
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 238), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                return nReturnCode;
                            }
                            else
                            {
                                // Table 2 row 0 gives the document's order and its current order
                                // status. Table 1 row 0 gives the status the design specifies. If
                                // table 2 has no row, Rows[0] throws and the catch block reports
                                // it.
                                Int32.TryParse(oDsDocDetails.Tables[2].Rows[0]["ORDER_ID"].ToString(), out nOrderID);
                                sCurrentOrderStatus = oDsDocDetails.Tables[2].Rows[0]["LCS_CODE"].ToString();
                                sDesignOrderStatus = oDsDocDetails.Tables[1].Rows[0]["LCS_CODE"].ToString();
                                // The order check applies only when there is an order, a design
                                // status is set, and it differs from the current one. For example,
                                // order 12 with current "A" and design "B" is checked, while the
                                // same status on both sides, or order 0, skips it.
                                if (nOrderID > 0 && sDesignOrderStatus.Length > 0 && sCurrentOrderStatus != sDesignOrderStatus)
                                {
                                    oDSDocCollection = new DataSet();
                                    CSQLManager.MakeParm(ref oDSDocCollection, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumberDataType, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // Only orders that have ORDER_LCS rows are checked. An order
                                    // with no rows there passes without comparing statuses.
                                    if (oWrenchDataMgr.GetRowCount("ORDER_LCS", "ORDER_ID", oDSDocCollection) > 0)
                                    {

                                        //The design specified order status is invalid
                                        oDSDocCollection = new DataSet();
                                        CSQLManager.MakeParm(ref oDSDocCollection, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumberDataType, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDSDocCollection, "STATUS_CODE", CEnumerator.DBManager.DataTypes.TextDataType, sDesignOrderStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        // Fails with message 84 when order 12, say, has ORDER_LCS
                                        // rows but none whose STATUS_CODE equals the design status
                                        // "B".
                                        if (oWrenchDataMgr.GetRowCount("ORDER_LCS", "ORDER_ID", oDSDocCollection) == 0)
                                        {
                                            bSuccess = false;
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 84), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                            return nReturnCode;
                                        }
                                    }
                                }

                            }

                            //Revise users check.
                            CSecurity oWrenchSecurity = new CSecurity(ref moBaton);
                            // The user needs Revise access on this document even after all data
                            // checks pass. When access is not Granted, this method adds no message
                            // of its own and returns Failure.
                            if (oWrenchSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, nObjectID, CEnumerator.Document.Security.Revise, this.moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                            {
                                return nReturnCode;
                            }

                        }
                        else
                        {
                            //Invalid Document
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            // IsDocumentExists returned false, so message 19 is reported without
                            // running the batch or the security check.
                            return nReturnCode;
                        }
                        if (bSuccess)
                        {
                            // Success is reached only when every check above has passed.
                            nReturnCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
            }
            catch (Exception exception1)
            {
                oStackTrace = new List<string>();
                oStackTrace.Add(exception1.Message);
                // Exceptions, such as an index past the end of the result tables, become message 1
                // with the exception text, and the method returns Failure.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oStackTrace), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit path, including the returns inside the try, so the diagnosis
                // always ends.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                oWrenchDataMgr = null;
                oDsInput = null;
                oDsDocDetails = null;
                oStackTrace = null;
                oWhereClause = null;
                oParmList = null;
            }
            return nReturnCode;
        } //ValidateObsoleteRevision

    }
}
