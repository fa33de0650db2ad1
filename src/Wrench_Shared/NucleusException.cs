using System;

namespace Wrench_Shared
{
    /// <summary>
    /// An exception that carries a bank message.
    /// </summary>
    public class NucleusException : Exception
    {
        /// <summary>Raised with a bank message.</summary>
        public NucleusException(CMessage oMessage) : base(oMessage?.Message)
        {
            NucleusMessage = oMessage;
        }

        /// <summary>Raised with a text.</summary>
        public NucleusException(string sMessage) : base(sMessage)
        {
            NucleusMessage = new CMessage(sMessage);
        }

        /// <summary>The message it carries.</summary>
        public CMessage NucleusMessage { get; private set; }
    }
}
