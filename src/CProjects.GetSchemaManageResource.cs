/*
 * Builds and returns a fresh DataSet that only describes input shape: seven named tables with
 * typed columns and no rows. INPUT_MAIN holds PROCESS_ID and ORDER_ID. Add, update and remove
 * tables key internal entries by PROCESS_ID and LOGIN_NAME. The external tables key theirs by
 * PROCESS_ID and, after creation, EMAIL_ADDRESS_ID. Every column goes through
 * CTools.AddInputDataColumn, which, like CDiagnostics, is built on the class's shared moBaton.
 * Entry and exit diagnosis calls bracket the work, the exit one in a finally block so it runs
 * whether or not building the tables throws.
 */
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Each call creates new DataSet and DataTable objects, so a caller can add rows to the
        /// result without changing what later calls return.
        /// </summary>
        public DataSet GetSchemaManageResource()
        {
            // Created before the try so the finally block can always reach it for the exit call.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            // Although named like a field, this is a local that is reassigned to each new table in
            // turn; earlier tables stay reachable through oDS after it moves on.
            DataTable moDataTable = null;

            try
            {
                // The entry call sits inside the try, so if it throws, the finally block still
                // records the exit point.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);
                oDS = new DataSet();

                moDataTable = new DataTable();
                moDataTable.TableName = "INPUT_MAIN";
                // Across this method the first flag is false only for identifying columns
                // (PROCESS_ID, ORDER_ID, LOGIN_NAME, EMAIL_ADDRESS_ID) and true for every other
                // column, while the second flag is false everywhere.
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                // The table is added only after its columns because moDataTable is passed by ref
                // and could be replaced by AddInputDataColumn; adding last puts the table that
                // actually carries the columns into the set.
                oDS.Tables.Add(moDataTable);

                moDataTable = new DataTable();
                // Besides the two identifying columns, these columns carry typed values: Integer
                // for the EDIT_, ALLOW_, MANAGE_ and VIEW_ columns, NVarChar for POSITION_CODE,
                // Boolean for MAIL_FETCH_ON and Decimal for BUDGETED_DURATION and COST_PER_HOUR.
                moDataTable.TableName = "ADD_ORDER_RESOURCES";
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarChar, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_WBS", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "ALLOW_TIMELOG", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "POSITION_CODE", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "MAIL_FETCH_ON", CEnumerator.DBManager.DataTypes.Boolean, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_PROJECT", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "COST_PER_HOUR", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_BUDGET", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_CMTMNT", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_CHG_ORD", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "APPR_REJ_CST_CHG_ORD", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_CR", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_RISK", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_SNAG", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_ISSUE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_NCR_SAFETY", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_NCR_QUALITY", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "MANAGE_BOQ", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "VIEW_CST", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDS.Tables.Add(moDataTable);

                moDataTable = new DataTable();
                // Same column names in the same order as ADD_ORDER_RESOURCES, but most value
                // columns are declared NVarChar here. For example, COST_PER_HOUR is Decimal in the
                // add table and text in this one, so a value such as 12.5 arrives as the string
                // "12.5".
                moDataTable.TableName = "UPDATE_ORDER_RESOURCES";
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarChar, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_WBS", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "ALLOW_TIMELOG", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "POSITION_CODE", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "MAIL_FETCH_ON", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_PROJECT", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "COST_PER_HOUR", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_BUDGET", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_CMTMNT", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_CHG_ORD", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "APPR_REJ_CST_CHG_ORD", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_CST_CR", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_RISK", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_SNAG", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_ISSUE", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_NCR_SAFETY", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EDIT_NCR_QUALITY", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "MANAGE_BOQ", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "VIEW_CST", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDS.Tables.Add(moDataTable);

                moDataTable = new DataTable();
                // Removal needs only the pair that identifies an internal entry, so this table has
                // just PROCESS_ID and LOGIN_NAME.
                moDataTable.TableName = "REMOVE_ORDER_RESOURCES";
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarChar, false, false);
                oDS.Tables.Add(moDataTable);

                moDataTable = new DataTable();
                // An external entry being added has no id of its own yet. Only PROCESS_ID is
                // passed with the false flag, and every contact column gets true.
                moDataTable.TableName = "ADD_ORDER_RESOURCES_EXTERNAL";
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "EMAIL_NAME", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "DESIGNATION", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "COMPANY", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "PHONE", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oDS.Tables.Add(moDataTable);

                moDataTable = new DataTable();
                moDataTable.TableName = "UPDATE_ORDER_RESOURCES_EXTERNAL";
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                // Update and remove for external entries add EMAIL_ADDRESS_ID, with the same false
                // flag as PROCESS_ID, to pick out which existing entry is meant.
                oTools.AddInputDataColumn(ref moDataTable, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "EMAIL_NAME", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "DESIGNATION", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "COMPANY", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref moDataTable, "PHONE", CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oDS.Tables.Add(moDataTable);

                moDataTable = new DataTable();
                // Like REMOVE_ORDER_RESOURCES, this carries only the identifying pair.
                moDataTable.TableName = "REMOVE_ORDER_RESOURCES_EXTERNAL";
                oTools.AddInputDataColumn(ref moDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref moDataTable, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oDS.Tables.Add(moDataTable);

                // By ADO.NET rules, making PROCESS_ID the primary key also makes it unique and
                // non-null in INPUT_MAIN. Adding a second row with PROCESS_ID 5 therefore throws a
                // ConstraintException. The other six tables get no key, so, for example,
                // ADD_ORDER_RESOURCES can take two rows for process 5 with different LOGIN_NAME
                // values. The key is set after all tables are added, and it looks tables and
                // columns up by name, so those names must match the ones used above.
                oDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                // There is no catch block. An exception from any step above still reaches the
                // caller, but only after this exit call runs.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiag = null;
                // Clearing the local only drops this reference; the last table,
                // REMOVE_ORDER_RESOURCES_EXTERNAL, stays owned by oDS.
                moDataTable = null;
            }
            // Reached only when every step in the try succeeded, so the set returned always holds
            // all seven tables, with columns and no rows.
            return oDS;
        }
    }
}
