/*
 * Builds and returns an empty DataSet that describes the input expected for creating a change
 * request. The four tables are a main record, the objects under change, the per-object requests,
 * and custom property values. Each column comes from CTools.AddInputDataColumn with a name, a
 * database type and flags, and every table starts with PROCESS_ID. Diagnostics calls bracket the
 * work, with the exit call in a finally block so it runs whether or not building fails.
 */
using System.Data;
using SharedBase = Wrench_Shared.CEnumerator;
using Shared = Wrench_Shared;
using Utility = Wrench_Utilities;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region Local Variable
        #endregion

        #region Create_CR
        /// <summary>
        /// Only the schema is produced and no rows are added, so callers fill the tables themselves
        /// and the column names here are the contract they must match.
        /// </summary>
        public DataSet GetSchemaCreateCR()
        {
            // Created outside the try so that the finally block can always reach it.
            Utility.CDiagnostics oDiag = new Utility.CDiagnostics(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataTable oDataTable = null;

            try
            {
                // The Function trigger on entry pairs with the Exit trigger in the finally block.
                oDiag.WrenchDiagnosis(SharedBase.DiagnosisTrigger.Function);

                Utility.CTools oTool = new Utility.CTools(ref moBaton);

                // One variable is reused for every table, so each table must be added to the set
                // before the variable is pointed at a new one.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the first column in all four tables, but no DataRelation links
                // them, so matching child rows to a main row is left to the code that reads the
                // set.
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", SharedBase.DBManager.DataTypes.INTEGER, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "CR_REF_NO", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "CR_MODE", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "CR_CATEGORY", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "ORDER_ID", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "REMARKS", SharedBase.DBManager.DataTypes.VARCHAR, true);

                // The primary key step below looks this table up by the name "INPUT_MAIN", so
                // renaming it here without changing that lookup would fail there.
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_CR_OBJECTS";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", SharedBase.DBManager.DataTypes.INTEGER, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_ID", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "INT_REV_NO", SharedBase.DBManager.DataTypes.INTEGER, false);
                oTool.AddInputDataColumn(ref oDataTable, "NEXT_USER_REV_NO_VALUE", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "NEXT_USER_REV_NO_INDEX", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "NEXT_LCS_CODE", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "NEXT_REV_NO_INDEX", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "IS_LCS_USER_REV_NO_OVERRIDEN", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "NEXT_LCS_REV_SERIES_ID", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "WF_TEAM_ID", SharedBase.DBManager.DataTypes.INTEGER, true);

                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_CR_REQUESTS";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", SharedBase.DBManager.DataTypes.INTEGER, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_ID", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "CHANGE_DESCRIPTION", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "REASON_FOR_CHANGE", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "CAUSE_CODE", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "PRIORITY", SharedBase.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref oDataTable, "REQUEST_REMARKS", SharedBase.DBManager.DataTypes.VARCHAR, true);

                oDataSet.Tables.Add(oDataTable);


                oDataTable = new DataTable();
                // Unlike the other three tables, this name has no INPUT_ prefix, so any lookup
                // must use this exact string.
                oDataTable.TableName = "CR_CUSTOM_PROPERTY";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", SharedBase.DBManager.DataTypes.INTEGER, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "CHAR_FIELD", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "CHAR_VALUE", SharedBase.DBManager.DataTypes.VARCHAR, true);
                oTool.AddInputDataColumn(ref oDataTable, "LOV_ID", SharedBase.DBManager.DataTypes.INTEGER, true);

                // After this add, PROCESS_ID becomes the primary key of INPUT_MAIN, so adding two
                // main rows with the same PROCESS_ID throws a ConstraintException, and Rows.Find
                // can locate a row by that value.
                oDataSet.Tables.Add(oDataTable);

                //Set Constraints
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                // Runs even when building throws, so the exit trace is logged on both paths.
                oDiag.WrenchDiagnosis(SharedBase.DiagnosisTrigger.Exit);
                oDiag = null;
                // Clearing this local does not touch the set, which still holds the last table
                // that was added.
                oDataTable = null;
            }

            // Reached only when no exception occurred, so a caller never receives a partly built
            // set.
            return oDataSet;
        }

    }
}
#endregion
