using System;
using System.Data;
using System.Data.SqlClient;
using Wrench_DataContract.Mail;

namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Transmissions of the process manager (procedures of the host's database).
    /// </summary>
    public class TL : CActionDA
    {
        /// <summary>
        /// Starts a transmission and gives back its token (O_TL_TOKEN of the procedure's first row; null when none).
        /// </summary>
        /// <param name="oTransmission">The transmission.</param>
        /// <param name="bByMail">True when the transmission goes out by mail.</param>
        public static PostOutput Post(TransmissionId oTransmission, bool bByMail)
        {
            DBCommit();
            SqlParameter[] aParameters =
            {
                new SqlParameter("@I_TL_ID", oTransmission.TL_ID),
                new SqlParameter("@I_BY_MAIL", bByMail ? 1 : 0)
            };
            DataSet oDsPosted = CommonDA.ExecuteSPDS_Slave("pr_wr_post_transmission", aParameters);
            PostOutput oOutput = new PostOutput();
            if (oDsPosted.Tables.Count > 0 && oDsPosted.Tables[0].Rows.Count > 0)
            {
                oOutput.tlToken = Convert.ToString(oDsPosted.Tables[0].Rows[0]["O_TL_TOKEN"]);
            }
            return oOutput;
        }
    }
}
