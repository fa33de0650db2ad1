// Starts the stand-ins for the servers the jobs reach as a program of its own:
//     mono stubs/StandIns/bin/Debug/net48/StandIns.exe [root folder]
// It reads the example's settings (StandIns.exe.config is example/App.config): the ports of WebApiBaseUrl (8080),
// SatelliteFileServerUrl/SatelliteDocumentServerUrl (8081) and ExternalApiUrl.FIREBASE_NOTIFICATION/SmsGatewayUrl
// (8082), the database the document service and the Web API work on, and FileManagerRoot, under which the stand-ins keep
// their files ("standins") unless a root folder is given. It runs until it is stopped. Our own code.
using System;
using System.Threading;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// The program that runs the stand-ins.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the stand-ins and waits.
        /// </summary>
        public static int Main(string[] args)
        {
            CStandIns.Start(args.Length > 0 ? args[0] : null);
            Console.WriteLine("stand-ins running; files under " + CStandIns.RootPath);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
