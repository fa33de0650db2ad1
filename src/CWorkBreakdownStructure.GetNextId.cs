/*
 * Business-layer operations for work breakdown structures (WBS). They complete tasks that are
 * linked to documents, allocate new ids from a counter table, read WBS, relationship and security
 * data, and validate input data sets before other operations use them. Each task-completion path
 * builds a one-row INPUT_MAIN table from GetSchemaCompleteTask and hands it to CompleteTask. Every
 * method reports through the shared moBaton: the completion and validation methods return a
 * CEnumerator.ReturnCode and queue messages on moBaton.Messages. GetNextId, GetRelationshipDetails
 * and GetWBSUsers have no catch block, so a NucleusException they throw reaches their caller. Each
 * method brackets its work with a CDiagnostics Enter call and an Exit call in finally, so Exit is
 * logged even when the method throws.
 */
#region Configuration

using System;
using System.Collections.Generic;
using System.Data;

using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract;

#endregion

namespace PelvaNix
{
    /// <summary>
    /// CWorkBreakdownStructure is the business layer for WorkBreakdownStructure process - all business operations are performed here.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region Methods

        /// <summary>
        /// Complete child tasks which are linked to a particular Document.
        /// </summary>
        /// <param name="iDocId">Document Id</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CompleteLinkedTasks(int iDocId)
        {
            // Completes every task that the LinkedTasks query returns for iDocId. It calls
            // CompleteTask once per task, each time with a fresh one-row schema, and folds any
            // Failed result into a Fatal return.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Successful;
            DataSet dsTasks = null;
            DataSet dsSchemaCompleteTask = null;
            DataRow drNewRowCompleteTask = null;
            List<string> loSQLValues = null;
            string sSQLSelect = "";
            int iTaskId = 0;
            bool bStatus = true;
            List<string> oValues = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CDBManager loDBManager = new CDBManager(ref moBaton);
                dsTasks = new DataSet();
                loSQLValues = new List<string>();
                loSQLValues.Add(iDocId.ToString());
                // The document id is the only value substituted into the LinkedTasks statement.
                sSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogincCommonOperations.LinkedTasks, loSQLValues);
                dsTasks = loDBManager.GetData(sSQLSelect);

