using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Table and field names, select lists

        /// <summary>The name of a table of a module, given by the enum member that names it.</summary>
        public static string GetTable<TTable>(Modules eModule, TTable eTable) where TTable : struct, Enum
        {
            return eTable.ToString();
        }

        /// <summary>The name of a field of a table of a module, given by the enum member that names it.</summary>
        public static string GetFieldName<TTable, TField>(Modules eModule, TTable eTable, TField eField)
            where TTable : struct, Enum where TField : struct, Enum
        {
            return eField.ToString();
        }

        /// <summary>A query whose select list is left as it is (no fields named to filter it to).</summary>
        public static string FilterFields(string responseString)
        {
            return responseString;
        }

        /// <summary>
        /// The statement of a parameter set for a table: with bUpdate an UPDATE whose first row is the
        /// key (the WHERE) and whose other rows are set, else the INSERT of GetSQL(table, set).
        /// </summary>
        public static string GetSQL(string strPXName, DataSet oDataSet, bool bUpdate)
        {
            if (!bUpdate)
            {
                return GetSQL(strPXName, oDataSet);
            }
            List<DataRow> oRows = ParmRows(oDataSet);
            return "UPDATE " + strPXName + " SET " + string.Join(", ", oRows.Skip(1).Select(r => r["FIELD_NAME"] + " = " + Literal(r, null))) +
                   " WHERE " + oRows[0]["FIELD_NAME"] + " = " + Literal(oRows[0], null);
        }

        #endregion
    }
}
