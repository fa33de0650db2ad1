using System;
using System.Collections.Generic;
using System.Data.Common;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_Shared
{
    /// <summary>
    /// The session of one call, handed by ref from the gateway to every class it builds: who is
    /// signed in, the messages, the client's time zone and the open database transaction.
    /// </summary>
    public class CBaton
    {
        #region Constants

        /// <summary>Separates the parts of an exception text written to the error log.</summary>
        public const string ExceptionStack_Separator = " | ";

        /// <summary>Reference numbers of security messages.</summary>
        public enum SecurityErrorRefNo
        {
            SecurityViolation = 1
        }

        #endregion

        #region Constructor

        /// <summary>A new session with no user, no messages and no transaction.</summary>
        public CBaton()
        {
            Messages = new CMessages();
            clientTimeZone = TimeZoneInfo.Local;
        }

        #endregion

        #region Session

        /// <summary>Session token (a field: callers pass it by ref).</summary>
        public string msToken = string.Empty;
        /// <summary>Login name of the signed-in user.</summary>
        public string msLoginName = string.Empty;
        /// <summary>Login id (LOGIN_DETAILS.LOGIN_ID) of the session.</summary>
        public int miLoginId = -1;
        /// <summary>Workstation the token was issued to.</summary>
        public string msWorkStationID = string.Empty;
        /// <summary>Culture name of the user, e.g. en-US.</summary>
        public string msLanguage = "en-US";
        /// <summary>Open database command; its Transaction is the open transaction of the baton.</summary>
        public DbCommand moCMD;
        /// <summary>Depth of nested Begins on moCMD's transaction (kept by CDBManager.DBTransaction).</summary>
        internal int miTransactionDepth;

        /// <summary>User id of the signed-in user.</summary>
        public int iUserId { get; set; } = -1;
        /// <summary>Display name of the signed-in user.</summary>
        public string sUserName { get; set; } = string.Empty;
        /// <summary>Server the token was issued by.</summary>
        public int iServerId { get; set; } = -1;
        /// <summary>Time zone of the client.</summary>
        public TimeZoneInfo clientTimeZone { get; set; }
        /// <summary>Messages of the call.</summary>
        public CMessages Messages { get; set; }
        /// <summary>Audit entries gathered during the call.</summary>
        public List<string> AuditChange { get; set; } = new List<string>();
        /// <summary>Scheduled batch ids to run at the end of the call.</summary>
        public List<int> ScheduledBatchIds { get; set; } = new List<int>();
        /// <summary>Module of the call.</summary>
        public Modules AppModule { get; set; }
        /// <summary>Service the call came through (an AccessControl.ConnectedService value).</summary>
        public int iConnectedService { get; set; }
        /// <summary>Guest authentication id of a guest session.</summary>
        public string sGuestAuthenticationId { get; set; } = string.Empty;
        /// <summary>True in a guest session.</summary>
        public bool bIsGuestLogin { get; set; }
        /// <summary>True when exceptions go to the caller instead of becoming messages.</summary>
        public bool ExceptionTrapping { get; set; }

        #endregion

        #region Methods

        /// <summary>Keeps an exception as an error message of the call, with its inner exceptions.</summary>
        public void Capture(Exception oException)
        {
            string sText = string.Empty;
            for (Exception oEx = oException; oEx != null; oEx = oEx.InnerException)
            {
                sText += (sText.Length > 0 ? ExceptionStack_Separator : string.Empty) + oEx.Message;
            }
            Messages.Add(sText);
        }

        /// <summary>Adds a bank message that has no arguments.</summary>
        public void AddNoParamMessage(Modules eModule, int iMessageNo, [System.Runtime.CompilerServices.CallerFilePath] string sCaller = "")
        {
            Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(eModule, iMessageNo, sCaller: sCaller));
        }

        #endregion
    }
}
