/*
 * Builds the RegisterFiles input layout with no rows and returns it, with diagnostic Start and End
 * entries around the work so that a failure still logs End.
 */
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Builds the empty input DataSet of RegisterFiles: one INPUT_MAIN table with the process id,
        /// the document and file registered, and the order, path and source location of the file.
        /// </summary>
        public DataSet GetSchemaRegisterFiles()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oTempDS = null;
            DataTable oTempTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);
                oTempTable = new DataTable("INPUT_MAIN");
                // The three identifying columns pass false as the fourth argument. ORDER_ID,
                // FILE_PATH and SOURCE_FILE_LOCATION leave that argument to the method's default.
                oTools.AddInputDataColumn(ref oTempTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oTempTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oTempTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oTempTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oTempTable, "FILE_PATH", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oTempTable, "SOURCE_FILE_LOCATION", CEnumerator.DBManager.DataTypes.String);

                oTempDS = new DataSet();
                oTempDS.Tables.Add(oTempTable);
            }
            finally
            {
                // There is no catch, so an exception from building the table reaches the caller
                // after End is logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oTempTable = null;
            }
            // The return follows the finally block, so a set comes back only when every column and
            // the table were added without an exception.
            return oTempDS;
        }
    }
}
