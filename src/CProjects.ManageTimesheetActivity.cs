/*
 * Three members of the partial CProjects class. ManageTimesheetActivity reads an order id and
 * lists of activities to remove and add, turns them into one batch of SQL statements, and runs
 * that batch through CDBManager with a single ExecuteSQL call. GetSchemaManageRuleCriteria builds
 * an empty two-table DataSet for rule-criteria input. ValidateDataManageRuleCriteria checks an
 * input DataSet against the same table and column names. All three write ENTER and EXIT
 * diagnostics through moBaton, and the two methods with a catch block report errors by adding
 * messages to moBaton.Messages instead of letting exceptions escape.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_FileManager;
using Wrench_MessageBank;

#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns SUCCESS only when at least one statement was built and ExecuteSQL reports
        /// SUCCESS. It returns NO_UPDATES when neither activity table has rows, and UNKNOWN on a
        /// validation failure, a failed ExecuteSQL call or any exception.
        /// </summary>
        public CEnumerator.ReturnCode ManageTimesheetActivity(DataSet oDsInput)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            // Starts as UNKNOWN so that every early exit, and every path through the catch block,
            // returns UNKNOWN unless a later step sets another code.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.UNKNOWN;
            DataSet oDsTemp = null;
            List<string> oItems = null;
            List<string> oParams = null;
            List<string> oSQL = null;
            // Stays -1 until TryParse succeeds; once the guard passes it holds the parsed ORDER_ID
            // that every statement in the batch uses.
            int iOrderId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // The input needs at least three tables and an INPUT_MAIN table whose first row
                // has an ORDER_ID that parses as an integer. For example, "42" passes, while "abc"
                // or an empty value fails the guard. Rows after the first in INPUT_MAIN are
                // ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId))
                {
                    // This exception is caught by this method's own catch block, so the caller
                    // gets UNKNOWN plus a WRENCH_EXCEPTION message that carries this message text,
                    // not an exception.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.Menu.MsgNo.WRENCH_VOID_CALL, null, (int)CEnumerator.MessageType.ERROR));
                }

                if (ValidateManageTimesheetActivity(oDsInput) == CEnumerator.ReturnCode.FAILED)
                {
                    // Returns from inside the try block, so the finally block still logs EXIT; the
                    // return value is UNKNOWN at this point.
                    return oReturnCode;
                }

                // Collects every statement for one ExecuteSQL call. Removal statements are added
                // before addition statements, so a batch built from two removal rows and one
                // addition row holds three statements in that order.
                oSQL = new List<string>();
                if (oDsInput.Tables.Contains("REMOVE_TIMESHEET_ACTIVITY") && oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count; iIndex++)
                    {
                        oParams = new List<string>();
                        // Each removal uses template 2066 with a list of parameters in a fixed
                        // order: the row's ACTIVITY_ID first, then the order id.
                        oParams.Add(oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows[iIndex]["ACTIVITY_ID"].ToString());
                        oParams.Add(iOrderId.ToString());
                        oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH, 2066, oParams));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_TIMESHEET_ACTIVITY") && oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count; iIndex++)
                    {
                        // Each addition row gets a new DataSet, so the ORDER_ID and ACTIVITY_ID
                        // parameters of one row are never mixed with those of another row.
                        oDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDsTemp, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows[iIndex]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // The statement is generated from the ORDER_TIMELOG_ACTIVITY table name
                        // and the two typed parameters, not from a numbered template.
                        oSQL.Add(CSQLManager.GetSQL("ORDER_TIMELOG_ACTIVITY", oDsTemp));
                    }
                }

                oDbManager = new CDBManager(ref moBaton);
                // An empty batch never reaches the database; the method reports NO_UPDATES
                // instead.
                if (oSQL.Count > 0)
                {
                    if (oDbManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.SUCCESS)
                        oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
                else
                {
                    oReturnCode = CEnumerator.ReturnCode.NO_UPDATES;
                }
            }
            catch (Exception oException)
            {
                // Turns any exception, including the guard's own, into a WRENCH_EXCEPTION message
                // holding the exception text; oReturnCode keeps whatever value it had when the
                // exception was thrown.
                oItems = new List<string>();
                oItems.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.Menu.MsgNo.WRENCH_EXCEPTION, oItems, (int)CEnumerator.MessageType.ERROR));
            }
            finally
            {
                // Runs on every exit path, including the early return after validation, so each
                // ENTER log line has a matching EXIT line.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDbManager = null;
                oDsTemp = null;
                oItems = null;
                oParams = null;
                oSQL = null; 
            }

            return oReturnCode;
        }

        /// <summary>
        /// Returns a schema definition for managing rule criteria.
        /// </summary>
        public DataSet GetSchemaManageRuleCriteria()
        {
            // This method has no catch block, so an exception from CTools or DataTable goes up to
            // the caller, after the finally block has logged EXIT.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oTables = null;
            DataTable oTable = null;  // table object
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                CTools oTools = new CTools(ref moBaton);
                oTables = new DataSet();

                /// MAIN
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                // The column definitions here use the same table and column names that
                // ValidateDataManageRuleCriteria checks. If a column is renamed or added here, the
                // matching lists in the validator must change too.
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oTable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oTable, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oTable, "IS_PLANNED_AS_FORECAST", CEnumerator.DBManager.DataTypes.INT, true, false);
                // Add Table to Table Collection 
                oTables.Tables.Add(oTable);

                /// RULE_CRITERIA_DTL
                oTable = new DataTable();
                // The second table holds rule-criteria detail rows keyed by PROCESS_ID and
                // RULE_ID.
                oTable.TableName = "INPUT_RULE_CRITERIA_DTL";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oTable, "RULE_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oTable, "REF_TYPE", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oTable, "REF_ID", CEnumerator.DBManager.DataTypes.INT,true, false);
                oTools.AddInputDataColumn(ref oTable, "REF_CRITERIA_DATE_TYPE", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oTable, "CRITERIA_OPERATOR", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oTable, "DURATION", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oTable, "CONSTRAINT_OPERATOR", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oTable, "CONSTRAINT_REF_TYPE", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oTable, "CONSTRAINT_REF_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oTable, "CONSTRAINT_REF_DATE_TYPE", CEnumerator.DBManager.DataTypes.INT, true, false);
                // Add Table to Table Collection
                oTables.Tables.Add(oTable);


            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oTable = null;
            }

            // Returns a DataSet with the two tables defined and no rows, for the caller to fill.
            return oTables;         // return holding data set
        }

        /// <summary>
        /// Returns SUCCESS only when both tables pass ValidateInputDataTable; otherwise it returns
        /// UNKNOWN.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageRuleCriteria(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.UNKNOWN;
            string sTableReference = string.Empty;
            string sColumnReference = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> oValidationMessage = null;
            List<string> oItems = null;

            bool bDataValidated = false;
            bool bDataValidatedActualLog = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                //// Parameter Validation
                if (oDsInput != null)
                {
                    //// Main Validation
                    oValidationMessage = new List<CMessage>();

                    // With fewer than two tables the method adds one error and returns before any
                    // column checks; the finally block still runs, but oValidationMessage is still
                    // empty.
                    if (oDsInput.Tables.Count < 2) { moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RULE_CRITERIA, (int)CEnumerator.RuleCriteria.MsgNo.RULE_CRITERIA_DATATABLES_INVALID, null, (int)CEnumerator.MessageType.ERROR)); return oReturnCode; }

                    CTools oTools = new CTools(ref moBaton);

                    //// Main Table Validation
                    sTableReference = "INPUT_MAIN";
                    sColumnReference = "PROCESS_ID,RULE_SET_ID,CALENDAR_ID,IS_PLANNED_AS_FORECAST";
                    sMandatoryColumns = "PROCESS_ID,RULE_SET_ID,CALENDAR_ID";
                    // Both table checks add to the same oValidationMessage list, and the second
                    // check runs even if the first one fails, so a caller sees the problems in
                    // both tables at once.
                    bDataValidated =  oTools.ValidateInputDataTable(CEnumerator.Modules.WRENCH, ref oValidationMessage, ref oDsInput, sTableReference, sColumnReference, sMandatoryColumns);

                    sTableReference = "INPUT_RULE_CRITERIA_DTL";
                    sColumnReference = string.Empty;
                    sColumnReference = "PROCESS_ID,RULE_ID,REF_TYPE,REF_ID,REF_CRITERIA_DATE_TYPE,CRITERIA_OPERATOR,DURATION,CONSTRAINT_OPERATOR,CONSTRAINT_REF_TYPE,CONSTRAINT_REF_ID,CONSTRAINT_REF_DATE_TYPE";
                    sMandatoryColumns = string.Empty;
                    // REF_TYPE, REF_ID, REF_CRITERIA_DATE_TYPE, CRITERIA_OPERATOR and DURATION are
                    // mandatory here. The CONSTRAINT_* columns are allowed but not required.
                    sMandatoryColumns = "PROCESS_ID,RULE_ID,REF_TYPE,REF_ID,REF_CRITERIA_DATE_TYPE,CRITERIA_OPERATOR,DURATION";
                    bDataValidatedActualLog = oTools.ValidateInputDataTable(CEnumerator.Modules.WRENCH, ref oValidationMessage, ref oDsInput, sTableReference, sColumnReference, sMandatoryColumns);

                    // Both results must be true. For example, a valid INPUT_MAIN with a missing
                    // RULE_ID in the detail rows still leaves the result as UNKNOWN.
                    if (bDataValidated  & bDataValidatedActualLog)
                    {
                        // input is valid
                        oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                // parameter null message
                else
                {
                    // A null input produces a WRENCH_VOID_CALL message, and the method returns
                    // UNKNOWN.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.Menu.MsgNo.WRENCH_VOID_CALL, null, (int)CEnumerator.MessageType.ERROR));
                }
            }
            catch (Exception oException)
            {
                oItems = new List<string>();
                oItems.Add(oException.Message);
                // An exception still leaves oReturnCode as UNKNOWN, and any messages collected
                // before the exception are added by the finally block.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.Menu.MsgNo.WRENCH_EXCEPTION, oItems, (int)CEnumerator.MessageType.ERROR));
            }
            finally
            {
                // combine the messages
                if (oValidationMessage != null && oValidationMessage.Count > 0)
                    moBaton.Messages.AddRange(oValidationMessage);

                // By this point the collected validation messages have been added to
                // moBaton.Messages after any exception message, so they reach the caller on every
                // path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oValidationMessage = null;
                sColumnReference = null;
                oItems = null;
            }

            return oReturnCode;
        }


    }
}
