using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Servers of the cluster (SERVER_MST), this machine, host settings, sessions and counters.
    /// </summary>
    public partial class CTools
    {
        #region Constants

        /// <summary>Reads one server row.</summary>
        private const string SQL_SERVER_DETAILS = "SELECT SERVER_ID, SERVER_URL, PARENT_SERVER_ID, SERVER_USER_NAME, SERVER_PASSWORD, SERVER_DOMAIN FROM SERVER_MST WHERE SERVER_ID = {0}";

        /// <summary>Login that is the administrator.</summary>
        private const string ADMIN_LOGIN = "ADMIN";

        #endregion

        #region Servers

        /// <summary>
        /// The credentials stored for a server (user, password kept encrypted, domain).
        /// </summary>
        /// <param name="iServerId">The server.</param>
        /// <param name="roCredential">Receives the credentials.</param>
        /// <returns>Success when the server has credentials, else Failure.</returns>
        public CEnumerator.ReturnCode GetServerCredentials(int iServerId, ref NetworkCredential roCredential)
        {
            DataRow oServer = GetServerRow(iServerId);
            if (oServer == null || oServer["SERVER_USER_NAME"].ToString().Trim().Length == 0)
            {
                return CEnumerator.ReturnCode.Failure;
            }
            string sPassword = oServer["SERVER_PASSWORD"].ToString();
            if (sPassword.Length > 0)
            {
                sPassword = new CCryptography(ref moBaton).DecryptString(sPassword);
            }
            roCredential = new NetworkCredential(oServer["SERVER_USER_NAME"].ToString().Trim(), sPassword, oServer["SERVER_DOMAIN"].ToString().Trim());
            return CEnumerator.ReturnCode.Success;
        }

        /// <summary>
        /// The URL one server uses to call the given server; empty when the server is unknown.
        /// </summary>
        public string GetServerToServerURL(int iServerId)
        {
            DataRow oServer = GetServerRow(iServerId);
            return oServer == null ? string.Empty : oServer["SERVER_URL"].ToString().Trim();
        }

        /// <summary>
        /// The URL of a server's service; empty when the server is unknown.
        /// </summary>
        /// <param name="iServerId">The server.</param>
        /// <param name="eService">The service asked for (all services of a server share its URL).</param>
        public string GetServerURL(int iServerId, CEnumerator.AccessControl.ConnectedService eService = default(CEnumerator.AccessControl.ConnectedService))
        {
            return GetServerToServerURL(iServerId);
        }

        /// <summary>
        /// The servers a call passes from one server to another along the PARENT_SERVER_ID tree, without the start:
        /// [0] is the next hop and the last item the target.
        /// </summary>
        public List<int> GetServerPath(int iFromServerId, int iToServerId)
        {
            List<int> oFromChain = GetServerChain(iFromServerId);
            List<int> oToChain = GetServerChain(iToServerId);
            List<int> oPath = new List<int>();
            int iCommon = oFromChain.FirstOrDefault(s => oToChain.Contains(s));
            if (!oToChain.Contains(iCommon))
            {
                return oPath;
            }
            oPath.AddRange(oFromChain.Skip(1).TakeWhile((s, i) => oFromChain[i] != iCommon));
            oPath.AddRange(oToChain.TakeWhile(s => s != iCommon).Reverse());
            return oPath;
        }

        /// <summary>
        /// The server and its parents up to the root.
        /// </summary>
        private List<int> GetServerChain(int iServerId)
        {
            List<int> oChain = new List<int>();
            DataRow oServer = GetServerRow(iServerId);
            while (oServer != null && !oChain.Contains(iServerId))
            {
                oChain.Add(iServerId);
                if (!int.TryParse(oServer["PARENT_SERVER_ID"].ToString(), out iServerId) || iServerId <= 0)
                {
                    break;
                }
                oServer = GetServerRow(iServerId);
            }
            return oChain;
        }

        /// <summary>
        /// The SERVER_MST row of a server, or null.
        /// </summary>
        private DataRow GetServerRow(int iServerId)
        {
            DataSet oDsServer = new CDBManager(ref moBaton).GetData(new List<SQL> { new SQL { Query = SQL_SERVER_DETAILS, Parameter = new List<string> { iServerId.ToString() } } }, false);
            return oDsServer != null && oDsServer.Tables.Count > 0 && oDsServer.Tables[0].Rows.Count > 0 ? oDsServer.Tables[0].Rows[0] : null;
        }

        #endregion

        #region This machine and the host

        /// <summary>
        /// The physical addresses of this machine's network cards (12 hex digits each, loopback left out).
        /// </summary>
        public List<string> GetMacIds()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(s => s.Length > 0)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The first IPv4 address of this machine (the loopback address when it has no other).
        /// </summary>
        public string GetMachineIp()
        {
            IPAddress oAddress = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return (oAddress ?? IPAddress.Loopback).ToString();
        }

        /// <summary>
        /// A value from the host's appSettings; empty when not set.
        /// </summary>
        public string GetAppKeyValue(string sKey)
        {
            return ConfigurationManager.AppSettings[sKey] ?? string.Empty;
        }

        /// <summary>
        /// Appends an analysis of the message details to the log file of an analyser
        /// (&lt;FileManagerRoot or the temp folder&gt;/Logs/&lt;file&gt;_yyyyMMdd.log).
        /// </summary>
        /// <param name="sTitle">Title of the analysis.</param>
        /// <param name="sFileName">File name (without date and extension).</param>
        /// <param name="sMethodName">The method that reports.</param>
        /// <param name="oDetails">The message details.</param>
        public void FileWriteMechanism(string sTitle, string sFileName, string sMethodName, List<CMessageDetail> oDetails)
        {
            string sRoot = ConfigurationManager.AppSettings["FileManagerRoot"];
            string sFolder = Path.Combine(string.IsNullOrEmpty(sRoot) ? Path.GetTempPath() : sRoot, "Logs");
            StringBuilder oText = new StringBuilder();
            oText.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + sTitle + " - " + sMethodName + " (" + moBaton.msLoginName + ")");
            foreach (CMessageDetail oDetail in oDetails ?? new List<CMessageDetail>())
            {
                oText.AppendLine("\tProcess " + oDetail.ProcessId + "\t" + oDetail.ObjectType + " " + oDetail.ObjectId + "\t" + oDetail.ObjectDesc + "\t" + oDetail.ProcessDesc
                    + (oDetail.Message == null ? string.Empty : "\t" + oDetail.Message));
            }
            Directory.CreateDirectory(sFolder);
            File.AppendAllText(Path.Combine(sFolder, sFileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), oText.ToString());
        }

        #endregion

        #region Users and counters

        /// <summary>
        /// True for the administrator's login (with or without the brackets the session puts around it).
        /// </summary>
        public bool IsAdminUser(string sLoginName)
        {
            return string.Equals((sLoginName ?? string.Empty).Trim().Trim('[', ']'), ADMIN_LOGIN, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the next id of a transmittal counter, as CTransmittal.GetNextId takes it (CONFIG_TRANSMITTAL).
        /// </summary>
        /// <param name="eIdentifier">The counter.</param>
        /// <param name="iCount">How many ids to take.</param>
        public int GetNextId(CEnumerator.Transmittal.Identifiers eIdentifier, int iCount = 1)
        {
            return new PelvaNix.CTransmittal(ref moBaton).GetNextId(eIdentifier, iCount);
        }

        #endregion
    }
}
