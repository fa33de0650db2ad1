/*
 * Turns an input DataSet of rule date criteria into one batch of SQL statements and runs them
 * together, and builds an empty input schema. ManageRuleCriteria checks the input, reads the task
 * and rule-set ids from the INPUT_MAIN row and builds a parameter DataSet for each statement. It
 * then queues delete statements for the task when one header row already exists, followed by one
 * header statement and one statement per detail row, and hands the whole list to
 * CDBManager.ExecuteSQL. Exceptions are turned into a message on moBaton and leave the result as
 * Failure. GetSchemaProcessTaskRuleDateCriteria returns a one-table DataSet with PROCESS_ID as its
 * primary key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix;

public partial class CWorkBreakdownStructure
{
    public ReturnCode ManageRuleCriteria(DataSet oDsInput)
    {
        //Objects
        CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
        CDBManager oManager = null;
        // Starts as Failure and only becomes Success when the batch runs; early returns and caught
        // exceptions keep this value.
        ReturnCode eReturnCode = ReturnCode.Failure;

        //Data
        DataSet oDsTemp = null;
        List<string> oParams = null;
        List<string> oQueries = null;
        // Holds the parsed RULE_SET_ID value, not a process id; stays 0 when parsing fails.
        int nProcessID = 0;
        int nTaskId = 0;

        try
        {
            // Process Diagnostics
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

            //Check to see if we have any input
            if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
            {
                // The thrown exception is caught by this method's own catch block, so callers see
                // Failure plus a message rather than an exception.
                throw new NucleusException(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, (int)ReturnCode.INVALID_INPUT_RECEIVED, null, 1));
            }

            if (ValidateManageRuleCriteria(oDsInput) == ReturnCode.Failure)
            {
                return eReturnCode;
            }

            oQueries = new List<string>();
            oManager = new CDBManager(ref moBaton);
            // TryParse leaves 0 on empty or non-numeric text, e.g. "" or "12a" gives 0, and that 0
            // is still used in the statements below.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_ID"].ToString(), out nProcessID);
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskId);

            oDsTemp = new DataSet();

            CSQLManager.MakeParm(ref oDsTemp, "TASK_ID", DataTypes.Number, nTaskId.ToString(), DBOperators.Equals);

            // Deletes are queued only when exactly one header row exists for the task; a count of
            // 0 or of 2 or more queues none.
            if (oManager.GetRowCount("WBS_RULE_DATE_CRITERIA", "TASK_ID", oDsTemp) == 1)
            {
                oParams = new List<string>();
                oParams.Add(nTaskId.ToString());
                // Both delete statements get the task id as their only argument and sit at the
                // front of the list, so the old rows go before the new rows are written.
                oQueries.Add(CSQLManager.GetSQL(Modules.WRK, (int)CLiterals.SQLPrefixIndex.DELETE, oParams));

                oQueries.Add(CSQLManager.GetSQL(Modules.WRK, (int)CLiterals.SQLPrefixIndex.DELETE_DTL, oParams));

            }

            // A fresh DataSet is needed so the TASK_ID parameter used for the count is not carried
            // into the header statement twice.
            oDsTemp = new DataSet();

            CSQLManager.MakeParm(ref oDsTemp, "TASK_ID", DataTypes.Number, nTaskId.ToString(), DBOperators.Equals);
            CSQLManager.MakeParm(ref oDsTemp, "RULE_SET_ID", DataTypes.Number, nProcessID.ToString(), DBOperators.Equals);
            CSQLManager.MakeParm(ref oDsTemp, "CALENDAR_ID", DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), DBOperators.Equals);
            CSQLManager.MakeParm(ref oDsTemp, "IS_PLANNED_AS_FORECAST", DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PLANNED_AS_FORECAST"].ToString(), DBOperators.Equals);

            oQueries.Add(CSQLManager.GetSQL("WBS_RULE_DATE_CRITERIA", oDsTemp));

            // One statement per detail row; with zero rows the batch holds only the optional
            // deletes and the header statement.
            for (int nRulesIndex = 0; nRulesIndex < oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count; nRulesIndex++)
            {
                oDsTemp = new DataSet();

                CSQLManager.MakeParm(ref oDsTemp, "TASK_ID", DataTypes.Number, nTaskId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsTemp, "RULE_ID", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["RULE_ID"].ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsTemp, "REF_TYPE", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["REF_TYPE"].ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsTemp, "REF_ID", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["REF_ID"].ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsTemp, "REF_CRITERIA_DATE_TYPE", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["REF_CRITERIA_DATE_TYPE"].ToString(), DBOperators.Equals);

                CSQLManager.MakeParm(ref oDsTemp, "CRITERIA_OPERATOR", DataTypes.String, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CRITERIA_OPERATOR"].ToString(), DBOperators.Equals);


                CSQLManager.MakeParm(ref oDsTemp, "DURATION", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["DURATION"].ToString(), DBOperators.Equals);

                // DBNull converts to an empty string, so null and empty CONSTRAINT_REF_TYPE both
                // skip all constraint parameters.
                if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_REF_TYPE"].ToString().Length > 0)
                {

                    if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_OPERATOR"].ToString().Length > 0)
                    {
                        // Matching ignores case through ToUpper, e.g. "greater than" gives ">" and
                        // "Less Than" gives "<"; any other text adds no CONSTRAINT_OPERATOR
                        // parameter while the other constraint fields are still added.
                        if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_OPERATOR"].ToString().ToUpper().Equals("GREATER THAN"))
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "CONSTRAINT_OPERATOR", DataTypes.String, ">", DBOperators.Equals);
                        }
                        else if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_OPERATOR"].ToString().ToUpper().Equals("LESS THAN"))
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "CONSTRAINT_OPERATOR", DataTypes.String, "<", DBOperators.Equals);
                        }
                    }


                    CSQLManager.MakeParm(ref oDsTemp, "CONSTRAINT_REF_TYPE", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_REF_TYPE"].ToString(), DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsTemp, "CONSTRAINT_REF_ID", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_REF_ID"].ToString(), DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsTemp, "CONSTRAINT_REF_DATE_TYPE", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["CONSTRAINT_REF_DATE_TYPE"].ToString(), DBOperators.Equals);


                }
                // SL_NO is optional; tables without that column build the statement without it.
                if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Contains("SL_NO"))
                {
                    CSQLManager.MakeParm(ref oDsTemp, "SL_NO", DataTypes.Number, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRulesIndex]["SL_NO"].ToString(), DBOperators.Equals);
                }

                oQueries.Add(CSQLManager.GetSQL("WBS_RULE_DATE_CRITERIA_DTL", oDsTemp));
            }

            if (oQueries.Count > 0)
            {
                // All queued statements go to ExecuteSQL as one list; only a Success result from
                // it changes the return value.
                if (oManager.ExecuteSQL(oQueries) == ReturnCode.Success)
                {
                    eReturnCode = ReturnCode.Success;
                }
            }
            else
            {
                eReturnCode = ReturnCode.NoAction;
            }


        }
        catch (Exception ex)
        {
            // The exception text becomes the single argument of the default business error
            // message, which is appended to the baton's messages.
            oParams = new List<string>();
            oParams.Add(ex.Message);

            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WRK, (int)CLiterals.ModuleMessages.DEFAULT_BIZ_ERROR_MESSAGE, oParams));
        }
        finally
        {
            // Process Diagnostics
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

            //Destroy Objects
            oDiagnostics = null;
            oManager = null;

            // Destroy Data Objects
            oDsTemp = null;
            oParams = null;
            oQueries = null;
        }
        return (eReturnCode);
    }

    /// <summary>
    /// Builds an empty DataSet describing the INPUT_MAIN table with PROCESS_ID, TASK_ID and
    /// RULE_SET_ID number columns; the last argument to AddInputDataColumn differs only for
    /// RULE_SET_ID.
    /// </summary>
    public DataSet GetSchemaProcessTaskRuleDateCriteria()
    {
        //Objects
        CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

        // Data
        DataSet oDS = null;
        DataTable oDT = null;

        // There is no catch block, so any exception reaches the caller after the finally block has
        // logged the diagnostics end.
        try
        {

            // Process Diagnostics
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

            //Create the utilities object
            CTools oTools = new CTools(ref moBaton);

            oDS = new DataSet();

            oDT = new DataTable();
            oDT.TableName = "INPUT_MAIN";

            oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", DataTypes.Number, false);
            oTools.AddInputDataColumn(ref oDT, "TASK_ID", DataTypes.Number, false);
            oTools.AddInputDataColumn(ref oDT, "RULE_SET_ID", DataTypes.Number, true);

            oDS.Tables.Add(oDT);
            // The primary key makes the DataTable reject rows with a null or duplicate PROCESS_ID
            // when they are added to this schema.
            oDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

        }
        finally
        {
            // Process Diagnostics
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);
            oDiagnostics = null;
            oDT = null;
        }
        return (oDS);
    }
}
