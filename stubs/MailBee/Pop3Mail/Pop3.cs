// Stand-in for MailBee.NET's MailBee.Pop3Mail.Pop3 (not served here). Our own code, written from its caller
// (CMail.DeleteMailFromMailServer.cs: delete listed mails by UID). It hands on to MailKit's Pop3Client. The licence key is kept as given;
// nothing checks it.
using System;
using System.Collections.Generic;
using System.Net;
using MailKit.Net.Pop3;
using MailKit.Security;

namespace MailBee.Pop3Mail
{
    /// <summary>
    /// A POP3 session: connect, log in, delete messages, disconnect (which makes the deletes final).
    /// </summary>
    public class Pop3
    {
        #region Members
        private readonly Pop3Client moClient = new Pop3Client();
        #endregion

        #region Properties
        /// <summary>The licence key the caller sets (a placeholder in the callers). It is not checked.</summary>
        public static string LicenseKey { get; set; }

        /// <summary>True while the connection to the server is open.</summary>
        public bool IsConnected
        {
            get
            {
                return moClient.IsConnected;
            }
        }

        /// <summary>The time out of each network step, in milliseconds.</summary>
        public int Timeout
        {
            get
            {
                return moClient.Timeout;
            }
            set
            {
                moClient.Timeout = value;
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Connects to the server (TLS on port 995, STARTTLS where offered elsewhere). False when it cannot connect.
        /// </summary>
        public bool Connect(string sHost, int iPort)
        {
            try
            {
                moClient.Connect(sHost, iPort, SecureSocketOptions.Auto);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs in. False when the server refuses the name or password.
        /// </summary>
        public bool Login(string sUser, string sPassword, AuthenticationMethods eMethod)
        {
            if (eMethod == AuthenticationMethods.None)
            {
                return true;
            }
            try
            {
                if (eMethod == AuthenticationMethods.SaslPlain)
                {
                    moClient.Authenticate(new SaslMechanismPlain(new NetworkCredential(sUser, sPassword)));
                }
                else
                {
                    moClient.Authenticate(sUser, sPassword);
                }
                return true;
            }
            catch (AuthenticationException)
            {
                return false;
            }
        }

        /// <summary>
        /// The message number (1 for the first) of the message with this UID in this session; 0 when there is none.
        /// </summary>
        public int GetMessageIndexFromUid(string sUid)
        {
            IList<string> lstUids = moClient.GetMessageUids();
            return lstUids.IndexOf(sUid) + 1;
        }

        /// <summary>
        /// Marks the message with this number (1 for the first) for deletion; the server removes it at Disconnect.
        /// A number out of range throws.
        /// </summary>
        public void DeleteMessage(int iIndex)
        {
            moClient.DeleteMessage(iIndex - 1);
        }

        /// <summary>
        /// Ends the session (QUIT), which makes the deletes final.
        /// </summary>
        public void Disconnect()
        {
            moClient.Disconnect(true);
        }
        #endregion
    }
}