                // With no result table or no rows, the loop is skipped and the method returns
                // Successful without completing anything.
                if (dsTasks != null && dsTasks.Tables.Count > 0 && dsTasks.Tables[0].Rows.Count > 0)
                {
                    // The schema is rebuilt on every pass, so each CompleteTask call receives a
                    // data set holding exactly one INPUT_MAIN row.
                    for (int iLoop = 0; iLoop < dsTasks.Tables[0].Rows.Count; iLoop++)
                    {
                        //Complete Tasks
                        dsSchemaCompleteTask = GetSchemaCompleteTask();
                        // TryParse sets iTaskId to 0 when TASK_ID does not parse, and the row
                        // below is still built with that value.
                        Int32.TryParse(dsTasks.Tables[0].Rows[iLoop]["TASK_ID"].ToString(), out iTaskId);
                        // SKIP_EDIT_SECURITY is added only when the schema lacks it, so an
                        // existing column of that name is reused rather than added twice.
                        if (!dsSchemaCompleteTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                            dsSchemaCompleteTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(Int32));
                        drNewRowCompleteTask = dsSchemaCompleteTask.Tables["INPUT_MAIN"].NewRow();
                        // Each row carries PROCESS_ID 1, NEED_RELEASED_OBJECT 1 and
                        // SKIP_EDIT_SECURITY 1; only TASK_ID varies between tasks.
                        drNewRowCompleteTask["PROCESS_ID"] = 1;
                        drNewRowCompleteTask["TASK_ID"] = iTaskId;
                        drNewRowCompleteTask["NEED_RELEASED_OBJECT"] = 1;
                        drNewRowCompleteTask["SKIP_EDIT_SECURITY"] = 1;
                        dsSchemaCompleteTask.Tables["INPUT_MAIN"].Rows.Add(drNewRowCompleteTask);
                        // AcceptChanges sets the new row's state to Unchanged before the data set
                        // is handed to CompleteTask.
                        dsSchemaCompleteTask.AcceptChanges();
                        eRC = CompleteTask(dsSchemaCompleteTask);
                        // eRC is overwritten on every pass, so bStatus remembers any failure. For
                        // example, with three tasks where the second returns Failed and the third
                        // Successful, eRC ends as Successful, but bStatus is false and the method
                        // returns Fatal.
                        if (eRC == CEnumerator.ReturnCode.Failed)
                            bStatus = false;
                    }
                }
                // Only a Failed result sets bStatus, so another non-successful code from the last
                // task is returned as it stands.
                if (bStatus == false)
                    eRC = CEnumerator.ReturnCode.Fatal;
            }
            catch (Exception ex)
            {
                // Any exception, including one from CompleteTask, gives Fatal and queues a
                // ProgramException message carrying the exception text under the BLDomain module.
                eRC = CEnumerator.ReturnCode.Fatal;
                oValues = new List<string>();
                oValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLDomain, CMsg.Labels.ProgramException, oValues));
            }
            finally
            {
                // Exit diagnostics run on both the normal and the exception path before the locals
                // are cleared.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                dsTasks = null;
                dsSchemaCompleteTask = null;
                drNewRowCompleteTask = null;
                loSQLValues = null;
                oValues = null;
            }
            return eRC;
        }// end method

        /// <summary>
        /// Complete task which is linked to a completed Document
        /// </summary>
        /// <param name="iTaskId">Task ID</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CompleteDocumentLinkedTask(int iTaskId)
        {
            // Completes the single task iTaskId when the DocumentLinkedTask query returns a row
            // for it. The finish date is taken from that row, so the task records the query's
            // ACT_FINISH_DATE rather than a date supplied by the caller.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Successful;
            DataSet oDsValues = null;
            DataSet dsSchemaCompleteTask = null;
            DataRow drNewRowCompleteTask = null;
            List<string> loSQLValues = null;
            string sSQLSelect = "";
            bool bStatus = true;
            List<string> oValues = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CDBManager loDBManager = new CDBManager(ref moBaton);
                oDsValues = new DataSet();
                loSQLValues = new List<string>();
                loSQLValues.Add(iTaskId.ToString());
                // The task id is the only value substituted into the DocumentLinkedTask statement.
                sSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogincCommonOperations.DocumentLinkedTask, loSQLValues);
                oDsValues = loDBManager.GetData(sSQLSelect);

                // When the query returns no rows, no task is completed and the method returns
                // Successful.
                if (oDsValues != null && oDsValues.Tables.Count > 0 && oDsValues.Tables[0].Rows.Count > 0)
                {
                    //Complete Tasks
                    dsSchemaCompleteTask = GetSchemaCompleteTask();
                    if (!dsSchemaCompleteTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        dsSchemaCompleteTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(Int32));
                    // ACT_FINISH_DATE is added as a DateTime column only when the schema lacks it,
                    // as SKIP_EDIT_SECURITY is above.
                    if (!dsSchemaCompleteTask.Tables["INPUT_MAIN"].Columns.Contains("ACT_FINISH_DATE"))
                        dsSchemaCompleteTask.Tables["INPUT_MAIN"].Columns.Add("ACT_FINISH_DATE", typeof(DateTime));
                    drNewRowCompleteTask = dsSchemaCompleteTask.Tables["INPUT_MAIN"].NewRow();
                    drNewRowCompleteTask["PROCESS_ID"] = 1;
                    drNewRowCompleteTask["TASK_ID"] = iTaskId;
                    drNewRowCompleteTask["NEED_RELEASED_OBJECT"] = 1;
                    drNewRowCompleteTask["SKIP_EDIT_SECURITY"] = 1;
                    // Only the first result row is read, so with several rows the finish date of
                    // the first one is used.
                    drNewRowCompleteTask["ACT_FINISH_DATE"] = oDsValues.Tables[0].Rows[0]["ACT_FINISH_DATE"];
                    dsSchemaCompleteTask.Tables["INPUT_MAIN"].Rows.Add(drNewRowCompleteTask);
                    dsSchemaCompleteTask.AcceptChanges();
                    eRC = CompleteTask(dsSchemaCompleteTask);
                    // A Failed result from CompleteTask is turned into Fatal below; any other code
                    // is returned unchanged.
                    if (eRC == CEnumerator.ReturnCode.Failed)
                        bStatus = false;
                }
                if (bStatus == false)
                    eRC = CEnumerator.ReturnCode.Fatal;
            }
            catch (Exception ex)
            {
                // Exceptions are reported as in CompleteLinkedTasks: the method returns Fatal and
                // queues a BLDomain ProgramException message.
                eRC = CEnumerator.ReturnCode.Fatal;
                oValues = new List<string>();
                oValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLDomain, CMsg.Labels.ProgramException, oValues));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                oDsValues = null;
                dsSchemaCompleteTask = null;
                drNewRowCompleteTask = null;
                loSQLValues = null;
                oValues = null;
            }
            return eRC;
        }// end method

        /// <summary>
        /// Validates the data for completing Task
        /// </summary>
        /// <param name="oDsInput">Input data set</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataCompleteTask(DataSet oDsInput)
        {
            // Checks a CompleteTask input data set. The INPUT_MAIN table must hold PROCESS_ID,
            // TASK_ID, NEED_RELEASED_OBJECT and CONSIDER_CHILD, and the result is Successful only
            // when ValidateInputDataTable accepts that table.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            // The result starts as InvalidDataSchema, so a null input or a caught exception
            // returns that code.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.InvalidDataSchema;
            List<string> oValues = null;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sCSVColumns = string.Empty;
            string sCSVKeys = string.Empty;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Validate the input schema

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    CTools loTools = new CTools(ref moBaton);

                    // A data set with fewer than two tables adds Invalid_Data to the local list,
                    // but that alone does not change eRC.
                    if (oDsInput.Tables.Count < 2)
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Data, null));

                    sTableName = "INPUT_MAIN";
                    sCSVColumns = "PROCESS_ID,TASK_ID,NEED_RELEASED_OBJECT,CONSIDER_CHILD";
                    // The key list names the same four columns as the column list, so all of them
                    // are passed as keys to ValidateInputDataTable.
                    sCSVKeys = "PROCESS_ID,TASK_ID,NEED_RELEASED_OBJECT,CONSIDER_CHILD";

                    if (loTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput
                     , sTableName, sCSVColumns, sCSVKeys))
                        eRC = CEnumerator.ReturnCode.Successful;

                }
                else
                {
                    // A null input queues Invalid_Payload directly on the baton rather than on the
                    // local list.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Payload, null));
                }
            }
            catch (Exception ex)
            {
                // On an exception eRC stays InvalidDataSchema, and the exception text is queued as
                // a BizLogic ProgramException message.
                oValues = new List<string>();
                oValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsg.Labels.ProgramException, oValues));
            }
            finally
            {
                // The input check's messages are handed on as ValidateDataCreateWBS does (ValidateCompleteTask, its caller, adds none); only
                // on a refusal, as the Invalid_Data kept for a one-table payload does not decide the result.
                if (eRC != CEnumerator.ReturnCode.Successful && oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                oMessages = null;
                oValues = null;
            }
            return eRC;
        }// end method

        #endregion Methods

        #region WBS Business Logic Methods

        /// <summary>
        /// Gets the next available Id for the corresponding identifier.
        /// </summary>
        /// <param name="eIdentifiers">The identifier whose counter is used</param>
        /// <param name="iIdentifierCount">The count of the identifiers required</param>
        /// <returns>The new Id</returns>	
        public int GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            // Reserves iIdentifierCount ids from one column of WBS_COUNTERS and returns the first
            // of them, prefixed with this server's NATIVE_SERVER_ID and a 0 digit. Every failure
            // throws a NucleusException to the caller instead of returning a code.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oValues;
            DataTable dtNextId = null;
            string sSQLSelect = string.Empty;
            string sCounterColumnName = string.Empty;
            string sTableName = string.Empty;
            // -1 marks values not yet read; iNewId is returned only after it passes the check of 1
            // or more.
            int iNextId = -1;
            int iNewId = -1;
            int iCounter = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CDBManager loDBManager = new CDBManager(ref moBaton);

                // A count of zero or less is treated as 1, so calls with 0 or -3 reserve one id.
                if (iIdentifierCount <= 0)
                    iIdentifierCount = 1;
                //Fill Table Name
                sTableName = "WBS_COUNTERS";

                //Fill Column Name
                if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.WBS || eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.WBSTask)
                    sCounterColumnName = "NEXT_WBS_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.OperationLog)
                    sCounterColumnName = "NEXT_OPERATION_LOG_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.Baseline)
                    sCounterColumnName = "NEXT_BASELINE_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.WBSTaskRuleNotificationId)
                    sCounterColumnName = "NEXT_WBS_TASK_RULE_NOTIFICATION_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.WBSTaskGenoNotificationId)
                    sCounterColumnName = "NEXT_WBS_TASK_GENO_NOTIFICATION_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.WBSTaskRuleId)
                    sCounterColumnName = "NEXT_WBS_TASK_RULE_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.WBSTaskGroupId)
                    sCounterColumnName = "NEXT_WBS_TASK_GROUP_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.ResourceBookingId)
                    sCounterColumnName = "NEXT_RESOURCE_BOOKING_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.ResourceDistributionId)
                    sCounterColumnName = "NEXT_RESOURCE_DISTRIBUTION_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.GroupActualId)
                    sCounterColumnName = "NEXT_WBS_TASK_GROUP_ACTUAL_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.ResourceActualId)
                    sCounterColumnName = "NEXT_WBS_TASK_RESOURCE_ACTUAL_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.RelatedFileId)
                    sCounterColumnName = "NEXT_RELATED_FILE_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.EventLogId)
                    sCounterColumnName = "NEXT_EVENT_LOG_ID";
                else if (eIdentifiers == CEnumerator.WorkBreakdownStructure.Identifiers.EventLogVerId)
                    sCounterColumnName = "NEXT_EVENT_LOG_VER_ID";

                dtNextId = new DataTable();
                oValues = new List<string>();
                oValues.Add(sTableName);//table name
                oValues.Add(sCounterColumnName);//column name
                oValues.Add(iIdentifierCount.ToString());//Identifier count needed
                // The counter statement is built from three values in this order: table name,
                // counter column and count requested.
                sSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.DLSystem, (int)CEnumerator.DLSystem.GetNextId, oValues);

                // A non-successful SQLOutOfTrans result throws Generic_Fail, and no counter value
                // is read.
                if (loDBManager.SQLOutOfTrans(sSQLSelect, ref dtNextId) != CEnumerator.ReturnCode.Successful)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DLSystem, (int)CMsg.Labels.Generic_Fail, null));
                }

                // An empty result throws Invalid_Id. Otherwise the first column of the first row
                // is parsed, and TryParse leaves iNextId at 0 when that value is not numeric.
                if (dtNextId == null || dtNextId.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DLSystem, (int)CMsg.Labels.Invalid_Id, null));
                }
                else
                    Int32.TryParse(dtNextId.Rows[0][0].ToString(), out iNextId);

                // Subtracting the count gives the id that is returned. For example, a returned
                // value of 105 with a count of 5 yields 100.
                iNextId -= iIdentifierCount; //Get the current value and increment by count needed

                // The prefix comes from SYS_CONFIG.NATIVE_SERVER_ID. A Failed lookup or a value of
                // 0 or less throws Invalid_Server_ID, so every returned id starts with a positive
                // server number.
                if (loDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iCounter) == CEnumerator.ReturnCode.Failed || iCounter <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DLSystem, (int)CMsg.Labels.Invalid_Server_ID, null));
                }

                // The server id, a 0 digit and the counter are joined as text and parsed. Server 3
                // with counter 125 gives "30125" and returns 30125. If the text does not fit in
                // Int32, for example with a large counter, or contains a minus sign from a
                // negative counter, TryParse sets iNewId to 0.
                Int32.TryParse(string.Concat(iCounter, 0, iNextId), out iNewId);

                // The check of 1 or more catches both a failed parse and a non-positive result,
                // and throws NEW_Id_VALIDATION_FAILED instead of returning them.
                if (iNewId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DLSystem, (int)CMsg.Labels.NEW_Id_VALIDATION_FAILED, null));

            }
            finally
            {
                // With no catch block, finally still logs Exit and clears the locals when one of
                // the exceptions above leaves the method.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                dtNextId = null;
                loDiagnostics = null;
                oValues = null;
            }
            return iNewId;
            
        }//end method

        /// <summary>
        /// Gets the schema for CreateWBS
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaCreateWBS()
        {
            // Builds the empty CreateWBS input schema: a single INPUT_MAIN table with PROCESS_ID,
            // ORDER_ID and REMARKS, keyed on PROCESS_ID.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable dsInputMain = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CTools loTools = new CTools(ref moBaton);
                dsInputMain = new DataTable();
                dsInputMain.TableName = "INPUT_MAIN";
                loTools.AddInputDataColumn(ref dsInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                loTools.AddInputDataColumn(ref dsInputMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                loTools.AddInputDataColumn(ref dsInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.String, true, false);
                oDsSchema.Tables.Add(dsInputMain);
                // The primary key is set on PROCESS_ID alone, the same single key that
                // ValidateDataCreateWBS passes as sCSVKeys.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                dsInputMain = null;
            }
            return oDsSchema;
        }//end method

        /// <summary>
        /// Gets all Entities associated with the relationship object
        /// </summary>
        /// <param name="iTaskId">Task Id</param>
        /// <param name="iTaskRevNo">Task revision number</param>
        /// <param name="bAllowDirtyReads">Do you want dirty reads</param>
        /// <returns></returns>
        private DataSet GetRelationshipDetails(int iTaskId, int iTaskRevNo, bool bAllowDirtyReads = false)
        {
            // Runs the GetRelationshipDetails statement for a task id and revision number and
            // returns the raw data set from GetData.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loDataSet = null;
            List<string> oValues;
            string sSQL = string.Empty;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Only the task id is range-checked; a value below 1 throws Invalid_Payload to the
                // caller. The revision number is substituted unchecked.
                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Payload, null));
                }
                
                oValues = new List<string>();
                oValues.Add(iTaskId.ToString());
                oValues.Add(iTaskRevNo.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.WorkBreakdownStructure.GetRelationshipDetails, oValues);
                CDBManager loDBManager = new CDBManager(ref moBaton);
                // bAllowDirtyReads is passed straight to GetData and defaults to false.
                loDataSet = loDBManager.GetData(sSQL, bAllowDirtyReads);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                oValues = null;
            }
            return loDataSet;
        }//end method

        /// <summary>
        /// Gets the details including security scheme for any WBS.
        /// </summary>
        /// <param name="iWBSId">WBS Id</param>
        /// <param name="bAllowDirtyReads">Do you want dirty reads</param>
        /// <returns>WBS task and security details</returns>
        private DataSet GetWBSUsers(int iWBSId, bool bAllowDirtyReads = false)
        {
            // Reads a WBS's task data, choosing between two sets of queries according to whether
            // the WBS has an order. Order-based WBSs also get their security details. A WBS id
            // below 1, or an empty result, throws instead of returning.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loDsWBS = null;
            DataSet loDsResult = null;
            List<string> oValues = null;
            List<string> oSQLs = null;
            int iOrderExists = -1;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (iWBSId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Payload, null));
                }
                oValues = new List<string>();
                oValues.Add(iWBSId.ToString());

                CDBManager loDBManager = new CDBManager(ref moBaton);
                // The WBS details statement is filtered to its ORDER_ID field; its first cell
                // decides the branch below.
                loDsWBS = loDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.WorkBreakdownStructure.GetWBSDetails, oValues), "ORDER_ID"));
                oSQLs = new List<string>();

                // The order branch runs only when the first cell parses as an integer above 0. For
                // example, ORDER_ID 42 selects the order task and security queries, while a
                // missing, non-numeric or zero value selects the single injection-task query.
                if (loDsWBS != null && loDsWBS.Tables.Count > 0 && loDsWBS.Tables[0].Rows.Count > 0 && Int32.TryParse(loDsWBS.Tables[0].Rows[0][0].ToString(), out iOrderExists) && iOrderExists > 0)
                {
                    // The two order statements are added in a fixed order, task query first and
                    // security query second.
                    oValues = new List<string>();
                    oValues.Add(iWBSId.ToString());
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.WorkBreakdownStructure.GetOrderWBSTask, oValues));

                    oValues = new List<string>();
                    oValues.Add(iWBSId.ToString());
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.WorkBreakdownStructure.GetOrderSecurityDetails, oValues));

                }
                else
                {
                    oValues = new List<string>();
                    oValues.Add(iWBSId.ToString());
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.WorkBreakdownStructure.GetInjectionWBSTask, oValues));
                }
                // Both branches send their statements to GetData together as one list, with the
                // caller's dirty-read setting.
                loDsResult = loDBManager.GetData(oSQLs, bAllowDirtyReads);

                // A null data set or one without tables throws SQLGenNoData; tables that have no
                // rows are still returned.
                if (loDsResult == null || loDsResult.Tables.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.SQLGenNoData, null));
                }
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                oSQLs = null;
                oValues = null;
            }
            return loDsResult;
        }//end method

        /// <summary>
        /// Validate the input data set
        /// </summary>
        /// <param name="eOperation">Operation to be performed</param>
        /// <param name="roDsInput">Input data set reference</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateInputData(CEnumerator.WorkBreakdownStructure.Operations eOperation, ref DataSet roDsInput)
        {
            // Routes schema validation by operation to the Create, Edit or Remove validator. A
            // successful input data set is marked through its Prefix so later stages can recognise
            // it.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.InvalidDataSchema;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oValues = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // A null data set or one with no tables queues Invalid_Payload and returns
                // InvalidDataSchema without calling any validator.
                if (roDsInput != null && roDsInput.Tables.Count > 0)
                {
                    // Each validator sets eRC itself; only the three listed operations are
                    // validated.
                    switch (eOperation)
                    {
                        case CEnumerator.WorkBreakdownStructure.Operations.CreateWBS:
                            eRC = ValidateDataCreateWBS(roDsInput);
                            break;
                        case CEnumerator.WorkBreakdownStructure.Operations.EditWBS:
                            eRC = ValidateDataUpdateWBS(roDsInput);
                            break;
                        case CEnumerator.WorkBreakdownStructure.Operations.RemoveWBS:
                            eRC = ValidateDataRemoveWBS(roDsInput);
                            break;
                        // Any other operation value queues Invalid_Payload and leaves eRC at
                        // InvalidDataSchema.
                        default:
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Payload, null));
                            break;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Payload, null));
                }

                if (eRC == CEnumerator.ReturnCode.Successful)
                    roDsInput.Prefix = "SchemaValidated"; //So that next time down the line no schema checks
            }
            catch (Exception ex)
            {
                // A caught exception is queued as a ProgramException message, and eRC keeps
                // whatever value it held when the exception was raised.
                oValues = new List<string>();
                oValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CMsg.Labels.ProgramException, oValues));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                oValues = null;
            }
            return eRC;
        }//end method

        /// <summary>
        /// Validate the input data set for CreateWBS
        /// </summary>
        /// <param name="odsInputData">Input data set reference</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataCreateWBS(DataSet odsInputData)
        {
            // Checks a CreateWBS input data set against the columns that GetSchemaCreateWBS
            // builds. The result is Successful only when ValidateInputDataTable accepts
            // INPUT_MAIN.
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.InvalidDataSchema;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sCSVColumns = string.Empty;
            string sCSVKeys = string.Empty;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                //Validate the input schema

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    // A data set with no tables adds Invalid_Data to the local list. When called
                    // through ValidateInputData the input always has at least one table, so this
                    // case cannot arise on that path.
                    if (odsInputData.Tables.Count == 0)
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Data, null));

                    CTools loTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // The columns and the single key PROCESS_ID match GetSchemaCreateWBS, so a
                    // data set built from that schema satisfies this check.
                    sCSVColumns = "PROCESS_ID,ORDER_ID,REMARKS";
                    sCSVKeys = "PROCESS_ID";

                    if (loTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData
                     , sTableName, sCSVColumns, sCSVKeys))
                        eRC = CEnumerator.ReturnCode.Successful;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMsg.Labels.Invalid_Payload, null));
                }
            }
            catch (Exception ex)
            {
                // Unlike the other validators, the raw exception text is queued on the baton
                // without being wrapped in a ProgramException message, and eRC stays
                // InvalidDataSchema.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // All collected messages are handed on whether validation succeeded or not,
                // whereas ValidateDataCompleteTask hands them on only when it refuses the input.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                loDiagnostics = null;
            }
            return eRC;
        }//end methods

        #endregion
    }
}
