/*
 * Decides whether file linking is enabled for a file by reading its file type and order id, then
 * passing them to the two-argument overload.
 */
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        public bool IsFileLinkingEnabled(int iFileId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oTemp = null;
            bool bReturn = false;
            List<string> asFileId;
            string sFiletype = string.Empty;
            int order_id = -1;
            // There is no catch block, so database errors propagate to the caller after the
            // finally block logs the method end.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                CDBManager oDBmanager = new CDBManager(ref moBaton);
                asFileId = new List<string>();
                asFileId.Add(iFileId.ToString());
                oTemp = new DataSet();
                oTemp = oDBmanager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.IsFileLinkingEnabled, asFileId), false);
                // With no matching row, the overload receives order id -1 and an empty file type.
                if (oTemp != null && oTemp.Tables.Count > 0 && oTemp.Tables[0].Rows.Count > 0)
                {
                    sFiletype = oTemp.Tables[0].Rows[0][DBFields.Document.FileType].ToString();
                    // A non-numeric or empty OrderID makes TryParse set order_id to 0, not -1.
                    int.TryParse(oTemp.Tables[0].Rows[0][DBFields.OrderID].ToString(), out order_id);
                }
                bReturn = IsFileLinkingEnabled(order_id, sFiletype);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oTemp = null;
            }
            return bReturn;
        }
    }
}
