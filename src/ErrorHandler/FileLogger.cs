using System;
using System.Configuration;
using System.IO;

namespace PelvaNix.ErrorHandler
{
    /// <summary>
    /// Writes errors to the day's error log: &lt;FileManagerRoot or the temp folder&gt;/Logs/Errors_yyyyMMdd.log.
    /// </summary>
    public static class FileLogger
    {
        private static readonly object moLock = new object();

        /// <summary>Appends an exception (its text and stack) to the error log.</summary>
        public static void LogError(Exception oException)
        {
            Write(oException.ToString());
        }

        /// <summary>Appends a time-stamped entry to the error log.</summary>
        public static void Write(string sEntry)
        {
            string sRoot = ConfigurationManager.AppSettings["FileManagerRoot"];
            string sFolder = Path.Combine(string.IsNullOrEmpty(sRoot) ? Path.GetTempPath() : sRoot, "Logs");
            lock (moLock)
            {
                Directory.CreateDirectory(sFolder);
                File.AppendAllText(Path.Combine(sFolder, "Errors_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("s") + " " + sEntry + Environment.NewLine);
            }
        }
    }
}
