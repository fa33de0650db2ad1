/*
 * Manages the actual-duration records of roles on a task, and also queries resource loading and
 * builds and checks a four-table input dataset for this partial work breakdown structure class.
 * ManageRoleActualDuration checks its input, turns every remove, add and update row into a SQL
 * statement in that order, and hands the whole list to a single ExecuteSQL call.
 * GetResourceLoadingList builds one query for a WBS, optionally narrowed to given tasks through an
 * embedded subquery. GetSchemaManageResourceActualDuration builds an empty four-table dataset
 * whose table names match those that ValidateDataManageResourceActualDuration checks one by one.
 * Apart from the schema builder, which has no catch, the methods report errors as messages on the
 * shared moBaton and return a code, and all of them bracket their work with Enter and Exit
 * diagnosis calls.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region -- Manage Resource actual dates --
        /*
        * Method Name:ManageRoleActualDuration(DataSet oDsInput)
        * Input parameters:
        * DataSet oDSInput: Consist of four tables 
        *  - INPUT_MAIN: PROCESS_ID, TASK_ID
        *  - INPUT_ADD_ROLE_ACTUAL_DURATION: GROUP_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID
        *  - INPUT_UPDATE_ROLE_ACTUAL_DURATION: WBS_TASK_GROUP_ACTUAL_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID
        *  - INPUT_REMOVE_ROLE_ACTUAL_DURATION: WBS_TASK_GROUP_ACTUAL_ID
        * Working:
        * User can add,update,remove the actual dates of a role on a task
        */
        public CEnumerator.ReturnCode ManageRoleActualDuration(DataSet oDsInput)
        {

            // Created only in the catch block, where it carries the exception message as the
            // parameter of the failure message.
            List<string> liEmailStr = null;


            // Starts as GenericError, so every early return and every path that does not reach a
            // successful execute reports failure.
            CEnumerator.ReturnCode lenReturnCode = CEnumerator.ReturnCode.GenericError;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            DataSet loDsMain = null;
            List<string> sSQL = null;
            List<string> idList = null;
            string sTaskSQL = string.Empty;
            int iTaskId = -1;
            // These ids are reused across rows; each TryParse overwrites them and sets them to 0
            // when parsing fails.
            int iNextId = -1;
            int iBookingCodeId = -1;
            int iActualId = -1;

            

            try
            {

                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // INPUT_MAIN must exist with at least one row, and only its row 0 is read below;
                // the add, update and remove tables are all optional here.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.MessageIndices.ARGUMENT_ERROR), ARGUMENT_ERROR_001, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);
                    return lenReturnCode;
                }
                // Only a GenericError result stops the method; any other code from the validator
                // lets processing continue.
                if (ValidateManageRoleActualDuration(oDsInput) == CEnumerator.ReturnCode.GenericError)
                {
                    return lenReturnCode;
                }

                // Statements are only collected here; nothing reaches the database until all three
                // tables have been walked.
                sSQL = new List<string>();
                loDBManager = new CDBManager(ref moBaton);

                // The TryParse result is ignored, so a DBNull or non-numeric TASK_ID leaves
                // iTaskId at 0 (DBNull.ToString gives an empty string), and every added row would
                // then carry TASK_ID 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                //INPUT_REMOVE_ROLE_ACTUAL_DURATION
                if (oDsInput.Tables.Contains("INPUT_REMOVE_ROLE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Removes are queued first. A row whose WBS_TASK_GROUP_ACTUAL_ID does not
                    // parse is skipped without a message; for ids 15 and "abc", one statement is
                    // built, for 15.
                    for (int iCommRow = 0; iCommRow < oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"].Rows.Count; iCommRow++)
                    {
                        if (int.TryParse(oDsInput.Tables["INPUT_REMOVE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["WBS_TASK_GROUP_ACTUAL_ID"].ToString(), out iActualId))
                        {
                            // A fresh list per row, so template 2062 receives exactly one value,
                            // the id being removed.
                            idList = new List<string>();

                            idList.Add(iActualId.ToString());

                            sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2062, idList));
                        }
                    }
                }
                //INPUT_ADD_ROLE_ACTUAL_DURATION
                if (oDsInput.Tables.Contains("INPUT_ADD_ROLE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each add row yields one statement, queued after every remove statement.
                    for (int iCommRow = 0; iCommRow < oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count; iCommRow++)
                    {
                        // A new id is requested per row, one at a time, so every added row gets
                        // its own WBS_TASK_GROUP_ACTUAL_ID.
                        iNextId = this.GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.ID_ROLE_ACTUAL, 1);

                        // A new DataSet per row keeps the parameters of earlier rows out of this
                        // row's statement.
                        loDsMain = new DataSet();

                        CSQLManager.MakeParm(ref loDsMain, "WBS_TASK_GROUP_ACTUAL_ID", CEnumerator.DBManager.DataTypes.INT, iNextId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // TASK_ID comes from INPUT_MAIN and not from the row, so all rows added in
                        // one call belong to the same task.
                        CSQLManager.MakeParm(ref loDsMain, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDsMain, "GROUP_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDsMain, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDsMain, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // The value reaches MakeParm as text; a DateTime stored in the row is
                        // turned into a string by ToString, which follows the current culture's
                        // format.
                        CSQLManager.MakeParm(ref loDsMain, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTUAL_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDsMain, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTUAL_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // The booking code is added only when it parses to a positive integer. The
                        // null test lets DBNull through, but DBNull.ToString is empty, so TryParse
                        // fails and the column is left out; "7" is kept, while "0", "-3" or an
                        // empty value are dropped.
                        if (oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["BOOKING_CODE_ID"] != null && int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId) && iBookingCodeId > 0)
                        {
                            CSQLManager.MakeParm(ref loDsMain, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["BOOKING_CODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // The table name, with its trailing space as it stands, and this row's
                        // parameter set are turned into one statement.
                        sSQL.Add(CSQLManager.GetSQL("WBS_TASK_GROUP_ACTUAL ", loDsMain));
                    }
                }

                //INPUT_UPDATE_ROLE_ACTUAL_DURATION
                if (oDsInput.Tables.Contains("INPUT_UPDATE_ROLE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Updates are queued last, after removes and adds.
                    for (int iCommRow = 0; iCommRow < oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count; iCommRow++)
                    {
                        // Only columns whose value is not DBNull get a parameter, so the statement
                        // sets just the supplied fields and leaves the others as they are stored.
                        loDsMain = new DataSet();

                        if ((oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTIVITY_ID"] != DBNull.Value))
                        {
                            CSQLManager.MakeParm(ref loDsMain, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if ((oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["DISCIPLINE_CODE"] != DBNull.Value))
                        {
                            CSQLManager.MakeParm(ref loDsMain, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if ((oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTUAL_DATE"] != DBNull.Value))
                        {
                            CSQLManager.MakeParm(ref loDsMain, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTUAL_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if ((oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTUAL_DURATION"] != DBNull.Value))
                        {
                            CSQLManager.MakeParm(ref loDsMain, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["ACTUAL_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // The booking code is skipped when it is DBNull or exactly the text "0";
                        // unlike the add path, any other text, including a negative number, is
                        // passed on.
                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["BOOKING_CODE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["BOOKING_CODE_ID"].ToString() != "0")
                        {
                            CSQLManager.MakeParm(ref loDsMain, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["BOOKING_CODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        

                        // A row is queued only if at least one parameter was made and its id
                        // parses. When every column is DBNull, MakeParm never ran, loDsMain has no
                        // tables, and the row is skipped.
                        if (loDsMain != null && loDsMain.Tables.Count > 0 && loDsMain.Tables[0].Rows.Count > 0 && int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[iCommRow]["WBS_TASK_GROUP_ACTUAL_ID"].ToString(), out iActualId))
                        {
                            idList = new List<string>();
                            // The parameters become set-clause text using the client time zone
                            // from moBaton; that text and the id are the two values of template
                            // 1154, in that order.
                            sTaskSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsMain);
                            idList.Add(sTaskSQL);
                            idList.Add(iActualId.ToString());

                            sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1154, idList));
                        }
                    }
                }
                #region Perform update

                // With nothing queued, for example when all three tables are absent or every row
                // was skipped, the result is NoRecordSaved instead of Success.
                if (sSQL.Count > 0)
                {
                    // All statements go in one call, in remove, add, update order; any result
                    // other than Success leaves GenericError in place.
                    if (loDBManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Success)
                    {
                        lenReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    lenReturnCode = CEnumerator.ReturnCode.NoRecordSaved;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception message becomes the message parameter, and the return code stays
                // GenericError.
                liEmailStr = new List<string>();
                liEmailStr.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.MessageIndices.SAVE_FAILURE__CONTACT_SYSADMIN, liEmailStr), METHOD_FAILED, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);

            }
            finally
            {
                // The finally block also runs on the early returns, so every Enter diagnosis gets
                // its matching Exit.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                liEmailStr = null;
                loDBManager = null;
                loDsMain = null;
                idList = null;
                sSQL = null;
            }
            return lenReturnCode;
        }

        /*
        * Method Name:GetResourceLoadingList
        * Input parameters: iWBSID,liTaskIds,sFilterCondition,oDsResourceLoading
        * Working:
        * Returns the resource loading of a WBS, optionally limited to the given tasks
        */
        public CEnumerator.ReturnCode GetResourceLoadingList(int iWBSId, List<int> liTaskIds, string sFilterCondition, ref DataSet oDsResourceLoading)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            string sTaskSQL = string.Empty;
            List<string> idList = null;
            List<string> sSQL = new List<string>();
            List<string> liEmailStr = null;
            // Becomes Success only once GetData returns without throwing, whatever number of rows
            // it brings back.
            CEnumerator.ReturnCode lenRetCode = CEnumerator.ReturnCode.GenericError;
            string sTasks = string.Empty;

            // This local constant hides the class-level METHOD_FAILED that the other methods here
            // use, so failure messages from this method carry this name.
            const string METHOD_FAILED = "GetResourceLoadingList";

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // A WBS id below 1 is rejected before any SQL is built, and the caller's dataset
                // is left as it was.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CEnumerator.MessageIndices.ARGUMENT_ERROR), ARGUMENT_ERROR_001, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);
                    return lenRetCode;
                }
                // A null or empty task list adds no task filter at all.
                if (liTaskIds != null && liTaskIds.Count > 0)
                {
                    // For task ids 12 and 34, sTasks is "12,34", passed to template 280 as its
                    // single value.
                    sTasks = string.Join(",", liTaskIds);
                    idList = new List<string>();
                    idList.Add(sTasks);
                    sTaskSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 280, idList);
                    // encode single quotes of the inner query
                    sTaskSQL = sTaskSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                    // The quote-encoded subquery is appended to the local copy of the filter; a
                    // null filter counts as empty here, giving " AND WD.TASK_ID IN (...)". The
                    // caller's string is not changed.
                    sFilterCondition += " AND WD.TASK_ID IN (" + sTaskSQL + ")";

                }
                // Template 281 takes the WBS id first and the filter second, so the order of these
                // adds matters.
                idList = new List<string>();
                idList.Add(iWBSId.ToString());
                idList.Add(sFilterCondition);
                // The caller's dataset is replaced with an empty one before the query runs; if
                // building the SQL or GetData then throws, the caller is left holding this empty
                // dataset.
                oDsResourceLoading = new DataSet();

                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 281, idList));
                // The dataset from GetData replaces the empty one and is passed back through the
                // ref parameter.
                oDsResourceLoading = loDBManager.GetData(sSQL);
                lenRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                liEmailStr = new List<string>();
                liEmailStr.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CEnumerator.MessageIndices.SAVE_FAILURE__CONTACT_SYSADMIN, liEmailStr), METHOD_FAILED, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);

            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                idList = null;
                liEmailStr = null;
                loDBManager = null;
                sSQL = null;
            }
            return lenRetCode;
        }

        /*
        * Method Name: GetSchemaManageResourceActualDuration
        * Input parameters: none
        * Description
        * Purpose: Get structure of dataset required as input for ManageResourceActualDuration
        * */
        public DataSet GetSchemaManageResourceActualDuration()
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loDsSchema = null;
            DataTable loDTSchema = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // A single CTools instance adds the columns for all four tables.
                CTools loTool = new CTools(ref moBaton);
                loDsSchema = new DataSet();

                #region INPUT_MAIN
                // INPUT_MAIN
                loDTSchema = new DataTable();
                loDTSchema.TableName = "INPUT_MAIN";

                // The last argument is false for PROCESS_ID in every table and for TASK_ID here,
                // and true for every other column.
                loTool.AddInputDataColumn(ref loDTSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                loTool.AddInputDataColumn(ref loDTSchema, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, false);
                loDsSchema.Tables.Add(loDTSchema);
                #endregion
                #region INPUT_ADD_RESOURCE_ACTUAL_DURATION
                // INPUT_ADD_RESOURCE_ACTUAL_DURATION

                loDTSchema = new DataTable();
                // Tables built here use RESOURCE in their names, matching
                // ValidateDataManageResourceActualDuration; ManageRoleActualDuration reads tables
                // with ROLE in their names.
                loDTSchema.TableName = "INPUT_ADD_RESOURCE_ACTUAL_DURATION";

                loTool.AddInputDataColumn(ref loDTSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                loTool.AddInputDataColumn(ref loDTSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, true);
                loTool.AddInputDataColumn(ref loDTSchema, "GROUP_ID", CEnumerator.DBManager.DataTypes.INT, true);
                loTool.AddInputDataColumn(ref loDTSchema, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, true);
                loTool.AddInputDataColumn(ref loDTSchema, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, true);
                loTool.AddInputDataColumn(ref loDTSchema, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, true);
                loTool.AddInputDataColumn(ref loDTSchema, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, true);
                loTool.AddInputDataColumn(ref loDTSchema, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, true);
                loDsSchema.Tables.Add(loDTSchema);

                #endregion

                #region INPUT_UPDATE_RESOURCE_ACTUAL_DURATION
                // INPUT_UPDATE_RESOURCE_ACTUAL_DURATION

                loDTSchema = new DataTable();
                // Update rows are identified by WBS_TASK_RESOURCE_ACTUAL_ID; here ACTIVITY_ID,
                // ACTUAL_DATE and ACTUAL_DURATION are declared VARCHAR, while the add table
                // declares them INT, DATETIME and DECIMAL.
                loDTSchema.TableName = "INPUT_UPDATE_RESOURCE_ACTUAL_DURATION";

                loTool.AddInputDataColumn(ref loDTSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                loTool.AddInputDataColumn(ref loDTSchema, "WBS_TASK_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.INT, true);
                loTool.AddInputDataColumn(ref loDTSchema, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.VARCHAR, true);
                loTool.AddInputDataColumn(ref loDTSchema, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, true);
                loTool.AddInputDataColumn(ref loDTSchema, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.VARCHAR, true);
                loTool.AddInputDataColumn(ref loDTSchema, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.VARCHAR, true);
                loTool.AddInputDataColumn(ref loDTSchema, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, true);
                loDsSchema.Tables.Add(loDTSchema);

                #endregion

                #region INPUT_REMOVE_RESOURCE_ACTUAL_DURATION
                // INPUT_REMOVE_RESOURCE_ACTUAL_DURATION

                loDTSchema = new DataTable();
                // The remove table holds only the id of each record to remove, alongside
                // PROCESS_ID.
                loDTSchema.TableName = "INPUT_REMOVE_RESOURCE_ACTUAL_DURATION";

                loTool.AddInputDataColumn(ref loDTSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                loTool.AddInputDataColumn(ref loDTSchema, "WBS_TASK_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.INT, true);
                loDsSchema.Tables.Add(loDTSchema);

                #endregion

                // Only INPUT_MAIN gets a primary key, on PROCESS_ID, so the DataTable refuses a
                // second INPUT_MAIN row with the same PROCESS_ID; the other tables accept any
                // rows.
                loDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {

                // There is no catch here, so an exception while building reaches the caller, but
                // this Exit diagnosis still runs.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiagnostics = null;
                loDTSchema = null;

            }

            // The dataset holds exactly four tables, the minimum count the validator demands.
            return loDsSchema;

        }

        /*
         * 
         * ValidateDataManageResourceActualDuration(DataSet oDsInput)
         * Description: Validate Metadata For ManageResourceActualDuration()
         * 
         * */

        private CEnumerator.ReturnCode ValidateDataManageResourceActualDuration(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lenRetCode = CEnumerator.ReturnCode.GenericError;
            string sTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sPrimaryColumns = string.Empty;
            List<CMessage> loRuleResults = null;
            List<string> sParameterValues = null;
            // One flag per table; the method returns Success only when all four are true.
            bool blnINPUT_MAIN_SUCCESS = false;
            bool blnINPUT_ADD_RESOURCE_ACTUAL_DURATION_SUCESS = false;
            bool blnINPUT_UPDATE_RESOURCE_ACTUAL_DURATION_SUCCESS = false;
            bool blnINPUT_REMOVE_RESOURCE_ACTUAL_DURATION_SUCESS = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // A null dataset gets an ARGUMENT_ERROR_002 message and the GenericError result.
                if (oDsInput != null)
                {
                    loRuleResults = new List<CMessage>();

                    // Validate Metadata
                    if (oDsInput.Tables.Count < 4)
                    {
                        // Only the table count is checked at this point, not the names; the early
                        // return passes through finally, which adds nothing because no rule
                        // results exist yet.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.MessageIndices.SCHEMA_COUNT_MISMATCH), ARGUMENT_ERROR_004, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);
                        return lenRetCode;
                    }

                    CTools loTool = new CTools(ref moBaton);


                    sTableName = "INPUT_MAIN"; 
                    sMandatoryColumns = "PROCESS_ID,TASK_ID";
                    sPrimaryColumns = "PROCESS_ID,TASK_ID";
                    // INPUT_MAIN must have both PROCESS_ID and TASK_ID, and both are also passed
                    // as its primary columns.
                    blnINPUT_MAIN_SUCCESS = loTool.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref loRuleResults, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryColumns);

                    // INPUT_ADD_RESOURCE_ACTUAL_DURATION

                    sTableName = "INPUT_ADD_RESOURCE_ACTUAL_DURATION";
                    sMandatoryColumns = "PROCESS_ID,LOGIN_NAME,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID";
                    // The indexer gives null for a missing table name, and an empty or missing
                    // table gets no primary columns, so only the mandatory list applies to it.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // BOOKING_CODE_ID is mandatory but not among the primary columns for added
                        // rows.
                        sPrimaryColumns = "PROCESS_ID,LOGIN_NAME,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }
                    // Each call appends its findings to loRuleResults through ref, and all four
                    // calls run even after an earlier one fails, so every table's problems are
                    // gathered in one pass.
                    blnINPUT_ADD_RESOURCE_ACTUAL_DURATION_SUCESS = loTool.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref loRuleResults, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryColumns);

                    // INPUT_UPDATE_RESOURCE_ACTUAL_DURATION

                    sTableName = "INPUT_UPDATE_RESOURCE_ACTUAL_DURATION";
                    sMandatoryColumns = "PROCESS_ID,WBS_TASK_RESOURCE_ACTUAL_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID";
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // An update row is identified by PROCESS_ID together with its record id.
                        sPrimaryColumns = "PROCESS_ID,WBS_TASK_RESOURCE_ACTUAL_ID";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }
                    blnINPUT_UPDATE_RESOURCE_ACTUAL_DURATION_SUCCESS = loTool.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref loRuleResults, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryColumns);

                    // INPUT_REMOVE_RESOURCE_ACTUAL_DURATION
                    sTableName = "INPUT_REMOVE_RESOURCE_ACTUAL_DURATION";
                    sMandatoryColumns = "PROCESS_ID,WBS_TASK_RESOURCE_ACTUAL_ID";
                    if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // A remove row uses the same key pair as an update row.
                        sPrimaryColumns = "PROCESS_ID,WBS_TASK_RESOURCE_ACTUAL_ID";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }
                    blnINPUT_REMOVE_RESOURCE_ACTUAL_DURATION_SUCESS = loTool.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref loRuleResults, ref oDsInput, sTableName, sMandatoryColumns, sPrimaryColumns);

                    if (blnINPUT_MAIN_SUCCESS && blnINPUT_ADD_RESOURCE_ACTUAL_DURATION_SUCESS && blnINPUT_UPDATE_RESOURCE_ACTUAL_DURATION_SUCCESS && blnINPUT_REMOVE_RESOURCE_ACTUAL_DURATION_SUCESS)
                    {
                        lenRetCode = CEnumerator.ReturnCode.Success;
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.MessageIndices.ARGUMENT_ERROR), ARGUMENT_ERROR_002, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes the parameter of the failure message.
                sParameterValues = new List<string>();
                sParameterValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, CEnumerator.MessageIndices.SAVE_FAILURE__CONTACT_SYSADMIN, sParameterValues), METHOD_FAILED, -1, -1, CMessage.STACK_TRACE, 1, default(int?), CEnumerator.MessageType.Exception, default(int?), CEnumerator.ReturnCode.GenericError);

            }
            finally
            {
                // Rule results move to moBaton.Messages in finally, so they are reported on every
                // path, including when a later validation call throws.
                if (loRuleResults != null && loRuleResults.Count > 0)
                {
                    this.moBaton.Messages.AddRange(loRuleResults);
                }

                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                sParameterValues = null;
                loRuleResults = null;
                loDiagnostics = null;
            }

            return lenRetCode;

        }

        #endregion
    }
}
