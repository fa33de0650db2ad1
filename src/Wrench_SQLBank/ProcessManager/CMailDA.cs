using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;

namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Data access of the posting of a mail by the process manager (procedures of the host's database).
    /// </summary>
    public class CMailDA : CActionDA
    {
        /// <summary>
        /// A mail: table 0 one row per recipient (MAIL_ID, TL_ID, RECIPIENTS, PROCESS_ID, STAGE_ID, RUN_ID, LOGIN_NAME,
        /// SL_NO, EXTERNAL_MAIL_ID, MAIL_MODE), table 1 the mail settings of its object.
        /// </summary>
        public static DataSet getMailDetailById(int iMailId)
        {
            return CommonDA.ExecuteSPDS_Slave("pr_wr_get_mail_detail_by_id", new[] { new SqlParameter("@I_MAIL_ID", iMailId) });
        }

        /// <summary>
        /// Saves the posting of a mail to its internal and external recipients and gives back the transmission token,
        /// the ids of the e-mail log rows and the substituted fields (JSON) that the procedure returns in its first row.
        /// </summary>
        public static void savePostMailData(int iMailId, string sUserId, List<int> liInternalMailIds, string sSingleMail, List<string> lsExternalMailIds,
                                            string sTransmissionId, out string sTransmissionToken, out string sEmailLogIds, out string sSubstitutedFields,
                                            int iStageId, List<int?> liInternalReplyMailIds, List<Tuple<string, int, int?>> loExternalReplyMailIds, int iRunId,
                                            int? iProcessId, string sMailOperationIds, int iEnableLink)
        {
            DBCommit();
            SqlParameter[] aParameters =
            {
                new SqlParameter("@I_MAIL_ID", iMailId),
                new SqlParameter("@I_USER_ID", sUserId),
                new SqlParameter("@I_INTERNAL_MAIL_IDS", string.Join(",", liInternalMailIds)),
                new SqlParameter("@I_SINGLE_MAIL", sSingleMail),
                new SqlParameter("@I_EXTERNAL_MAIL_IDS", string.Join(",", lsExternalMailIds)),
                new SqlParameter("@I_TL_ID", sTransmissionId),
                new SqlParameter("@I_STAGE_ID", iStageId),
                new SqlParameter("@I_INTERNAL_REPLY_MAIL_IDS", string.Join(",", liInternalReplyMailIds)),
                new SqlParameter("@I_EXTERNAL_REPLY_MAIL_IDS", JsonConvert.SerializeObject(loExternalReplyMailIds.Select(t => new { EXTERNAL_MAIL_ID = t.Item1, MAIL_MODE = t.Item2, SL_NO = t.Item3 }))),
                new SqlParameter("@I_RUN_ID", iRunId),
                new SqlParameter("@I_PROCESS_ID", (object)iProcessId ?? DBNull.Value),
                new SqlParameter("@I_MAIL_OPERATION_IDS", sMailOperationIds),
                new SqlParameter("@I_ENABLE_LINK", iEnableLink)
            };
            DataSet oDsSaved = CommonDA.ExecuteSPDS_Slave("pr_wr_save_post_mail_data", aParameters);
            DataRow oRow = oDsSaved.Tables.Count > 0 && oDsSaved.Tables[0].Rows.Count > 0 ? oDsSaved.Tables[0].Rows[0] : null;
            sTransmissionToken = oRow == null ? string.Empty : Convert.ToString(oRow["O_TL_TOKEN"]);
            sEmailLogIds = oRow == null ? string.Empty : Convert.ToString(oRow["O_EMAIL_LOG_IDS"]);
            sSubstitutedFields = oRow == null ? string.Empty : Convert.ToString(oRow["O_SUBSTITUTED_FIELDS"]);
        }
    }
}
