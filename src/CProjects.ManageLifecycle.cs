/*
 * Manages a project order's lifecycle statuses and the input for timesheet users, all through the
 * shared moBaton for tracing and messages. ManageLifecycle checks its input DataSet and builds SQL
 * from three tables (REMOVE_LCS, ADD_LCS, UPDATE_LCS) into one list, in that order. It hands the
 * whole list to CDBManager.ExecuteSQL in a single call. Status codes placed into SQL templates go
 * through QuoteSqlLiteral first. GetSchemaManageTimesheetUsers builds the empty four-table input
 * shape, and ValidateDataManageTimesheetUsers checks a filled dataset of that shape table by
 * table, collecting every message before deciding the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Business layer class of project module. 
    /// Provides all the necessary business logic methods required to handle project module functionalities.
    /// </summary>
    public partial class CProjects
    {
        /// <summary>
        /// Manage the lifecycle of the given project.
        /// </summary>
        /// <param name="oDsInput">Input values required to manage the lifecycle.</param>
        /// <returns> Returns status of the operation.</returns>
        public ReturnCode ManageLifecycle(DataSet oDsInput)
        {
            // The END trace is written in the finally block, so it runs on every exit: the early
            // return after validation, an exception, or the normal end.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            // Stays FAILURE unless ExecuteSQL reports success or no statement was built, so failed
            // validation and any caught exception both return FAILURE.
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;

            DataSet dsParms = null;
            DataSet dsParm = null;
            List<string> aFieldsFormat = null;
            List<string> aValues = null;
            List<string> aSqls = null;
            string sParm = string.Empty;
            string sStatusDesc = string.Empty;
            int nOrderId = -1;
            int nIdValue = -1;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
                // Needs at least four tables, an INPUT_MAIN table with a row, and an integer
                // ORDER_ID in that first row; later rows of INPUT_MAIN are never read. For
                // example, ORDER_ID "12a" fails TryParse. The exception thrown here is caught by
                // this method's own catch, so the caller gets FAILURE and a technical-failure
                // message carrying the invalid-input text.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains(CTablenames.INPUT_MAIN) ||
                    oDsInput.Tables[CTablenames.INPUT_MAIN].Rows.Count < 1 || !int.TryParse(oDsInput.Tables[CTablenames.INPUT_MAIN].Rows[0][CFieldNames.ORDER_ID].ToString(), out nOrderId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.PROJECT, (int)ProjectsEvents.ERRORINVALIDINPUTPARMS));
                }
            
                // When validation fails the method returns FAILURE before any SQL is built or a
                // database manager is created.
                if (ValidateManageLifecycle(oDsInput) == ReturnCode.FAILURE)
                {
                    return returnCode;
                }

                // Collects every statement from the three sections: removals first, then
                // additions, then updates. Nothing touches the database until the single
                // ExecuteSQL call at the end.
                aSqls = new List<string>();
                oDBM = new Wrench_Utilities.CDBManager(ref moBaton);

                #region Remove LCSs
                if (oDsInput.Tables.Contains(CTablenames.REMOVE_LCS) && oDsInput.Tables[CTablenames.REMOVE_LCS].Rows.Count > 0)
                {
                    // Each removed status code yields five delete statements, all keyed by the
                    // same order id and status code.
                    for (int nIndex = 0; nIndex < oDsInput.Tables[CTablenames.REMOVE_LCS].Rows.Count; nIndex++)
                    {
                        // A fresh list for each row, so a statement never picks up values from an
                        // earlier row.
                        aValues = new List<string>();
                        // The order of values matters: order id first, quoted status code second,
                        // matching the placeholder order the delete templates are filled in.
                        aValues.Add(nOrderId.ToString());
                        // The status code is free text placed into template SQL, so its quotes are
                        // doubled; the order id is a parsed int and needs none.
                        aValues.Add(QuoteSqlLiteral(oDsInput.Tables[CTablenames.REMOVE_LCS].Rows[nIndex][CFieldNames.STATUS_CODE].ToString()));

                        aSqls.Add(CSQLManager.GetSQL(Modules.PROJECT, (int)ProjectsSQLs.ORDERLCS_DEL, aValues));
                        aSqls.Add(CSQLManager.GetSQL(Modules.PROJECT, (int)ProjectsSQLs.ORDERLCSCHKLIST_DEL, aValues));
                        aSqls.Add(CSQLManager.GetSQL(Modules.PROJECT, (int)ProjectsSQLs.ORDERLCSCHKLISTFAILED_CAUSE_DEL, aValues));
                        aSqls.Add(CSQLManager.GetSQL(Modules.PROJECT, (int)ProjectsSQLs.ORDERLCSCHKLIST_MVMNT_DEL, aValues));
                        aSqls.Add(CSQLManager.GetSQL(Modules.PROJECT, (int)ProjectsSQLs.ORDERLCSCNTRLLIST_DEL, aValues));
                    }
                }
                #endregion Remove LCSs

                #region Add LCSs
                if (oDsInput.Tables.Contains(CTablenames.ADD_LCS) && oDsInput.Tables[CTablenames.ADD_LCS].Rows.Count > 0)
                {   
                    // Adds the id column to the caller's own table when it is missing, so the ids
                    // generated below can be written back at the end of each row. The input
                    // DataSet is therefore changed by this call.
                    if (!oDsInput.Tables[CTablenames.ADD_LCS].Columns.Contains(CFieldNames.ORD_LCS_ID))
                    {
                        oDsInput.Tables[CTablenames.ADD_LCS].Columns.Add(CFieldNames.ORD_LCS_ID, typeof(int));
                    }
                    for (int nIndex = 0; nIndex < oDsInput.Tables[CTablenames.ADD_LCS].Rows.Count; nIndex++)
                    {
                        // One new id is requested for each added row, before any SQL runs. For
                        // example, three ADD_LCS rows mean three GetNextId calls, and each id goes
                        // both into that row's parameters and back into the row.
                        nIdValue = GetNextId(Project.Identifiers.ORD_LCS_ID);

                        // A new parameter set for each row, holding the column/value pairs that
                        // GetSQL turns into the ORDER_LCS statement for this row.
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, CFieldNames.ORDER_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, nOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsParms, CFieldNames.STATUS_CODE, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.STATUS_CODE].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsParms, CFieldNames.ORD_LCS_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, nIdValue.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsParms, CFieldNames.REV_SERIES_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.REV_SERIES_ID].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsParms, CFieldNames.ESTIMATED_EFFORT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.ESTIMATED_EFFORT].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        // DBNull.ToString() is empty, so both a missing and an empty description
                        // take this branch. In either case the description is read from
                        // LIFECYCLE_STATUS_MASTER by status code instead of being written blank.
                        if (oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.STATUS_DESC].ToString().Length == 0)
                        {
                            dsParm = null;
                            // Rebuilt for each lookup so that the only filter is this row's status
                            // code.
                            dsParm = new DataSet();
                            CSQLManager.MakeParm(ref dsParm, CFieldNames.STATUS_CODE, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.STATUS_CODE].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            // sStatusDesc is one variable reused across all rows and both the add
                            // and update sections; it receives the looked-up description for this
                            // row.
                            oDBM.GetFieldValue<string>("LIFECYCLE_STATUS_MASTER", CFieldNames.STATUS_DESC, ref sStatusDesc, dsParm);
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.STATUS_DESC, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, sStatusDesc, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.STATUS_DESC, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.STATUS_DESC].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        // TRANS_TYPE_CODE is always passed, even when empty, unlike the optional
                        // columns that follow.
                        CSQLManager.MakeParm(ref dsParms, CFieldNames.TRANS_TYPE_CODE, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.TRANS_TYPE_CODE].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        // The next three columns are optional: an empty or DBNull value leaves the
                        // column out of the statement entirely rather than sending an empty value.
                        if (oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.AGING_DAYS].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.AGING_DAYS, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.AGING_DAYS].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.USE_EXISTING_REV_SERIES].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.USE_EXISTING_REV_SERIES, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.USE_EXISTING_REV_SERIES].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        // The statement is queued only after all parameters are set, because
                        // GetSQL reads dsParms at this point.
                        aSqls.Add(CSQLManager.GetSQL("ORDER_LCS", dsParms));
                        // Writes the generated id back into the caller's row, so after the call
                        // the caller can see which ORDER_LCS id each added status received.
                        oDsInput.Tables[CTablenames.ADD_LCS].Rows[nIndex][CFieldNames.ORD_LCS_ID] = nIdValue;
                    }
                }
                #endregion Add LCSs

                #region Update LCSs
                if (oDsInput.Tables.Contains(CTablenames.UPDATE_LCS) && oDsInput.Tables[CTablenames.UPDATE_LCS].Rows.Count > 0)
                {
                    for (int nIndex = 0; nIndex < oDsInput.Tables[CTablenames.UPDATE_LCS].Rows.Count; nIndex++)
                    {
                        // Each column follows a three-way rule. Non-empty text is set to that
                        // value. DBNull leaves the column out, so it is unchanged. An empty string
                        // that is not DBNull clears it: null for the revision series, effort and
                        // transaction type, "0" for aging days and the two flags, and the master
                        // description for STATUS_DESC. For example, AGING_DAYS "" becomes "0",
                        // while AGING_DAYS DBNull is not touched.
                        dsParms = new DataSet();
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.REV_SERIES_ID].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.REV_SERIES_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.REV_SERIES_ID].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.REV_SERIES_ID] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.REV_SERIES_ID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.ESTIMATED_EFFORT].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.ESTIMATED_EFFORT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.ESTIMATED_EFFORT].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.ESTIMATED_EFFORT] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.ESTIMATED_EFFORT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.STATUS_DESC].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.STATUS_DESC, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.STATUS_DESC].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.STATUS_DESC] != DBNull.Value)
                        {
                            dsParm = null;
                            // A separate parameter set is used for the lookup so its status-code
                            // filter does not end up in the update's SET list.
                            dsParm = new DataSet();
                            CSQLManager.MakeParm(ref dsParm, CFieldNames.STATUS_CODE, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.STATUS_CODE].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            oDBM.GetFieldValue<string>("LIFECYCLE_STATUS_MASTER", CFieldNames.STATUS_DESC, ref sStatusDesc, dsParm);
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.STATUS_DESC, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, sStatusDesc, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.TRANS_TYPE_CODE].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.TRANS_TYPE_CODE, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.TRANS_TYPE_CODE].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.TRANS_TYPE_CODE] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.TRANS_TYPE_CODE, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.AGING_DAYS].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.AGING_DAYS, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.AGING_DAYS].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.AGING_DAYS] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.AGING_DAYS, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.USE_EXISTING_REV_SERIES].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.USE_EXISTING_REV_SERIES, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.USE_EXISTING_REV_SERIES].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.USE_EXISTING_REV_SERIES] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.USE_EXISTING_REV_SERIES, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else if (oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParms, CFieldNames.RESTRICT_OVERRIDING_ON_TRANSMITTAL, Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        // A row whose columns are all DBNull adds no parameter, and this check
                        // then skips it, so no empty UPDATE is queued.
                        if (dsParms != null && dsParms.Tables.Count > 0 && dsParms.Tables[0].Rows.Count > 0)
                        {
                            // The SET clause is built from the collected parameters using the
                            // client's time zone from moBaton.
                            sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);
                            aValues = new List<string>();
                            // The order of values matters: SET clause, quoted status code, then
                            // order id, matching the placeholder order of the ORDERLCS_UPD
                            // template.
                            aValues.Add(sParm);
                            aValues.Add(QuoteSqlLiteral(oDsInput.Tables[CTablenames.UPDATE_LCS].Rows[nIndex][CFieldNames.STATUS_CODE].ToString()));
                            aValues.Add(nOrderId.ToString());
                            aSqls.Add(CSQLManager.GetSQL(Modules.PROJECT, (int)ProjectsSQLs.ORDERLCS_UPD, aValues));
                        }
                    }
                }
                #endregion Update LCS

                // With no statements, for example when all three tables are absent or empty, the
                // result is NOCHANGE and the database is not called.
                if (aSqls.Count > 0)
                {
                    // If ExecuteSQL does not return SUCCESS, returnCode stays FAILURE.
                    if (oDBM.ExecuteSQL(aSqls) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        returnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    returnCode = Wrench_Shared.CEnumerator.ReturnCode.NOCHANGE;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the invalid-input one thrown above, becomes a
                // TECHNICALFAILURE message carrying ex.Message in moBaton.Messages; it is not
                // rethrown.
                aFieldsFormat = new List<string>();
                aFieldsFormat.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECT, (int)ProjectsEvents.TECHNICALFAILURE, aFieldsFormat));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBM = null;
                dsParms = null;
                dsParm = null;
                aFieldsFormat = null;
                aValues = null;
                aSqls = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Doubles single quotes so that a value stays a single string literal inside a SQL template.
        /// </summary>
        /// <param name="sValue">Value to be placed inside a quoted SQL literal.</param>
        /// <returns>Returns the value with single quotes doubled.</returns>
        private static string QuoteSqlLiteral(string sValue)
        {
            // Null stays null; otherwise each single quote is doubled. For example, O'K becomes
            // O''K, so the value stays one literal between the template's quotes. No other
            // character is changed.
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Prepares schema for "Manage Timesheet Users".
        /// </summary>
        /// <returns>Returns Dataset which consists of schema of input parameters for the Action - "Manage Timesheet Users".</returns>
        public DataSet GetSchemaManageTimesheetUsers()
        {
            // Returns an empty DataSet shaped with the four tables a "Manage Timesheet Users"
            // caller is expected to fill.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDsData = null;
            DataTable oDtData = null;
            // There is no catch here: an exception reaches the caller, while the finally block
            // still writes the END trace.
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);
                oDsData = new DataSet();

                // INPUT_MAIN holds the process and order ids that identify what the other three
                // tables apply to.
                oDtData = new DataTable();
                oDtData.TableName = CTablenames.INPUT_MAIN;
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.PROCESS_ID, DBManager.DataTypes.INT, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.ORDER_ID, DBManager.DataTypes.INT, false, false);
                oDsData.Tables.Add(oDtData);

                oDtData = null;
                oDtData = new DataTable();
                oDtData.TableName = CTablenames.ADD_TIMESHEET_USERS;
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.PROCESS_ID, DBManager.DataTypes.INT, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.APPROVER, DBManager.DataTypes.STRING, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.USER, DBManager.DataTypes.STRING, false, false);
                // CAN_MANAGE_OTHERS_TIMELOG is the only column in this schema passed true for the
                // first flag; in UPDATE_TIMESHEET_USERS the same column is passed false.
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.CAN_MANAGE_OTHERS_TIMELOG, DBManager.DataTypes.INT, true, false);
                oDsData.Tables.Add(oDtData);

                oDtData = null;
                oDtData = new DataTable();
                oDtData.TableName = CTablenames.REMOVE_TIMESHEET_USERS;
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.PROCESS_ID, DBManager.DataTypes.INT, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.APPROVER, DBManager.DataTypes.STRING, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.USER, DBManager.DataTypes.STRING, false, false);
                oDsData.Tables.Add(oDtData);

                oDtData = null;
                oDtData = new DataTable();
                oDtData.TableName = CTablenames.UPDATE_TIMESHEET_USERS;
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.PROCESS_ID, DBManager.DataTypes.INT, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.APPROVER, DBManager.DataTypes.STRING, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.USER, DBManager.DataTypes.STRING, false, false);
                oTool.AddInputDataColumn(ref oDtData, CFieldNames.CAN_MANAGE_OTHERS_TIMELOG, DBManager.DataTypes.INT, false, false);
                oDsData.Tables.Add(oDtData);

                // The primary key makes INPUT_MAIN reject a second row with the same PROCESS_ID; a
                // DataTable raises a ConstraintException when such a row is added.
                oDsData.Tables[CTablenames.INPUT_MAIN].PrimaryKey = new DataColumn[] { oDsData.Tables[CTablenames.INPUT_MAIN].Columns[CFieldNames.PROCESS_ID] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDtData = null;
            }
            return oDsData;
        }

        /// <summary>
        /// Validates the dataset which has to be inserted into database for validating "Manage Timesheet Users" Action.
        /// </summary>
        /// <param name="oDsInput"> Dataset consists of list of timesheet users which has to be managed.</param>
        /// <returns>Returns SUCCESS if validations succeeds otherwise FAILURE</returns>
        private ReturnCode ValidateDataManageTimesheetUsers(DataSet oDsInput)
        {
            // Checks a timesheet-users dataset shaped like GetSchemaManageTimesheetUsers and
            // returns SUCCESS only when all four tables pass.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            string sTable = string.Empty;
            string sPrmyColms = string.Empty;
            string sChkNullCols = string.Empty;
            List<CMessage> oAllMessages = null;
            List<string> aFieldsFormat = null;
            bool bValid_INPUT_MAIN = false;
            bool bUsinFunctionalProperty = false;
            bool bValid_REMOVE_TIMESHEET_USERS = false;
            bool bValid_UPDATE_TIMESHEET_USERS = false;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
                if (oDsInput != null)
                {
                    // Messages from the table checks go into this local list first and are copied
                    // into moBaton in the finally block.
                    oAllMessages = new List<CMessage>();
                    // Fewer than four tables fails at once; this message is taken from the TIMELOG
                    // module rather than PROJECT.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMELOG, (int)(timelogValidationEvents.INVALIDNOOFCOLUMNS)));
                        // The finally block still runs on this early return, but nothing has been
                        // collected in oAllMessages yet.
                        return returnCode;
                    }
                    else
                    {
                        CTools oTools = new CTools(ref moBaton);
                        // Each table is described by a table name, its key columns and its
                        // not-null columns, all passed as comma-separated strings.
                        sTable = CTablenames.INPUT_MAIN;
                        sPrmyColms = "PROCESS_ID,ORDER_ID";
                        sChkNullCols = "PROCESS_ID,ORDER_ID";
                        // Every table is checked even after an earlier one fails, so the caller
                        // receives the messages for all four tables in one pass.
                        bValid_INPUT_MAIN = oTools.ValidateInputDataTable(Modules.PROJECT, ref oAllMessages, ref oDsInput, sTable, sPrmyColms, sChkNullCols);

                        sTable = CTablenames.ADD_TIMESHEET_USERS;
                        sPrmyColms = "PROCESS_ID,APPROVER,USER,CAN_MANAGE_OTHERS_TIMELOG";
                        // When the table is absent or has no rows, an empty not-null list is
                        // passed, so an empty section is not rejected for missing values.
                        if (oDsInput.Tables.Contains(CTablenames.ADD_TIMESHEET_USERS) && oDsInput.Tables[CTablenames.ADD_TIMESHEET_USERS].Rows.Count > 0)
                        {
                            sChkNullCols = "PROCESS_ID,APPROVER,USER";
                        }
                        else
                        {
                            sChkNullCols = string.Empty;
                        }
                        // bUsinFunctionalProperty holds the result for the ADD_TIMESHEET_USERS
                        // table.
                        bUsinFunctionalProperty = oTools.ValidateInputDataTable(Modules.PROJECT, ref oAllMessages, ref oDsInput, sTable, sPrmyColms, sChkNullCols);

                        sTable = CTablenames.REMOVE_TIMESHEET_USERS;
                        // Removal rows are keyed without CAN_MANAGE_OTHERS_TIMELOG, matching the
                        // three columns the schema gives REMOVE_TIMESHEET_USERS.
                        sPrmyColms = "PROCESS_ID,APPROVER,USER";
                        if (oDsInput.Tables.Contains(CTablenames.REMOVE_TIMESHEET_USERS) && oDsInput.Tables[CTablenames.REMOVE_TIMESHEET_USERS].Rows.Count > 0)
                        {
                            sChkNullCols = "PROCESS_ID,APPROVER,USER";
                        }
                        else
                        {
                            sChkNullCols = string.Empty;
                        }
                        bValid_REMOVE_TIMESHEET_USERS = oTools.ValidateInputDataTable(Modules.PROJECT, ref oAllMessages, ref oDsInput, sTable, sPrmyColms, sChkNullCols);

                        sTable = CTablenames.UPDATE_TIMESHEET_USERS;
                        sPrmyColms = "PROCESS_ID,APPROVER,USER,CAN_MANAGE_OTHERS_TIMELOG";
                        if (oDsInput.Tables.Contains(CTablenames.UPDATE_TIMESHEET_USERS) && oDsInput.Tables[CTablenames.UPDATE_TIMESHEET_USERS].Rows.Count > 0)
                        {
                            // Updates also require CAN_MANAGE_OTHERS_TIMELOG to be non-null, while
                            // additions may leave it empty.
                            sChkNullCols = "PROCESS_ID,APPROVER,USER,CAN_MANAGE_OTHERS_TIMELOG";
                        }
                        else
                        {
                            sChkNullCols = string.Empty;
                        }
                        bValid_UPDATE_TIMESHEET_USERS = oTools.ValidateInputDataTable(Modules.PROJECT, ref oAllMessages, ref oDsInput, sTable, sPrmyColms, sChkNullCols);

                        // SUCCESS only when all four table checks passed; any single failure
                        // leaves FAILURE.
                        if (bValid_INPUT_MAIN && bUsinFunctionalProperty && bValid_REMOVE_TIMESHEET_USERS && bValid_UPDATE_TIMESHEET_USERS)
                        {
                            returnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECT, (int)(ProjectsEvents.ERRORINVALIDINPUTPARMS)));
                }
            }
            catch (Exception ex)
            {
                // An exception becomes a TECHNICALFAILURE message and the method returns FAILURE
                // rather than rethrowing.
                aFieldsFormat = new List<string>();
                aFieldsFormat.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECT, (int)ProjectsEvents.TECHNICALFAILURE, aFieldsFormat));
            }
            finally
            {
                // Copying the messages here, in finally, means messages from tables already
                // checked still reach moBaton when a later check throws.
                if (oAllMessages != null && oAllMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oAllMessages);
                }
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oAllMessages = null;
                sPrmyColms = null;
                aFieldsFormat = null;
            }
            return returnCode;
        }

    }
}
