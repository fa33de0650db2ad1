// Stand-in for MailBee.NET's header list type of MailBee.Mime (not served here). Our own code, written from its
// caller (CMail.SendEwsExternalMail.cs: msg.Headers["Disposition-Notification-To"] = ...).
using System;
using System.Collections.Generic;

namespace MailBee.Mime
{
    /// <summary>
    /// Extra headers of a message, by name (case-insensitive); setting a name again replaces its value.
    /// </summary>
    public class HeaderCollection : Dictionary<string, string>
    {
        /// <summary>
        /// An empty list.
        /// </summary>
        public HeaderCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
