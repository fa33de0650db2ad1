/*
 * Sends a fixed test message through the first configured SMTP setting. The sender is the default
 * mail address when one is configured, and otherwise the SMTP account's own address. A recipient
 * is added only when a default sender exists. Nothing is sent when there are no SMTP settings or
 * when the setting has AUTHENTICATE_SERVER on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Repository;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank.ProcessManager;
using System.Web;
using System.Threading.Tasks;
using Wrench_DataContract.Radar;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using static PelvaNix.CMail;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        public async Task SendMail()
        {
            var smtpSetting = new CProcessDA().GetSMTPMailsettings();
            var smtpSetting1 = new CProcessDA().GetDefaultMailInfo();
            string defaultSender = String.Empty;
            // Only the first default-mail row is read, and defaultSender stays empty when none is
            // returned.
            if(smtpSetting1.Count > 0)
                defaultSender = smtpSetting1[0].O_DEFAULT_MAIL;
            List<MailInternalUser> mailTo = new List<MailInternalUser>();
            MailInternalUser tomail = new MailInternalUser();
            if (!string.IsNullOrEmpty(defaultSender))
            {
                tomail.MAIL_MODE = (int)MAIL_MODE.ExternalMail_ID;
                tomail.USER_ID = 0;
                tomail.EXTERNAL_EMAIL_ID = "test.recipient@mail.example";

                mailTo.Add(tomail);
            }

            if (smtpSetting.Count > 0)
            {
                var smtpData = smtpSetting[0];
                // The port is read from OBJECT_INFO_ID; a value of 0 or less leaves SmtpClient on
                // its default port.
                int smtp_port = Wrench_SQLBank.Utilities.Convert.ToInteger(smtpData.OBJECT_INFO_ID);


                // Only this branch sends mail; settings that ask for server authentication produce
                // no message.
                if (!Wrench_SQLBank.Utilities.Convert.ToBoolean(smtpData.AUTHENTICATE_SERVER))
                {
                    using (MailMessage mailMessage = new MailMessage())
                    {
                    mailMessage.From = new System.Net.Mail.MailAddress(string.IsNullOrEmpty(defaultSender) ? Convert.ToString(smtpData.EMAIL_ADDRESS) : defaultSender);


                    if (mailTo.Count() > 0)
                    {
                        foreach (var VARIABLE in mailTo)
                        {
                            // Recipients whose mode is the user-id mode are skipped, so only
                            // external addresses go into To.
                            if (VARIABLE.MAIL_MODE != Convert.ToInt32(MAIL_MODE.USER_ID))
                                mailMessage.To.Add(VARIABLE.EXTERNAL_EMAIL_ID);
                        }
                    }

                    mailMessage.Subject = "ParamTest";
                    mailMessage.IsBodyHtml = false;

                    // The plain and HTML views carry the same text; a client shows the last view
                    // it supports, here the HTML one.
                    AlternateView PlainView = AlternateView.CreateAlternateViewFromString(Uri.UnescapeDataString("TestBody").ToString(), null, System.Net.Mime.MediaTypeNames.Text.Plain);
                    AlternateView HTMLView = AlternateView.CreateAlternateViewFromString(Uri.UnescapeDataString("TestBody").ToString(), null, System.Net.Mime.MediaTypeNames.Text.Html);

                    mailMessage.AlternateViews.Add(PlainView);
                    mailMessage.AlternateViews.Add(HTMLView);

                    using (System.Net.Mail.SmtpClient msr = new System.Net.Mail.SmtpClient())
                    {
                        msr.Host = smtpData.SMTP_SERVER;
                        if (smtp_port > 0)
                            msr.Port = smtp_port;
                        msr.UseDefaultCredentials = false;
                        // The credentials come from the setting's address and password, with
                        // default credentials turned off.
                        msr.Credentials = new System.Net.NetworkCredential(smtpData.EMAIL_ADDRESS, smtpData.PASSWORD);
                                                    
                        // Send is synchronous, so it blocks the calling thread even though the
                        // method is async.
                        msr.Send(mailMessage);
                    }
                    }
                }
            }
        }
    }
}
