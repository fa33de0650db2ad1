using System;
using System.Data;
using System.Data.SqlClient;
using Wrench_DataContract.Utilities;

namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Data access of the actions of a process (procedures of the host's database).
    /// </summary>
    public class PMActionDA : CActionDA
    {
        /// <summary>
        /// Whether the actions of a process and transmission are complete: oResult.SUCCESSFUL_RESULT is 1 when they
        /// are (the procedure's SUCCESSFUL_RESULT), else 0.
        /// </summary>
        public static void getCompletedActionCount(int? iProcessId, string sTransmissionId, out ProcessRequest oResult)
        {
            SqlParameter[] aParameters =
            {
                new SqlParameter("@I_PROCESS_ID", (object)iProcessId ?? DBNull.Value),
                new SqlParameter("@I_TL_ID", sTransmissionId)
            };
            DataSet oDsCount = CommonDA.ExecuteSPDS_Slave("pr_wr_get_completed_action_count", aParameters);
            oResult = new ProcessRequest { PROCESS_ID = iProcessId };
            if (oDsCount.Tables.Count > 0 && oDsCount.Tables[0].Rows.Count > 0)
            {
                oResult.SUCCESSFUL_RESULT = Convert.ToInt32(oDsCount.Tables[0].Rows[0]["SUCCESSFUL_RESULT"]);
            }
        }
    }
}
