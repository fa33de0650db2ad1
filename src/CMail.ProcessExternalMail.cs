using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using SQL = Wrench_DataContract.Utilities.SQL;
using NetMail = System.Net.Mail;

namespace PelvaNix
{
    public partial class CMail
    {
        #region ProcessExternalMail

        /// <summary>MAIL bank numbers of the external send.</summary>
        private const int SQL_EXT_MAIL_HEADER = 9501, SQL_EXT_MAIL_RECIPIENTS = 9502, SQL_EXT_MAIL_SENT = 9503;

        /// <summary>MAIL message numbers of the external send.</summary>
        private const int MSG_EXT_MAIL_FAILED = 22, MSG_EXT_MAIL_NOT_FOUND = 9501, MSG_EXT_MAIL_NO_RECIPIENTS = 9502;

        /// <summary>
        /// Sends a saved mail (MAIL_BOX) to its external recipients (MAIL_RECIPIENTS_EXTERNAL, by
        /// MAIL_MODE: TO, CC, BCC) and clears its EXT_MAIL_PENDING flag once sent. The sender is the
        /// address passed in, else the one of the mail's object (ManageFromEmailAddress), else the
        /// host's SMTP settings; with MailPickupDirectory set the mail is written to that folder.
        /// The outcome is recorded on the external recipients as CMail.SendEwsExternalMail does (UpdateRecepientStatus:
        /// MAIL_STATUS 1 sent, 0 failed with the error as REMARKS, which RetryFailedExternalMail resets).
        /// A failed send leaves the mail pending; with bFailureMailRequired the sender is told of
        /// the failure by a mail of its own.
        /// </summary>
        /// <param name="iMailId">The saved mail.</param>
        /// <param name="sFromEmailId">Sender address, or empty.</param>
        /// <param name="sFromEmailPwd">Sender password, or empty.</param>
        /// <param name="bFailureMailRequired">Whether a failed send is mailed back to the sender.</param>
        /// <param name="sAccessKey">Access key of the mail's item, sent with it as the X-Access-Key header.</param>
        /// <param name="iAccessKeyType">Kind of the access key (-1: none).</param>
        /// <returns>Success when sent, otherwise Failed.</returns>
        private CEnumerator.ReturnCode ProcessExternalMail(int iMailId, string sFromEmailId, string sFromEmailPwd, bool bFailureMailRequired,
            string sAccessKey, int iAccessKeyType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            DataSet oDsMail = null;
            List<string> lstParams = null;
            NetMail.MailMessage oMessage = null;
            string sMailTo = string.Empty;
            string sBody = string.Empty;
            int iUseObjectMailId = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                lstParams = new List<string> { iMailId.ToString() };
                oDsMail = oDBManager.GetData(new List<SQL>
                {
                    new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.MAIL, SQL_EXT_MAIL_HEADER), Parameter = lstParams, TableName = "MAIL_BOX" },
                    new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.MAIL, SQL_EXT_MAIL_RECIPIENTS), Parameter = lstParams, TableName = "RECIPIENTS" }
                });
                if (oDsMail.Tables["MAIL_BOX"].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, MSG_EXT_MAIL_NOT_FOUND, lstParams));
                    return eReturn;
                }
                if (oDsMail.Tables["RECIPIENTS"].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, MSG_EXT_MAIL_NO_RECIPIENTS, lstParams));
                    return eReturn;
                }
                DataRow oRow = oDsMail.Tables["MAIL_BOX"].Rows[0];
                if (GetMailMessage(iMailId, ref sBody) != CEnumerator.ReturnCode.Success)
                {
                    return eReturn;
                }

                // The sender: the one passed in, else the object's own address.
                if (string.IsNullOrEmpty(sFromEmailId))
                {
                    sFromEmailPwd = string.Empty;
                    ManageFromEmailAddress(Convert.ToInt32(oRow["OBJECT_ID"]), Convert.ToInt32(oRow["OBJECT_TYPE"]), Convert.ToInt32(oRow["OPERATION_ID"]),
                        ref sFromEmailId, ref sFromEmailPwd, ref iUseObjectMailId);
                }
                if (string.IsNullOrEmpty(sFromEmailId))
                {
                    sFromEmailId = oRow["SENDER_EMAIL"].ToString();
                }
                oMessage = new NetMail.MailMessage();
                if (!string.IsNullOrEmpty(sFromEmailId))
                {
                    oMessage.From = new NetMail.MailAddress(sFromEmailId);
                }
                oMessage.Subject = oRow["SUBJECT"].ToString();
                oMessage.Body = sBody;
                oMessage.IsBodyHtml = true;
                if (!string.IsNullOrEmpty(sAccessKey) && iAccessKeyType != -1)
                {
                    oMessage.Headers["X-Access-Key"] = iAccessKeyType + ";" + sAccessKey;
                }
                foreach (DataRow oRecipient in oDsMail.Tables["RECIPIENTS"].Rows)
                {
                    string sAddress = oRecipient["EXTERNAL_MAIL_ID"].ToString().Trim();
                    int iMode = oRecipient["MAIL_MODE"] == DBNull.Value ? (int)CEnumerator.MailMode.TO : Convert.ToInt32(oRecipient["MAIL_MODE"]);
                    if (sAddress.Length == 0)
                    {
                        continue;
                    }
                    (iMode == (int)CEnumerator.MailMode.CC ? oMessage.CC : iMode == (int)CEnumerator.MailMode.BCC ? oMessage.Bcc : oMessage.To).Add(sAddress);
                }
                sMailTo = string.Join(",", oMessage.To);

                try
                {
                    SendExternalMessage(oMessage, sFromEmailId, sFromEmailPwd);
                }
                catch (Exception exSend)
                {
                    CMessage oFailure = CMsgManager.GetMessage(CEnumerator.Modules.MAIL, MSG_EXT_MAIL_FAILED, new List<string> { sMailTo });
                    moBaton.Messages.Add(new CMessage(oFailure + "\n\r" + exSend.Message), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    UpdateRecepientStatus(new Wrench_DataContract.Mail.ReceipientDetails { MAIL_ID = iMailId, MAIL_STATUS = 0, REMARKS = exSend.Message.Length > 1000 ? exSend.Message.Substring(0, 1000) : exSend.Message });
                    if (bFailureMailRequired && oMessage.From != null)
                    {
                        using (NetMail.MailMessage oFailureMail = new NetMail.MailMessage(oMessage.From, oMessage.From))
                        {
                            oFailureMail.Subject = oMessage.Subject;
                            oFailureMail.Body = oFailure + "\n\r" + exSend.Message;
                            SendExternalMessage(oFailureMail, sFromEmailId, sFromEmailPwd);
                        }
                    }
                    return eReturn;
                }

                UpdateRecepientStatus(new Wrench_DataContract.Mail.ReceipientDetails { MAIL_ID = iMailId, MAIL_STATUS = 1, REMARKS = string.Empty });
                if (oDBManager.ExecuteSQL(new List<SQL> { new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.MAIL, SQL_EXT_MAIL_SENT), Parameter = lstParams } })
                    != CEnumerator.ReturnCode.Success)
                {
                    return eReturn;
                }
                eReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                if (oMessage != null)
                {
                    oMessage.Dispose();
                }
            }
            return eReturn;
        }

        /// <summary>
        /// Sends a message by the host's SMTP settings (system.net/mailSettings), or writes it to the
        /// MailPickupDirectory folder when that is set; a sender password is sent as its credentials.
        /// </summary>
        private static void SendExternalMessage(NetMail.MailMessage oMessage, string sFromEmailId, string sFromEmailPwd)
        {
            using (NetMail.SmtpClient oClient = new NetMail.SmtpClient())
            {
                string sPickup = ConfigurationManager.AppSettings["MailPickupDirectory"];
                if (!string.IsNullOrEmpty(sPickup))
                {
                    // The folder stands in for the mail server, so it is made on first use.
                    System.IO.Directory.CreateDirectory(sPickup);
                    oClient.DeliveryMethod = NetMail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    oClient.PickupDirectoryLocation = sPickup;
                }
                else if (!string.IsNullOrEmpty(sFromEmailId) && !string.IsNullOrEmpty(sFromEmailPwd))
                {
                    oClient.Credentials = new NetworkCredential(sFromEmailId, sFromEmailPwd);
                }
                oClient.Send(oMessage);
            }
        }

        #endregion ProcessExternalMail
    }
}
