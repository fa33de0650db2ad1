using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using Npgsql.Schema;
using NpgsqlTypes;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace Wrench_Utilities
{
    /// <summary>
    /// Runs SQL on the PostgreSQL database named by the host's connection string PelvaNix. Every
    /// CDBManager built on one baton shares the transaction the baton holds (CBaton.moCMD).
    /// </summary>
    public class CDBManager
    {
        #region Constants

        /// <summary>Name of the connection string in the host's configuration.</summary>
        public const string CONNECTION_STRING_NAME = "PelvaNix";

        #endregion

        #region Private Members

        private CBaton moBaton;
        /// <summary>The session a #temp table was made on outside a transaction: the manager's later statements see it.</summary>
        private NpgsqlConnection moSession;
        private static readonly Regex moPlaceHolder = new Regex(@"N?'\{(\d+)\}'|\{(\d+)\}");
        private static readonly Regex moWhere = new Regex(@"\bWHERE\b", RegexOptions.IgnoreCase);
        /// <summary>The # of a T-SQL temporary table named after FROM, JOIN, INTO or TABLE: the table is the session's temporary table without it (see ExecuteSQL of a DataTable).</summary>
        private static readonly Regex moTempTable = new Regex(@"(?<=\b(?:FROM|JOIN|INTO|TABLE(?:\s+IF\s+NOT\s+EXISTS)?)\s+)#(?=[A-Za-z_])", RegexOptions.IgnoreCase);
        /// <summary>T-SQL's ALTER VIEW v AS (a view defined anew, its columns too): PostgreSQL drops the view and creates it again.</summary>
        private static readonly Regex moAlterView = new Regex(@"^\s*ALTER\s+VIEW\s+([\w.]+)\s+AS\b", RegexOptions.IgnoreCase);
        /// <summary>The columns ("table oid.attribute number") of the tinyint domain, read once from the catalogue.</summary>
        private static HashSet<string> moTinyIntColumns;

        #endregion

        #region Constructor

        /// <summary>A manager working on the baton's session and transaction.</summary>
        public CDBManager(ref CBaton moBaton)
        {
            this.moBaton = moBaton;
        }

        #endregion

        #region GetData

        /// <summary>Runs a query; one table in the result.</summary>
        /// <param name="sSqlI">The query.</param>
        /// <param name="bDistinct">Read without waiting for writers (PostgreSQL readers never wait, so it changes nothing).</param>
        public DataSet GetData(string sSqlI, bool bDistinct = false)
        {
            return GetData(new List<SQL> { new SQL { Query = sSqlI } }, bDistinct);
        }

        /// <summary>Runs queries; table i of the result holds the rows of query i.</summary>
        public DataSet GetData(List<string> sSqlI, bool bDistinct = false)
        {
            return GetData(sSqlI.Select(x => new SQL { Query = x }).ToList(), bDistinct);
        }

        /// <summary>
        /// Runs queries whose values come as parameters: {0}, {1}... (or '{0}') of each Query are
        /// bound to its Parameter items. Table i of the result holds the rows of query i.
        /// </summary>
        public DataSet GetData(List<SQL> sSqlI, bool bDistinct = false)
        {
            DataSet oResult = new DataSet();
            Run(oCommand =>
            {
                for (int i = 0; i < sSqlI.Count; i++)
                {
                    HashSet<string> oTinyInt = TinyIntColumns(oCommand);
                    PrepareCommand(oCommand, sSqlI[i].Query, sSqlI[i].Parameter, sSqlI[i].FilterCriteria);
                    DataTable oTable = new DataTable(string.IsNullOrEmpty(sSqlI[i].TableName) ? "Table" + (i == 0 ? string.Empty : i.ToString()) : sSqlI[i].TableName);
                    using (NpgsqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        // A column of the tinyint domain comes to the client as smallint: it is read as the Byte SQL Server gives.
                        // (A name the query gives twice is left as Npgsql reads it.)
                        ReadOnlyCollection<NpgsqlDbColumn> oSchema = oReader.GetColumnSchema();
                        List<NpgsqlDbColumn> oBytes = oSchema.Where(c => oTinyInt.Contains(c.TableOID + "." + c.ColumnAttributeNumber) &&
                                                                         oSchema.Count(x => x.ColumnName == c.ColumnName) == 1).ToList();
                        oBytes.ForEach(c => oTable.Columns.Add(c.ColumnName, typeof(byte)));
                        oTable.Load(oReader);
                        oBytes.ForEach(c => oTable.Columns[c.ColumnName].SetOrdinal(oTable.Columns.Count - 1));
                        oBytes.ForEach(c => oTable.Columns[c.ColumnName].SetOrdinal(c.ColumnOrdinal ?? 0));
                    }
                    // PostgreSQL folds unquoted names to lower case; the code names its columns in upper case.
                    // A change of case alone would leave the old name in the table's name index (DataTable.Merge then
                    // adds the column a second time), so a renamed column passes through a name no query gives.
                    foreach (DataColumn oColumn in oTable.Columns)
                    {
                        string sName = oColumn.ColumnName.ToUpperInvariant();
                        if (sName != oColumn.ColumnName)
                        {
                            oColumn.ColumnName = "\u0001" + sName;
                            oColumn.ColumnName = sName;
                        }
                    }
                    oResult.Tables.Add(oTable);
                }
            }, false);
            return oResult;
        }

        /// <summary>Runs named queries (table name to query); the rows come back under the table names.</summary>
        public DataResponse GetData(Dictionary<string, string> sSqlI, bool bDistinct = false, object multipleResult = null)
        {
            return GetData(sSqlI.Select(x => new SQLClass { TableName = x.Key, Query = x.Value }).ToList(), bDistinct);
        }

        /// <summary>Runs named queries with their parameters; the rows come back under the table names.</summary>
        public DataResponse GetData(List<SQLClass> sSqlI, bool bDistinct = false)
        {
            DataSet oData = GetData(sSqlI.Select(x => new SQL { Query = x.Query, Parameter = x.Parameter, FilterCriteria = x.FilterCriteria, TableName = x.TableName }).ToList(), bDistinct);
            DataResponse oResponse = new DataResponse();
            foreach (DataTable oTable in oData.Tables)
            {
                List<List<BaseDataType>> oRows = new List<List<BaseDataType>>();
                foreach (DataRow oRow in oTable.Rows)
                {
                    oRows.Add(oTable.Columns.Cast<DataColumn>().Select(c => new BaseDataType
                    {
                        FieldName = c.ColumnName,
                        Value = oRow[c] == DBNull.Value ? null : oRow[c],
                        ValueType = (int)KindOf(c.DataType)
                    }).ToList());
                }
                oResponse.DataList[oTable.TableName] = oRows;
            }
            return oResponse;
        }

        /// <summary>Runs a query outside the baton's open transaction (on a connection of its own).</summary>
        public ReturnCode SQLOutOfTrans(string sSQL, ref DataTable rdtResult)
        {
            DataTable oTable = new DataTable();
            using (NpgsqlConnection oConnection = OpenConnection())
            using (NpgsqlCommand oCommand = oConnection.CreateCommand())
            {
                PrepareCommand(oCommand, sSQL, null, null);
                using (DbDataReader oReader = oCommand.ExecuteReader())
                {
                    oTable.Load(oReader);
                }
            }
            rdtResult = oTable;
            return ReturnCode.Success;
        }

        /// <summary>Runs a statement outside the baton's open transaction (on a connection of its own).</summary>
        public ReturnCode SQLOutOfTrans(string sSQL)
        {
            DataTable oTable = null;
            return SQLOutOfTrans(sSQL, ref oTable);
        }

        #endregion

        #region ExecuteSQL

        /// <summary>Runs a statement.</summary>
        public ReturnCode ExecuteSQL(string sSQL)
        {
            return ExecuteSQL(new List<SQL> { new SQL { Query = sSQL } });
        }

        /// <summary>Runs statements, all or none.</summary>
        public ReturnCode ExecuteSQL(List<string> oSQL)
        {
            return ExecuteSQL(oSQL.Select(x => new SQL { Query = x }).ToList());
        }

        /// <summary>Runs statements with bound parameters, all or none; no list (a caller that built no statement) runs nothing.</summary>
        public ReturnCode ExecuteSQL(List<SQL> oSQL)
        {
            if (oSQL == null)
            {
                return ReturnCode.Success;
            }
            try
            {
                Run(oCommand =>
                {
                    foreach (SQL oStatement in oSQL)
                    {
                        PrepareCommand(oCommand, oStatement.Query, oStatement.Parameter, oStatement.FilterCriteria);
                        oCommand.ExecuteNonQuery();
                    }
                }, oSQL.Count > 1);
            }
            catch (DbException oEx)
            {
                moBaton.Messages.Add(oEx.Message);
                return ReturnCode.Failure;
            }
            return ReturnCode.Success;
        }

        /// <summary>
        /// Loads the rows of a table into a database table; bCreate makes it first as a temporary
        /// table of the session (a leading # of the name is dropped).
        /// </summary>
        public ReturnCode ExecuteSQL(DataTable dtData, string sTableName, bool bCreate = false)
        {
            string sTable = sTableName.TrimStart('#');
            if (bCreate && sTable != sTableName && moSession == null && (moBaton.moCMD as NpgsqlCommand)?.Transaction == null)
            {
                moSession = OpenConnection();
            }
            List<string> oColumns = dtData.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            Run(oCommand =>
            {
                if (bCreate)
                {
                    PrepareCommand(oCommand, "CREATE TEMP TABLE IF NOT EXISTS " + sTable + " (" +
                                   string.Join(", ", dtData.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " " + SqlType(KindOf(c.DataType)))) + ")", null, null);
                    oCommand.ExecuteNonQuery();
                }
                string sInsert = "INSERT INTO " + sTable + " (" + string.Join(", ", oColumns) + ") VALUES (" +
                                 string.Join(", ", oColumns.Select((c, i) => "@p" + i)) + ")";
                foreach (DataRow oRow in dtData.Rows)
                {
                    PrepareCommand(oCommand, sInsert, null, null);
                    for (int i = 0; i < oColumns.Count; i++)
                    {
                        oCommand.Parameters.Add(new NpgsqlParameter("p" + i, oRow[i] ?? DBNull.Value));
                    }
                    oCommand.ExecuteNonQuery();
                }
            }, true);
            return ReturnCode.Success;
        }

        #endregion

        #region Field reads

        /// <summary>A table name without the T-SQL table hint some callers add ("DOC_INFO WITH(NOLOCK)").</summary>
        private static string WithoutHints(string sTableName)
        {
            return System.Text.RegularExpressions.Regex.Replace(sTableName, @"\s+WITH\s*\(\s*NOLOCK\s*\)", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Reads one field of the first row of a table that matches the MakeParm rows of the where
        /// set (bound as parameters). Failure when no row matches; the value is left as it was.
        /// </summary>
        public ReturnCode GetFieldValue<T>(string TableName, string FieldName, ref T FieldValue, DataSet colNameValue = null)
        {
            List<string> oValues = new List<string>();
            string sSQL = "SELECT " + FieldName + " FROM " + WithoutHints(TableName) + Wrench_SQLBank.CSQLManager.MakeWhere(colNameValue, oValues) + " LIMIT 1";
            DataSet oData = GetData(new List<SQL> { new SQL { Query = sSQL, Parameter = oValues } });
            if (oData.Tables[0].Rows.Count == 0)
            {
                return ReturnCode.Failure;
            }
            object oValue = oData.Tables[0].Rows[0][0];
            if (oValue == DBNull.Value)
            {
                // A NULL reads as no value; as text it is the empty text the callers compare (DBNull's text).
                FieldValue = typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
                return ReturnCode.Success;
            }
            Type oType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            FieldValue = (T)Convert.ChangeType(oValue, oType, CultureInfo.InvariantCulture);
            return ReturnCode.Success;
        }

        /// <summary>The same count in the table CEnumerator.Tables numbers.</summary>
        public int GetRowCount(int iTable, string FieldName, DataSet colNameValue = null)
        {
            return GetRowCount(CEnumerator.Tables.Name(iTable), FieldName, colNameValue);
        }

        /// <summary>The same field value read from the table CEnumerator.Tables numbers.</summary>
        public ReturnCode GetFieldValue<T>(int iTable, string FieldName, ref T FieldValue, DataSet colNameValue = null)
        {
            return GetFieldValue(CEnumerator.Tables.Name(iTable), FieldName, ref FieldValue, colNameValue);
        }

        /// <summary>Counts the rows of a table that match the MakeParm rows of the where set (bound as parameters).</summary>
        public int GetRowCount(string TableName, string FieldName, DataSet colNameValue = null)
        {
            List<string> oValues = new List<string>();
            string sSQL = "SELECT COUNT(*) FROM " + WithoutHints(TableName) + Wrench_SQLBank.CSQLManager.MakeWhere(colNameValue, oValues);
            DataSet oData = GetData(new List<SQL> { new SQL { Query = sSQL, Parameter = oValues } });
            return Convert.ToInt32(oData.Tables[0].Rows[0][0]);
        }

        /// <summary>GetRowCount with the table and field given by enum members named as they are (TableNames.NCR_HDR is table NCR_HDR).</summary>
        public int GetRowCount(Enum eTableName, Enum eFieldName, DataSet oWhereParms = null)
        {
            return GetRowCount(eTableName.ToString(), eFieldName.ToString(), oWhereParms);
        }

        /// <summary>GetRowCount with the field given by an enum member named as the column.</summary>
        public int GetRowCount(string sTableName, Enum eFieldName, DataSet oWhereParms = null)
        {
            return GetRowCount(sTableName, eFieldName.ToString(), oWhereParms);
        }

        #endregion

        #region Transactions

        /// <summary>
        /// Begins, commits or rolls back the baton's transaction. Begins nest: a Begin inside the
        /// open transaction sets a savepoint of its depth; a nested Commit keeps the nested work
        /// for the outer one, a nested Rollback undoes it back to its savepoint (after an error too)
        /// and leaves the outer transaction open. Only the outermost Commit or Rollback ends the
        /// transaction; with none open, Commit and Rollback answer Failure.
        /// </summary>
        public ReturnCode DBTransaction(DBManager.DBTransactionCode eCode)
        {
            DbTransaction oTransaction = moBaton.moCMD?.Transaction;
            switch (eCode)
            {
                case DBManager.DBTransactionCode.Begin:
                    if (oTransaction == null)
                    {
                        NpgsqlConnection oConnection = OpenConnection();
                        NpgsqlCommand oCommand = oConnection.CreateCommand();
                        oCommand.Transaction = oConnection.BeginTransaction();
                        moBaton.moCMD = oCommand;
                        moBaton.miTransactionDepth = 0;
                    }
                    else
                    {
                        ((NpgsqlTransaction)oTransaction).Save("depth" + (moBaton.miTransactionDepth + 1));
                    }
                    moBaton.miTransactionDepth++;
                    return ReturnCode.Success;
                case DBManager.DBTransactionCode.Commit:
                    if (oTransaction == null)
                    {
                        return ReturnCode.Failure;
                    }
                    if (--moBaton.miTransactionDepth > 0)
                    {
                        return ReturnCode.Success;
                    }
                    oTransaction.Commit();
                    EndTransaction();
                    return ReturnCode.Success;
                case DBManager.DBTransactionCode.Rollback:
                    if (oTransaction == null)
                    {
                        return ReturnCode.Failure;
                    }
                    if (moBaton.miTransactionDepth > 1)
                    {
                        ((NpgsqlTransaction)oTransaction).Rollback("depth" + moBaton.miTransactionDepth--);
                        return ReturnCode.Success;
                    }
                    oTransaction.Rollback();
                    EndTransaction();
                    return ReturnCode.Success;
            }
            return ReturnCode.Failure;
        }

        #endregion

        #region Table changes

        /// <summary>Id of the log handler the caller runs this manager under (kept for the caller).</summary>
        public int iLogHandler { get; set; }

        /// <summary>
        /// Adds a column to a table when it has none of that name: strings are varchar of the given
        /// size (text when none), the rest the type of their kind. A default value is not applied (the
        /// callers give none). Failure when the database refuses the change, the answer CProjects.ManageAreaLevel/.ValidateCopyPasteProject compare.
        /// </summary>
        public ReturnCode CreateColumn(string sTableName, string sColumnName, DBManager.DataTypes eType, string sSize = "",
                                       string sDefault = "", bool bNotNull = false)
        {
            int iSize;
            string sType = eType == DBManager.DataTypes.String && int.TryParse(sSize, out iSize) ? "varchar(" + iSize + ")" : SqlType(eType);
            try
            {
                Run(oCommand =>
                {
                    PrepareCommand(oCommand, "ALTER TABLE " + sTableName + " ADD COLUMN IF NOT EXISTS " + sColumnName + " " + sType +
                                   (bNotNull ? " NOT NULL" : string.Empty), null, null);
                    oCommand.ExecuteNonQuery();
                }, false);
            }
            catch (DbException oEx)
            {
                moBaton.Messages.Add(oEx.Message);
                return ReturnCode.Failure;
            }
            return ReturnCode.Success;
        }

        /// <summary>
        /// Deletes the rows of a table that match the MakeParm rows of the where set (bound as
        /// parameters); when table iTable of the set has a column sFieldName, only the rows whose
        /// sFieldName is (eOperator In) or is not (NotIn) one of its values.
        /// </summary>
        public ReturnCode DeleteDataSet(string sTableName, DBManager.DBOperators eOperator, DataSet oWhereParms, string sFieldName = "", int iTable = 0)
        {
            List<string> oValues = new List<string>();
            string sSQL = "DELETE FROM " + sTableName + Wrench_SQLBank.CSQLManager.MakeWhere(oWhereParms, oValues);
            if (!string.IsNullOrEmpty(sFieldName) && oWhereParms != null && iTable < oWhereParms.Tables.Count &&
                oWhereParms.Tables[iTable].Columns.Contains(sFieldName) && oWhereParms.Tables[iTable].Rows.Count > 0)
            {
                List<string> oKeys = new List<string>();
                foreach (DataRow oRow in oWhereParms.Tables[iTable].Rows)
                {
                    oValues.Add(oRow[sFieldName].ToString());
                    oKeys.Add("{" + (oValues.Count - 1) + "}");
                }
                sSQL += (moWhere.IsMatch(sSQL) ? " AND " : " WHERE ") + sFieldName +
                        (eOperator == DBManager.DBOperators.NotIn ? " NOT IN (" : " IN (") + string.Join(", ", oKeys) + ")";
            }
            return ExecuteSQL(new List<SQL> { new SQL { Query = sSQL, Parameter = oValues } });
        }

        #endregion

        #region Private Methods

        private static NpgsqlConnection OpenConnection()
        {
            ConnectionStringSettings oSettings = ConfigurationManager.ConnectionStrings[CONNECTION_STRING_NAME];
            if (oSettings == null)
            {
                throw new ConfigurationErrorsException("Connection string " + CONNECTION_STRING_NAME + " is missing in the configuration.");
            }
            NpgsqlConnection oConnection = new NpgsqlConnection(oSettings.ConnectionString);
            oConnection.Open();
            return oConnection;
        }

        private void EndTransaction()
        {
            DbConnection oConnection = moBaton.moCMD.Connection;
            moBaton.moCMD.Transaction?.Dispose();
            moBaton.moCMD.Dispose();
            moBaton.moCMD = null;
            moBaton.miTransactionDepth = 0;
            oConnection?.Dispose();
        }

        /// <summary>
        /// Runs the work on the baton's open transaction, else on a connection of its own (in a
        /// transaction of its own when bAtomic).
        /// </summary>
        private void Run(Action<NpgsqlCommand> oWork, bool bAtomic)
        {
            NpgsqlCommand oOpen = moBaton.moCMD as NpgsqlCommand;
            if (oOpen != null && oOpen.Transaction != null)
            {
                using (NpgsqlCommand oCommand = oOpen.Connection.CreateCommand())
                {
                    oCommand.Transaction = oOpen.Transaction;
                    oWork(oCommand);
                }
                return;
            }
            // A manager holding a #temp table's session keeps it; else the work has a connection of its own.
            NpgsqlConnection oOwn = moSession == null ? OpenConnection() : null;
            try
            {
                NpgsqlConnection oConnection = moSession ?? oOwn;
                using (NpgsqlCommand oCommand = oConnection.CreateCommand())
                {
                    if (!bAtomic)
                    {
                        oWork(oCommand);
                        return;
                    }
                    using (NpgsqlTransaction oTransaction = oConnection.BeginTransaction())
                    {
                        oCommand.Transaction = oTransaction;
                        oWork(oCommand);
                        oTransaction.Commit();
                    }
                }
            }
            finally
            {
                oOwn?.Dispose();
            }
        }

        /// <summary>The tinyint columns of the database (SQL Server's tinyint, a domain over smallint in db/schema.sql).</summary>
        private static HashSet<string> TinyIntColumns(NpgsqlCommand oCommand)
        {
            if (moTinyIntColumns == null)
            {
                HashSet<string> oColumns = new HashSet<string>();
                PrepareCommand(oCommand, "SELECT A.ATTRELID::bigint, A.ATTNUM FROM pg_attribute A JOIN pg_type T ON T.oid = A.ATTTYPID WHERE T.TYPNAME = 'tinyint'", null, null);
                using (NpgsqlDataReader oReader = oCommand.ExecuteReader())
                {
                    while (oReader.Read())
                    {
                        oColumns.Add(oReader.GetInt64(0) + "." + oReader.GetInt16(1));
                    }
                }
                moTinyIntColumns = oColumns;
            }
            return moTinyIntColumns;
        }

        /// <summary>Sets the text of a command with {n} (or '{n}') turned into bound parameters @pn.</summary>
        private static void PrepareCommand(NpgsqlCommand oCommand, string sQuery, List<string> oValues, string sFilter)
        {
            if (!string.IsNullOrWhiteSpace(sFilter))
            {
                // Callers give the filter as a condition or as " AND (condition)", as they add it to their own WHERE.
                sQuery += (moWhere.IsMatch(sQuery) ? " AND " : " WHERE ") + Regex.Replace(sFilter, @"^\s*AND\s+", string.Empty, RegexOptions.IgnoreCase);
            }
            sQuery = moTempTable.Replace(sQuery, string.Empty);
            sQuery = moAlterView.Replace(sQuery, "DROP VIEW IF EXISTS $1; CREATE VIEW $1 AS");
            oCommand.Parameters.Clear();
            HashSet<int> oUsed = new HashSet<int>();
            // A query given without values was filled by GetSQL already: a placeholder left in it is text.
            oCommand.CommandText = oValues == null ? sQuery : moPlaceHolder.Replace(sQuery, m =>
            {
                int iIndex = int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                oUsed.Add(iIndex);
                return "@p" + iIndex;
            });
            if (oValues == null)
            {
                return;
            }
            foreach (int iIndex in oUsed)
            {
                object oValue = iIndex < oValues.Count && oValues[iIndex] != null ? (object)oValues[iIndex] : DBNull.Value;
                oCommand.Parameters.Add(new NpgsqlParameter("p" + iIndex, NpgsqlDbType.Unknown) { Value = oValue });
            }
        }

        /// <summary>The DataTypes kind of a .NET column type.</summary>
        internal static DBManager.DataTypes KindOf(Type oType)
        {
            switch (Type.GetTypeCode(oType))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return DBManager.DataTypes.Integer;
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return DBManager.DataTypes.Decimal;
                case TypeCode.DateTime:
                    return DBManager.DataTypes.DateTime;
                case TypeCode.Boolean:
                    return DBManager.DataTypes.Boolean;
            }
            return oType == typeof(byte[]) ? DBManager.DataTypes.Binary : DBManager.DataTypes.String;
        }

        private static string SqlType(DBManager.DataTypes eType)
        {
            switch (eType)
            {
                case DBManager.DataTypes.Integer:
                case DBManager.DataTypes.BIGINT: return "bigint";
                case DBManager.DataTypes.TINYINT: return "smallint";
                case DBManager.DataTypes.Decimal: return "numeric";
                case DBManager.DataTypes.FLOAT:
                case DBManager.DataTypes.DOUBLE: return "double precision";
                case DBManager.DataTypes.DateTime: return "timestamp";
                case DBManager.DataTypes.Date: return "date";
                case DBManager.DataTypes.Boolean: return "boolean";
                case DBManager.DataTypes.Binary: return "bytea";
            }
            return "text";
        }

        #endregion

        /// <summary>Runs statements, all or none, and gives the number of rows each one touched.</summary>
        public ReturnCode ExecuteSQL(List<string> oSQL, ref List<int> rlstAffectedRows)
        {
            List<int> lstRows = new List<int>();
            try
            {
                Run(oCommand =>
                {
                    foreach (string sStatement in oSQL)
                    {
                        PrepareCommand(oCommand, sStatement, null, null);
                        lstRows.Add(oCommand.ExecuteNonQuery());
                    }
                }, oSQL.Count > 1);
            }
            catch (DbException oEx)
            {
                moBaton.Messages.Add(oEx.Message);
                return ReturnCode.Failure;
            }
            rlstAffectedRows = lstRows;
            return ReturnCode.Success;
        }

        /// <summary>Statements queued on this manager (XDoc.AppendProc).</summary>
        public List<SQL> Queue { get; } = new List<SQL>();
    }
}
