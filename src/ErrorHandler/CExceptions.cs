using System;

namespace PelvaNix.ErrorHandler
{
    /// <summary>
    /// The last exception a server method caught.
    /// </summary>
    public static class CExceptions
    {
        /// <summary>The last exception caught.</summary>
        public static Exception server_exception;
    }
}
