// Stand-in for MailBee.NET's delivery notification settings of MailBee.SmtpMail (not served here). Our own code,
// written from its caller (CMail.SendMailUsingSMTP.cs: DeliveryNotification.NotifyCondition = ...).
namespace MailBee.SmtpMail
{
    /// <summary>
    /// The delivery status notices one send asks for.
    /// </summary>
    public class DeliveryNotificationOptions
    {
        /// <summary>When notices are asked for.</summary>
        public DsnNotifyCondition NotifyCondition { get; set; } = DsnNotifyCondition.Default;

        /// <summary>
        /// The same as System.Net.Mail's options.
        /// </summary>
        internal System.Net.Mail.DeliveryNotificationOptions ToNetMail()
        {
            switch (NotifyCondition)
            {
                case DsnNotifyCondition.Always:
                    return System.Net.Mail.DeliveryNotificationOptions.OnSuccess | System.Net.Mail.DeliveryNotificationOptions.OnFailure | System.Net.Mail.DeliveryNotificationOptions.Delay;
                case DsnNotifyCondition.Never:
                    return System.Net.Mail.DeliveryNotificationOptions.Never;
                default:
                    return System.Net.Mail.DeliveryNotificationOptions.None;
            }
        }
    }
}
