using System;
using System.Data;

namespace Wrench_Utilities
{
    /// <summary>
    /// Helpers on the input data sets the business classes receive.
    /// </summary>
    public static class CUtilities
    {
        #region Public Methods

        /// <summary>
        /// Trims the leading and trailing white space of every text value in every table of the set.
        /// </summary>
        /// <param name="oDsInput">The input set; its rows are trimmed in place.</param>
        /// <returns>The same set, trimmed.</returns>
        public static DataSet TrimData(ref DataSet oDsInput)
        {
            if (oDsInput == null)
            {
                return oDsInput;
            }
            foreach (DataTable oTable in oDsInput.Tables)
            {
                foreach (DataColumn oColumn in oTable.Columns)
                {
                    if (oColumn.DataType != typeof(string) || oColumn.ReadOnly)
                    {
                        continue;
                    }
                    foreach (DataRow oRow in oTable.Rows)
                    {
                        if (oRow.RowState != DataRowState.Deleted && oRow[oColumn] is string sValue)
                        {
                            oRow[oColumn] = sValue.Trim();
                        }
                    }
                }
            }
            return oDsInput;
        }

        #endregion
    }
}
