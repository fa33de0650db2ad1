using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Base of the legacy admin components that CMaster's facade builds with no baton (CDBoc*, CPlant,
    /// CBranch, ...): each instance works on a baton of its own, runs parameterised SQL through
    /// CDBManager and maps rows onto contract objects by column name.
    /// </summary>
    public abstract class CDBoc
    {
        #region Members

        /// <summary>The session the component's database work runs on.</summary>
        protected CBaton moBaton = new CBaton();

        #endregion

        #region Database

        /// <summary>A statement whose {n} placeholders are bound to the values, in order.</summary>
        protected internal static SQL Sql(string sQuery, params object[] aValues)
        {
            return new SQL { Query = sQuery, Parameter = aValues.Select(ToParameter).ToList() };
        }

        /// <summary>Runs queries; table i of the result holds the rows of query i.</summary>
        protected DataSet Read(params SQL[] aQueries)
        {
            return new CDBManager(ref moBaton).GetData(aQueries.ToList());
        }

        /// <summary>Runs one query with its values.</summary>
        protected DataSet Read(string sQuery, params object[] aValues)
        {
            return Read(Sql(sQuery, aValues));
        }

        /// <summary>Runs statements, all or none: 1 when done, -1 when the database refused them.</summary>
        protected int Execute(params SQL[] aStatements)
        {
            return Execute(aStatements.ToList());
        }

        /// <summary>Runs statements, all or none: 1 when done, -1 when the database refused them.</summary>
        protected int Execute(List<SQL> oStatements)
        {
            return new CDBManager(ref moBaton).ExecuteSQL(oStatements) == CEnumerator.ReturnCode.Success ? 1 : -1;
        }

        /// <summary>The first column of the first row as an int (0 when there is no row, -1 when the database refused the query).</summary>
        protected int Scalar(string sQuery, params object[] aValues)
        {
            try
            {
                DataTable oTable = Read(sQuery, aValues).Tables[0];
                return oTable.Rows.Count == 0 || oTable.Rows[0][0] == DBNull.Value ? 0 : Convert.ToInt32(oTable.Rows[0][0]);
            }
            catch (DbException oEx)
            {
                moBaton.Messages.Add(oEx.Message);
                return -1;
            }
        }

        /// <summary>
        /// Removes (bDelete), adds (no key: the database gives it) or changes the row of sTable whose
        /// sKey is iKey, with the columns' values. Returns the row's key (1 for a removal), or -1.
        /// </summary>
        protected int Save(string sTable, string sKey, int? iKey, bool bDelete, params (string Column, object Value)[] aColumns)
        {
            if (bDelete)
            {
                return Execute(Sql("DELETE FROM " + sTable + " WHERE " + sKey + " = {0}", iKey));
            }
            object[] aValues = aColumns.Select(c => c.Value).ToArray();
            if (iKey.GetValueOrDefault() == 0)
            {
                return Scalar("INSERT INTO " + sTable + " (" + string.Join(", ", aColumns.Select(c => c.Column)) + ") VALUES (" +
                    string.Join(", ", aColumns.Select((c, i) => "{" + i + "}")) + ") RETURNING " + sKey, aValues);
            }
            return Execute(Sql("UPDATE " + sTable + " SET " + string.Join(", ", aColumns.Select((c, i) => c.Column + " = {" + (i + 1) + "}")) + " WHERE " + sKey + " = {0}",
                new object[] { iKey }.Concat(aValues).ToArray())) < 0 ? -1 : iKey.Value;
        }

        /// <summary>
        /// An INSERT of an item's plain public values (numbers, text, dates; OPERATION_ID, which says
        /// what to do with the item, left out) and of the extra columns.
        /// </summary>
        protected static SQL Insert(string sTable, object oItem, params (string Column, object Value)[] aExtra)
        {
            (string Column, object Value)[] aColumns = oItem.GetType().GetProperties()
                .Where(p => p.Name != "OPERATION_ID" && (Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType) is Type t && (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)))
                .Select(p => (p.Name, p.GetValue(oItem))).Concat(aExtra).ToArray();
            return Sql("INSERT INTO " + sTable + " (" + string.Join(", ", aColumns.Select(c => c.Column)) + ") VALUES (" + string.Join(", ", aColumns.Select((c, i) => "{" + i + "}")) + ")",
                aColumns.Select(c => c.Value).ToArray());
        }

        /// <summary>A condition that column sColumn equals the int value {iIndex}, or any row when that value is -1.</summary>
        protected static string Match(string sColumn, int iIndex)
        {
            return "({" + iIndex + "}::int = -1 OR " + sColumn + " = {" + iIndex + "}::int)";
        }

        /// <summary>A value as the text of a bound parameter (null stays null).</summary>
        private static string ToParameter(object oValue)
        {
            switch (oValue)
            {
                case null:
                    return null;
                case bool bValue:
                    return bValue ? "1" : "0";
                case DateTime dValue:
                    return dValue.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case IFormattable oFormattable:
                    return oFormattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return oValue.ToString();
            }
        }

        #endregion

        #region Mapping

        /// <summary>One object per row: each public property takes the column of its name (any case).</summary>
        protected internal static List<T> ToList<T>(DataTable oTable) where T : new()
        {
            List<T> oList = new List<T>();
            PropertyInfo[] aProperties = typeof(T).GetProperties().Where(p => p.CanWrite && oTable.Columns.Contains(p.Name)).ToArray();
            foreach (DataRow oRow in oTable.Rows)
            {
                T oItem = new T();
                foreach (PropertyInfo oProperty in aProperties)
                {
                    object oValue = oRow[oProperty.Name];
                    if (oValue != DBNull.Value)
                    {
                        Type oType = Nullable.GetUnderlyingType(oProperty.PropertyType) ?? oProperty.PropertyType;
                        oProperty.SetValue(oItem, oType == typeof(object) ? oValue : Convert.ChangeType(oValue, oType, CultureInfo.InvariantCulture));
                    }
                }
                oList.Add(oItem);
            }
            return oList;
        }

        /// <summary>The first row as an object, or null when there is none.</summary>
        protected internal static T ToObject<T>(DataTable oTable) where T : class, new()
        {
            return ToList<T>(oTable).FirstOrDefault();
        }

        #endregion
    }
}
