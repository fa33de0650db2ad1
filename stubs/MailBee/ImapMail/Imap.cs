// Stand-in for MailBee.NET's MailBee.ImapMail.Imap (not served here). Our own code, written from its caller
// (CMail.DeleteMailFromMailServer.cs: delete listed mails by UID from the Inbox). It hands on to MailKit's ImapClient. The licence key is
// kept as given; nothing checks it.
using System;
using System.Collections.Generic;
using System.Net;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

namespace MailBee.ImapMail
{
    /// <summary>
    /// An IMAP session: connect, log in, select a folder, delete messages, disconnect (which expunges them).
    /// </summary>
    public class Imap
    {
        #region Members
        private readonly ImapClient moClient = new ImapClient();
        private IMailFolder moFolder;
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
        #endregion

        #region Public
        /// <summary>
        /// Connects to the server (TLS on port 993, STARTTLS where offered elsewhere). False when it cannot connect.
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
        /// Opens a folder for reading and writing ("Inbox" is the inbox, whatever its case).
        /// </summary>
        public void SelectFolder(string sFolderName)
        {
            moFolder = string.Equals(sFolderName, "Inbox", StringComparison.OrdinalIgnoreCase) ? moClient.Inbox : moClient.GetFolder(sFolderName);
            moFolder.Open(FolderAccess.ReadWrite);
        }

        /// <summary>
        /// Marks messages of the selected folder as deleted; they go at Disconnect. sMessageSet is an IMAP set
        /// ("5", "3,7", "10:20"): UIDs when bIndexIsUid, else message numbers (1 for the first, comma-separated).
        /// A set that does not parse throws.
        /// </summary>
        public void DeleteMessages(string sMessageSet, bool bIndexIsUid)
        {
            StoreFlagsRequest oRequest = new StoreFlagsRequest(StoreAction.Add, MessageFlags.Deleted) { Silent = true };
            List<int> lstIndexes = new List<int>();

            if (moFolder == null)
            {
                throw new InvalidOperationException("No folder is selected.");
            }
            if (bIndexIsUid)
            {
                if (!UniqueIdSet.TryParse(sMessageSet, out UniqueIdSet oUids))
                {
                    throw new ArgumentException("Not a UID set: " + sMessageSet);
                }
                moFolder.Store(oUids, oRequest);
                return;
            }
            foreach (string sNumber in sMessageSet.Split(','))
            {
                lstIndexes.Add(int.Parse(sNumber.Trim()) - 1);
            }
            moFolder.Store(lstIndexes, oRequest);
        }

        /// <summary>
        /// Closes the selected folder, expunging the deleted messages, and logs out.
        /// </summary>
        public void Disconnect()
        {
            if (moFolder != null && moFolder.IsOpen)
            {
                moFolder.Close(true);
            }
            moClient.Disconnect(true);
        }
        #endregion
    }
}
