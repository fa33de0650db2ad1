/*
 * Builds and returns an empty DataSet that lays out the input tables for managing rules: a main
 * table, tables to add, update and remove rules and their detail rows, and tables to add and
 * remove custom rule details. Each table is made fresh, named, given its columns through
 * CTools.AddInputDataColumn, and then added to the set. The only primary key set here is on
 * INPUT_MAIN. Diagnostic Start and Final markers bracket the work, and Final sits in a finally
 * block so it runs even when building throws. This method adds no rows, so callers receive
 * structure only.
 */
using System.Data;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns the full layout in one call. If anything inside the try throws, the finally
        /// block still runs and the exception then passes to the caller, so no partly built set is
        /// ever returned.
        /// </summary>
        public DataSet GetSchemaManageRule()
        {
            // Declared outside the try so it can be returned after the finally block has run.
            DataSet loDs=new DataSet();
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            // One scratch variable is reused for every table. Each block assigns a new DataTable
            // before adding columns, so tables already placed in loDs are never changed by later
            // blocks.
            DataTable mloDatatable = null;

            try
            {
                // This Start marker is paired with the Final call in the finally block, so every
                // Start gets a matching Final.
                loDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                CTools mloTools = new CTools(ref moBaton);
                
                mloDatatable = new DataTable();

                mloDatatable.TableName = "INPUT_MAIN";
                // The trailing false is passed for some columns and left off for others, which
                // then take AddInputDataColumn's default. Which columns carry it is part of the
                // layout callers fill, so keep it when copying a column line.
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                // Table names must be unique within the set. Adding a second table named
                // INPUT_MAIN in the same namespace throws DuplicateNameException, so each block
                // needs its own name.
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                mloDatatable.TableName = "ADD_RULE";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_TEXT_INTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                // In this table, the completion percentages are typed Currency and the two finish
                // dates are typed Date. UPDATE_RULE uses the same column names typed Varchar, so
                // the two tables take these values in different forms.
                mloTools.AddInputDataColumn(ref mloDatatable, "COMPLETION_PERCENTAGE_RULE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Currency);
                mloTools.AddInputDataColumn(ref mloDatatable, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date);
                mloTools.AddInputDataColumn(ref mloDatatable, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date);
                mloTools.AddInputDataColumn(ref mloDatatable, "APPLY_ONLY_WHILE_ROUTING", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "COMPLETION_CUST_PERCENTAGE_RULE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Currency);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                // None of the columns in this table pass false. It shares PROCESS_ID with
                // INPUT_MAIN by column name only, because no DataRelation is defined between the
                // tables.
                mloDatatable.TableName = "ADD_RULE_DTL";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "ATTRIBUTE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "ATTRIBUTE_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                mloDatatable.TableName = "UPDATE_RULE";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_TEXT_INTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "CUSTOM_RULE_TEXT_INTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "COMPLETION_PERCENTAGE_RULE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "APPLY_ONLY_WHILE_ROUTING", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                // SL_NO appears only in UPDATE_RULE, and every column after RULE_ID is typed
                // Varchar here.
                mloTools.AddInputDataColumn(ref mloDatatable, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "COMPLETION_CUST_PERCENTAGE_RULE",Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                mloDatatable.TableName = "UPDATE_RULE_DTL";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "ATTRIBUTE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "ATTRIBUTE_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                mloDatatable.TableName = "REMOVE_RULE";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                mloDatatable.TableName = "REMOVE_RULE_DTL";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "ATTRIBUTE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                // This table is the only one that carries OBJECT_TYPE together with CLASS_ID,
                // CHAR_ID, LOV_ID and VALUE. REMOVE_CUSTOM_RULE_DTL below needs just the
                // identifying subset of these columns.
                mloDatatable.TableName = "ADD_CUSTOM_RULE_DTL";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "CONSIDER_ALL_LOV", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "CLASS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "CHAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "LOV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number);
                mloTools.AddInputDataColumn(ref mloDatatable, "VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar);
                loDs.Tables.Add(mloDatatable);

                mloDatatable = new DataTable();
                mloDatatable.TableName = "REMOVE_CUSTOM_RULE_DTL";
                mloTools.AddInputDataColumn(ref mloDatatable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "CLASS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                mloTools.AddInputDataColumn(ref mloDatatable, "CHAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false);
                loDs.Tables.Add(mloDatatable);

                // The key is set after all tables are added and is looked up by name. If
                // INPUT_MAIN is renamed above, the indexer returns null and this line throws.
                // Keying on PROCESS_ID makes that column unique and non-null, so adding two rows
                // with PROCESS_ID 5 throws ConstraintException.
                loDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs whether the try block completed or threw.
                loDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Final);
                loDiagnosis = null;
                // Clearing the scratch variable does not take the last table out of loDs, because
                // the set still holds every table added to it.
                mloDatatable = null;
            }

            // Reached only when the try block finished without an exception.
            return loDs;
        }
    }
}
