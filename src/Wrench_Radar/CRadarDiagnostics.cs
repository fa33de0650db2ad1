using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Wrench_DataContract.Radar;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace Wrench_Radar
{
    /// <summary>
    /// Radar: the diagnostics of this installation. It reads the diagnostics trace that
    /// CDiagnostics writes (setting DiagnosticsTraceFile), runs the health checks (database,
    /// file manager folder) and keeps the configured activities in RADAR/ACTIVITIES.json under the
    /// file manager's root. Re-indexing is not supported: search here reads the files, it keeps no index.
    /// </summary>
    public class CRadarDiagnostics
    {
        #region Constants

        /// <summary>Table of the trace lines.</summary>
        public const string TABLE_DIAGNOSTICS_DETAILS = "DIAGNOSTICS_DETAILS";
        /// <summary>Table of the configured activities.</summary>
        public const string TABLE_ACTIVITIES = "ACTIVITIES";
        /// <summary>Table of the error log copy.</summary>
        public const string TABLE_ERROR_LOGS = "ERROR_LOGS";

        private static readonly string[] masTraceColumns = { "LOG_TIME", "TRIGGER", "METHOD", "LOGIN_NAME", "INFO" };

        #endregion

        #region Data Members

        private CBaton moBaton;

        #endregion

        #region Constructor

        /// <summary>Radar diagnostics of the session.</summary>
        public CRadarDiagnostics(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The lines of the diagnostics trace (LOG_TIME, TRIGGER, METHOD, LOGIN_NAME, INFO); an
        /// object property named as one of these columns keeps only the lines with that value.
        /// </summary>
        public DataResponse GetDiagnosticsDetails(DataRequest oRequest)
        {
            DataTable oTable = NewTable(TABLE_DIAGNOSTICS_DETAILS, masTraceColumns);
            string sFile = ConfigurationManager.AppSettings["DiagnosticsTraceFile"];
            if (!string.IsNullOrEmpty(sFile) && File.Exists(sFile))
            {
                foreach (string sLine in File.ReadLines(sFile))
                {
                    string[] saParts = sLine.Split('\t');
                    oTable.Rows.Add(masTraceColumns.Select((c, i) => (object)(i < saParts.Length ? saParts[i] : string.Empty)).ToArray());
                }
            }
            foreach (ObjectProperty oProperty in oRequest?.objectProperties ?? new List<ObjectProperty>())
            {
                string sColumn = Convert.ToString(oProperty.PROPERTY)?.ToUpperInvariant();
                if (sColumn != null && oTable.Columns.Contains(sColumn))
                {
                    string sValue = Convert.ToString(oProperty.PROPERTY_VALUE);
                    foreach (DataRow oRow in oTable.Select().Where(r => !string.Equals(r[sColumn].ToString(), sValue, StringComparison.OrdinalIgnoreCase)))
                    {
                        oTable.Rows.Remove(oRow);
                    }
                }
            }
            return ToResponse(oTable);
        }

        /// <summary>Re-indexing is not supported: no search index is kept on this installation.</summary>
        public ReturnCode ProcessReIndex(DataRequest oRequest)
        {
            moBaton.Messages.Add("Radar re-indexing is not supported on this installation: search reads the files and keeps no index.");
            return ReturnCode.Failure;
        }

        /// <summary>
        /// Runs the health checks: the database answers, and the file manager's temp folder can be
        /// written. Each failed check adds a message; Success when all pass.
        /// </summary>
        public ReturnCode ProcessDiagnostics(DataRequest oRequest)
        {
            ReturnCode eReturnCode = ReturnCode.Success;
            try
            {
                DataSet oData = new CDBManager(ref moBaton).GetData("SELECT 1 AS ALIVE");
                if (oData == null || oData.Tables.Count == 0 || oData.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add("Radar diagnostics: the database gives no answer.");
                    eReturnCode = ReturnCode.Failure;
                }
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add("Radar diagnostics: the database cannot be reached: " + oException.Message);
                eReturnCode = ReturnCode.Failure;
            }
            try
            {
                string sProbe = new CFileManager(ref moBaton).GetTempFilePath() + Guid.NewGuid().ToString("N") + ".probe";
                File.WriteAllText(sProbe, DateTime.Now.ToString("o"));
                File.Delete(sProbe);
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add("Radar diagnostics: the file manager folder cannot be written: " + oException.Message);
                eReturnCode = ReturnCode.Failure;
            }
            return eReturnCode;
        }

        /// <summary>The configured activities (OPERATION_ID, CONFIGURED_BY, CONFIGURED_ON).</summary>
        public DataResponse GetActivities(DataRequest oRequest)
        {
            DataTable oTable = NewTable(TABLE_ACTIVITIES, "OPERATION_ID", "CONFIGURED_BY", "CONFIGURED_ON");
            foreach (Dictionary<string, string> oActivity in ReadActivities())
            {
                oTable.Rows.Add(oTable.Columns.Cast<DataColumn>().Select(c => (object)(oActivity.TryGetValue(c.ColumnName, out string s) ? s : string.Empty)).ToArray());
            }
            return ToResponse(oTable);
        }

        /// <summary>Configures one activity (by its OPERATION_ID): it is recorded, or its record renewed.</summary>
        public ReturnCode ConfigureRadarActivities(ActivityProcessItem oActivity)
        {
            if (oActivity?.ActivityHeader?.OPERATION_ID == null)
            {
                moBaton.Messages.Add("Radar activity: the operation id is missing.");
                return ReturnCode.Failure;
            }
            string sOperation = oActivity.ActivityHeader.OPERATION_ID.Value.ToString();
            List<Dictionary<string, string>> lActivities = ReadActivities();
            lActivities.RemoveAll(a => a.TryGetValue("OPERATION_ID", out string s) && s == sOperation);
            lActivities.Add(new Dictionary<string, string>
            {
                { "OPERATION_ID", sOperation },
                { "CONFIGURED_BY", moBaton.msLoginName },
                { "CONFIGURED_ON", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }
            });
            Directory.CreateDirectory(Path.GetDirectoryName(ActivitiesFile));
            File.WriteAllText(ActivitiesFile, JsonConvert.SerializeObject(lActivities, Formatting.Indented));
            return ReturnCode.Success;
        }

        /// <summary>
        /// A copy of the diagnostics trace in the file manager's temp folder, for download: one
        /// row with FILE_NAME and FILE_PATH (none when no trace has been written).
        /// </summary>
        public DataResponse DownloadErrorlogs(DataRequest oRequest)
        {
            DataTable oTable = NewTable(TABLE_ERROR_LOGS, "FILE_NAME", "FILE_PATH");
            string sFile = ConfigurationManager.AppSettings["DiagnosticsTraceFile"];
            if (!string.IsNullOrEmpty(sFile) && File.Exists(sFile))
            {
                string sName = "ErrorLog_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
                string sCopy = new CFileManager(ref moBaton).GetTempFilePath() + sName;
                File.Copy(sFile, sCopy, true);
                oTable.Rows.Add(sName, sCopy);
            }
            return ToResponse(oTable);
        }

        #endregion

        #region Private Methods

        private static string ActivitiesFile
        {
            get { return Path.Combine(CFileManager.RootPath, "RADAR", "ACTIVITIES.json"); }
        }

        private static List<Dictionary<string, string>> ReadActivities()
        {
            return File.Exists(ActivitiesFile)
                   ? JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(File.ReadAllText(ActivitiesFile)) ?? new List<Dictionary<string, string>>()
                   : new List<Dictionary<string, string>>();
        }

        private static DataTable NewTable(string sName, params string[] saColumns)
        {
            DataTable oTable = new DataTable(sName);
            foreach (string sColumn in saColumns)
            {
                oTable.Columns.Add(sColumn, typeof(string));
            }
            return oTable;
        }

        private DataResponse ToResponse(DataTable oTable)
        {
            DataSet oData = new DataSet();
            oData.Tables.Add(oTable);
            return new DataResponse { Token = moBaton.msToken, DataList = new CTools(ref moBaton).DataSetToList(oData) };
        }

        #endregion
    }
}
