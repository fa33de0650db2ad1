/*
 * Holds the result of a mail reply. saveExterResult branches on MAIL_TYPE and STAGE_ID and writes
 * one row for each entry in resultExtObj.
 */
using System.Collections.Generic;

namespace Wrench_DataContract.Mail
{
    public class MailReplyOutput
    {
        public string EXTERNAL_MAIL { get; set; }
        public int PROCESS_ID { get; set; }
        public string MAIL_TO { get; set; }
        public int MAIL_TYPE { get; set; }
        public int STAGE_ID { get; set; }

        public List<ResultExtObj> resultExtObj { get; set; }
        public List<string> outputXmlURL { get; set; }
        public ENVELOPE_SAS_TOKEN sasToken { get; set; }
    }

    /// <summary>
    /// One recipient row of an external mail, with the same columns that getMailReplyPostInfo
    /// passes to its insert procedure.
    /// </summary>
    public class ResultExtObj
    {
        public int MAIL_SL_ID { get; set; }
        public string MAIL_CC { get; set; }
        public string MAIL_BCC { get; set; }
        public string MAIL_TO { get; set; }

        public int MAIL_TYPE { get; set; }
        public int PROCESS_ID { get; set; }
        public string PROCESS_INSTANCE_ID { get; set; }              
        public string RUN_ID { get; set; }
        public string RECIPIENT_USERID { get; set; }
        public string REGISTRATION_TOKEN { get; set; }
        public string MAIL_CONTENT { get; set; }
        public string MAIL_SUBJECT { get; set; }
        public string FROM_USER { get; set; }
        public string MAIL_ID { get; set; }
        public int APPROVER { get; set; }
        public int STAGE_ID { get; set; }
        public string PROC_NAME { get; set; }
    }


}
