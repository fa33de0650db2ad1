/*
 * Rebuilds rolled-up resource booking data for a work breakdown structure, reads resource loading
 * summaries and details, and defines and checks the dataset used to manage role actual durations.
 * RollupResourceBooking and GetResourceLoadingSummaryList check the id, fetch SQL text from
 * CSQLManager by module and number, and run it through CDBManager. Failures are posted to
 * moBaton.Messages and reported as Failed. The methods that keep a CDiagnostics trace start it on
 * entry and end it in finally, so it closes on every return path.
 * GetSchemaManageRoleActualDuration builds the four-table dataset whose rows
 * ValidateDataManageRoleActualDuration later checks table by table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.Project;

namespace PelvaNix
{
    #region WorkBreakdownStructure

    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Runs three ordered phases: clear stale rollup rows, write mandatory booking rows, then
        /// aggregate summary levels from the deepest one up to level 0. Returns Successful only
        /// when every batch succeeds. If the level query returns no rows, the aggregation loop is
        /// skipped and the method still reports Successful.
        /// </summary>
        public CEnumerator.ReturnCode RollupResourceBooking(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // Starts as Failed so that every early return reports failure without having to set
            // it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDataSetWBS = null;
            string sSQL = string.Empty;
            List<string> liStringPara = null;
            List<string> liParameters = null;
            List<string> liRollupSQL = new List<string>();
            int iWBSLevel = -1;
            try
            {
                // Paired with the End call in finally, which also runs on the early returns and
                // after the catch block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // check the parameters sent in
                if (iWBSId < 1)
                {
                    // the parameters is not logically correct, return to the caller
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                    // Returns before any SQL is built or run, so nothing in the database is
                    // touched for an id below 1.
                    return eReturnCode;
                }

                // first, delete those out of date rollup data
                liParameters = new List<string>();
                // One parameter list is shared by the four statements below, and each GetSQL call
                // substitutes the same WBS id.
                liParameters.Add(iWBSId.ToString());
                // Statements 2058 to 2061 go to ExecuteSQL together as one list, in this order.
                // Deleting first means the booking and rollup phases run against cleared rollup
                // data.
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 2058, liParameters));
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 2059, liParameters));
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 2060, liParameters));
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 2061, liParameters));
                // If the delete batch fails, the method returns before the mandatory booking
                // phase, so no later phase runs.
                if (oDBManager.ExecuteSQL(liRollupSQL) != CEnumerator.ReturnCode.Successful)
                {
                    // DB_MANAGER message 26 is posted for every batch failure in this method, so
                    // the message alone does not show which phase failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB_MANAGER, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                    return eReturnCode;
                }

                // manditory resource booking
                liRollupSQL = new List<string>();
                // liRollupSQL was replaced just above. Reusing the old list would send the delete
                // statements to ExecuteSQL again together with these.
                liParameters = new List<string>();
                liParameters.Add(iWBSId.ToString());
                // Statements 1147, 1148, 3024 and 3025 all take only the WBS id and run as one
                // ExecuteSQL call.
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1147, liParameters));
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1148, liParameters));
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 3024, liParameters));
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 3025, liParameters));
                if (oDBManager.ExecuteSQL(liRollupSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB_MANAGER, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                    return eReturnCode;
                }

                // rollup project
                oDataSetWBS = new DataSet();
                liRollupSQL = new List<string>();
                liParameters = new List<string>();
                liParameters.Add(iWBSId.ToString());
                // Query 36 is read only for the TASK_LEVEL column of its first row, which sets
                // where the level loop starts.
                liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 36, liParameters));
                // GetData replaces the empty DataSet created above. A null result, no tables or no
                // rows skips the whole aggregation loop.
                oDataSetWBS = oDBManager.GetData(liRollupSQL);
                if (oDataSetWBS != null && oDataSetWBS.Tables.Count > 0 && oDataSetWBS.Tables[0].Rows.Count > 0)
                {
                    // TryParse leaves iWBSLevel at 0 when the value can't be parsed, for example a
                    // DBNull that becomes an empty string. After the decrement it is -1 and the
                    // loop below does not run.
                    int.TryParse(oDataSetWBS.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iWBSLevel);
                    // The loop starts one level above the fetched level. For TASK_LEVEL 3,
                    // iWBSLevel becomes 2 and the loop runs for levels 2, 1 and 0: three passes,
                    // each running 3022 and then 3023.
                    iWBSLevel--;

                    // aggregate summary level tasks right after highest level
                    // bubble up the rolled up data
                    for (int iSummaryLevel = iWBSLevel; iSummaryLevel >= 0; iSummaryLevel--)
                    {
                        // New lists on every pass keep earlier levels' statements out of this
                        // batch. The parameters go in as level first and WBS id second, and GetSQL
                        // receives them in that order.
                        liRollupSQL = new List<string>();
                        liParameters = new List<string>();
                        liParameters.Add(iSummaryLevel.ToString());
                        liParameters.Add(iWBSId.ToString());
                        liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 3022, liParameters));
                        liRollupSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 3023, liParameters));
                        // A failure at any level returns at once, and the remaining higher levels
                        // are not processed.
                        if (oDBManager.ExecuteSQL(liRollupSQL) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB_MANAGER, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                            return eReturnCode;
                        }
                    } 
                }
                // Reached only after all three phases succeed, or after the first two when no
                // level row was found.
                eReturnCode = CEnumerator.ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of BIZ_LOGIC message 1, so the posted
                // message carries the original error.
                liStringPara = new List<string>();
                liStringPara.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, liStringPara), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                eReturnCode = CEnumerator.ReturnCode.Failed;
                return eReturnCode;
            }
            finally
            {
                // Runs on every exit, including the early returns, and closes the trace started on
                // entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                liParameters = null;
                liRollupSQL = null;
                liStringPara = null;
            }
        }

        /// <summary>
        /// Get list of resource loadings.
        /// </summary>
        /// <param name="iTaskId"></param>
        /// <param name="oDsResourceLoading"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetResourceLoadingSummaryList(int iTaskId, ref DataSet oDsResourceLoading)
        {
            // Returns Failed with a message for a task id below 1 or on an exception. Otherwise it
            // returns Successful with whatever GetData returned in oDsResourceLoading.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            string sSQL = string.Empty;
            string sValidationString = string.Empty;
            List<string> liStringPara = null;
            List<string> liSql = new List<string>();
            List<string> liErrors = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // check the parameters sent in
                if (iTaskId < 1)
                {
                    // the parameters is not logically correct, return to the caller
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                    // Returns before oDsResourceLoading is touched, so the caller's DataSet is
                    // left as it was.
                    return eReturnCode;
                }
                
                // Get list of resource loadings
                liStringPara = new List<string>();
                liStringPara.Add(iTaskId.ToString());
                // This empty DataSet is replaced on the next lines by the GetData result, which
                // may be null or empty and is still reported as Successful.
                oDsResourceLoading = new DataSet();
                // Query 276 takes the task id as its only parameter.
                liSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 276, liStringPara));
                oDsResourceLoading = oDBManager.GetData(liSql);

                eReturnCode = CEnumerator.ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception ex)
            {
                liErrors = new List<string>();
                liErrors.Add(ex.Message);
                // After the catch, control reaches the final return, where eReturnCode still holds
                // Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, liErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                liStringPara = null;
                oDiagnostics = null;
                oDBManager = null;
                liSql = null;
                liErrors = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Get resource loading details of several bookings.
        /// </summary>
        /// <param name="liBookingIDs"></param>
        /// <param name="oDsResourceLoading"></param>
        /// <param name="eResourceLoadingProperties"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetResourceLoadingDetails(List<int> liBookingIDs, ref DataSet oDsResourceLoading, List<CEnumerator.Project.ResourceLoadingProperties> eResourceLoadingProperties = null)
        {
            // Fetches each booking through the per-booking overload and merges the results into
            // one DataSet. An empty booking list gives Successful with an empty DataSet. A null
            // list throws inside the try and is reported as Failed.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> liErrorString = null;
            DataSet oDsResult = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The caller's DataSet is replaced before the loop. Even on an early failure it
                // holds only the bookings merged so far.
                oDsResourceLoading = new DataSet();

                // if resource loading properties are given, pass them on for each booking
                if (eResourceLoadingProperties != null && eResourceLoadingProperties.Count > 0)
                {
                    // The properties list is passed to the overload only when it has at least one
                    // entry; a null or empty list takes the second branch.
                    for (int iIter = 0; iIter < liBookingIDs.Count; iIter++)
                    {
                        oDsResult = new DataSet();
                        // Each booking gets its own DataSet, then Merge folds it in. DataSet.Merge
                        // matches tables by name and combines rows with equal primary key values
                        // where keys are defined.
                        eReturnCode = GetResourceLoadingDetails(liBookingIDs[iIter], ref oDsResult, eResourceLoadingProperties);
                        // Only Failed stops the loop. Any other return code from the overload lets
                        // its result be merged.
                        if (eReturnCode == CEnumerator.ReturnCode.Failed) { return eReturnCode; }
                        oDsResourceLoading.Merge(oDsResult);
                    }
                }
                else
                {
                    for (int iIter = 0; iIter < liBookingIDs.Count; iIter++)
                    {
                        oDsResult = new DataSet();
                        eReturnCode = GetResourceLoadingDetails(liBookingIDs[iIter], ref oDsResult);
                        if (eReturnCode == CEnumerator.ReturnCode.Failed) { return eReturnCode; }
                        oDsResourceLoading.Merge(oDsResult);
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception ex)
            {
                liErrorString = new List<string>();
                liErrorString.Add(ex.Message);
                // Posts RESOURCE module message 1 with the exception text, then falls through to
                // the final return with the code as last set.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RESOURCE, 1, liErrorString), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                liErrorString = null;
            }
            return eReturnCode;
        }

        #region Actual Duration

        /// <summary>
        /// Generates the schema of the dataset used for GetDataManageRoleActualDuration, SetDataManageRoleActualDuration.
        /// </summary>
        /// <returns>A dataset that holds the structure of the validation dataset.</returns>
        public DataSet GetSchemaManageRoleActualDuration()
        {
            // Returns four empty tables for callers to fill. There is no catch here, so an
            // exception reaches the caller after finally ends the trace.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            DataTable oDataTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                // create a new dataset
                oDs = new DataSet();

                #region Input main
                // INPUT_MAIN carries the process and task identifiers. Its PROCESS_ID becomes the
                // table's primary key once all four tables are added.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, false, false);
                oDs.Tables.Add(oDataTable);
                #endregion

                #region Input Add
                // Holds the rows for new role actual durations. Each row carries the PROCESS_ID
                // also used in INPUT_MAIN.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_ADD_ROLE_ACTUAL_DURATION";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "GROUP_ID", CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.Date, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.Float, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Number, true, false);
                oDs.Tables.Add(oDataTable);
                #endregion

                #region Input Update
                // Rows here name an existing WBS_TASK_GROUP_ACTUAL_ID together with the values to
                // set on it.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_UPDATE_ROLE_ACTUAL_DURATION";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "WBS_TASK_GROUP_ACTUAL_ID", CEnumerator.DBManager.DataTypes.Number, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.String, true, false);
                oDs.Tables.Add(oDataTable);
                #endregion

                #region Remove
                // Rows here need only PROCESS_ID and the WBS_TASK_GROUP_ACTUAL_ID to remove.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_REMOVE_ROLE_ACTUAL_DURATION";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "WBS_TASK_GROUP_ACTUAL_ID", CEnumerator.DBManager.DataTypes.Number, true, false);
                // With the INPUT_MAIN key set after this, adding a second main row with the same
                // PROCESS_ID throws a ConstraintException.
                oDs.Tables.Add(oDataTable);
                #endregion

                // set primary key
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDataTable = null;
            }
            // Reached only when no exception was thrown while building the tables.
            return oDs;
        }

        /// <summary>
        /// Checks if the data and logical constraints are met for the dataset returned from SetDataManageRoleActualDuration function.
        /// </summary>
        /// <param name="oDsInput">A dataset that holds the structure of the validation dataset</param>
        /// <returns>Returns 1 if success; -1 if failed</returns>
        private CEnumerator.ReturnCode ValidateDataManageRoleActualDuration(DataSet oDsInput)
        {
            // Returns Successful only when all four tables pass ValidateInputDataTable. A null
            // dataset, fewer than four tables or an exception gives Failed.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            string sSQL = string.Empty;
            string sRequiredInputFields = string.Empty;
            string sOptionalInputFields = string.Empty;
            List<CMessage> liMessages = null;
            List<string> liInString = null;
            bool bMainTableValidated = false;
            bool bAddTableValidated = false;
            bool bUpdateTableValidated = false;
            bool bRemoveTableValidated = false;
            try
            {
                // for tracking wrench performance and in/out logging
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // check if the dataset is null
                if (oDsInput != null)
                {
                    // Collects messages from every table check. finally appends them to
                    // moBaton.Messages, even after an exception part way through.
                    liMessages = new List<CMessage>();

                    // dataset can't be missing any major table
                    if (oDsInput.Tables.Count < 4)
                    {
                        // Only the number of tables is checked here. Names are looked up below,
                        // where the DataSet indexer returns null for a table that isn't there.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB_MANAGER, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                        return eReturnCode;
                    }
                    
                    // validate the main table
                    CTools oTools = new CTools(ref moBaton);
                    string sInputTableName = "INPUT_MAIN"; // set the table name
                    string sMandatoryColumns = "PROCESS_ID,TASK_ID"; // set the mandatory columns
                    // set the filterByExpression
                    string sFilterByExpression = "PROCESS_ID,TASK_ID"; // set the filterByExpression
                    // All four checks run even when an earlier one fails, so one call gathers
                    // messages for every table.
                    bMainTableValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref liMessages,
                                           ref oDsInput, sInputTableName, sMandatoryColumns, sFilterByExpression);

                    // validate the new entity to be created
                    sInputTableName = "INPUT_ADD_ROLE_ACTUAL_DURATION"; // set the table name
                    sMandatoryColumns = "PROCESS_ID,GROUP_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID"; // set the mandatory columns
                    // set the filterByExpression
                    if (oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // This filter lists the mandatory columns except BOOKING_CODE_ID. A
                        // missing or empty add table is passed with an empty filter expression
                        // instead.
                        sFilterByExpression = "PROCESS_ID,GROUP_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION"; // set the filterByExpression
                    }
                    else
                    {
                        sFilterByExpression = string.Empty;
                    }
                    // validate
                    bAddTableValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref liMessages,
                                           ref oDsInput, sInputTableName, sMandatoryColumns, sFilterByExpression);

                    // validate the operation to be updated
                    sInputTableName = "INPUT_UPDATE_ROLE_ACTUAL_DURATION"; // set the table name
                    sMandatoryColumns = "PROCESS_ID,WBS_TASK_GROUP_ACTUAL_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID"; // set the mandatory columns
                    // set the filterByExpression
                    if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // For updates the filter is the pair PROCESS_ID and
                        // WBS_TASK_GROUP_ACTUAL_ID, but only when the table has rows.
                        sFilterByExpression = "PROCESS_ID,WBS_TASK_GROUP_ACTUAL_ID"; // set the filterByExpression
                    }
                    else
                    {
                        sFilterByExpression = string.Empty;
                    }
                    // validate
                    bUpdateTableValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref liMessages,
                                           ref oDsInput, sInputTableName, sMandatoryColumns, sFilterByExpression);

                    // validate the new entity to be remove
                    sInputTableName = "INPUT_REMOVE_ROLE_ACTUAL_DURATION"; // set the table name
                    sMandatoryColumns = "PROCESS_ID,WBS_TASK_GROUP_ACTUAL_ID"; // set the mandatory columns
                    // set the filterByExpression
                    if (oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // Same rule as the update table: the key pair is used as the filter only
                        // when there are rows to remove.
                        sFilterByExpression = "PROCESS_ID,WBS_TASK_GROUP_ACTUAL_ID"; // set the filterByExpression
                    }
                    else
                    {
                        sFilterByExpression = string.Empty;
                    }
                    // validate
                    bRemoveTableValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref liMessages,
                                           ref oDsInput, sInputTableName, sMandatoryColumns, sFilterByExpression);

                    // all tables must be valid
                    if (bMainTableValidated && bAddTableValidated && bUpdateTableValidated && bRemoveTableValidated)
                    {
                        // Any one table failing leaves eReturnCode at Failed. The messages
                        // explaining why come from liMessages.
                        eReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // if dataset is null
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
                }
            }
            catch (Exception ex)
            {
                // catch if there is any exceptions
                liInString = new List<string>();
                liInString.Add(ex.Message);
                // Posts PROJECT module message 1 with the exception text. eReturnCode keeps its
                // Failed value.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 1, liInString), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // add on new messages
                if (liMessages != null && liMessages.Count > 0)
                {
                    // Adding the messages in finally keeps them whether the method returned early,
                    // finished or caught an exception.
                    moBaton.Messages.AddRange(liMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                liInString = null;
                liMessages = null;
                oDiagnostics = null;
            }
            return eReturnCode;
        }

        #endregion
    }

    #endregion
}
