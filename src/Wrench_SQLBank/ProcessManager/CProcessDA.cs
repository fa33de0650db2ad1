using System.Collections.Generic;
using Wrench_DataContract.Mail;
using Wrench_Utilities;

namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Data access of the process manager's own settings (procedures of the host's database).
    /// </summary>
    public class CProcessDA : CActionDA
    {
        /// <summary>The stored SMTP settings of the system, first the one to use.</summary>
        public List<SMTPMailSetting> GetSMTPMailsettings()
        {
            return new DataSetMapper().GetObjectFromTable<SMTPMailSetting>(CommonDA.ExecuteSPDS_Slave("pr_wr_get_smtp_mail_settings", null).Tables[0]);
        }

        /// <summary>The default sender of the system's mails (no row when none is set).</summary>
        public List<DefaultMailInfo> GetDefaultMailInfo()
        {
            return new DataSetMapper().GetObjectFromTable<DefaultMailInfo>(CommonDA.ExecuteSPDS_Slave("pr_wr_get_default_mail_info", null).Tables[0]);
        }
    }
}
