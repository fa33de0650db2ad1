using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using ErrorType = Wrench_Shared.CEnumerator.ErrorType;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using Modules = Wrench_Shared.CEnumerator.Modules;
using Objects = Wrench_Shared.CEnumerator.Objects;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using TimeAccuracy = Wrench_Shared.CEnumerator.TimeAccuracy;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using CustomDateFormat = Wrench_Shared.CEnumerator.Utilities.CustomDateFormat;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace Wrench_Utilities
{
    /// <summary>
    /// Tools of the gateway and sign-in path: dates, process details, input tables, audit entries
    /// and the session's access time.
    /// </summary>
    public partial class CTools
    {
        #region Constants

        /// <summary>Message numbers of the input checks (Utilities bank).</summary>
        public const int MSG_INPUT_TABLE_MISSING = 9001, MSG_INPUT_COLUMN_MISSING = 9002, MSG_INPUT_VALUE_MISSING = 9003, MSG_INPUT_PARENT_MISSING = 9004;

        #endregion

        #region Private Members

        private CBaton moBaton;

        #endregion

        #region Constructor

        /// <summary>Tools for the baton's call.</summary>
        public CTools(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Dates

        /// <summary>
        /// The current date and time, cut to the accuracy, in the server's time zone or the client's,
        /// as "yyyy-MM-dd HH:mm:ss.fff" cut to the accuracy unless a format is named.
        /// </summary>
        public string GetDate(TimeAccuracy eAccuracy = TimeAccuracy.Millisecond, bool bClientTimeZone = false,
                              CustomDateFormat eFormat = CustomDateFormat.None)
        {
            DateTime dtNow = DateTime.Now;
            if (bClientTimeZone && moBaton.clientTimeZone != null)
            {
                dtNow = TimeZoneInfo.ConvertTime(dtNow, TimeZoneInfo.Local, moBaton.clientTimeZone);
            }
            string sFormat;
            switch (eAccuracy)
            {
                case TimeAccuracy.Year: dtNow = new DateTime(dtNow.Year, 1, 1); sFormat = "yyyy-MM-dd"; break;
                case TimeAccuracy.Month: dtNow = new DateTime(dtNow.Year, dtNow.Month, 1); sFormat = "yyyy-MM-dd"; break;
                case TimeAccuracy.Day: dtNow = dtNow.Date; sFormat = "yyyy-MM-dd"; break;
                case TimeAccuracy.Hour: dtNow = dtNow.Date.AddHours(dtNow.Hour); sFormat = "yyyy-MM-dd HH:mm:ss"; break;
                case TimeAccuracy.Minute: dtNow = dtNow.Date.AddHours(dtNow.Hour).AddMinutes(dtNow.Minute); sFormat = "yyyy-MM-dd HH:mm:ss"; break;
                case TimeAccuracy.Second: dtNow = dtNow.AddTicks(-(dtNow.Ticks % TimeSpan.TicksPerSecond)); sFormat = "yyyy-MM-dd HH:mm:ss"; break;
                default: sFormat = "yyyy-MM-dd HH:mm:ss.fff"; break;
            }
            string sNamed;
            if (mdicFormats.TryGetValue(eFormat.ToString(), out sNamed))
            {
                sFormat = sNamed;
                // MMDDYYYY names the order of the date's parts: an accuracy finer than a day keeps its time (UpdateTask stamps
                // LAST_EDITED_ON and ACT_START_DATE_MANUAL with the current date and time in this form).
                if (eFormat == CustomDateFormat.MMDDYYYY && eAccuracy > TimeAccuracy.Day)
                {
                    sFormat += "HHmmss";
                }
            }
            return dtNow.ToString(sFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>Formats of the CustomDateFormat names that fix one (by name; the rest keep the accuracy's format).</summary>
        private static readonly Dictionary<string, string> mdicFormats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "DateOnly", "yyyy-MM-dd" }, { "DbDate", "yyyy-MM-dd" }, { "yyyy_MM_dd", "yyyy-MM-dd" }, { "SystemDate", "yyyy-MM-dd" },
            { "DD_MM_YYYY", "dd-MM-yyyy" }, { "MM_DD_YYYY", "MM-dd-yyyy" }, { "MMDDYYYY", "MMddyyyy" }, { "DDMMMYYYY", "ddMMMyyyy" },
            { "DD_SLASH_MM_SLASH_YYYY", "dd/MM/yyyy" }, { "yyyyMMdd", "yyyy-MM-dd" }, { "yyyyMMddHHmmss", "yyyyMMddHHmmss" },
            { "Serial", "yyyyMMddHHmmssfff" }, { "SQL_DATETIME_DB", "yyyy-MM-dd HH:mm:ss.fff" }, { "DBDateTime", "yyyy-MM-dd HH:mm:ss.fff" },
            { "DBTimeStamp", "yyyy-MM-dd HH:mm:ss.fff" }, { "DBTimeStampFormat", "yyyy-MM-dd HH:mm:ss.fff" },
            { "yyyymmdd_hyphen_with_time", "yyyy-MM-dd HH:mm:ss" }, { "mmm_dd_yyyy_hh_mm_AMPM", "MMM dd yyyy hh:mm tt" }
        };

        #endregion

        #region Process details

        /// <summary>
        /// Turns the baton's messages and process statuses into process details: one per process id
        /// that has a status or messages, each with its status and message texts.
        /// </summary>
        public void ExitHandler(object oWEI, ref List<ProcessDetail> rlstProcessDetails)
        {
            if (rlstProcessDetails == null)
            {
                rlstProcessDetails = new List<ProcessDetail>();
            }
            CMessages oMessages = moBaton.Messages;
            List<int> oProcessIds = oMessages.ResponseProcessStatus.Keys.Union(oMessages.Select(x => x.ProcessId)).OrderBy(x => x).ToList();
            if (oProcessIds.Count == 0)
            {
                oProcessIds.Add(oMessages.ProcessId);
            }
            foreach (int iProcessId in oProcessIds)
            {
                List<CMessage> oOwn = oMessages.Where(x => x.ProcessId == iProcessId).ToList();
                int iStatus;
                if (!oMessages.ResponseProcessStatus.TryGetValue(iProcessId, out iStatus))
                {
                    iStatus = oMessages.IsProcessStatusSet ? oMessages.ProcessStatus
                            : oOwn.Any(x => x.Type == MessageType.Error) ? (int)ReturnCode.Failure : (int)ReturnCode.Success;
                }
                rlstProcessDetails.Add(new ProcessDetail { ProcessStatus = iStatus, Errors = oOwn.Select(x => x.Message).ToList() });
            }
        }

        /// <summary>Deletes the temporary files of the call when bDelete.</summary>
        public void ExitHandler(object oWEI, ref List<string> rlstTempFiles, bool bDelete)
        {
            if (!bDelete || rlstTempFiles == null)
            {
                return;
            }
            foreach (string sFile in rlstTempFiles.Where(File.Exists))
            {
                File.Delete(sFile);
            }
            rlstTempFiles.Clear();
        }

        /// <summary>An empty process-details table (one row per process and object).</summary>
        public DataTable CreateTableProcessDetails()
        {
            DataTable oTable = new DataTable("PROCESS_DETAILS");
            oTable.Columns.Add("PROCESS_ID", typeof(int));
            oTable.Columns.Add("PROCESS_DESC", typeof(string));
            oTable.Columns.Add("OBJECT_TYPE", typeof(int));
            oTable.Columns.Add("OBJECT_ID", typeof(int));
            oTable.Columns.Add("OBJECT_NAME", typeof(string));
            oTable.Columns.Add("PROCESS_STATUS", typeof(int));
            oTable.Columns.Add("MESSAGE", typeof(string));
            oTable.Columns.Add("ERROR_CODE", typeof(int));
            oTable.Columns.Add("ERROR_TYPE", typeof(int));
            return oTable;
        }

        /// <summary>Adds a row to a process-details table (made when null).</summary>
        public void FillProcessDetails(DataTable dtProcessDetails, int iProcessId, string sProcessDesc, Objects eObjectType, int eItemType,
                                       string eErrorMessage, ReturnCode eReturnCode = ReturnCode.Failure, string sMessage = "", int iError = 0,
                                       ErrorType eErrorType = default(ErrorType))
        {
            if (dtProcessDetails == null)
            {
                dtProcessDetails = CreateTableProcessDetails();
            }
            if (dtProcessDetails.Columns.Count == 0)
            {
                foreach (DataColumn oColumn in CreateTableProcessDetails().Columns)
                {
                    dtProcessDetails.Columns.Add(oColumn.ColumnName, oColumn.DataType);
                }
            }
            dtProcessDetails.Rows.Add(iProcessId, sProcessDesc, (int)eObjectType, eItemType, eErrorMessage, (int)eReturnCode, sMessage, iError, (int)eErrorType);
        }

        #endregion

        #region Input tables

        /// <summary>Adds a column of a kind to an input table (made when null); Success once it is added. bDoRequiredFieldValidation marks the
        /// column as one the caller validates as required (kept in its extended properties); keys are the table's PrimaryKey.</summary>
        public ReturnCode AddInputDataColumn(ref DataTable oDataTable, string strColumnName, DBManager.DataTypes oType = DBManager.DataTypes.String,
                                       bool bIsNullable = true, bool bDoRequiredFieldValidation = false, string sDefaultValue = null,
                                       string sCaption = null, string sExpression = null, bool bReadOnly = false, bool bAutoIncrement = false,
                                       int iMaxLength = 0)
        {
            if (oDataTable == null)
            {
                oDataTable = new DataTable();
            }
            DataColumn oColumn = new DataColumn(strColumnName, TypeOf(oType));
            oColumn.AllowDBNull = bIsNullable;
            oColumn.ExtendedProperties["REQUIRED_FIELD_VALIDATION"] = bDoRequiredFieldValidation;
            if (sDefaultValue != null)
            {
                oColumn.DefaultValue = Convert.ChangeType(sDefaultValue, oColumn.DataType, CultureInfo.InvariantCulture);
            }
            if (sCaption != null)
            {
                oColumn.Caption = sCaption;
            }
            if (sExpression != null)
            {
                oColumn.Expression = sExpression;
            }
            oColumn.ReadOnly = bReadOnly;
            oColumn.AutoIncrement = bAutoIncrement;
            if (iMaxLength > 0 && oColumn.DataType == typeof(string))
            {
                oColumn.MaxLength = iMaxLength;
            }
            oDataTable.Columns.Add(oColumn);
            return ReturnCode.Success;
        }

        /// <summary>The same check with the module given by its number.</summary>
        public bool ValidateInputDataTable(int iModule, ref List<CMessage> rlstMessages, ref DataSet roInput, string sTableNames,
                                           string sMandatoryColumns, string sKeyColumns = "", string sParentTable = null)
        {
            return ValidateInputDataTable((Modules)iModule, ref rlstMessages, ref roInput, sTableNames, sMandatoryColumns, sKeyColumns, sParentTable);
        }

        /// <summary>
        /// Checks input tables: each named table is present, has every mandatory column, and every
        /// key column (the callers' primary/key/required list) has a value in each row; with a parent
        /// table, each row's PROCESS_ID is a PROCESS_ID of the parent. Each fault adds a message.
        /// </summary>
        public bool ValidateInputDataTable(Modules eModule, ref List<CMessage> rlstMessages, ref DataSet roInput, string sTableNames,
                                           string sMandatoryColumns, string sKeyColumns = "", string sParentTable = null)
        {
            if (rlstMessages == null)
            {
                rlstMessages = new List<CMessage>();
            }
            int iFaults = rlstMessages.Count;
            List<string> oMandatory = Split(sMandatoryColumns);
            List<string> oKeys = Split(sKeyColumns);
            foreach (string sTable in Split(sTableNames))
            {
                if (roInput == null || !roInput.Tables.Contains(sTable))
                {
                    rlstMessages.Add(CMsgManager.GetMessage(Modules.Utilities, MSG_INPUT_TABLE_MISSING, new List<string> { sTable }));
                    continue;
                }
                DataTable oTable = roInput.Tables[sTable];
                foreach (string sColumn in oMandatory.Where(c => !oTable.Columns.Contains(c)))
                {
                    rlstMessages.Add(CMsgManager.GetMessage(Modules.Utilities, MSG_INPUT_COLUMN_MISSING, new List<string> { sColumn, sTable }));
                }
                for (int i = 0; i < oTable.Rows.Count; i++)
                {
                    foreach (string sColumn in oKeys.Where(c => oTable.Columns.Contains(c)))
                    {
                        object oValue = oTable.Rows[i][sColumn];
                        if (oValue == DBNull.Value || oValue.ToString().Trim().Length == 0)
                        {
                            rlstMessages.Add(CMsgManager.GetMessage(Modules.Utilities, MSG_INPUT_VALUE_MISSING, new List<string> { sColumn, sTable, (i + 1).ToString() }));
                        }
                    }
                    if (!string.IsNullOrEmpty(sParentTable) && roInput.Tables.Contains(sParentTable) && oTable.Columns.Contains("PROCESS_ID") &&
                        roInput.Tables[sParentTable].Columns.Contains("PROCESS_ID") &&
                        !roInput.Tables[sParentTable].Rows.Cast<DataRow>().Any(r => Equals(r["PROCESS_ID"].ToString(), oTable.Rows[i]["PROCESS_ID"].ToString())))
                    {
                        rlstMessages.Add(CMsgManager.GetMessage(Modules.Utilities, MSG_INPUT_PARENT_MISSING, new List<string> { (i + 1).ToString(), sTable }));
                    }
                }
            }
            return rlstMessages.Count == iFaults;
        }

        #endregion

        #region Logs and audit

        /// <summary>Writes a failure of a transaction step to the trace and the baton's messages.</summary>
        public void TransactionErrorLogger(string sError, object oException = null)
        {
            string sText = sError + (oException is Exception ? CBaton.ExceptionStack_Separator + ((Exception)oException).Message : string.Empty);
            System.Diagnostics.Trace.TraceError(sText);
            moBaton.Messages.Add(sText);
        }

        /// <summary>Keeps one change ("FIELD:old to new;") in the baton's audit list when the value changed.</summary>
        public void AuditChange(string sTableName, string sFieldName, string sOldValue, string sNewValue, string sRemarks)
        {
            if (sOldValue != sNewValue)
            {
                moBaton.AuditChange.Add(sFieldName + ":" + sOldValue + " to " + sNewValue + ";" + (string.IsNullOrEmpty(sRemarks) ? string.Empty : " " + sRemarks));
            }
        }

        /// <summary>
        /// Adds a log entry for an object to oLogDetails: the fields of the parameter set with their new
        /// values, and for an existing row (looked up by key field = object id) the values they replace.
        /// </summary>
        public void AuditChange(List<LogDetails> oLogDetails, Objects eObjectType, int iObjectId, int iIntRevNo, int iAction, Objects eSubObjectType,
                                int iSubObjectId, int iSubRevNo, string sTableName, string sKeyField, string sDescription = "", DataSet oParms = null,
                                string sRemarks = "", bool bSkipOldValues = false)
        {
            LogDetails oLog = new LogDetails
            {
                TABLE_NAME = sTableName,
                OBJECT_TYPE = (int)eObjectType,
                OBJECT_ID = iObjectId,
                OPERATION_ID = iAction,
                LOG_DESCRIPTION = sDescription,
                SUB_ITEM_OBJECT_ID = iSubObjectId,
                SUB_ITEM_OBJECT_TYPE = (int)eSubObjectType,
                INT_REV_NO = iIntRevNo
            };
            DataRow oOld = null;
            if (!bSkipOldValues && oParms != null && !string.IsNullOrEmpty(sKeyField) && iObjectId > 0)
            {
                DataSet oWhere = new DataSet();
                CSQLManager.MakeParm(ref oWhere, sKeyField, DBManager.DataTypes.Integer, iObjectId.ToString());
                List<string> oValues = new List<string>();
                DataSet oData = new CDBManager(ref moBaton).GetData(new List<SQL> { new SQL { Query = "SELECT * FROM " + sTableName + CSQLManager.MakeWhere(oWhere, oValues), Parameter = oValues } });
                oOld = oData.Tables[0].Rows.Count > 0 ? oData.Tables[0].Rows[0] : null;
            }
            if (oParms != null && oParms.Tables.Count > 0)
            {
                foreach (DataRow oRow in oParms.Tables[0].Rows)
                {
                    string sField = oRow["FIELD_NAME"].ToString();
                    string sNew = oRow["VALUE"] == DBNull.Value ? null : oRow["VALUE"].ToString();
                    string sOld = oOld != null && oOld.Table.Columns.Contains(sField) && oOld[sField] != DBNull.Value ? Convert.ToString(oOld[sField], CultureInfo.InvariantCulture) : null;
                    if (oOld == null || sOld != sNew)
                    {
                        oLog.logPropertyDetails.Add(new LogPropertyDetails { FIELD_NAME = sField, OLD_VALUE = sOld, NEW_VALUE = sNew, ACTION_ID = iAction });
                    }
                }
            }
            oLogDetails.Add(oLog);
        }

        /// <summary>The same log entry, with the action given as an enum member.</summary>
        public void AuditChange<TAction>(List<LogDetails> oLogDetails, Objects eObjectType, int iObjectId, int iIntRevNo, TAction eAction, Objects eSubObjectType,
                                         int iSubObjectId, int iSubRevNo, string sTableName, string sKeyField, string sDescription, DataSet oParms = null,
                                         string sRemarks = "", bool bSkipOldValues = false) where TAction : struct, Enum
        {
            AuditChange(oLogDetails, eObjectType, iObjectId, iIntRevNo, Convert.ToInt32(eAction), eSubObjectType, iSubObjectId, iSubRevNo, sTableName,
                        sKeyField, sDescription, oParms, sRemarks, bSkipOldValues);
        }

        #endregion

        #region Session

        /// <summary>The id of this server (SYS_CONFIG.NATIVE_SERVER_ID), -1 when it is not set.</summary>
        public int GetNativeServerID()
        {
            int iServerId = -1;
            new CDBManager(ref moBaton).GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerId);
            return iServerId;
        }

        /// <summary>Stamps the session's last access time and whether a process runs in it.</summary>
        public ReturnCode UpdateLastAccessTimeAndProcessStatus(int iLoginId, bool bInProcess)
        {
            return new CDBManager(ref moBaton).ExecuteSQL(new List<SQL>
            {
                new SQL
                {
                    Query = "UPDATE LOGIN_DETAILS SET LAST_ACCESS_TIME = getdate(), IS_IN_PROCESS = {1} WHERE LOGIN_ID = {0}",
                    Parameter = new List<string> { iLoginId.ToString(), bInProcess ? "1" : "0" }
                }
            });
        }

        #endregion

        #region Private Methods

        private static List<string> Split(string sList)
        {
            return (sList ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }

        private static Type TypeOf(DBManager.DataTypes eType)
        {
            switch (eType)
            {
                case DBManager.DataTypes.Integer:
                case DBManager.DataTypes.BIGINT:
                case DBManager.DataTypes.TINYINT: return typeof(int);
                case DBManager.DataTypes.Decimal:
                case DBManager.DataTypes.FLOAT:
                case DBManager.DataTypes.DOUBLE: return typeof(decimal);
                case DBManager.DataTypes.DateTime:
                case DBManager.DataTypes.Date: return typeof(DateTime);
                case DBManager.DataTypes.Boolean: return typeof(bool);
                case DBManager.DataTypes.Binary: return typeof(byte[]);
            }
            return typeof(string);
        }

        #endregion

        /// <summary>
        /// The log entry for an object with no sub-object, table or parameters: sub-object id and revision -1, no old values read.
        /// </summary>
        public void AuditChange(List<LogDetails> oLogDetails, Objects eObjectType, int iObjectId, int iIntRevNo, int iAction, Objects eSubObjectType = Objects.None)
        {
            AuditChange(oLogDetails, eObjectType, iObjectId, iIntRevNo, iAction, eSubObjectType, -1, -1, string.Empty, string.Empty);
        }
    }
}
