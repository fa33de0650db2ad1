// Stand-in for MailBee.NET's attachment list type of MailBee.Mime (not served here). Our own code, written from its
// caller (CMail.ExtractImageFromMailMessage.cs: Attachments.Add(path, name, contentId)).
using System.Collections.Generic;

namespace MailBee.Mime
{
    /// <summary>
    /// The files a message carries. A file with a content id is sent inline, for a "cid:" reference in the HTML body.
    /// </summary>
    public class AttachmentCollection
    {
        #region Members
        internal readonly List<(string Path, string Name, string ContentId)> moItems = new List<(string Path, string Name, string ContentId)>();
        #endregion

        /// <summary>
        /// Adds the file at sPath, shown as sName; a non-empty sContentId makes it inline.
        /// The file is read when the message is sent.
        /// </summary>
        public void Add(string sPath, string sName, string sContentId)
        {
            moItems.Add((sPath, sName, sContentId));
        }
    }
}
