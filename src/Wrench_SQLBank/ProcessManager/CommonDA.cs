using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Npgsql;

namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Runs the data-access procedures (database functions) of the process manager on the host's database,
    /// outside any session. A function that returns cursors gives one table per cursor.
    /// </summary>
    public static class CommonDA
    {
        #region Constants

        /// <summary>Name of the host's connection string.</summary>
        public const string CONNECTION_STRING_NAME = "PelvaNix";

        #endregion

        #region Methods

        /// <summary>
        /// Runs a procedure and returns its result sets (the cursors it opens, or its rows).
        /// </summary>
        /// <param name="sProcedure">The procedure.</param>
        /// <param name="aParameters">Its input parameters in order; output parameters are left out of the call.</param>
        public static DataSet ExecuteSPDS_Slave(string sProcedure, SqlParameter[] aParameters)
        {
            DataSet oDsResult = new DataSet();
            using (NpgsqlConnection oConnection = Open())
            using (NpgsqlTransaction oTransaction = oConnection.BeginTransaction())
            {
                DataTable oDtCall = new DataTable();
                using (NpgsqlCommand oCommand = MakeCall(oConnection, sProcedure, aParameters))
                using (NpgsqlDataReader oReader = oCommand.ExecuteReader())
                {
                    oDtCall.Load(oReader);
                }
                List<string> oCursors = oDtCall.Columns.Count > 0 && oDtCall.Rows.Count > 0 && oDtCall.Columns.Cast<DataColumn>().All(c => c.DataType == typeof(string))
                    && oDtCall.Rows.Cast<DataRow>().All(r => IsCursor(oConnection, Convert.ToString(r[0])))
                    ? oDtCall.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList() : null;
                if (oCursors == null)
                {
                    oDsResult.Tables.Add(oDtCall);
                }
                else
                {
                    foreach (string sCursor in oCursors)
                    {
                        DataTable oDtCursor = new DataTable(sCursor);
                        using (NpgsqlCommand oFetch = new NpgsqlCommand("FETCH ALL FROM \"" + sCursor.Replace("\"", "\"\"") + "\"", oConnection))
                        using (NpgsqlDataReader oReader = oFetch.ExecuteReader())
                        {
                            oDtCursor.Load(oReader);
                        }
                        oDsResult.Tables.Add(oDtCursor);
                    }
                }
                oTransaction.Commit();
            }
            return oDsResult;
        }

        /// <summary>
        /// Runs a procedure for its effect; returns the number of rows it reports.
        /// </summary>
        public static int ExecuteSP_Slave(string sProcedure, SqlParameter[] aParameters)
        {
            using (NpgsqlConnection oConnection = Open())
            using (NpgsqlCommand oCommand = MakeCall(oConnection, sProcedure, aParameters))
            {
                return oCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a procedure for its effect.
        /// </summary>
        /// <returns>(true, null) when it ran; (false, the exception) when it failed.</returns>
        public static (bool, Exception) ExecuteSP(string sProcedure, SqlParameter[] aParameters)
        {
            try
            {
                ExecuteSP_Slave(sProcedure, aParameters);
                return (true, null);
            }
            catch (Exception oException)
            {
                return (false, oException);
            }
        }

        /// <summary>
        /// An open connection to the host's database.
        /// </summary>
        private static NpgsqlConnection Open()
        {
            ConnectionStringSettings oSetting = ConfigurationManager.ConnectionStrings[CONNECTION_STRING_NAME];
            if (oSetting == null)
            {
                throw new ConfigurationErrorsException("The connection string " + CONNECTION_STRING_NAME + " is not set.");
            }
            NpgsqlConnection oConnection = new NpgsqlConnection(oSetting.ConnectionString);
            oConnection.Open();
            return oConnection;
        }

        /// <summary>
        /// SELECT * FROM procedure(@p0, @p1, ...) with the input parameters bound in order.
        /// </summary>
        private static NpgsqlCommand MakeCall(NpgsqlConnection oConnection, string sProcedure, SqlParameter[] aParameters)
        {
            NpgsqlCommand oCommand = new NpgsqlCommand { Connection = oConnection };
            List<string> oArguments = new List<string>();
            foreach (SqlParameter oParameter in (aParameters ?? new SqlParameter[0]).Where(p => p != null && p.Direction != ParameterDirection.Output))
            {
                string sName = "p" + oArguments.Count;
                oArguments.Add("@" + sName);
                oCommand.Parameters.AddWithValue(sName, oParameter.Value ?? DBNull.Value);
            }
            oCommand.CommandText = "SELECT * FROM " + sProcedure + "(" + string.Join(", ", oArguments) + ")";
            return oCommand;
        }

        /// <summary>
        /// True when the name is a cursor open on the connection.
        /// </summary>
        private static bool IsCursor(NpgsqlConnection oConnection, string sName)
        {
            // The unnamed portal of the running statement is listed under "" too: an empty value is no cursor.
            if (string.IsNullOrEmpty(sName))
            {
                return false;
            }
            using (NpgsqlCommand oCommand = new NpgsqlCommand("SELECT count(*) FROM pg_cursors WHERE name = @name", oConnection))
            {
                oCommand.Parameters.AddWithValue("name", sName);
                return Convert.ToInt64(oCommand.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Makes the work done so far visible to what follows. Each procedure runs in a transaction of its own that
        /// is committed when it ends, so nothing of the data-access layer is left open here.
        /// </summary>
        public static void DBCommit()
        {
        }

        #endregion
    }
}
