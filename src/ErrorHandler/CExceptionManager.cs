using System;

namespace PelvaNix.ErrorHandler
{
    /// <summary>
    /// Records where an exception was handled.
    /// </summary>
    public static class CExceptionManager
    {
        /// <summary>
        /// Writes the class, method, stack and text of a handled exception to the error log (the values are read
        /// only here, when the entry is written).
        /// </summary>
        public static void ExceptionHandling(Func<string> fnClass, Func<string> fnMethod, Func<string> fnStackTrace, Func<string> fnDetails)
        {
            FileLogger.Write(fnClass() + "." + fnMethod() + ": " + fnDetails() + Environment.NewLine + fnStackTrace());
        }
    }
}
