using System;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Numbers of the mail manager (Modules.MailManager) the snag mails read as MailManager.Messages.</summary>
        public static class MailManagerCodes
        {
            /// <summary>Messages of the snag notification mails.</summary>
            public enum Messages
            {
                NOTIFY_SNAG_EXCEPTION = 20216,
                NOTIFY_SNAG_HEADER_OBJECT_SUBOPERATION_MISSING = 20217,
            }
        }
    }
}
