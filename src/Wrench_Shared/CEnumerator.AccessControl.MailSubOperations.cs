using System;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        public static partial class AccessControl
        {
            /// <summary>Mail sub-operations of the sign-in mails (SUB_OPERATION_ID of the mail header); each names its own mail.</summary>
            public enum MailSubOperations
            {
                PasswordActivate = 1,
                PasswordForgot = 2,
                PasswordReset = 3,
                UserIDForgot = 4,
                UserUnlock = 5,
            }
        }
    }
}
