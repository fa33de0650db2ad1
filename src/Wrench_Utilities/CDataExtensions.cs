using System.Data;

namespace Wrench_Utilities
{
    /// <summary>
    /// Checks on data sets and tables read back from the database.
    /// </summary>
    public static class CDataExtensions
    {
        #region Checks

        /// <summary>True when the data set exists and holds at least one table.</summary>
        public static bool IsNotEmpty(this DataSet oDataSet)
        {
            return oDataSet != null && oDataSet.Tables.Count > 0;
        }

        /// <summary>True when the table exists.</summary>
        public static bool IsNotEmpty(this DataTable oDataTable)
        {
            return oDataTable != null;
        }

        #endregion
    }
}
