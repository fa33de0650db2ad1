/*
 * Builds an empty input DataSet for a document-modification mail request: a single INPUT_MAIN
 * table holding a process id and a list of document ids, keyed on both columns.
 */
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        public DataSet GetSchemaSendMailForDocumentModification()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oTempDS = null;
            DataTable oTempTable = null;

            // There is no catch block, so any exception reaches the caller after the finally block
            // logs the method end.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                CTools oTools = new CTools(ref moBaton);
                oTempTable = new DataTable();
                oTempDS = new DataSet();

                /**** Input Main *****/

                oTempTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTempTable, CEnumerator.Document.Columns.ProcessId, CEnumerator.DBManager.DataTypes.Integer, true, true, null, null, null, false);
                oTools.AddInputDataColumn(ref oTempTable, CEnumerator.Document.Columns.iDocId, CEnumerator.DBManager.DataTypes.ListOfIntegers, false, false, null, null, null, false);

                oTempDS.Tables.Add(oTempTable);

                // The composite primary key makes the table reject a second row with the same
                // process id and document-id list, and it forbids nulls in either column.
                oTempDS.Tables[CEnumerator.Document.InputDS.Tables.INPUT_MAIN.ToString()].PrimaryKey = new DataColumn[]
                        {
                            oTempDS.Tables[CEnumerator.Document.InputDS.Tables.INPUT_MAIN.ToString()].Columns[CEnumerator.Document.Columns.ProcessId],
                            oTempDS.Tables[CEnumerator.Document.InputDS.Tables.INPUT_MAIN.ToString()].Columns[CEnumerator.Document.Columns.iDocId]
                        };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oTempTable = null;
            }
            return oTempDS;
        }
    }
}
