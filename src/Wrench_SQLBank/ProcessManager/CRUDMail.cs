using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Wrench_DataContract.Mail;

namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Data access of the process manager's mails (procedures of the host's database).
    /// </summary>
    public class CRUDMail : CActionDA
    {
        /// <summary>
        /// The internal mails that a request's mails gave (table 0 of the procedure: one MAIL_ID per row), under the
        /// request's process id.
        /// </summary>
        public static InternalMailId GetInternalMailId(InternalMailId oRequest)
        {
            SqlParameter[] aParameters =
            {
                new SqlParameter("@I_PROCESS_ID", (object)oRequest.PROCESS_ID ?? DBNull.Value),
                new SqlParameter("@I_MAIL_IDS", string.Join(",", oRequest.mailIds ?? new List<int>())),
                new SqlParameter("@I_IS_SINGLE_MAIL", oRequest.isSinglemail)
            };
            DataSet oDsMails = CommonDA.ExecuteSPDS_Slave("pr_wr_get_internal_mail_id", aParameters);
            return new InternalMailId
            {
                PROCESS_ID = oRequest.PROCESS_ID,
                mailIds = oDsMails.Tables[0].AsEnumerable().Select(r => Convert.ToInt32(r["MAIL_ID"])).ToList()
            };
        }
    }
}
