/*
 * Builds and returns an empty DataSet that describes the input tables for submitting a timesheet.
 * INPUT_MAIN holds an integer PROCESS_ID keyed on itself, and SUBMIT_DTL holds PROCESS_ID, TL_ID
 * and REMARKS keyed on TL_ID. Begin and End diagnostic traces bracket the work, and both helpers
 * share the class field moBaton by reference.
 */
using System.Data;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region "   GetSchemaSubmitRequst   "
        /// <summary>
        /// Purpose:        Get the Schema for the SubmitTimeSheet procedure
        /// Accepts:        N.A
        /// Returns:        DataSet -> Schema of the procedure input parameters.        
        /// Revision:       1
        /// </summary>
        public DataSet GetSchemaSubmitTimeSheet()
        {
            DataSet loSchemaDataSet = new DataSet();
            DataTable loInputSchema = null;
            Wrench_Utilities.CTools loTools;
            // Diagnostics is created before the try so the finally block can always write the End
            // trace.
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            try
            {
                //Trace the current execution
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Begin);

                loTools = new Wrench_Utilities.CTools(ref moBaton);
                loInputSchema = new DataTable();
                loInputSchema.TableName = "INPUT_MAIN"; //Attach the main parameters to the table.
                loTools.AddInputDataColumn(ref loInputSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.DataTypeInteger, true, true);
                loSchemaDataSet.Tables.Add(loInputSchema);
                // Keying on PROCESS_ID lets each process appear at most once in INPUT_MAIN.
                loSchemaDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loSchemaDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                //Set the schema for the InputDetail
                loInputSchema = null;
                loInputSchema = new DataTable();
                loInputSchema.TableName = "SUBMIT_DTL"; //The Submit Timesheet details
                // No type is passed here, so this column takes whatever type AddInputDataColumn
                // uses by default.
                loTools.AddInputDataColumn(ref loInputSchema, "PROCESS_ID");
                loTools.AddInputDataColumn(ref loInputSchema, "TL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.DataTypeInteger);
                loTools.AddInputDataColumn(ref loInputSchema, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.DataTypeString, true);
                loSchemaDataSet.Tables.Add(loInputSchema);
                // The key is TL_ID alone, so a TL_ID may appear only once in SUBMIT_DTL, even
                // under different PROCESS_ID values.
                loSchemaDataSet.Tables["SUBMIT_DTL"].PrimaryKey = new DataColumn[] { loSchemaDataSet.Tables["SUBMIT_DTL"].Columns["TL_ID"] };
            }
            finally
            {
                //Trace the current execution
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                // With no catch block, an exception still gets its End trace and then propagates
                // to the caller.
                loDiagnostics = null;

                loTools = null;
                loInputSchema = null;
            }

            return loSchemaDataSet;
        }

        #endregion
    }
}
