// Part of the client proxy of the product's own satellite document server (a host, not rebuilt here): the event data
// that AddAssoFileCompletedEventHandler (WrenchSatDocServ.cs) names. Our own code, written from that delegate.
using System;
using System.ComponentModel;

namespace PelvaNix.WrenchSatelliteDocumentServer
{
    /// <summary>
    /// The outcome of an asynchronous AddAssoFile call.
    /// </summary>
    public class AddAssoFileCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The call's error (if any), whether it was cancelled, and the caller's state.
        /// </summary>
        public AddAssoFileCompletedEventArgs(Exception oError, bool bCancelled, object oUserState) : base(oError, bCancelled, oUserState)
        {
        }
    }
}
